/*
 * Renders the home page at "/" and "/home" and handles its events. It has a keyword search box
 * that shows recently searched keywords, an AI keyword-suggestion dialog, a video-count selector
 * with a Go button, a bar chart of search totals, and a grid of menu tiles. Recent keywords and
 * chart counts come from the injected DBManager. The chart and the Optimize panel are driven
 * through JavaScript interop after each render. Navigation sets Globals.ACTIVE_SIDEBAR_SECTION and
 * then notifies AppStateService. The free product variant is detected by comparing
 * Globals.ProdCode with the lowercased TRJFREE name, and it is limited to 5 videos and blocked
 * from AI suggestions.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ElvaLix.Classes;
using VelrevanModels;
using ElvaLix.Services;
using System.Threading.Tasks;
using ElvaLix.Views.Components;
using Microsoft.JSInterop;
using System.Linq;
using Microsoft.AspNetCore.Components.Web;
using FocusEventArgs = Microsoft.AspNetCore.Components.Web.FocusEventArgs;
namespace ElvaLix.Views.Pages;

[Route("/")]
[Route("/home")]
public class Home : ComponentBase
{
	private Optimize optimize;
	/// <summary>
	/// While true, the recent-keywords list under the input gets an inline "display: block". While
	/// false, the inline value is empty and the stylesheet decides visibility.
	/// </summary>
	bool IsInputFieldFocus = false;
	/// <summary>
	/// Draws the full-area loading overlay while GetKeywordsAI waits for the AI reply.
	/// </summary>
	bool ShowLoading = false;
	/// <summary>
	/// Controls whether the AI suggestions dialog is rendered. Only GetKeywordsAI sets it to true,
	/// and only CloseModal sets it back to false.
	/// </summary>
	bool ShowSuggestedAIKeywords = false;
	/// <summary>
	/// Number of videos passed in the discover route. The default of 5 matches the first select
	/// option and is the only value the free variant ever sends.
	/// </summary>
	private int NoOfVideos = 5;
	private string Keyword = "";
	/// <summary>
	/// Suggestions parsed from the AI reply. Entries can keep leading spaces, because GetKeywords
	/// does not trim them.
	/// </summary>
	private List<string> Tags = new List<string>();
	/// <summary>
	/// Filled from the database in OnInitialized. After that it changes only when entries are
	/// deleted on this page.
	/// </summary>
	private List<LastKeywordsModel.LastKeyword> LastKeywords = new List<LastKeywordsModel.LastKeyword>();
	[Inject]
	private OptimizeDataBindService OptimizeDataBindService { get; set; }

	[Inject]
	private AppStateService AppStateService { get; set; }
	[Inject]
	DBManager Db { get; set; }
	[Inject]
	IJSRuntime JS { get; set; }

	[Inject]
	HttpClient _httpClient { get; set; }
	[Inject]
	NavigationManager Navigation { get; set; }
	/// <summary>
	/// Runs before the first render, so the suggestion list already has its rows when the page
	/// first appears.
	/// </summary>
	protected override void OnInitialized()
	{
		GetLastFiveSearchedKeywords();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// Stats are loaded only on the first render, for index 0 ("all"), which matches the option
		// marked selected in the sort select. This runs after rendering, so the chart canvas is
		// already in the DOM when createChart is called.
		if (firstRender)
		{
			await GetSearchStats(0);
		}
		// Runs after every render, not just the first, so the JS showHomeOptimize call repeats on
		// each re-render.
		await ShowHomeOptimize();
	}



	private void SetFocusToInputField()
	{
		IsInputFieldFocus = true;
	}
	private void UnSetFocusToInputField()
	{
		IsInputFieldFocus = false;
	}

	/// <summary>
	/// Reads the recent keywords once. The count shown depends on what GetLastFiveKeywords returns.
	/// </summary>
	private void GetLastFiveSearchedKeywords()
	{
		LastKeywords = Db.LastKeywordsMgr.GetLastFiveKeywords();
	}
	/// <summary>
	/// Called from a mousedown handler so it runs before the input's blur. Clearing the focus flag
	/// here hides the list even if no blur follows.
	/// </summary>
	private void SelectKeyword(VelrevanModels.LastKeywordsModel.LastKeyword keyword)
	{
		Keyword = keyword.Keyword;
		IsInputFieldFocus = false;
	}
	/// <summary>
	/// Removes the entry from the in-memory list first, so the next render drops it, and then
	/// deletes the row by its ID. The keyword object comes from the same list being rendered, so
	/// Remove finds that exact instance.
	/// </summary>
	private void DeleteThisSearchedKeywords(LastKeywordsModel.LastKeyword keyword)
	{
		LastKeywords.Remove(keyword);
		Db.LastKeywordsMgr.Delete(keyword.ID);
	}
	/// <summary>
	/// Empties the local list and the whole stored table. After this the "clear all" row
	/// disappears, because it renders only while the list has items.
	/// </summary>
	private void DeleteAllSearchedKeywords()
	{
		LastKeywords.Clear();
		Db.LastKeywordsMgr.DeleteAll();
	}
	/// <summary>
	/// Bound to the select's oninput. In the free variant, choosing 10, 25, 50, 75 or 100 resets
	/// the count to 5, opens the upgrade popup and stops. In any other case the option text is
	/// parsed as an int; every option value is numeric. The select also has an onchange binder that
	/// writes the chosen value afterwards, which is why Go_Clicked forces 5 again for the free
	/// variant before building the route.
	/// </summary>
	private async Task HandleSelectionChange(ChangeEventArgs eventArgs)
	{
		if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
		{
			if (eventArgs.Value.ToString() == "10" || eventArgs.Value.ToString() == "25" || eventArgs.Value.ToString() == "50" || eventArgs.Value.ToString() == "75" || eventArgs.Value.ToString() == "100")
			{
				NoOfVideos = 5;
				AppStateService.TogglePopup();
				// The reset is repeated through InvokeAsync so that it also runs on the renderer's
				// dispatcher after the popup toggle.
				await InvokeAsync(() =>
				{
					NoOfVideos = 5;
				});
				return;
			}
		}
		NoOfVideos = int.Parse(eventArgs.Value.ToString());
	}
	/// <summary>
	/// Clearing Tags along with the flag means a reopened dialog never shows stale suggestions, and
	/// AddAllKeywords has nothing to add once the dialog is closed.
	/// </summary>
	private void CloseModal()
	{
		Tags.Clear();
		ShowSuggestedAIKeywords=false;
	}
	/// <summary>
	/// Handles a right click on a suggestion: it copies the tag into the search box and closes the
	/// dialog. An empty tag, for example from a trailing comma in the AI reply, is ignored and the
	/// dialog stays open.
	/// </summary>
	private void Right_Clicked(string keyword)
	{
		if (!string.IsNullOrEmpty(keyword))
		{
			Keyword = keyword;
			CloseModal();
		}
	}
	private void AddAllKeywords()
	{
		// Hands the whole suggestion list, leading spaces included, to the shared Optimize data
		// service.
		OptimizeDataBindService.AppendTags(Tags);
	}
	private void BtnAddKeyword(string keyword)
	{
		OptimizeDataBindService.AppendTag(keyword);
	}
	/// <summary>
	/// The checks run in this order: connectivity (popup), user email null or empty (failure
	/// toast), empty keyword (warning toast), and free variant (upgrade popup). Only when all pass
	/// is the AI called.
	/// </summary>
	private async Task GetKeywordsAI()
	{
		if (!Globals._internetConnectivityService.IsConnected)
		{
			AppStateService.OpenInternetConnectionIssuePopup();
			return;
		}
		if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
		{
			await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
			return;
		}
		if (!string.IsNullOrEmpty(Keyword))
		{
			if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
			{
				AppStateService.TogglePopup();
				return;
			}
			// The overlay is shown while the AI call runs. If GetKeywords throws, the overlay is
			// cleared, a failure toast is shown and the dialog does not open.
			ShowLoading = true;
			try
			{
				Tags = await GetKeywords(Keyword);
			}
			catch (Exception)
			{
				ShowLoading = false;
				await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
				return;
			}
			ShowLoading = false;
			ShowSuggestedAIKeywords = true;
			// Requests a render so the dialog shows with the new Tags. Blazor also renders once
			// more when the handler's Task completes.
			StateHasChanged();
		}
		else
		{
			await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noKeyword"), Globals.Langu.Term("alert.enterKeyword"), "warning");
		}
	}

	/// <summary>
	/// Turns the AI reply into a list. Text up to and including the first colon is dropped, every
	/// "- " is removed, and the rest is split on commas without trimming. For example, "Tags: cat,
	/// dog, - fish" becomes " cat, dog, fish", which gives [" cat", " dog", " fish"]. A trailing
	/// comma produces an empty last entry.
	/// </summary>
	public async Task<List<string>> GetKeywords(string keyword)
	{
		var text = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keyword);
		if (text.Contains(":"))
		{
			text = text.Substring(text.IndexOf(":") + 1);
		}
		text = text.Replace("- ", "");
		return text.Split(",").ToList();
	}
	/// <summary>
	/// Checks connectivity, then the free variant's FindVideos permission, then forces the count to
	/// 5 for the free variant. It switches sections only when a keyword is present. Otherwise it
	/// shows a warning toast.
	/// </summary>
	private async Task Go_Clicked()
	{
		if (!Globals._internetConnectivityService.IsConnected)
		{
			AppStateService.OpenInternetConnectionIssuePopup();
			return;
		}
		if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
		{
			bool isAllowed = await Globals.IsFeatureAllowed("FindVideos");
			if (!isAllowed)
			{
				AppStateService.TogglePopup();
				return;
			}
		}
		if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
		{
			NoOfVideos = 5;
		}
		if (!string.IsNullOrEmpty(Keyword))
		{
			// The keyword is inserted into the route as typed. For example, count 5 and keyword
			// "cats" give "/discover/5/cats".
			Globals.ACTIVE_SIDEBAR_SECTION = $"/discover/{NoOfVideos}/{Keyword}";
			RefreshComponents();
		}
		else
		{
			await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.fieldCantBeEmpty"), Globals.Langu.Term("alert.enterKeywordToFindVideos"), "warning");
		}
	}

	/// <summary>
	/// Bound to onchange of the sort select, whose option values are "0" to "3". Convert.ToInt32
	/// turns "2" into 2, which selects the weekly branch.
	/// </summary>
	private async Task OnOptionChange(ChangeEventArgs eventArgs)
	{
		if (eventArgs != null)
		{
			var selectedValue = Convert.ToInt32(eventArgs.Value);
			await GetSearchStats(selectedValue);
		}
	}

	/// <summary>
	/// Each branch builds the same three labels and colors and changes only the counts. Index 0
	/// counts every stored row. Indexes 1, 2 and 3 pass a cutoff of now, now minus 6 days and now
	/// minus 30 days to the managers' date queries. Any other index draws nothing and leaves the
	/// current chart as it is.
	/// </summary>
	private async Task GetSearchStats(int index)
	{
		if (index == 0)
		{
			var totalKeywords = Db.LastKeywordsMgr.Get().Count;
			var totalTags = Db.LastTagMgr.Get().Count;
			var totalHashtags = Db.LastHashtagMgr.Get().Count;
			var xValue = new string[3] { "Keywords", "Tags", "Hashtags" };
			var barColor = new string[3] { "green", "orange", "gray" };
			// Position i of the labels, colors and counts belong together. For example, index 1
			// pairs "Tags" with "orange" and the tag count.
			var yValue = new int[3] { totalKeywords, totalTags, totalHashtags };
			await LoadChart(xValue, barColor, yValue);
		}
		else if (index == 1)
		{
			var TodayDate = DateTime.Now;
			var totalKeywords = Db.LastKeywordsMgr.GetKeyword(TodayDate).Count;
			var totalTags = Db.LastTagMgr.GetTag(TodayDate).Count;
			var totalHashtags = Db.LastHashtagMgr.GetHashtag(TodayDate).Count;
			var xValue = new string[3] { "Keywords", "Tags", "Hashtags" };
			var barColor = new string[3] { "green", "orange", "gray" };
			var yValue = new int[3] { totalKeywords, totalTags, totalHashtags };
			await LoadChart(xValue, barColor, yValue);
		}
		else if (index == 2)
		{
			var TodayDate = DateTime.Now;
			var TodayDateWeek = TodayDate.AddDays(-6);
			var totalKeywords = Db.LastKeywordsMgr.GetKeyword(TodayDateWeek).Count;
			var totalTags = Db.LastTagMgr.GetTag(TodayDateWeek).Count;
			var totalHashtags = Db.LastHashtagMgr.GetHashtag(TodayDateWeek).Count;
			var xValue = new string[3] { "Keywords", "Tags", "Hashtags" };
			var barColor = new string[3] { "green", "orange", "gray" };
			var yValue = new int[3] { totalKeywords, totalTags, totalHashtags };
			await LoadChart(xValue, barColor, yValue);
		}
		else if (index == 3)
		{
			var TodayDate = DateTime.Now;
			var TodayDateMonth = TodayDate.AddDays(-30);
			var totalKeywords = Db.LastKeywordsMgr.GetKeyword(TodayDateMonth).Count;
			var totalTags = Db.LastTagMgr.GetTag(TodayDateMonth).Count;
			var totalHashtags = Db.LastHashtagMgr.GetHashtag(TodayDateMonth).Count;
			var xValue = new string[3] { "Keywords", "Tags", "Hashtags" };
			var barColor = new string[3] { "green", "orange", "gray" };
			var yValue = new int[3] { totalKeywords, totalTags, totalHashtags };
			await LoadChart(xValue, barColor, yValue);
		}
	}
	/// <summary>
	/// Passes three parallel arrays to the JS createChart function. They must stay the same length
	/// and in the same order.
	/// </summary>
	private async Task LoadChart(string[] xValue, string[] barColor, int[] yValue)
	{
		await JS.InvokeVoidAsync("createChart", xValue, barColor, yValue);
	}

	/// <summary>
	/// Switches the section in the global state and notifies AppStateService subscribers, rather
	/// than using NavigationManager.
	/// </summary>
	private void Navigate(string section)
	{
		Globals.ACTIVE_SIDEBAR_SECTION = section;
		RefreshComponents();
	}
	/// <summary>
	/// Declared async void, so the click callback cannot await it. The render after the click does
	/// not wait for the openOptimize JS call.
	/// </summary>
	public async void OpenOptimize()
	{
		await JS.InvokeVoidAsync("openOptimize");
	}
	private async Task ToggleSidebar()
	{
		await JS.InvokeVoidAsync("toggleSidebar");
	}
	private async Task ShowHomeOptimize()
	{
		await JS.InvokeVoidAsync("showHomeOptimize");
	}
	/// <summary>
	/// Notifies AppStateService listeners that shared state such as ACTIVE_SIDEBAR_SECTION has
	/// changed.
	/// </summary>
	private void RefreshComponents()
	{
		AppStateService.NotifyStateChanged();
	}
	/// <summary>
	/// Sends the localized hover text to AppStateService so another component can display it.
	/// </summary>
	private void HandleMouseOver(string hoverText)
	{
		AppStateService.NotifyHoverChanged(hoverText);
	}

	/// <summary>
	/// Builds the page markup by hand. Each sequence number is a fixed constant tied to its source
	/// position, which Blazor's diff uses to match elements between renders. Items inside loops
	/// reuse the same numbers on each pass. The menu tiles are wrapped in regions so their own
	/// numbering can restart at 0.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Page header
		builder.OpenElement(0, "header");
		builder.AddAttribute(1, "class", "main-header");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
		builder.OpenElement(4, "button");
		builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
		builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
		// Toggles the sidebar through JS. The page's own state does not change.
		builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
		builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
		builder.CloseElement();
		builder.AddMarkupContent(9, "<img src=\"images/home1.png\" width=\"40\" alt=\"image\">");
		builder.OpenElement(10, "div");
		builder.OpenElement(11, "h4");
		builder.AddAttribute(12, "class", "mb-0");
		// Both the heading and the subtitle show the same "home.home" term.
		builder.AddContent(13, Globals.Langu.Term("home.home"));
		builder.CloseElement();
		builder.OpenElement(15, "span");
		builder.AddAttribute(16, "class", "sub-title");
		builder.AddContent(17, Globals.Langu.Term("home.home"));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(19, "div");
		builder.AddAttribute(20, "class", "container-fluid position-relative");
		if (ShowLoading)
		{
			// The overlay is emitted before the main area, inside the relatively positioned
			// container, only while ShowLoading is true.
			builder.AddMarkupContent(21, "<div class=\"overlay-loading\" scroll=\"no\"><div class=\"spinner\"></div></div>");
		}
		builder.OpenElement(22, "div");
		builder.AddAttribute(23, "class", "row d-flex flex-row-1 mt-0");
		builder.AddAttribute(24, "id", "main-area");
		builder.OpenElement(25, "div");
		builder.AddAttribute(26, "class", "row main-con-row");

		// Discover videos section
		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "col-md-6 home-top-sec");
		builder.OpenElement(29, "div");
		builder.AddAttribute(30, "class", "py-3");
		builder.OpenElement(31, "div");
		builder.AddAttribute(32, "class", "heading-sec");
		builder.OpenElement(33, "h5");
		builder.AddAttribute(34, "class", "text-white mb-0");
		builder.AddContent(35, Globals.Langu.Term("home.lblDiscoverVideo"));
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(37, "div");
		builder.AddAttribute(38, "class", "left-content-sec py-3 px-3");

		builder.OpenElement(39, "div");
		builder.AddAttribute(40, "class", "d-flex flex-xl-row flex-column align-items-center mb-3 text-align");
		builder.OpenElement(41, "div");
		builder.AddAttribute(42, "class", "label-sec");
		builder.OpenElement(43, "label");
		builder.AddAttribute(44, "for", "type-keyword");
		builder.AddAttribute(45, "class", "text-white text-nowrap options-title");
		builder.AddContent(46, Globals.Langu.Term("home.lblKeyword"));
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "w-100 d-flex align-items-center");
		builder.OpenElement(50, "div");
		builder.AddAttribute(51, "class", "flex-grow-1 position-relative");
		builder.OpenElement(52, "input");
		builder.AddAttribute(53, "type", "text");
		builder.AddAttribute(54, "class", "form-control");
		// The focus and blur events keep IsInputFieldFocus in step with the input, and that flag
		// controls the suggestion list's display below.
		builder.AddAttribute(55, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, SetFocusToInputField));
		builder.AddAttribute(56, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, UnSetFocusToInputField));
		builder.AddAttribute(57, "id", "type-keyword");
		builder.AddAttribute(58, "placeholder", Globals.Langu.Term("home.KeywordPlaceholder"));
		builder.AddAttribute(59, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("home.enterKeywordToDiscoverVideos"))));
		builder.AddAttribute(60, "autocomplete", "off");
		// Together with the onchange binder and SetUpdatesAttributeName, this is the manual form
		// of two-way binding. Keyword is updated on change, and the renderer knows that the change
		// event updates the DOM "value".
		builder.AddAttribute(61, "value", BindConverter.FormatValue(Keyword));
		builder.AddAttribute(62, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Keyword = value, Keyword));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();

		// Recently searched keywords
		builder.OpenElement(64, "div");
		builder.AddAttribute(65, "class", "list-sugg-sec");
		// Focused gives "display: block". Unfocused gives "display: ", which leaves visibility to
		// the list-sugg-sec CSS.
		builder.AddAttribute(66, "style", "display: " + (IsInputFieldFocus ? "block" : ""));
		foreach (var keyword in LastKeywords)
		{
			builder.OpenElement(67, "div");
			builder.AddAttribute(68, "class", "list-item");
			// Uses onmousedown rather than onclick because mousedown fires before the input's blur
			// hides the list, so the selection still registers.
			builder.AddAttribute(69, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectKeyword(keyword)));
			builder.OpenElement(70, "span");
			builder.AddContent(71, keyword.Keyword);
			builder.CloseElement();
			builder.OpenElement(73, "img");
			builder.AddAttribute(74, "src", "images/cross.png");
			builder.AddAttribute(75, "class", "list-item-cross");
			builder.AddAttribute(76, "alt", "image");
			builder.AddAttribute(77, "role", "button");
			// The cross image has its own mousedown handler, so it deletes only that entry. The
			// surrounding item's selecting handler is attached separately.
			builder.AddAttribute(78, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteThisSearchedKeywords(keyword)));
			builder.CloseElement();
			builder.CloseElement();
		}
		if (LastKeywords.Count > 0)
		{
			builder.OpenElement(79, "div");
			builder.AddAttribute(80, "class", "list-item");
			builder.AddAttribute(81, "role", "button");
			builder.AddAttribute(82, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAllSearchedKeywords));
			builder.OpenElement(83, "span");
			builder.AddContent(84, Globals.Langu.Term("btn.clearAll"));
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(86, "button");
		builder.AddAttribute(87, "class", "btn btn-transparent");
		// Opens the AI suggestions flow for the current Keyword. It does nothing visible until all
		// of GetKeywordsAI's checks pass.
		builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetKeywordsAI));
		builder.AddAttribute(89, "title", Globals.Langu.Term("btn.getKeywordsAI"));
		builder.AddAttribute(90, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("btn.getKeywordsAI"))));
		builder.AddMarkupContent(91, "<img src=\"images/ailogo.png\" width=\"40\" alt=\"image\">");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// Number of videos
		builder.OpenElement(93, "div");
		builder.AddAttribute(94, "class", "d-flex flex-xl-row flex-column align-items-center mb-3 text-align");
		builder.OpenElement(95, "div");
		builder.AddAttribute(96, "class", "label-sec");
		builder.OpenElement(97, "label");
		builder.AddAttribute(98, "for", "no-video");
		builder.AddAttribute(99, "class", "text-white text-nowrap options-title");
		builder.AddContent(100, Globals.Langu.Term("home.lblNumOfVideo"));
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(102, "div");
		builder.AddAttribute(103, "class", "w-100");
		builder.OpenElement(104, "select");
		builder.AddAttribute(105, "name", "txtNoVideo");
		builder.AddAttribute(106, "class", "form-select");
		builder.AddAttribute(107, "id", "no-video");
		// Both oninput (HandleSelectionChange) and the onchange binder fire on one selection, so
		// the select's final value comes from the binder.
		builder.AddAttribute(108, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleSelectionChange));
		builder.AddAttribute(109, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("home.selectTheNumberOfVdeos"))));
		builder.AddAttribute(110, "value", BindConverter.FormatValue(NoOfVideos));
		builder.AddAttribute(111, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => NoOfVideos = value, NoOfVideos));
		builder.SetUpdatesAttributeName("value");
		builder.OpenElement(112, "option");
		builder.AddAttribute(113, "value", "5");
		builder.AddContent(114, "5");
		builder.CloseElement();
		builder.OpenElement(116, "option");
		builder.AddAttribute(117, "value", "10");
		builder.AddContent(118, "10");
		builder.CloseElement();
		builder.OpenElement(120, "option");
		builder.AddAttribute(121, "value", "25");
		builder.AddContent(122, "25");
		builder.CloseElement();
		builder.OpenElement(124, "option");
		builder.AddAttribute(125, "value", "50");
		builder.AddContent(126, "50");
		builder.CloseElement();
		builder.OpenElement(128, "option");
		builder.AddAttribute(129, "value", "75");
		builder.AddContent(130, "75");
		builder.CloseElement();
		builder.OpenElement(132, "option");
		builder.AddAttribute(133, "value", "100");
		builder.AddContent(134, "100");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// Go button
		builder.OpenElement(136, "div");
		builder.AddAttribute(137, "class", "d-lg-flex align-items-center mb-3 text-align");
		builder.AddMarkupContent(138, "<div class=\"label-sec d-xl-block d-none\"><label for=\"no-video\" class=\"text-white text-nowrap\"></label></div>");
		builder.OpenElement(139, "div");
		builder.AddAttribute(140, "class", "text-lg-start text-align-m");
		builder.OpenElement(141, "button");
		builder.AddAttribute(142, "class", "btn btn-custom");
		builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Go_Clicked));
		builder.AddAttribute(144, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("home.clickToDiscoverVideos"))));
		builder.AddAttribute(145, "title", Globals.Langu.Term("btn.findVideos"));
		builder.AddContent(146, Globals.Langu.Term("btn.go"));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// Search statistics section
		builder.OpenElement(148, "div");
		builder.AddAttribute(149, "class", "col-md-6 bg-left home-top-sec");
		builder.OpenElement(150, "div");
		builder.AddAttribute(151, "class", "py-3");
		builder.OpenElement(152, "div");
		builder.AddAttribute(153, "class", "heading-sec");
		builder.OpenElement(154, "h5");
		builder.AddAttribute(155, "class", "text-white mb-0");
		builder.AddContent(156, Globals.Langu.Term("home.lblTotalSearch"));
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(158, "div");
		builder.AddAttribute(159, "class", "right-content-sec py-3 px-3");
		builder.OpenElement(160, "div");
		builder.AddAttribute(161, "class", "d-lg-flex align-items-center gap-4 mb-3 mt-2");
		builder.OpenElement(162, "label");
		builder.AddAttribute(163, "for", "sort-by");
		builder.AddAttribute(164, "class", "text-white text-nowrap options-title");
		builder.AddContent(165, Globals.Langu.Term("home.lblSort"));
		builder.CloseElement();
		builder.OpenElement(167, "div");
		builder.AddAttribute(168, "class", "flex-grow-1");
		builder.OpenElement(169, "select");
		builder.AddAttribute(170, "name", "txtSortBy");
		builder.AddAttribute(171, "class", "form-select");
		builder.AddAttribute(172, "id", "sort-by");
		// Re-runs GetSearchStats for the chosen period. The chart is redrawn through createChart
		// each time.
		builder.AddAttribute(173, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnOptionChange));
		builder.AddAttribute(174, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("home.selectTheNumberOfVdeos"))));
		builder.OpenElement(175, "option");
		builder.AddAttribute(176, "value", "0");
		// Marks "all" as the initial choice, which matches the GetSearchStats(0) call made on the
		// first render.
		builder.AddAttribute(177, "selected");
		builder.AddContent(178, Globals.Langu.Term("home.all"));
		builder.CloseElement();
		builder.OpenElement(180, "option");
		builder.AddAttribute(181, "value", "1");
		builder.AddContent(182, Globals.Langu.Term("home.today"));
		builder.CloseElement();
		builder.OpenElement(184, "option");
		builder.AddAttribute(185, "value", "2");
		builder.AddContent(186, Globals.Langu.Term("home.weekly"));
		builder.CloseElement();
		builder.OpenElement(188, "option");
		builder.AddAttribute(189, "value", "3");
		builder.AddContent(190, Globals.Langu.Term("home.monthly"));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		// The chart canvas is added as raw markup. It must be present before OnAfterRenderAsync
		// calls createChart.
		builder.AddMarkupContent(192, "<div class=\"grap-sec\"><canvas id=\"myChart\" style=\"width:100%; max-width:100%; padding:20px;\"></canvas></div>");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// Menu options section
		builder.OpenElement(194, "div");
		builder.AddAttribute(195, "class", "col-md-12");
		builder.OpenElement(196, "div");
		builder.AddAttribute(197, "class", "bottom-content-sec mt-3 mb-3");
		builder.OpenElement(198, "div");
		builder.AddAttribute(199, "class", "heading-sec");
		builder.OpenElement(200, "h5");
		builder.AddAttribute(201, "class", "text-white mb-0");
		builder.AddContent(202, Globals.Langu.Term("home.lblMenuOptions"));
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(204, "div");
		builder.AddAttribute(205, "class", "row gy-3 mt-3 px-3 home-menu-con");

		builder.OpenElement(206, "div");
		builder.AddAttribute(207, "class", "col-xxl-2 col-xl-4 col-lg-6  position-relative");
		builder.OpenElement(208, "a");
		builder.AddAttribute(209, "title", "Toggle the Optimize panel");
		builder.AddAttribute(210, "role", "button");
		// The Optimize tile opens its panel through JS instead of changing the sidebar section
		// like the other tiles.
		builder.AddAttribute(211, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenOptimize));
		builder.AddAttribute(212, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("home.toggleTheOptimizePanel"))));
		builder.AddMarkupContent(213, "<img src=\"images/2.png\" class=\"w-100\" alt=\"Optimize\">");
		builder.OpenElement(214, "div");
		builder.AddAttribute(215, "class", "menu-option");
		builder.AddContent(216, Globals.Langu.Term("sidebar.optimize"));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		const string menuColumn = "col-xxl-2 col-xl-4 col-lg-6 position-relative";
		// Region numbers step by 11, one more than the 0 to 9 sequence numbers used inside
		// RenderMenuOption, so each tile gets a distinct outer number.
		RenderMenuOption(builder, 218, menuColumn, "/tagfinder", "home.findSimilarTags", "3.png", "sidebar.tagFinder");
		RenderMenuOption(builder, 229, menuColumn, "/favoritetags", "home.seeYourFavTags", "4.png", "sidebar.favTag");
		RenderMenuOption(builder, 240, menuColumn, "/hashtagfinder", "home.findSimilarHashtags", "5.png", "sidebar.hashtagFinder");
		RenderMenuOption(builder, 251, menuColumn, "/favoritehashtags", "home.seeYourFavHashtags", "6.png", "sidebar.favHashtag");
		RenderMenuOption(builder, 262, menuColumn, "/discover", "home.discoverVideoForKeyword", "7.png", "sidebar.discover");
		RenderMenuOption(builder, 273, menuColumn, "/analyze", "home.analyzeVideo", "8.png", "sidebar.analyze");
		// This class string differs from menuColumn only by a double space, which yields the same
		// CSS classes.
		RenderMenuOption(builder, 284, "col-xxl-2 col-xl-4 col-lg-6  position-relative", "/favoritevideos", "home.seeYourFavVideos", "9.png", "sidebar.favVideo");
		RenderMenuOption(builder, 295, menuColumn, "/favoritechannels", "home.seeYourFavChannels", "10.png", "sidebar.favChannel");
		RenderMenuOption(builder, 306, menuColumn, "/uploads", "home.seeYourUploads", "11.png", "sidebar.uploads");
		RenderMenuOption(builder, 317, menuColumn, "/settings", "home.settings", "12.png", "sidebar.settings");
		RenderMenuOption(builder, 328, menuColumn, "/help", "home.seeTrainingVideos", "13.png", "sidebar.help");

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// AI suggested keywords dialog
		if (ShowSuggestedAIKeywords)
		{
			builder.OpenElement(338, "div");
			builder.AddAttribute(339, "class", "modal fade show");
			builder.AddAttribute(340, "id", "customModal");
			builder.AddAttribute(341, "tabindex", "-1");
			builder.AddAttribute(342, "aria-labelledby", "customModalLabel");
			builder.AddAttribute(343, "aria-modal", "true");
			builder.AddAttribute(344, "role", "dialog");
			builder.AddAttribute(345, "style", "display: block;");
			builder.OpenElement(346, "div");
			builder.AddAttribute(347, "class", "modal-dialog modal-dialog-centered modal-dialog-scrollable modal-lg");
			builder.OpenElement(348, "div");
			builder.AddAttribute(349, "class", "modal-content");

			builder.OpenElement(350, "div");
			builder.AddAttribute(351, "id", "customModalheader");
			builder.AddAttribute(352, "class", "modal-header");
			builder.OpenElement(353, "h1");
			builder.AddAttribute(354, "class", "modal-title fs-5");
			builder.AddAttribute(355, "id", "customModalLabel");
			builder.AddContent(356, Globals.Langu.Term("modal.aiSuggestedKeywords"));
			builder.CloseElement();
			builder.OpenElement(358, "button");
			builder.AddAttribute(359, "type", "button");
			builder.AddAttribute(360, "class", "btn btn-transparent");
			builder.AddAttribute(361, "data-bs-dismiss", "modal");
			builder.AddAttribute(362, "aria-label", "Close");
			builder.AddAttribute(363, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
			builder.AddMarkupContent(364, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(366, "div");
			builder.AddAttribute(367, "class", "modal-body");
			builder.OpenElement(368, "div");
			builder.AddAttribute(369, "class");
			builder.AddContent(370, Globals.Langu.Term("modal.KeywordSuggestionsInstructionsForTags"));
			builder.CloseElement();
			builder.OpenElement(372, "div");
			builder.AddAttribute(373, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
			if (Tags.Count > 0)
			{
				foreach (var tag in Tags)
				{
					builder.OpenElement(374, "div");
					builder.AddAttribute(375, "class", "keyword-serach-item px-3 py-1");
					// A left click appends the single tag to the Optimize data service. A right
					// click (contextmenu) copies it into the search box and closes the dialog.
					builder.AddAttribute(376, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnAddKeyword(tag)));
					builder.AddAttribute(377, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, () => Right_Clicked(tag)));
					builder.OpenElement(378, "span");
					builder.AddContent(379, tag);
					builder.CloseElement();
					builder.CloseElement();
				}
			}
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(381, "div");
			builder.AddAttribute(382, "class", "modal-footer");
			builder.OpenElement(383, "button");
			builder.AddAttribute(384, "type", "button");
			builder.AddAttribute(385, "class", "btn btn-custom");
			builder.AddAttribute(386, "title", Globals.Langu.Term("btn.addAllKeywords"));
			// Adds every current suggestion at once. The dialog stays open until Close is clicked.
			builder.AddAttribute(387, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAllKeywords));
			builder.AddContent(388, Globals.Langu.Term("btn.addAllKeywords"));
			builder.CloseElement();
			builder.OpenElement(390, "button");
			builder.AddAttribute(391, "type", "button");
			builder.AddAttribute(392, "class", "btn btn-secondary");
			builder.AddAttribute(393, "data-bs-dismiss", "modal");
			builder.AddAttribute(394, "title", Globals.Langu.Term("btn.closeThisWindow"));
			builder.AddAttribute(395, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
			builder.AddContent(396, Globals.Langu.Term("btn.close"));
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Renders one navigation tile inside its own region, so the inner sequence numbers 0 to 9 do
	/// not clash with the caller's. The route and the two term keys are captured per call, so each
	/// tile's click and hover use their own values. The term keys are resolved through
	/// Globals.Langu at render time.
	/// </summary>
	private void RenderMenuOption(RenderTreeBuilder builder, int region, string columnClass, string route, string hoverTerm, string image, string labelTerm)
	{
		builder.OpenRegion(region);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", columnClass);
		builder.OpenElement(2, "a");
		builder.AddAttribute(3, "role", "button");
		// The lambda captures this call's route parameter, so clicking a tile navigates only to
		// that tile's section.
		builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(route)));
		builder.AddAttribute(5, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(hoverTerm))));
		builder.AddMarkupContent(6, $"<img src=\"images/{image}\" class=\"w-100\" alt=\"image\">");
		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "menu-option");
		builder.AddContent(9, Globals.Langu.Term(labelTerm));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}
}
