/*
 * Code-behind for the tag finder page at /tagfinder: it takes a keyword, gathers suggested tags
 * plus the keywords of top videos or AI-generated tags, and keeps search history and tag groups in
 * the local database. A search runs FindTags then SearchTag, which records the keyword in history,
 * fetches suggestions, then fetches video keywords with a yt-dlp fallback. Results go into
 * YouTuber's static lists, so a later visit without a route tag shows them again. The AI paths
 * split an AI answer into tags through FindWithAI and are blocked for the free variant. The Show*
 * flags choose what the markup renders, while menus, clipboard and toasts go through JS interop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using ElvaLix.Views.Components;
using VelrevanModels;
using static VelrevanModels.FavTagModel;
using static VelrevanModels.GroupTagModel;
using static VelrevanModels.LastTagModel;

namespace ElvaLix.Views.Pages;

[Route("/tagfinder")]
[Route("/tagfinder/{tag}")]
public partial class TagFinder
{
    #region injections
    [Inject]
    private OptimizeDataBindService OptimizeDataBindService { get; set; }

    [Inject]
    private AppStateService AppStateService { get; set; }

    [Inject]
    private DBManager Db { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }
    #endregion

    #region properties
    /// <summary>
    /// Number of videos whose keywords are collected per search, bound to the result-count selector
    /// and forced back to 5 for the free variant by HandleSelectionChange.
    /// </summary>
    private int MaxResult = 5;
    private string SearchedKeyword = string.Empty;
    /// <summary>
    /// History rows shaped for display; GetLastTags sets this to null rather than an empty list
    /// when no history exists.
    /// </summary>
    private List<DisplayKeyword>? ListTag = new List<DisplayKeyword>();
    private List<string?> ListTags = new List<string?>();
    private List<string?> ListAITags = new List<string?>();
    private List<string?> ListVdoTags = new List<string?>();
    /// <summary>
    /// Raw history rows from the database, kept so GetLastTags can map them to DisplayKeyword.
    /// </summary>
    private List<LastTag?> _tags = new List<LastTag?>();
    private List<string?> KeywordsAI = new List<string?>();
    private List<DisplayTagGroup>? ListTagGroups = new List<DisplayTagGroup>();
    /// <summary>
    /// Raw tag group rows; the page renders ListTagGroups built from these.
    /// </summary>
    private List<GroupTag?> _groupTags = new List<GroupTag?>();

    /// <summary>
    /// Filled from the /tagfinder/{tag} route; when set, OnInitializedAsync searches for it at
    /// once.
    /// </summary>
    [Parameter]
    public string Tag { get; set; }

    ElvaLix.Views.Components.Optimize optimize;
    #endregion

    /// <summary>
    /// A tag in the route runs a search straight away. Otherwise, results kept in YouTuber's static
    /// lists from an earlier visit are shown again, when either list holds an entry.
    /// History and groups load last, so a search started from the route already shows up in the
    /// history.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!string.IsNullOrEmpty(Tag))
        {
            SearchedKeyword = Tag;
            await FindTags();
        }
        else if (YouTuber.FoundTags.Count > 0 || YouTuber.FoundVdoTags.Count > 0)
        {
            ListTags = YouTuber.FoundTags;
            ListVdoTags = YouTuber.FoundVdoTags;
            HasKeywordSearchEarlier = false;
            ShowTags = true;
        }
        ListTag = GetLastTags();
        ListTagGroups = GetTagGroups();
    }

    /// <summary>
    /// Display copy of a history row, keeping the database ID so RemoveKeywordFromHistory can
    /// delete the matching row.
    /// </summary>
    public class DisplayKeyword
    {
        public int Id { get; set; }
        public string Tag { get; set; }
    }

    public class DisplayTagGroup
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
    }

    private bool HasKeywordSearchEarlier = false;
    /// <summary>
    /// Reloads history from the database on each call and sets HasKeywordSearchEarlier to match, so
    /// the history panel is shown only when at least one row exists.
    /// </summary>
    private List<DisplayKeyword>? GetLastTags()
    {
        _tags = Db.LastTagMgr.Get();
        if (_tags.Count >= 1)
        {
            HasKeywordSearchEarlier = true;
            List<DisplayKeyword> lst = new List<DisplayKeyword>();
            foreach (var tag in _tags)
            {
                DisplayKeyword displayKeyword = new DisplayKeyword();
                displayKeyword.Id = tag.ID;
                displayKeyword.Tag = tag.Tag;
                lst.Add(displayKeyword);
            }
            return lst;
        }
        HasKeywordSearchEarlier = false;
        return null;
    }

    /// <summary>
    /// Removes the entry from the shown list and from the database by its ID, so the change shows
    /// at once without a reload.
    /// </summary>
    private void RemoveKeywordFromHistory(DisplayKeyword displayKeyword)
    {
        ShowLoading = true;
        ListTag.Remove(displayKeyword);
        Db.LastTagMgr.Delete(displayKeyword.Id);
        ShowLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Asks the AI for tags related to the typed keyword, after checking connectivity, the product
    /// variant and that a user email is set.
    /// </summary>
    private async Task FindTagsAI()
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            AppStateService.TogglePopup();
            return;
        }
        else
        {
            //check if user is logged in
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            if (!string.IsNullOrEmpty(SearchedKeyword))
            {
                ShowLoading = true;
                LastTag lastTag = new LastTag();
                lastTag.Tag = SearchedKeyword.Trim();
                // History is written before the AI call, so the keyword stays in history even when
                // the request fails.
                Db.LastTagMgr.Add(lastTag);
                try
                {
                    ListAITags = await FindWithAI(SearchedKeyword);
                }
                catch (Exception)
                {
                    // A failed AI request clears the overlay and shows a failure toast.
                    ShowLoading = false;
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                    return;
                }

                HasKeywordSearchEarlier = false;
                ShowLoading = false;
                ShowAiTags = true;
            }
            else
            {
                await JS.InvokeVoidAsync("addToast",
                    Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.enterKeyword"), "warning");
            }
        }
    }

    /// <summary>
    /// Turns the AI reply into a tag list, e.g. "Tags: - a, - b" becomes " - a, - b", then " a, b",
    /// then [" a", " b"]; entries are not trimmed and only text after the first ':' is kept.
    /// </summary>
    private async Task<List<string?>?> FindWithAI(string keyword)
    {
        var content = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keyword);

        // Remove the label that ends with ':'
        if (content.Contains(":"))
        {
            content = content.Substring(content.IndexOf(':') + 1);
        }
        // Drops list-bullet dashes that the reply may put before each tag.
        content = content.Replace("- ", "");

        var result = content.Split(',');
        return result.ToList();
    }


    /// <summary>
    /// Free users may only analyze 5 videos. Picking 10, 15, 20, 30, 40 or 50 resets MaxResult to
    /// 5 and opens the upgrade popup, while other variants keep their choice.
    /// </summary>
    private void HandleSelectionChange(ChangeEventArgs eventArgs)
    {
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            var selectedValue = eventArgs.Value.ToString();
            if (selectedValue == "10" || selectedValue == "15" || selectedValue == "20" || selectedValue == "30" || selectedValue == "40" || selectedValue == "50")
            {
                MaxResult = 5;
                StateHasChanged();
                AppStateService.TogglePopup();
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Main search entry for the button and the route; on the free variant it first asks
    /// Globals.IsFeatureAllowed whether the search is still permitted.
    /// </summary>
    private async Task FindTags()
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            bool isfeatureAllowed = await Globals.IsFeatureAllowed("FindTags");
            if (!isfeatureAllowed)
            {
                AppStateService.TogglePopup();
                return;
            }
        }
        if (!string.IsNullOrEmpty(SearchedKeyword))
        {
            try
            {
                ShowLoading = true;
                // SearchTag catches its own errors and shows them as a toast, so this block
                // usually reaches ShowTags = true even when part of the search failed.
                await SearchTag(SearchedKeyword);
                HasKeywordSearchEarlier = false;
                ShowLoading = false;
                ShowTags = true;
            }
            catch (Exception ex)
            {
                await JS.InvokeVoidAsync("addToast",
                "Failed", ex.Message, "warning");
            }
            // Re-renders explicitly because the method can be called from OnInitializedAsync as
            // well as from UI events.
            StateHasChanged();
        }
        else
        {
            await JS.InvokeVoidAsync("addToast",
                Globals.Langu.Term("alert.fieldCantBeEmpty"), Globals.Langu.Term("alert.enterKeywordToFindTags"), "warning");
        }
    }

    /// <summary>
    /// Used when a suggested tag is clicked: it copies the keyword into the search box and reruns
    /// the full search; a null keyword does nothing, while an empty one reaches the empty-field
    /// toast.
    /// </summary>
    private async Task FindTags(string keyword)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (keyword != null)
        {
            SearchedKeyword = keyword;
            await FindTags();
        }
    }

    /// <summary>
    /// Hides both result panels and empties the result lists. ListTags and ListVdoTags can be the
    /// same objects as YouTuber's static lists, so clearing them also stops OnInitializedAsync from
    /// restoring old results.
    /// </summary>
    private void ClearResult()
    {
        ShowLoading = true;
        ShowTags = false;
        ShowAiTags = false;
        ListTags.Clear();
        ListVdoTags.Clear();
        ShowLoading = false;
        HasKeywordSearchEarlier = true;
        // GetLastTags replaces the true set above with a value based on whether history rows
        // exist.
        ListTag = GetLastTags();
        StateHasChanged();
    }

    /// <summary>
    /// Runs the search steps in order: history entry, suggested tags, video lookup, then keywords
    /// per video. Any exception ends the remaining steps with a warning toast, and the method
    /// returns true in every case.
    /// </summary>
    private async Task<bool> SearchTag(string keyword)
    {
        try
        {
            LastTag lastTag = new LastTag();
            lastTag.Tag = keyword.Trim();
            Db.LastTagMgr.Add(lastTag);

            YouTuber youTuber = new YouTuber();
            // Get related tags
            ListTags = await youTuber.GetSuggestedTags(SearchedKeyword);
            YouTuber.FoundTags = ListTags;

            // Use YouTuber to get keywords
            int maxresults = MaxResult;
            // A second YouTuber, built with the proxy, language and region settings, is used for
            // the video lookup and the per-video keyword calls.
            youTuber = new YouTuber(Globals.UseProxies, Globals.ProxyAddress,
                Globals.Lang, Globals.Region);

            // Fetch video information for the given keyword
            var videos = await youTuber.GetVideosForKeyword(keyword, maxresults);
            // When the first lookup returns nothing, the user is warned and the yt-dlp based
            // lookup is tried with the same keyword and count.
            if (videos == null || videos.Count == 0)
            {
                await JS.InvokeVoidAsync("addToast",
                    Globals.Langu.Term("alert.pleaseWait"), Globals.Langu.Term("alert.findingVideoInformationUsingYtdl"), "warning");
                var ytdlpYoutuber = new YouTubeDLP();
                videos = await ytdlpYoutuber.GetVideosForKeyword(keyword, maxresults);
            }
            // Retrieve keywords for each video, into a new list that the static FoundVdoTags shares
            ListVdoTags = YouTuber.FoundVdoTags = new List<string?>();
            if (videos.Count > 0)
            {
                foreach (var video in videos)
                {
                    // Keywords from every video are appended in video order, and a tag found on
                    // several videos appears once per video.
                    List<string?> keywords = await youTuber.GetVideoKeywords(video.VideoID);

                    // Add keywords to the list
                    foreach (var kw in keywords)
                    {
                        ListVdoTags.Add(kw);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            await JS.InvokeVoidAsync("addToast",
                "Failed", ex.Message, "warning");
        }
        return true;
    }

    private void SelectKeyword(string keyword)
    {
        SearchedKeyword = keyword;
        StateHasChanged();
    }

    /// <summary>
    /// Context-menu action that closes the menu, asks the AI for tags related to the chosen tag,
    /// and shows them in the keywords modal; an empty tag only clears the loading state.
    /// </summary>
    private async Task SearchTagWithAI(string tag, string contextMenuId)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            AppStateService.TogglePopup();
            return;
        }
        else
        {
            //check if user is logged in
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            else
            {
                ShowLoading = true;
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

                if (!string.IsNullOrEmpty(tag))
                {
                    KeywordsAI = await FindWithAI(tag);
                    ShowModalKeywords = true;
                }
                ShowLoading = false;
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Unlike GetLastTags, this returns an empty list rather than null when no groups exist.
    /// </summary>
    private List<DisplayTagGroup> GetTagGroups()
    {
        var lst = new List<DisplayTagGroup>();
        _groupTags = Db.GroupTagMgr.GetList();
        if (_groupTags.Count >= 1)
        {
            foreach (var tagGroup in _groupTags)
            {
                DisplayTagGroup displayTagGroup = new DisplayTagGroup();
                displayTagGroup.Id = tagGroup.ID;
                displayTagGroup.GroupName = tagGroup.GroupName;
                lst.Add(displayTagGroup);
            }
            return lst;
        }
        return lst;
    }


    private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
    }

    private async Task CopyToClipboard(string text, string contextMenuId)
    {
        await JS.InvokeVoidAsync("copyToClipboard", text);
        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
    }

    /// <summary>
    /// Does not navigate by itself; it stores the tag route in the shared sidebar state and raises
    /// the app state notification.
    /// </summary>
    private void SearchHashtag(string tag)
    {
        if (!string.IsNullOrEmpty(tag))
        {
            Globals.ACTIVE_SIDEBAR_SECTION = "/tagfinder/" + tag;
            RefreshComponents();
        }
    }

    /// <summary>
    /// Saves the tag into the chosen group unless ValidateTag finds it there already; the context
    /// menu is closed in every case.
    /// </summary>
    private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
    {
        if (!string.IsNullOrEmpty(tag))
        {
            if (!ValidateTag(groupId, tag)) return;
            FavTag favTag = new FavTag();
            favTag.Tag = tag;
            favTag.GroupID = groupId;
            Db.FavTagMgr.Add(favTag);
            StateHasChanged();
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.tagSuccessfullyAdded"), tag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
        else
        {
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
    }

    /// <summary>
    /// Compares trimmed, lower-cased text, so "  Cats" matches a saved "cats" and a toast reports
    /// the duplicate.
    /// </summary>
    public bool ValidateTag(int groupId, string tag)
    {
        var tags = Db.FavTagMgr.GetList(groupId);
        foreach (var item in tags)
        {
            if (item.Tag.Trim().ToLower() == tag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                return false;
            }
        }
        return true;
    }

    private async Task ToggleSidebar()
    {
        await JS.InvokeVoidAsync("toggleSidebar");
    }

    private void RefreshComponents()
    {
        AppStateService.NotifyStateChanged();
    }


    /// <summary>
    /// Sends every AI keyword in the modal to the optimize data service in one call.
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
    /// Puts the chosen modal keyword into the search box and closes the modal, which also empties
    /// KeywordsAI.
    /// </summary>
    private void Right_Clicked(string keyword)
    {
        if (!string.IsNullOrEmpty(keyword))
        {
            SearchedKeyword = keyword;
            CloseModal();
        }
    }

    /// <summary>
    /// Rendering flags: ShowTags for suggested and video tags, ShowAiTags for the AI tag list,
    /// ShowModalKeywords for the context-menu AI modal, and ShowLoading for the busy overlay.
    /// </summary>
    private bool ShowTags = false;
    private bool ShowAiTags = false;
    private bool ShowModalKeywords = false;
    private bool ShowLoading = false;


    private void CloseModal()
    {
        ShowModalKeywords = false;
        KeywordsAI.Clear();
        StateHasChanged();
    }

    /// <summary>
    /// Forwards the hovered item's text to AppStateService, which passes it on to its listeners.
    /// </summary>
    private void HandleMouseOver(string hoverText)
    {
        AppStateService.NotifyHoverChanged(hoverText);
    }
}
