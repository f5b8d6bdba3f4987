/*
 * A Blazor page that finds hashtags for a keyword. The keyword is either typed by the user or
 * taken from the route. A normal search stores the keyword in the database history, fetches
 * suggested hashtags and the hashtags of MaxResult videos through API.YouTuber, and places them in
 * fields that BuildRenderTree reads through the Show flags. The AI path instead asks
 * Globals.aiBrain and parses its free-text reply into '#'-prefixed tags. Each search entry point
 * first checks Globals._internetConnectivityService, and the free variant (Globals.ProdCode equal
 * to lowercased TRJFREE) is routed to an upgrade popup at several points. Each result tag has a
 * context menu, opened through JavaScript interop, for copying, AI lookup, searching again or
 * saving into a hashtag group.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Diagnostics.Contracts;
using static ElvaLix.API.YouTuber;

namespace ElvaLix.Views.Pages;

/// <summary>
/// The second route binds its last segment to Hashtag, and OnInitializedAsync uses it to start a
/// search straight away; the bare route only restores earlier results and history.
/// </summary>
[Route("/hashtagfinder")]
[Route("/hashtagfinder/{hashtag}")]
public class HashtagFinder : ComponentBase
{
    private Components.Optimize optimize;
    /// <summary>
    /// These flags decide which sections BuildRenderTree emits: history, the suggested and video
    /// sections, the AI section, the AI modal, and the loading overlay.
    /// </summary>
    private bool HasHashtagsSearchEarlier = false,
        ShowHashtags = false,
        ShowAiHashtags = false,
        ShowModalKeywords = false,
        ShowLoading = false;

		/// <summary>
		/// Filled from the {hashtag} route segment; on the bare route it is left unset and
		/// therefore null.
		/// </summary>
		[Parameter]
		public string Hashtag { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // With a route keyword the search runs during initialization. FindHashtags still applies
        // its connectivity and free-variant checks, so a blocked search leaves the page without
        // results.
        if (!string.IsNullOrEmpty(Hashtag))
        {
            SearchedHashtag = Hashtag;
            await FindHashtags();
        }
        else
        {
            // Restores the last results kept in the static lists on API.YouTuber, so a bare route
            // shows them again after navigating away, when either list holds an entry.
            if (API.YouTuber.FoundHashtag.Count > 0 || API.YouTuber.FoundVdoHashtag.Count > 0)
            {
                ListHashtags = API.YouTuber.FoundHashtag;
                ListVdoHashtags = API.YouTuber.FoundVdoHashtag;
                HasHashtagsSearchEarlier = false;
                ShowHashtags = true;
            }
        }
        // GetLastHashtags runs after both branches, so the HasHashtagsSearchEarlier value it sets
        // replaces the one set above. Loading history after the search lets it include the keyword
        // the search has just stored.
        ListHashtag = GetLastHashtags();
        ListHashtagGroups = GetHashtagGroups();
        base.OnInitialized();
    }
    /// <summary>
    /// Maps stored history rows to DisplayHashtag items (ID and text) and sets
    /// HasHashtagsSearchEarlier to whether any rows exist. With no rows it returns null, not an
    /// empty list. RenderSearchHistory only iterates ListHashtag while that flag is true, which
    /// keeps the null out of its loop. _hashtags keeps the raw rows.
    /// </summary>
    private List<DisplayHashtag> GetLastHashtags()
    {
        _hashtags = Db.LastHashtagMgr.Get();
        if (_hashtags.Count >= 1)
        {
            HasHashtagsSearchEarlier = true;
            List<DisplayHashtag> hashtagList = new List<DisplayHashtag>();
            foreach (var hashTag in _hashtags)
            {
                DisplayHashtag displayHashtag = new DisplayHashtag();
                displayHashtag.Id = hashTag.ID;
                displayHashtag.Tag = hashTag.Hashtag;
                hashtagList.Add(displayHashtag);
            }
            return hashtagList;
        }
        HasHashtagsSearchEarlier = false;
        return null;
    }
    /// <summary>
    /// Removes the entry from the shown list and deletes its row by Id, so the page and the
    /// database agree without reloading history.
    /// </summary>
    private void RemoveKeywordFromHistory(DisplayHashtag displayHashtag)
    {
        ShowLoading = true;
        ListHashtag.Remove(displayHashtag);
        Db.LastHashtagMgr.Delete(displayHashtag.Id);
        ShowLoading = false;
        StateHasChanged();
    }
    private void HandleSelectionChange(ChangeEventArgs eventArgs)
    {
        // Runs on onchange, after the oninput binder on the same select has written MaxResult.
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            // On the free variant, picking 10, 15, 20, 30, 40 or 50 resets the count to 5 and opens
            // the upgrade popup.
            if (eventArgs.Value.ToString() == "10" || eventArgs.Value.ToString() == "15" || eventArgs.Value.ToString() == "20" || eventArgs.Value.ToString() == "30" || eventArgs.Value.ToString() == "40" || eventArgs.Value.ToString() == "50")
            {
                // 5 is the only count the free variant keeps. It matches the option that
                // RenderSearchForm marks as selected.
                MaxResult = 5;
                StateHasChanged();
                AppStateService.TogglePopup();
            }
        }
    }
    /// <summary>
    /// Checks run in this order: connectivity, a non-empty Globals.UserEmail, a non-empty keyword,
    /// then the free variant, which is always sent to the popup. A request that passes records the
    /// trimmed keyword in history, fills ListAIHashtags from FindWithAI and reveals the AI section.
    /// The suggested and video sections are left as they were.
    /// </summary>
    private async Task FindHashtagsAI()
    {
        if (Globals._internetConnectivityService.IsConnected == false)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
            return;
        }

        if (!string.IsNullOrEmpty(SearchedHashtag))
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            // The flag is raised before the await. ComponentBase renders when an event handler
            // yields, so the spinner shows while the AI request is pending.
            ShowLoading = true;
            VelrevanModels.LastHashtagModel.LastHashtag lastHashtag = new VelrevanModels.LastHashtagModel.LastHashtag()
            {
                Hashtag = SearchedHashtag.Trim()
            };
            // History gets the trimmed keyword, while FindWithAI receives SearchedHashtag
            // untrimmed.
            Db.LastHashtagMgr.Add(lastHashtag);
            ListAIHashtags = await FindWithAI(SearchedHashtag);
            // Clearing this flag stops the history section from being drawn along with the AI
            // results.
            HasHashtagsSearchEarlier = false;
            ShowLoading = false;
            ShowAiHashtags = true;
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.enterKeywordToFindHashtags"), "warning");
        }
    }
    /// <summary>
    /// Turns the AI's free-text reply into a list of tags, adding '#' to each one that lacks it. A
    /// reply that contains a comma is split on commas. Otherwise it is split on spaces with empty
    /// pieces dropped, so 'cats #dogs' gives '#cats' and '#dogs'.
    /// </summary>
    private async Task<List<string>> FindWithAI(string keyword)
    {
        List<string> hashtags = new List<string>();
        var rawText = await Globals.aiBrain.AskAI(Classes.AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);

        // Split by comma and trim whitespace
        // Drops any lead-in ending at the first colon. For example, "Here are some: cats, dogs."
        // becomes " cats, dogs." before the cleanup below.
        if (rawText.Contains(":"))
            rawText = rawText.Substring(rawText.IndexOf(":") + 1);
        // Removes list dashes and every period, including periods inside a word. So ' cats, dogs.'
        // becomes ' cats, dogs', and '- cats' becomes 'cats'.
        rawText = rawText.Replace("- ", "").Replace(".", "");
        if (rawText.Contains(","))
        {
            // Comma pieces keep their inner spaces and any empty pieces. Continuing the example, '
            // cats' and ' dogs' trim to '#cats' and '#dogs'. 'big cats' becomes '#big cats', and
            // an empty piece left by a trailing comma becomes a lone '#'.
            var parts = rawText.Split(',');
            foreach (var part in parts)
            {
                string hashtag = part.Trim();
                if(!hashtag.StartsWith("#"))
                    hashtag = "#" + hashtag;
                hashtags.Add(hashtag);
            }
        }
        else
        {
            var parts = rawText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                string hashtag = part.Trim();
                if (!hashtag.StartsWith("#"))
                    hashtag = "#" + hashtag;
                hashtags.Add(hashtag);
            }
        }
        return hashtags;
    }
    /// <summary>
    /// The main search, used by the Go button, by route initialization and by FindHashtag. On the
    /// free variant, Globals.IsFeatureAllowed decides whether this search may go ahead; other
    /// variants skip that check. The keyword passed through Globals.RemoveSpaces is written back to
    /// SearchedHashtag, so the input box shows the changed value after the next render, and the
    /// emptiness check runs on that value.
    /// </summary>
    private async Task FindHashtags()
    {
        if (Globals._internetConnectivityService.IsConnected == false)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        else
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool isFeatureAllowed = await Globals.IsFeatureAllowed("FindHashtags");
                    
                if (!isFeatureAllowed)
                {
                    AppStateService.TogglePopup();
                    return;
                }
            }

            SearchedHashtag = Globals.RemoveSpaces(SearchedHashtag);

            if (!string.IsNullOrEmpty(SearchedHashtag))
            {
                // ShowLoading is raised before the awaited fetch so the overlay renders while the
                // API.YouTuber calls run. ShowHashtags only turns true after the fetch completes,
                // so the result sections never draw half-filled lists.
                ShowLoading = true;
                await SearchHashtag(SearchedHashtag);
                HasHashtagsSearchEarlier = false;
                ShowLoading = false;
                ShowHashtags = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.fieldCantBeEmpty"), Globals.Langu.Term("alert.enterKeywordToFindHashtags"), "warning");
            }
        }
    }
    /// <summary>
    /// The context-menu search: it copies the clicked tag into SearchedHashtag and reuses
    /// FindHashtags, so the tag also shows in the input box. A null tag does nothing. Connectivity
    /// is checked here and again inside FindHashtags.
    /// </summary>
    private async Task FindHashtag(string hashtag)
    {
        if (Globals._internetConnectivityService.IsConnected == false)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        else
        {
            if (hashtag != null)
            {
                SearchedHashtag = hashtag;
                await FindHashtags();
            }
        }
    }
    /// <summary>
    /// Empties the suggested and video lists in place and hides every result section, then reloads
    /// history from the database. That reload sets HasHashtagsSearchEarlier from whether any rows
    /// exist, replacing the true set just before. ListAIHashtags keeps its items but stays hidden
    /// because ShowAiHashtags is false.
    /// </summary>
    private void ClearResult()
    {
        ShowLoading = true;
        ShowHashtags = false;
        ShowAiHashtags = false;
        ListHashtags.Clear();
        ListVdoHashtags.Clear();
        HasHashtagsSearchEarlier = true;
        ListHashtag = GetLastHashtags();
        ShowLoading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Stores the trimmed keyword in history before any fetch. It then fills ListHashtags from
    /// GetSuggestedHashTags and ListVdoHashtags from the hashtags of each video returned for the
    /// keyword. The suggestion call uses a parameterless YouTuber, while the video calls use one
    /// built from the proxy, language and region globals. When it completes it always returns true.
    /// </summary>
    private async Task<bool> SearchHashtag(string keyword)
    {
		VelrevanModels.LastHashtagModel.LastHashtag lastHashtag = new VelrevanModels.LastHashtagModel.LastHashtag()
		{
			Hashtag = keyword.Trim()
		};
		Db.LastHashtagMgr.Add(lastHashtag);

		API.YouTuber youtube = new API.YouTuber();
        // Suggestions are requested for SearchedHashtag, which FindHashtags has set to the same
        // value it passes as keyword.
        ListHashtags = await youtube.GetSuggestedHashTags(SearchedHashtag);
        // Placing the list in the static FoundHashtag is what lets OnInitializedAsync show it
        // again on a later bare-route visit.
        API.YouTuber.FoundHashtag = ListHashtags;
        int maxResult = MaxResult;
        API.YouTuber youtuber = new API.YouTuber(Globals.UseProxies, Globals.ProxyAddress, Globals.Lang, Globals.Region);
        // maxResult comes from the select.
        var list = await youtuber.GetVideosForKeyword(keyword, maxResult);
        // Each search collects into a new list, which the static FoundVdoHashtag shares.
        ListVdoHashtags = API.YouTuber.FoundVdoHashtag = new List<string>();
        foreach (var item in list)
        {
            // Tags are appended in video order, and tags repeated across videos are kept. For
            // example, 5 videos with 3 tags each leave 15 entries in ListVdoHashtags.
            var videoTags = youtuber.GetVideoHashTags(item.SearchPhrase);

            foreach (var vdoHashtag in videoTags)
            {
                ListVdoHashtags.Add(vdoHashtag);
            }
        }
        return true;
    }
    /// <summary>
    /// Clicking a history entry only fills the input box; the search runs when Go is pressed.
    /// </summary>
    private void SelectKeyword(string keyword)
    {
        SearchedHashtag = keyword;
        StateHasChanged();
    }
    /// <summary>
    /// A context-menu action that asks the AI for tags similar to one result and shows them in the
    /// modal, not in the AI section. Checks run as connectivity, then the free variant (always the
    /// popup), then Globals.UserEmail. The menu is closed before the AI call. An empty tag leaves
    /// the modal closed, but the loading flag is still reset and the page re-rendered.
    /// </summary>
    private async Task SearchHashtagWithAI(string hashtag, string contextMenuId)
    {
        if (Globals._internetConnectivityService.IsConnected == false)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            AppStateService.TogglePopup();
            return;
        }
        if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
            return;
        }

        ShowLoading = true;
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        if (!string.IsNullOrEmpty(hashtag))
        {
            KeywordsAI = await FindWithAI(hashtag);
            ShowModalKeywords = true;
        }
        ShowLoading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Loads the hashtag groups as DisplayHashtagGroup items for the add-to-group submenu. Both
    /// paths return the same list, which is empty when there are no groups, so RenderContextMenu
    /// can read Count directly.
    /// </summary>
    private List<DisplayHashtagGroup> GetHashtagGroups()
    {
        List<DisplayHashtagGroup> displayHashtagGroups = new List<DisplayHashtagGroup>();
        _groupHashtag = Db.GroupHashTagMgr.GetList();
        if (_groupHashtag.Count >= 1)
        {
            foreach (var hashtagGroup in _groupHashtag)
            {
                DisplayHashtagGroup displayHashtagGroup = new DisplayHashtagGroup();
                displayHashtagGroup.Id = hashtagGroup.ID;
                displayHashtagGroup.GroupName = hashtagGroup.GroupName;
                displayHashtagGroups.Add(displayHashtagGroup);
            }
            return displayHashtagGroups;
        }
        return displayHashtagGroups;
    }
    /// <summary>
    /// Passes the element id and the pointer's client coordinates to the browser function
    /// showContextMenu. The id is the one RenderHashtagSection built from its prefix and the tag.
    /// </summary>
    private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    /// <summary>
    /// Same as ShowContextMenu but calls showModalContextMenu, for tags listed inside the keywords
    /// modal.
    /// </summary>
    private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    /// <summary>
    /// Copies the tag, shows a success toast and then closes the menu. Each interop call is awaited
    /// in turn.
    /// </summary>
    private async Task CopyToClipboard(string text, string contextMenuId)
    {
        await JS.InvokeVoidAsync("copyToClipboard", text);
        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
    }
    /// <summary>
    /// Saves the tag as a favourite in the chosen group unless ValidateHashtag finds it there
    /// already. The duplicate path returns without closing the context menu, while an empty tag
    /// only closes it.
    /// </summary>
    private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
    {
        if (!string.IsNullOrEmpty(hashtag))
        {
            if (!ValidateHashtag(groupId, hashtag))
            {
                return;
            }
            VelrevanModels.FavHashTagModel.FavHashTag favHashTag = new VelrevanModels.FavHashTagModel.FavHashTag()
            {
                HashTag = hashtag,
                GroupID = groupId
            };
            Db.FavHashTagMgr.Add(favHashTag);
            StateHasChanged();
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.hashtagSuccessfullyAdded"), hashtag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
        else
        {
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
    }
    /// <summary>
    /// Compares trimmed, lower-cased text with each tag already in the group, so '#Cats ' matches
    /// '#cats'. On a match it starts a warning toast without awaiting it and returns false.
    /// </summary>
    public bool ValidateHashtag(int groupId, string hashtag)
    {
        var fetchHashtagList = Db.FavHashTagMgr.GetList(groupId);
        foreach (var tag in fetchHashtagList)
        {
            if (tag.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.hashtagAlreadyExists"), "warning");
                return false;
            }
        }
        return true;
    }
    private void RefreshComponents()
    {
        AppStateService.NotifyStateChanged();
    }
    private async Task ToggleSidebar()
    {
        await JS.InvokeVoidAsync("toggleSidebar");
    }
    /// <summary>
    /// Puts a tag from the modal into the search box and closes the modal. An empty tag leaves the
    /// modal open.
    /// </summary>
    private void Right_Clicked(string keyword)
    {
        if (!string.IsNullOrEmpty(keyword))
        {
            SearchedHashtag = keyword;
            CloseModal();
        }
    }
    /// <summary>
    /// Clears KeywordsAI in place as well as hiding the modal, so reopening it shows only the next
    /// AI result.
    /// </summary>
    private void CloseModal()
    {
        ShowModalKeywords = false;
        KeywordsAI.Clear();
        StateHasChanged();
    }
    /// <summary>
    /// Sends every AI-suggested tag in the modal to OptimizeDataBindService in one call.
    /// </summary>
    private void AddAllKeywords()
    {
        OptimizeDataBindService.AppendTags(KeywordsAI);
    }
    private void BtnAddKeyword(string keyword)
    {
        OptimizeDataBindService.AppendTag(keyword);
    }
    /// <summary>
    /// Left clicks on tags in the result sections and in the modal come here, so they go to
    /// AppendHashTag, not AppendTag.
    /// </summary>
    private void BtnAddHashtag(string hashtag)
    {
        OptimizeDataBindService.AppendHashTag(hashtag);
    }
    /// <summary>
    /// Passes the localized hint for the hovered control to AppStateService.NotifyHoverChanged.
    /// Every onmouseover in the render tree calls this.
    /// </summary>
    private void HandleMouseOver(string hoverText)
    {
        AppStateService.NotifyHoverChanged(hoverText);
    }

    /// <summary>
    /// Builds the page by hand: a header with the sidebar toggle and title, then the main
    /// container. Sequence numbers are fixed per source position so Blazor's diffing can match
    /// frames between renders. Each helper is wrapped in OpenRegion/CloseRegion, so its own
    /// numbering, which restarts at 0, cannot clash with this method's.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "main-header");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
        builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
        builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
        builder.CloseElement();
        builder.AddMarkupContent(9, "<img src=\"images/hashtag-fider1.png\" width=\"40\" alt=\"image\">");
        builder.OpenElement(10, "div");
        builder.OpenElement(11, "h4");
        builder.AddAttribute(12, "class", "mb-0");
        builder.AddContent(13, Globals.Langu.Term("hashtag.hashtagFinder"));
        builder.CloseElement();
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "sub-title");
        builder.AddContent(16, Globals.Langu.Term("hashtag.hashtagHeading"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "container-fluid position-relative");
        // The overlay is the first child of the container whenever ShowLoading is true at render
        // time.
        if (ShowLoading)
        {
            builder.AddMarkupContent(19, "<div class=\"overlay-loading\" scroll=\"no\"><div class=\"spinner\"></div></div>");
        }
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "row d-flex flex-row-1 mt-0");
        builder.AddAttribute(22, "id", "main-area");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "row main-con-row");

        builder.OpenRegion(25);
        RenderSearchForm(builder);
        builder.CloseRegion();

        // Sections render in a fixed order: form, history, suggested and video tags, AI tags, then
        // the modal. Their flags are independent, so several can show at once.
        if (HasHashtagsSearchEarlier)
        {
            builder.OpenRegion(26);
            RenderSearchHistory(builder);
            builder.CloseRegion();
        }
        if (ShowHashtags)
        {
            builder.OpenRegion(27);
            // The suggested and video sections share one helper. Their different menu prefixes
            // keep context-menu ids apart when the same tag appears in both lists.
            RenderHashtagSection(builder, "hashtag.suggestedHashtags", ListHashtags, "hashtagsmenu-", "hashtag.NoSuggestedHashtagFound");
            builder.CloseRegion();
            builder.OpenRegion(28);
            RenderHashtagSection(builder, "hashtag.hashtagsUsedinVideos", ListVdoHashtags, "vdohashtagsmenu-", "hashtag.noVideoHashtagsFound");
            builder.CloseRegion();
        }
        if (ShowAiHashtags)
        {
            builder.OpenRegion(29);
            RenderHashtagSection(builder, "hashtag.aiHashtag", ListAIHashtags, "aihashtagsmenu-", "hashtag.noAiHashtagsGenerated");
            builder.CloseRegion();
        }
        if (ShowModalKeywords)
        {
            builder.OpenRegion(30);
            RenderKeywordsModal(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the keyword input, the video-count select and the Go and Clear buttons. The input
    /// uses a hand-written two-way binding: value is formatted from SearchedHashtag and onchange
    /// writes it back. The field therefore updates when it loses focus or Enter is pressed, not on
    /// each keystroke.
    /// </summary>
    private void RenderSearchForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "py-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "left-content-sec py-3 px-3");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-lg-flex align-items-center  mb-3 ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "label-sec-large");
        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "for", "type-keyword");
        builder.AddAttribute(12, "class", "text-white text-nowrap options-title");
        builder.AddContent(13, Globals.Langu.Term("hashtag.typeRelatedHashtag"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "text-area-sec d-flex align-items-center gap-2");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "placeholder", Globals.Langu.Term("hashtag.enterTheHashtag"));
        builder.AddAttribute(18, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.enterTheHashtag"))));
        builder.AddAttribute(19, "type", "text");
        builder.AddAttribute(20, "class", "form-control");
        builder.AddAttribute(21, "id", "type-keyword");
        builder.AddAttribute(22, "autocomplete", "off");
        builder.AddAttribute(23, "value", BindConverter.FormatValue(SearchedHashtag));
        builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, new Action<string>(value => SearchedHashtag = value), SearchedHashtag));
        // This tells the renderer that the event updates the value attribute, so the element's
        // value stays in step with the bound field. The select below uses the same pairing for
        // MaxResult.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(25, "img");
        builder.AddAttribute(26, "src", "images/ailogo.png");
        builder.AddAttribute(27, "width", "40");
        builder.AddAttribute(28, "alt", "image");
        builder.AddAttribute(29, "class", "curser-pointer");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FindHashtagsAI));
        builder.AddAttribute(31, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.getHashtagsFromAI"))));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "d-lg-flex align-items-center mb-3");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "label-sec-large");
        builder.OpenElement(36, "label");
        builder.AddAttribute(37, "for", "no-video");
        builder.AddAttribute(38, "class", "text-white text-nowrap options-title");
        builder.AddContent(39, Globals.Langu.Term("hashtag.noOfVideoToAnalyze"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "text-area-sec");
        builder.OpenElement(42, "select");
        builder.AddAttribute(43, "name", "txtNoVideo");
        builder.AddAttribute(44, "class", "form-select");
        builder.AddAttribute(45, "id", "no-video");
        builder.AddAttribute(46, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleSelectionChange));
        builder.AddAttribute(47, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.selectNumberofVideos"))));
        builder.AddAttribute(48, "value", BindConverter.FormatValue(MaxResult));
        builder.AddAttribute(49, "oninput", EventCallback.Factory.CreateBinder(this, new Action<int>(value => MaxResult = value), MaxResult));
        builder.SetUpdatesAttributeName("value");
        // Value is what the binder parses into MaxResult, and Text is what the user sees.
        var videoOptions = new (string Value, string Text, bool Selected)[]
        {
            ("5", "5", true),
            ("10", "10", false),
            ("15", "15", false),
            ("20", "20", false),
            ("30", "30", false),
            ("40", "40", false),
            ("50", "50", false)
        };
        foreach (var option in videoOptions)
        {
            builder.OpenElement(50, "option");
            builder.AddAttribute(51, "value", option.Value);
            // Only the first option carries the selected attribute, which matches MaxResult's
            // starting value of 5.
            if (option.Selected)
            {
                builder.AddAttribute(52, "selected");
            }
            builder.AddContent(53, option.Text);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "d-lg-flex align-items-center   mb-3");
        builder.AddMarkupContent(56, "<div class=\"label-sec-large d-lg-block d-none\"><label for=\"no-video\" class=\"text-white text-nowrap\"></label></div>");
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "d-flex gap-3");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "text-lg-start text-center");
        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "class", "btn btn-custom");
        builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FindHashtags));
        builder.AddAttribute(64, "title", Globals.Langu.Term("btn.findHashtags"));
        builder.AddAttribute(65, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.clickToGetHashtag"))));
        builder.AddContent(66, Globals.Langu.Term("btn.go"));
        builder.CloseElement();
        builder.CloseElement();
        // Clear appears only when a result section is showing and the suggested or video list
        // holds at least one tag; null lists count as empty. An AI-only result with both of those
        // lists empty shows no Clear button.
        if ((ShowHashtags || ShowAiHashtags) && ((ListHashtags?.Count ?? 0) > 0 || (ListVdoHashtags?.Count ?? 0) > 0))
        {
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "text-lg-start text-center");
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "class", "btn btn-custom-clear");
            builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearResult));
            builder.AddAttribute(72, "title", Globals.Langu.Term("btn.clearResult"));
            builder.AddAttribute(73, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.clickToClearResult"))));
            builder.AddContent(74, Globals.Langu.Term("btn.clearResult"));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists the history entries in ListHashtag. Clicking an entry puts it into the input, and
    /// clicking its delete icon removes it.
    /// </summary>
    private void RenderSearchHistory(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "bottom-content-sec mt-3 mb-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "heading-sec");
        builder.OpenElement(6, "h5");
        builder.AddAttribute(7, "class", "text-white mb-0");
        builder.AddContent(8, Globals.Langu.Term("hashtag.hashtagsSearchedEarlier"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "col-md-12");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "keyword-serach-sec p-3 flex-wrap");
        foreach (var tag in ListHashtag)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "keyword-serach-item");
            builder.AddAttribute(17, "role", "button");
            // foreach declares a fresh tag for each pass, so each item's lambdas act on that item
            // and not on the last one.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectKeyword(tag.Tag)));
            builder.AddAttribute(19, "title", Globals.Langu.Term("btn.clickToSelectThisHashtag"));
            builder.OpenElement(20, "span");
            builder.AddContent(21, tag.Tag);
            builder.CloseElement();
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "delete-sec");
            builder.OpenElement(24, "img");
            builder.AddAttribute(25, "src", "images/delete-icon.png");
            builder.AddAttribute(26, "width", "20");
            builder.AddAttribute(27, "role", "button");
            builder.AddAttribute(28, "alt", "image");
            // Stopping propagation keeps the delete click from reaching the parent item's onclick,
            // which would otherwise also put the tag into the input box.
            builder.AddEventStopPropagationAttribute(29, "onclick", true);
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveKeywordFromHistory(tag)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one titled block of tags from a list, with headingKey and notFoundKey looked up
    /// through Globals.Langu. A null or empty list shows the not-found strip instead. Each tag gets
    /// a context menu whose id is menuPrefix plus the tag, for example 'vdohashtagsmenu-#cats'. A
    /// left click appends the tag and a right click opens the menu.
    /// </summary>
    private void RenderHashtagSection(RenderTreeBuilder builder, string headingKey, List<string> hashtags, string menuPrefix, string notFoundKey)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "bottom-content-sec mt-3 mb-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "heading-sec");
        builder.OpenElement(6, "h5");
        builder.AddAttribute(7, "class", "text-white mb-0");
        builder.AddContent(8, Globals.Langu.Term(headingKey));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "col-md-12");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "keyword-serach-sec p-3 flex-wrap");
        if (hashtags != null && hashtags.Count >= 1)
        {
            foreach (var hashtag in hashtags)
            {
                string menuId = menuPrefix + hashtag;
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "keyword-serach-item px-4 curser-pointer");
                builder.AddAttribute(17, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowContextMenu(e, menuId)));
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnAddHashtag(hashtag)));
                builder.AddAttribute(19, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("hashtag.leftAndRightClickOnHashtag"))));
                builder.OpenElement(20, "span");
                builder.AddContent(21, hashtag);
                builder.CloseElement();
                builder.AddMarkupContent(22, "<span class=\"delete-sec\"></span>");
                builder.CloseElement();
                // The menu is rendered right after its tag inside a region, so RenderContextMenu's
                // numbering stays separate from this loop's.
                builder.OpenRegion(23);
                RenderContextMenu(builder, hashtag, menuId);
                builder.CloseRegion();
            }
        }
        else
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "not-found-strip");
            builder.OpenElement(26, "h5");
            builder.AddAttribute(27, "class", "not-found-text text-white mb-0");
            builder.AddContent(28, Globals.Langu.Term(notFoundKey));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds a hidden menu list with four entries: copy, similar tags by AI, search, and add to
    /// group. Every entry closes over the same tag and menuId. The add-to-group submenu has one
    /// entry per item in ListHashtagGroups and stays empty when there are no groups.
    /// </summary>
    private void RenderContextMenu(RenderTreeBuilder builder, string hashtag, string menuId)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "id", menuId);
        builder.AddAttribute(2, "class", "contextmenu-ul");

        builder.OpenElement(3, "li");
        builder.OpenElement(4, "a");
        builder.AddAttribute(5, "class", "text-decoration-none text-white");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(hashtag, menuId)));
        builder.AddMarkupContent(7, "<img src=\"images/copyclipboard.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(8, Globals.Langu.Term("context.copyClipboard"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "li");
        builder.OpenElement(10, "a");
        builder.AddAttribute(11, "class", "text-decoration-none text-white");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchHashtagWithAI(hashtag, menuId)));
        builder.AddMarkupContent(13, "<img src=\"images/analyze1.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(14, Globals.Langu.Term("context.getSimilarHashtagAI"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "li");
        builder.OpenElement(16, "a");
        builder.AddAttribute(17, "class", "text-decoration-none text-white");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FindHashtag(hashtag)));
        builder.AddMarkupContent(19, "<img src=\"images/analyze1.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(20, Globals.Langu.Term("context.searchHashtag"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "li");
        builder.AddAttribute(22, "class", "position-relative");
        builder.OpenElement(23, "a");
        builder.AddAttribute(24, "class", "text-decoration-none text-white");
        builder.AddMarkupContent(25, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(26, Globals.Langu.Term("context.addGroup"));
        builder.CloseElement();
        builder.OpenElement(27, "ul");
        builder.AddAttribute(28, "class", "contextmenu-ul-sub");
        if (ListHashtagGroups.Count > 0)
        {
            foreach (var group in ListHashtagGroups)
            {
                builder.OpenElement(29, "li");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddToHashtagGroup(group.Id, hashtag, menuId)));
                builder.OpenElement(31, "a");
                builder.AddAttribute(32, "class", "text-decoration-none text-white");
                builder.AddMarkupContent(33, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\"> ");
                builder.AddContent(34, group.GroupName);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws the AI keywords modal as markup that is visible whenever it is rendered (the show
    /// class and inline display: block), so its visibility follows ShowModalKeywords. Both close
    /// buttons call CloseModal. Each suggested tag gets the same context menu as the result tags,
    /// with ids built from 'hashtagsmenu-' and the tag.
    /// </summary>
    private void RenderKeywordsModal(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal fade show");
        builder.AddAttribute(2, "id", "customModal");
        builder.AddAttribute(3, "tabindex", "-1");
        builder.AddAttribute(4, "aria-labelledby", "customModalLabel");
        builder.AddAttribute(5, "aria-modal", "true");
        builder.AddAttribute(6, "role", "dialog");
        builder.AddAttribute(7, "style", "display: block;");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "modal-dialog modal-dialog-centered modal-dialog-scrollable modal-lg");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "modal-content");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-header");
        builder.OpenElement(14, "h1");
        builder.AddAttribute(15, "class", "modal-title fs-5");
        builder.AddAttribute(16, "id", "customModalLabel");
        builder.AddContent(17, Globals.Langu.Term("modal.aiSuggestedhashtags"));
        builder.CloseElement();
        builder.OpenElement(18, "button");
        builder.AddAttribute(19, "type", "button");
        builder.AddAttribute(20, "class", "btn btn-transparent");
        builder.AddAttribute(21, "data-bs-dismiss", "modal");
        builder.AddAttribute(22, "aria-label", "Close");
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
        builder.AddAttribute(24, "title", Globals.Langu.Term("btn.closeThePopup"));
        builder.AddMarkupContent(25, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "modal-body");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class");
        builder.AddContent(30, Globals.Langu.Term("modal.KeywordSuggestionsInstructionsForHashtag"));
        builder.CloseElement();
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
        if (KeywordsAI.Count > 0)
        {
            foreach (var keyword in KeywordsAI)
            {
                string menuId = "hashtagsmenu-" + keyword;
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "keyword-serach-item px-3 py-1 curser-pointer");
                builder.AddAttribute(35, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowModalContextMenu(e, menuId)));
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnAddHashtag(keyword)));
                builder.OpenElement(37, "span");
                builder.AddContent(38, keyword);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenRegion(39);
                RenderContextMenu(builder, keyword, menuId);
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "modal-footer");
        builder.OpenElement(42, "button");
        builder.AddAttribute(43, "type", "button");
        builder.AddAttribute(44, "class", "btn btn-secondary");
        builder.AddAttribute(45, "data-bs-dismiss", "modal");
        builder.AddAttribute(46, "title", Globals.Langu.Term("btn.closeThePopup"));
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
        builder.AddContent(48, Globals.Langu.Term("btn.close"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Services injected before initialization. OptimizeDataBindService receives tags chosen here,
    /// AppStateService drives popups and hover text, Db supplies the history, group and favourite
    /// managers, and JS runs the browser helpers.
    /// </summary>
    [Inject]
    private ElvaLix.Services.OptimizeDataBindService OptimizeDataBindService { get; set; }

    [Inject]
    private ElvaLix.Services.AppStateService AppStateService { get; set; }

    [Inject]
    private VelrevanModels.DBManager Db { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    #region Global Variable for HashtagFinder.razor
    /// <summary>
    /// Number of videos to analyze. It starts at 5 to match the preselected option, and the
    /// select's binder writes it.
    /// </summary>
    private int MaxResult = 5;
    /// <summary>
    /// Text of the input box. Every search reads it, and route initialization, history,
    /// context-menu and modal actions write it.
    /// </summary>
    private string SearchedHashtag = string.Empty;
    /// <summary>
    /// ListHashtags holds suggested tags, ListVdoHashtags tags taken from videos, ListAIHashtags
    /// the AI section's tags, and KeywordsAI the modal's tags.
    /// </summary>
    private List<string> ListHashtags = new List<string>();
    private List<string> ListVdoHashtags = new List<string>();
    private List<string> ListAIHashtags = new List<string>();
    private List<string> KeywordsAI = new List<string>();
    /// <summary>
    /// History entries shown by RenderSearchHistory; GetLastHashtags sets this to null when it
    /// finds no rows.
    /// </summary>
    private List<DisplayHashtag> ListHashtag = new List<DisplayHashtag>();
    private List<DisplayHashtagGroup> ListHashtagGroups = new List<DisplayHashtagGroup>();
    private List<VelrevanModels.GroupHashTagModel.GroupHashTag> _groupHashtag = new List<VelrevanModels.GroupHashTagModel.GroupHashTag>();
    private List<VelrevanModels.LastHashtagModel.LastHashtag> _hashtags = new List<VelrevanModels.LastHashtagModel.LastHashtag>();
    /// <summary>
    /// View item pairing a history row's database Id, which is used for deletion, with its text.
    /// </summary>
    public class DisplayHashtag
    {
        public int Id { get; set; }
        public string Tag { get; set; }
    }
    /// <summary>
    /// View item pairing a group's Id, which is passed to AddToHashtagGroup, with its name.
    /// </summary>
    public class DisplayHashtagGroup
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
    }
    #endregion
}
