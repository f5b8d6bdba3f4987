/*
 * Runs a Blazor page that searches for YouTube videos by keyword, shows them with per-video and
 * average statistics, and offers sorting, filtering and AI suggestions for titles, descriptions,
 * tags and hashtags. A search enters through FindVideos, from the route or the Go button.
 * FindVideos fills _videoList, publishes it in static YouTuber fields and calls
 * GetAudienceSentiment to compute the statistics, and a later visit to the bare route restores the
 * list from those fields. Sorting and filtering rebuild VideoList from _videoList, so the view
 * changes without a new search. Boolean fields such as IsDiscovered, ShowKeywords, ShowLoading and
 * the modal flags hold the page state, and BuildRenderTree reads them to emit either the search
 * form or the results page through small helper methods. Chosen keywords, hashtags, titles and
 * descriptions leave the page through OptimizeDataBindService, while keyword history and tag
 * groups are read and written through DBManager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using FocusEventArgs = Microsoft.AspNetCore.Components.Web.FocusEventArgs;
using Microsoft.JSInterop;
using System.Text.RegularExpressions;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using ElvaLix.Views.Components;
using ElvaLix.Views.Pages;
using VelrevanModels;
using static VelrevanModels.FavHashTagModel;
using static VelrevanModels.FavTagModel;
using static VelrevanModels.GroupHashTagModel;
using static VelrevanModels.GroupTagModel;
using static VelrevanModels.LastKeywordsModel;

namespace ElvaLix.Views.Pages;

/// <summary>
/// The page answers on two routes. The bare route shows the search form or a restored result set.
/// The second route fills NoOfVideos and Keyword from its path segments as strings, and
/// OnInitializedAsync then searches with them straight away.
/// </summary>
[Route(@"/discover")]
[Route(@"/discover/{NoOfVideos}/{Keyword}")]
public class Discover : ComponentBase
{
    #region Properties

    /// <summary>
    /// Result count as text, because it can arrive from the route. FindVideoClicked also writes it
    /// from VideoCount, and YouTuber.CurrentSearchedVdoCount stores it, so a later visit to the
    /// bare route restores the same value.
    /// </summary>
    [Parameter] public string NoOfVideos { get; set; }
    /// <summary>
    /// Search term of the current result set. It is set by the route, by FindVideoClicked from
    /// VideoKeyword, or from the cached search. It heads the statistics column and is passed to
    /// GetRankingDifficulty.
    /// </summary>
    [Parameter] public string Keyword { get; set; }

    Optimize optimize;

    /// <summary>
    /// Receives the tags, hashtags, titles and descriptions the user picks here. The Add and Use
    /// buttons push into this service instead of keeping the choices on this page.
    /// </summary>
    [Inject] ElvaLix.Services.OptimizeDataBindService OptimizeDataBindService { get; set; }
    /// <summary>
    /// Shared app state. It opens the upgrade and connectivity popups, receives hover text, and is
    /// notified when the sidebar section changes.
    /// </summary>
    [Inject] ElvaLix.Services.AppStateService AppStateService { get; set; }
    /// <summary>
    /// Database managers for keyword history, tag groups, hashtag groups and their favourite
    /// entries. Every call to them in this page is synchronous, with no await.
    /// </summary>
    [Inject] VelrevanModels.DBManager Db { get; set; }
    /// <summary>
    /// Calls named browser functions: toasts, clipboard copy, context menus and the sidebar toggle.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Text and icon path picked by the sentiment bands in GetAudienceSentiment. Both stay empty
    /// until a result set with at least one video has been processed.
    /// </summary>
    string AudienceSentiment = string.Empty;
    string SentimentIcon = string.Empty;
    /// <summary>
    /// Labels for the two ranking-difficulty bars in the statistics column. RenderRankingDifficulty
    /// prints each one before its score.
    /// </summary>
    string FirstRankDifficulty = string.Empty;
    string LastRankDifficulty = string.Empty;

    /// <summary>
    /// SortedBy and FilteredBy are bound to the sort and filter selects and take effect only when
    /// SortButtonCliked copies them. SortedBy starts as Likes while _currentSortMode starts as
    /// Ranking, so the select reads Likes while the list is still in search order until Go is
    /// clicked.
    /// </summary>
    private Sortmode SortedBy = Sortmode.Likes;
    private Filtermode FilteredBy = Filtermode.Likes;
    /// <summary>
    /// Switches the right column between the statistics and one video's tags. ViewKeywordClicked
    /// sets it, while BackButtonClicked and the cache restore clear it.
    /// </summary>
    bool ShowKeywords;
    /// <summary>
    /// Shows the spinner overlay on either page. Handlers set it before awaiting work and clear it
    /// afterwards.
    /// </summary>
    bool ShowLoading;
    /// <summary>
    /// Picks the page state in BuildRenderTree: false shows the search form, true shows the
    /// results.
    /// </summary>
    bool IsDiscovered;
    /// <summary>
    /// True while the keyword box has focus, which sets the dropdown of recent keywords to
    /// display:block.
    /// </summary>
    bool IsInputFieldFocus;

    /// <summary>
    /// Rows for the "searched earlier" panel. OnInitializedAsync fills it only on its third path,
    /// with no route search and no cached result. On the other paths it stays the empty list it
    /// starts as.
    /// </summary>
    List<DisplayKeyword> ListTag = [];
    /// <summary>
    /// Group lists used to build the "add to group" submenus of every tag and hashtag context menu.
    /// They are loaded once in OnInitializedAsync, so a group created elsewhere shows up only when
    /// the page is created again.
    /// </summary>
    List<DisplayTagGroup> ListTagGroups = [];
    List<DisplayHashtagGroup> ListHashtagGroups = [];

    /// <summary>
    /// The list the results page renders. FindVideos, the cache restore and Filter each replace it.
    /// </summary>
    List<YouTuber.VideoInfo> VideoList = [];
    /// <summary>
    /// Entries for the dropdown under the keyword box, loaded from GetLastFiveKeywords and changed
    /// here only by the delete handlers.
    /// </summary>
    List<LastKeyword> LastKeywords = [];
    /// <summary>
    /// This keeps the unsorted, unfiltered search result. VideoList above is the view currently
    /// shown.
    /// </summary>
    List<YouTuber.VideoInfo> _videoList = [];
    /// <summary>
    /// Minimum count typed into the filter box. Filters compare with &gt;=, so at 0 no video with a
    /// non-negative count is removed.
    /// </summary>
    int SortMinCount = 0;
    /// <summary>
    /// The sort last applied. Filter hands it to GetSorted, and it starts as Ranking, which is the
    /// order the search returned.
    /// </summary>
    Sortmode _currentSortMode = Sortmode.Ranking;
    /// <summary>
    /// Raw group rows, kept alongside the display copies built from them in GetTagGroups and
    /// GetHashtagGroups.
    /// </summary>
    List<GroupTag> _groupTags;
    List<GroupHashTag> _groupHashtag;
    /// <summary>
    /// This holds the ranking-difficulty result of the last sentiment calculation, read through the
    /// "topscore" and "lastscore" keys.
    /// </summary>
    Dictionary<string, int> _rankDifficulty;
    /// <summary>
    /// Per-video views-to-likes text. RenderVideo sets it for each card just before that card's
    /// stat line reads it.
    /// </summary>
    string ViewsToLikes = string.Empty;
    /// <summary>
    /// Formatted page-wide averages and ratios shown in the statistics column. GetAudienceSentiment
    /// writes them all in one pass.
    /// </summary>
    string AvgLikes = string.Empty;
    string AvgComments = string.Empty;
    string AvgViews = string.Empty;
    string AvgViewsToComments = string.Empty, AvgViewsToLikes = string.Empty;
    /// <summary>
    /// Ranking-difficulty scores, shown both as numbers and as progress-bar values. The colour
    /// classes below are picked from the same scores.
    /// </summary>
    private int FirstProgress = 0;
    private int LastProgress = 0;
    string FirstProgressColor = string.Empty;
    string LastProgressColor = string.Empty;

    /// <summary>
    /// Tags and hashtags of the one video whose keywords are open in the right column.
    /// ViewKeywordClicked replaces both lists.
    /// </summary>
    private List<string> Tags = [];
    private List<string> Hashtags = [];
    /// <summary>
    /// Full history rows from LastKeywordsMgr.Get. They are the source of the display rows in
    /// ListTag.
    /// </summary>
    List<LastKeyword> _tags = [];

    /// <summary>
    /// Text of the keyword box, kept apart from Keyword. It is copied into Keyword only when a
    /// search starts, so editing the box leaves the current results and their heading unchanged.
    /// </summary>
    private string VideoKeyword = string.Empty;
    /// <summary>
    /// Selected number of videos, starting at 5. In the free variant HandleSelectionChange puts
    /// every other option back to 5.
    /// </summary>
    private int VideoCount = 5;

    /// <summary>
    /// Set by GetLastTags. It decides whether the history panel renders on the search page.
    /// </summary>
    bool HasKeywordSearchEarlier = false;
    bool ShowTags = false;
    /// <summary>
    /// Each flag renders one modal. ShowModal is the keyword modal of the search page, and the
    /// other four are the title, description, keyword and hashtag modals of the results page.
    /// </summary>
    bool ShowModal = false;
    bool ShowModalTitle = false;
    bool ShowModalDesc = false;
    bool ShowModalKeywords = false;
    bool ShowModelHashtags = false;
    /// <summary>
    /// AI reply lists shown in the modals. CloseModal clears all three.
    /// </summary>
    List<string> KeywordsAI = [];
    List<string> HashtagsAI = [];
    List<string> TitlesAI = [];
    /// <summary>
    /// The title the AI alternatives were requested for, shown as the modal heading above them.
    /// </summary>
    string OriginalTitle = string.Empty;
    /// <summary>
    /// Current AI description. It is bound to the modal textarea, so edits made there are what
    /// ReWriteDesc sends and what the Copy and Use buttons take.
    /// </summary>
    string DesciptionAI = string.Empty;

    /// <summary>
    /// The sort names double as the string values of the select options, which the binder parses.
    /// </summary>
    private enum Sortmode
    {
        Likes = 1,
        Dislikes = 2,
        Comments = 3,
        Views = 4,
        /// <summary>
        /// Ranking keeps the order the search returned, without any reordering.
        /// </summary>
        Ranking = 5,
        /// <summary>
        /// Published sorts by date, newest first.
        /// </summary>
        Published = 6
    }

    private enum Filtermode
    {
        Likes = 1,
        Dislikes = 2,
        Comments = 3,
        Views = 4,
        /// <summary>
        /// None makes GetFiltered return its input unchanged. The filter select does not offer it.
        /// </summary>
        None = 5
    }

    /// <summary>
    /// Display-only copies of stored rows, holding just the id and text the page shows.
    /// </summary>
    public class DisplayKeyword
    {
        /// <summary>
        /// Database ID, passed to Delete when the entry is removed from the history panel.
        /// </summary>
        public int Id { get; set; }

        public string Keyword { get; set; }
    }

    public class DisplayTagGroup
    {
        /// <summary>
        /// The group's database ID. It is stored as GroupID on the favourite tags added through the
        /// context submenu.
        /// </summary>
        public int Id { get; set; }

        public string GroupName { get; set; }
    }

    public class DisplayHashtagGroup
    {
        /// <summary>
        /// The group's database ID. It is stored as GroupID on favourite hashtags added through the
        /// submenu.
        /// </summary>
        public int Id { get; set; }

        public string GroupName { get; set; }
    }
    #endregion
    #region Methods

    /// <summary>
    /// History and groups load before a path is chosen, so the dropdown and the group submenus are
    /// filled whichever branch below runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        GetLastFiveSearchedKeywords();
        ListTagGroups = GetTagGroups();
        ListHashtagGroups = GetHashtagGroups();

        // Route parameters take priority over the cached search, so a link to
        // "/discover/{count}/{keyword}" always searches again.
        if (!string.IsNullOrEmpty(Keyword) && !string.IsNullOrEmpty(NoOfVideos))
        {
            // FindVideos reads Keyword and NoOfVideos, which the router has already set from the
            // path.
            await FindVideos();
            // Set only after the awaited search, so the results page appears once the list is
            // ready.
            IsDiscovered = true;
        }
        else if (YouTuber.CurrentSearchedList.Count > 0)
        {
            // Both fields point at the one cached list object. A later Ranking sort therefore
            // returns that same cached list.
            VideoList = _videoList = YouTuber.CurrentSearchedList;
            Keyword = YouTuber.CurrentSearchedKeyword;
            NoOfVideos = YouTuber.CurrentSearchedVdoCount;
            // Statistics are not cached, so they are recomputed from the restored list. This call
            // also clears ShowLoading.
            GetAudienceSentiment();
            IsDiscovered = true;
            // The right column opens on the statistics rather than on the keywords of a video
            // viewed on an earlier visit.
            ShowKeywords = false;
        }
        else
        {
            // Only this path loads the "searched earlier" panel, because the other two paths end
            // on the results page.
            ListTag = GetLastTags();
        }

    }

    /// <summary>
    /// The URL is opened with the shell, so the system default handler launches it.
    /// </summary>
    public void ShowUrl(string url)
    {
        // UseShellExecute must be true for a URL, rather than an executable path, to be opened by
        // the handler registered for it.
        var ps = new System.Diagnostics.Process();
        ps.StartInfo.UseShellExecute = true;
        ps.StartInfo.FileName = url;
        ps.Start();
    }

    private void SetFocusToInputField()
    {
        // Set by the input's onfocus. It drives the display style of the recent-keyword dropdown.
        IsInputFieldFocus = true;
    }
    private void UnSetFocusToInputField()
    {
        // Set by the input's onblur. It hides the dropdown again.
        IsInputFieldFocus = false;
    }
    private void GetLastFiveSearchedKeywords()
    {
            // Reads the last five from the database. FindVideos adds new keywords to history, but
            // this list is loaded only when the page initializes.
            LastKeywords = Db.LastKeywordsMgr.GetLastFiveKeywords();
    }

    private void SelectKeyword(LastKeyword keyword)
    {
        // Fills the box only. The search waits for the Go button.
        VideoKeyword = keyword.Keyword;
        // Also hides the dropdown once a keyword has been chosen.
        IsInputFieldFocus = false;
    }

    /// <summary>
    /// The item is removed from the in-memory list and from the database by ID, so the dropdown and
    /// the store stay in step.
    /// </summary>
    private void DeleteThisSearchedKeywords(LastKeyword keyword)
    {
        LastKeywords.Remove(keyword);
        Db.LastKeywordsMgr.Delete(keyword.ID);
    }

    private void DeleteAllSearchedKeywords()
    {
        // Clears both the dropdown and the stored history. ListTag in the "searched earlier" panel
        // is left as it is until the page loads again.
        LastKeywords.Clear();
        Db.LastKeywordsMgr.DeleteAll();
    }
    /// <summary>
    /// This returns null when there is no history. Callers must then rely on
    /// HasKeywordSearchEarlier, since ListTag is only rendered when that flag is true.
    /// </summary>
    private List<DisplayKeyword> GetLastTags()
    {
        // All stored history rows are read, not only the last five used by the dropdown.
        _tags = Db.LastKeywordsMgr.Get();

        // At least one row builds the display list. An empty table takes the null path below.
        if (_tags.Count >= 1)
        {
            HasKeywordSearchEarlier = true;
            var displayTags = new List<DisplayKeyword>();
            foreach (var item in _tags)
            {
                // The braces after the constructor are a plain block, not an object initializer.
                // The two assignments simply run in order on dispTag.
                var dispTag = new DisplayKeyword();
                {
                    dispTag.Id = item.ID;
                    dispTag.Keyword = item.Keyword;
                }
                displayTags.Add(dispTag);
            }

            return displayTags;
        }
        // Cleared here as well, so an empty history hides the panel even if an earlier call had
        // set the flag.
        HasKeywordSearchEarlier = false;
        return null;
    }

    /// <summary>
    /// In the free variant, choosing any count other than 5 snaps the selection back to 5 and opens
    /// the upgrade popup. This handler runs on change, after the input binder that sets VideoCount.
    /// </summary>
    private void HandleSelectionChange(ChangeEventArgs eventArgs)
    {
        // ProdCode is compared with the lower-cased name of the TRJFREE variant, so the free
        // limits apply only when the two strings match exactly.
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            // The event value is the option text, so this is a string comparison. 5 is the only
            // option not listed, so it always passes.
            if (eventArgs.Value.ToString() == "10" || eventArgs.Value.ToString() == "25" || eventArgs.Value.ToString() == "50" || eventArgs.Value.ToString() == "75" || eventArgs.Value.ToString() == "100")
            {
                // Resetting the field and re-rendering moves the select back to 5 through its
                // bound value attribute.
                VideoCount = 5;
                StateHasChanged();
                // Opens the upgrade popup owned by AppStateService.
                AppStateService.TogglePopup();
            }
        }
    }
    /// <summary>
    /// The order matters: connectivity is checked first, then the free-variant feature allowance,
    /// then input. A blocked user never sees the empty-field warning.
    /// </summary>
    private async Task FindVideoClicked()
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }

        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            // The allowance check is awaited for each click. When it reports false, the upgrade
            // popup replaces the search.
            if (!await Globals.IsFeatureAllowed("FindVideos"))
            {
                AppStateService.TogglePopup();
                return;
            }
        }
        // Both the count and the keyword are copied into the route-style properties, because
        // FindVideos reads those rather than the form fields.
        if (VideoCount > 0 && !string.IsNullOrEmpty(VideoKeyword))
        {
            // Example: VideoCount 25 becomes NoOfVideos "25", which FindVideos converts back to
            // 25.
            NoOfVideos = VideoCount.ToString();
            Keyword = VideoKeyword;
            await FindVideos();
            // This flips only after the awaited search. It stays false when the guard shows the
            // warning instead.
            IsDiscovered = true;
        }
        else
        {
            // The browser function addToast takes a title, a message and a style name.
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.fieldCantBeEmpty"), Globals.Langu.Term("alert.enterKeywordToFindVideos"), "warning");
        }
    }

    /// <summary>
    /// This runs the search, saves the keyword to history, and publishes the results in static
    /// YouTuber fields. Those fields let a later visit to "/discover" restore the list. NoOfVideos
    /// must parse as an int, or Convert throws before anything else happens.
    /// </summary>
    async Task FindVideos()
    {
        // GetAudienceSentiment clears this flag at the end of a search.
        ShowLoading = true;
        // Example: "10" becomes 10, the upper bound passed to both the first source and the
        // fallback.
        int maxresults = Convert.ToInt32(NoOfVideos);
        if (!string.IsNullOrEmpty(Keyword))
        {
            // The keyword is saved to history before the search runs, so it is recorded even if no
            // videos come back.
            Db.LastKeywordsMgr.Add(new LastKeyword()
            {
                Keyword = Keyword
            });

            // A new client is built for each search from the global proxy, language and region
            // settings.
            var youTuber = new YouTuber(Globals.UseProxies, Globals.ProxyAddress, Globals.Lang, Globals.Region);
            // A null or empty result here starts the fallback below.
            _videoList = await youTuber.GetVideosForKeyword(Keyword, maxresults);

            // When the first source returns nothing, the code falls back to yt-dlp. It then
            // fetches full details for each video one at a time, and each fetch shows a progress
            // toast.
            if (_videoList == null || _videoList.Count == 0)
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.pleaseWait"), Globals.Langu.Term("alert.findingVideoInformationUsingYtdl"), "warning");
                // One fallback instance serves both the listing and every detail call in the loop.
                var ytDl = new YouTubeDLP();
                _videoList = await ytDl.GetVideosForKeyword(Keyword, maxresults);

                // The index lets the progress toast show the position. Example: the third of ten
                // videos shows "(3/10)".
                for (int vdoidx = 0; vdoidx <= _videoList.Count - 1; vdoidx++)
                {
                    var video = _videoList[vdoidx];
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.pleaseWait"), $"{Globals.Langu.Term("alert.findingData")} {video.Title} ({vdoidx + 1}/{_videoList.Count})", "success");
                    // Each detail fetch is awaited before the next starts, so ten videos mean ten
                    // calls in a row.
                    var vData = await ytDl.GetVideoInfo(video.URL);

                    // The detail result replaces the description, counts, channel, title, URL and
                    // id. Fields not set here, such as Thumbnail, keep what the listing gave.
                    video.Description = vData.Description;
                    // Counts missing from yt-dlp become 0, so averages and filters treat them as
                    // no engagement.
                    video.NumLikes = vData.LikeCount.HasValue ? vData.LikeCount.Value : 0;
                    video.NumDislikes = vData.DislikeCount.HasValue ? vData.DislikeCount.Value : 0;
                    // Only the first category is kept. This line expects Categories to hold at
                    // least one entry.
                    video.Category = vData.Categories[0];
                    video.ChannelID = vData.ChannelID;
                    video.ChannelTitle = vData.Uploader;
                    video.CommentCount = vData.CommentCount.HasValue ? vData.CommentCount.Value : 0;
                    // ToList copies the tags into a new list stored on the video.
                    video.Keywords = vData.Tags.ToList();
                    // A missing upload date becomes DateTime's default value. Under the Published
                    // sort, that puts such videos last.
                    video.Published = vData.UploadDate.HasValue ? vData.UploadDate.Value : new DateTime();
                    video.Title = vData.Title;
                    // URL becomes the page URL from the details. The thumbnail click and the
                    // copy-URL menu read this value.
                    video.URL = vData.WebpageUrl;
                    video.VideoID = vData.DisplayID;
                    video.ViewCount = vData.ViewCount.HasValue ? vData.ViewCount.Value : 0;

                    _videoList[vdoidx] = video;
                }
            }
            // VideoList is what gets displayed and filtered. _videoList keeps the unfiltered,
            // original order, and every later sort starts from it.
            VideoList = _videoList;
            // These static fields are shared by every instance of the page. OnInitializedAsync
            // reads them when no route keyword is given.
            YouTuber.CurrentSearchedList = _videoList;
            YouTuber.CurrentSearchedKeyword = Keyword;
            YouTuber.CurrentSearchedVdoCount = NoOfVideos;
            // Runs only after _videoList and VideoList are both set, because it reads VideoList.
            GetAudienceSentiment();
            StateHasChanged();
        }
        else
        {
            // A blank keyword ends here with the warning, and nothing is saved or fetched.
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.fieldCantBeEmpty"), Globals.Langu.Term("alert.enterKeywordToFindVideos"), "warning");
        }
    }
    /// <summary>
    /// This computes per-video averages, total-based ratios, a sentiment bucket and
    /// ranking-difficulty colours from VideoList, when it holds any video. It also clears
    /// ShowLoading, which ends the spinner that FindVideos started.
    /// </summary>
    void GetAudienceSentiment()
    {
        // When the list is null or empty, every statistic keeps its previous value and only
        // ShowLoading is reset below.
        if (VideoList != null && VideoList.Count > 0)
        {
            // The sums are long, so totals larger than the int range can be held.
            int vidCount = 0;
            long likeCount = 0;
            long commentCount = 0;
            long viewCount = 0;
            // vidCount ends equal to the number of videos, counted in the same pass as the sums.
            VideoList.ForEach(vid =>
            {
                likeCount += vid.NumLikes;
                commentCount += vid.CommentCount;
                viewCount += vid.ViewCount;
                vidCount++;
            });

            // These are integer averages, so fractions are dropped. Example: 1,001 likes over 2
            // videos gives 500.
            long avLikes = likeCount / vidCount;
            // A zero average is shown as "0" directly instead of going through FormatNumber.
            AvgLikes = avLikes > 0 ? Globals.FormatNumber(avLikes) : "0";

            long avComments = commentCount / vidCount;
            AvgComments = avComments > 0 ? Globals.FormatNumber(avComments) : "0";

            long avViews = viewCount / vidCount;
            AvgViews = avViews > 0 ? Globals.FormatNumber(avViews) : "0";

            // Views-to-likes uses the totals, not the averages. Example: 90,000 total views and
            // 3,000 total likes give "30:1".
            var viewsPerLike = Ratio(viewCount, likeCount);
            AvgViewsToLikes = viewsPerLike > 0 ? viewsPerLike.ToString() + ":" + 1.ToString() : "0";

            // Example: 2,000 total views over 500 total comments give 4, shown as "4:1".
            var viewsPerComment = Ratio(viewCount, commentCount);
            AvgViewsToComments = viewsPerComment > 0 ? viewsPerComment.ToString() + ":" + 1.ToString() : "0";

            // Sentiment is the sum of average comments and average likes, as a percentage of
            // average views. Example: 150 likes plus 50 comments on 10,000 views gives 2.0, which
            // falls in the "some traction" band (2.0 up to 2.5).
            double ratio = ((double)avComments + (double)avLikes) / avViews * 100;

            // The bands are checked in ascending order, and each upper bound is exclusive.
            // Reordering them would change which message wins.
            if (ratio < .5)
            {
                SentimentIcon = "images/no1.png";
                AudienceSentiment = "People don't seem to like these videos.";
            }
            else if (ratio < .8)
            {
                SentimentIcon = "images/no2.png";
                AudienceSentiment = "People don't like these videos much.";
            }
            else if (ratio < 1.3)
            {
                SentimentIcon = "images/no3.png";
                AudienceSentiment = "There is not much excitement.";
            }
            else if (ratio < 1.9)
            {
                SentimentIcon = "images/no4.png";
                AudienceSentiment = "Seems to be an average amount of interest.";
            }
            else if (ratio < 2.5)
            {
                SentimentIcon = "images/no5.png";
                AudienceSentiment = "This topic has some traction.";
            }
            else if (ratio < 3.2)
            {
                SentimentIcon = "images/no6.png";
                AudienceSentiment = "This seems to be exciting.";
            }
            else if (ratio < 4.5)
            {
                SentimentIcon = "images/no7.png";
                AudienceSentiment = "This is an exciting topic.";
            }
            else if (ratio < 5.4)
            {
                // The icon files follow band order except for the two highest bands, which use no9
                // and then no8.
                SentimentIcon = "images/no9.png";
                AudienceSentiment = "Lot of excitement !";
            }
            else
            {
                SentimentIcon = "images/no8.png";
                AudienceSentiment = "This is a hot topic.";
            }

            // A new YouTuber instance is created for each calculation.
            YouTuber youTuber = new YouTuber();
            // This expects the result to contain the keys "topscore" and "lastscore". A missing
            // key would throw here.
            _rankDifficulty = youTuber.GetRankingDifficulty(VideoList, Keyword);

            // The two scores are read once and used below for both the numbers and the colours.
            var topscore = _rankDifficulty["topscore"];
            var lastscore = _rankDifficulty["lastscore"];
            // The first label ends with a dash because RenderRankingDifficulty prints the score
            // right after it.
            FirstRankDifficulty = "#1st Ranking Difficulty - ";
            // The label always uses the suffix "th" whatever the count, for example "#5th".
            LastRankDifficulty = $"#{VideoList.Count}th Ranking Difficulty";
            // The scores go straight into the progress bars, whose max is 100.
            FirstProgress = topscore;
            LastProgress = lastscore;
            // Below 50 is green, 50 to 75 inclusive is orange, and above 75 is red. The final
            // else-if is reached only when the score exceeds 75.
            if (topscore < 50)
            {
                FirstProgressColor = "color-green";
            }
            else if (topscore <= 75)
            {
                // Example: a top score of 60 is orange, 75 is still orange, and 76 is red.
                FirstProgressColor = "color-orange";
            }
            else if (topscore >= 75)
            {
                FirstProgressColor = "color-red";
            }

            // The last-ranked score uses the same thresholds as the top score.
            if (lastscore < 50)
            {
                LastProgressColor = "color-green";
            }
            else if (lastscore <= 75)
            {
                LastProgressColor = "color-orange";
            }
            else if (lastscore >= 75)
            {
                LastProgressColor = "color-red";
            }
        }
        // Runs on both paths, including the one with an empty or null list.
        ShowLoading = false;
    }

    /// <summary>
    /// This loads tags for one video from its id and takes hashtags from its description, then
    /// swaps the right panel to the keyword view.
    /// </summary>
    private async Task ViewKeywordClicked(string videoId, string description)
    {

        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        // The spinner covers the lookup of the video's tags.
        ShowLoading = true;
        var youTuber = new YouTuber();
        // Tags come from an awaited lookup by video id.
        Tags = await youTuber.GetVideoKeywords(videoId);
        // Hashtags are taken synchronously from the description the card already holds.
        Hashtags = youTuber.GetVideoHashTags(description);
        ShowLoading = false;
        // Only the right column changes. The video list and its order stay as they are.
        ShowKeywords = true;
        StateHasChanged();
    }

    private void BackButtonClicked()
    {
        // Going back shows the statistics again, which are not recomputed.
        ShowKeywords = false;
        StateHasChanged();
    }

    /// <summary>
    /// The sort/filter minimum count is reset so the next result set starts unfiltered. The result
    /// lists themselves are kept until a new search replaces them.
    /// </summary>
    private void DiscoverNewKeyword()
    {
        SortMinCount = 0;
        // Returns to the search form. VideoKeyword still holds the last typed keyword.
        IsDiscovered = false;
    }
    /// <summary>
    /// The sort and filter settings are read once into locals, so edits made while the filter
    /// awaits do not affect this run.
    /// </summary>
    async Task SortButtonCliked() 
    {
        ShowLoading = true;
        var sortMode = SortedBy;
        var filterMode = FilteredBy;
        var minCount = SortMinCount;
        // The chosen sort is remembered, because Filter reads _currentSortMode and not a
        // parameter.
        _currentSortMode = sortMode;
        // Example: sort Views, filter Likes, minimum 100 shows the videos with at least 100 likes,
        // most-viewed first.
        await Filter(filterMode, minCount);
        ShowLoading = false;
    }

    /// <summary>
    /// The current sort is applied first, then the filter. The result replaces VideoList but not
    /// _videoList.
    /// </summary>
    async Task Filter(Filtermode filter, int minCount)
    {
            // Sorting first means the filter keeps the sorted order, because FindAll keeps the
            // order of its input.
            var vids = GetSorted(_currentSortMode);

            VideoList = GetFiltered(vids, filter, minCount);

            // InvokeAsync runs the re-render on the component's dispatcher.
            await InvokeAsync(() => StateHasChanged());

    }

    /// <summary>
    /// Sorting always starts from the original result list, never the current filtered view.
    /// Because of that, changing the sort after a filter does not keep the earlier filter. Ranking
    /// returns the original order as is.
    /// </summary>
    List<YouTuber.VideoInfo> GetSorted(Sortmode sortmode)
    {
        if (sortmode == Sortmode.Ranking)
        {
            //Ranking is default so we get the saved list
            return _videoList;
        }
        else if (sortmode == Sortmode.Comments)
        {
            // OrderByDescending is a stable sort, so videos with equal counts keep their search
            // order among themselves.
            return _videoList.OrderByDescending(v => v.CommentCount).ToList();
        }
        else if (sortmode == Sortmode.Dislikes)
        {
            return _videoList.OrderByDescending(v => v.NumDislikes).ToList();
        }
        else if (sortmode == Sortmode.Likes)
        {
            return _videoList.OrderByDescending(v => v.NumLikes).ToList();
        }
        else if (sortmode == Sortmode.Published)
        {
            return _videoList.OrderByDescending(v => v.Published).ToList();
        }
        else if (sortmode == Sortmode.Views)
        {
            return _videoList.OrderByDescending(v => v.ViewCount).ToList();
        }
        else
        {
            // An unknown sort mode gives an empty list, which would clear the display.
            return new List<YouTuber.VideoInfo>();
        }
    }

    /// <summary>
    /// Filters keep videos whose chosen count is at least minCount. For example, with minCount 0
    /// every video passes. None returns the input list unchanged.
    /// </summary>
    List<YouTuber.VideoInfo> GetFiltered(List<YouTuber.VideoInfo> videos, Filtermode filter, int minCount)
    {
        if (filter == Filtermode.Comments)
        {
            return videos.FindAll(vid => vid.CommentCount >= minCount);
        }
        else if (filter == Filtermode.Dislikes)
        {
            return videos.FindAll(vid => vid.NumDislikes >= minCount);
        }
        else if (filter == Filtermode.Likes)
        {
            return videos.FindAll(vid => vid.NumLikes >= minCount);
        }

        else if (filter == Filtermode.Views)
        {
            // Example: minCount 1000 keeps a video with 1,000 views and drops one with 999.
            return videos.FindAll(vid => vid.ViewCount >= minCount);
        }
        else
        {
            return videos;
        }
    }

    /// <summary>
    /// Integer division truncates, for example 250 / 100 gives 2. When b is 0 the numerator is
    /// returned unchanged, so 500 views with 0 likes reads as "500:1".
    /// </summary>
    public long Ratio(long a, long b)
    {
        // Used for both the page-wide ratios and each video's ratio, so the zero-denominator rule
        // applies in both places.
        if (b != 0)
            return a / b;
        else
            return a;
    }

    async Task ToggleSidebar()
    {
        // Only the browser side changes. No component field is touched.
        await JS.InvokeVoidAsync("toggleSidebar");
    }

    /// <summary>
    /// Overload used by the "searched earlier" panel. The LastKeyword overload serves the dropdown.
    /// </summary>
    void SelectKeyword(string keyword)
    {
        ShowLoading = true;
        VideoKeyword = keyword;
        ShowLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// This removes the entry from the "searched earlier" panel and deletes it by ID. LastKeywords,
    /// the dropdown list, is not touched.
    /// </summary>
    void RemoveKeywordFromHistory(DisplayKeyword displayKeyword)
    {
        ShowLoading = true;
        ListTag.Remove(displayKeyword);

        // Delete takes the database ID that GetLastTags copied into the display row.
        Db.LastKeywordsMgr.Delete(displayKeyword.Id);

        ShowLoading = false;
        StateHasChanged();
    }
    /// <summary>
    /// This always returns a list, empty when no groups exist, so the render loops need no null
    /// check.
    /// </summary>
    private List<DisplayTagGroup> GetTagGroups()
    {
        // The list is created up front, so both returns hand back the same object, whether it is
        // filled or empty.
        List<DisplayTagGroup> displayGroupTags = new List<DisplayTagGroup>();
        _groupTags = Db.GroupTagMgr.GetList();

        if (_groupTags.Count >= 1)
        {
            foreach (var item in _groupTags)
            {
                // Same plain-block pattern as in GetLastTags: the braces only group the two
                // assignments.
                var dispTagGroup = new DisplayTagGroup();
                {
                    dispTagGroup.Id = item.ID;
                    dispTagGroup.GroupName = item.GroupName;
                }
                displayGroupTags.Add(dispTagGroup);
            }
            return displayGroupTags;
        }
        return displayGroupTags;
    }
    /// <summary>
    /// Same shape as GetTagGroups, over the hashtag group table.
    /// </summary>
    private List<DisplayHashtagGroup> GetHashtagGroups()
    {
        List<DisplayHashtagGroup> displayGroupHashtags = new List<DisplayHashtagGroup>();
        _groupHashtag = Db.GroupHashTagMgr.GetList();

        if (_groupHashtag.Count >= 1)
        {

            foreach (var item in _groupHashtag)
            {
                var dispGroupHashtag = new DisplayHashtagGroup();
                {
                    dispGroupHashtag.Id = item.ID;
                    dispGroupHashtag.GroupName = item.GroupName;
                }
                displayGroupHashtags.Add(dispGroupHashtag);
            }
            return displayGroupHashtags;
        }

        return displayGroupHashtags;
    }

    private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
    {
        // The client coordinates of the right click place the menu whose element id is given.
        await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
    {
        // Menus inside a modal use a separate browser function.
        await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
    }

    private async Task CopyToClipboard(string text, string contextMenuId)
    {
        // The copy, the toast and the menu close are awaited in order, so the menu closes only
        // after the toast is raised.
        await JS.InvokeVoidAsync("copyToClipboard", text);
        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
    }

    private void SearchTag(string tag)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }

        if (!string.IsNullOrEmpty(tag))
        {
            // Navigation here works by setting the shared sidebar section and notifying listeners,
            // not through NavigationManager.
            Globals.ACTIVE_SIDEBAR_SECTION = @"/tagfinder/" + tag;
            // Example: the tag "lofi" sets the section to "/tagfinder/lofi" before the listeners
            // are notified.
            RefreshComponents();
        }
    }

    private async Task SearchTagWithAI(string tag, string contextMenuId)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }

        // In the free variant the popup opens before the email check, and no AI request is made.
        if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
        {
            AppStateService.TogglePopup();
            return;
        }

        // Both conditions are true only when the email is null or empty. A whitespace-only email
        // passes this check.
        if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
            return;
        }
        ShowLoading = true;
        // The menu is closed before the AI request, so it does not stay open during the wait.
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

        if (!string.IsNullOrEmpty(tag))
        {
            // "fromKeyword" asks for more tags related to this one tag.
            KeywordsAI = await GetKeywordsAI(tag, "fromKeyword");
            // This opens the keyword modal of the results page, not the one on the search page.
            ShowModalKeywords = true;
        }
        ShowLoading = false;
        StateHasChanged();
    }

    private void SearchHashtag(string hashtag)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }

        if (!string.IsNullOrEmpty(hashtag))
        {
            // Every "#" is removed before the hashtag is placed into the route path.
            hashtag = hashtag.Replace("#", string.Empty);
            // Example: "#travel" becomes "/hashtagfinder/travel".
            Globals.ACTIVE_SIDEBAR_SECTION = @"/hashtagfinder/" + hashtag;
            RefreshComponents();
        }
    }

    private async Task SearchHashtagWithAI(string hashtag, string contextMenuId)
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
        ShowLoading = true;
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

        if (!string.IsNullOrEmpty(hashtag))
        {
            // GetHashtagsWithAI adds "#" where it is missing, so every suggestion renders as a
            // hashtag.
            HashtagsAI = await GetHashtagsWithAI(hashtag);
            ShowModelHashtags = true;
        }
        ShowLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// The duplicate check runs before insert. On a duplicate, the method returns before closing
    /// the context menu.
    /// </summary>
    private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
    {
        if (!string.IsNullOrEmpty(tag))
        {
            // ValidateTag raises its own warning toast, so this return needs no message.
            if (!ValidateTag(groupId, tag))
                return;

            var favTag = new FavTag
            {
                Tag = tag,
                GroupID = groupId
            };
            Db.FavTagMgr.Add(favTag);
            StateHasChanged();

            // The success toast names the tag, followed by the translated "added to group" text.
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.tagSuccessfullyAdded"), tag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
        else
        {
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
    }

    /// <summary>
    /// The duplicate check compares against tags already in the group, ignoring case and
    /// surrounding spaces. The warning toast is not awaited, so the method returns false at once.
    /// </summary>
    public bool ValidateTag(int groupId, string tag)
    {
        // All tags of the group are read for each check.
        var tags = Db.FavTagMgr.GetList(groupId);
        foreach (var item in tags)
        {
            // Example: a stored "Lofi " matches a new "lofi", because both become "lofi" after
            // Trim and ToLower.
            if (item.Tag.Trim().ToLower() == tag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                return false;
            }
        }
        return true;
    }

    private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
    {
        if (!string.IsNullOrEmpty(hashtag))
        {
            if (!ValidateHashtag(groupId, hashtag))
                return;

            var favHashtag = new FavHashTag
            {
                HashTag = hashtag,
                GroupID = groupId
            };
            // HashTag stores the text as given, including a leading "#" if it has one.
            Db.FavHashTagMgr.Add(favHashtag);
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
    /// This works the same way as ValidateTag, for hashtags within one group. The "#" is compared
    /// as part of the text.
    /// </summary>
    public bool ValidateHashtag(int groupId, string hashtag)
    {
        var hashtags = Db.FavHashTagMgr.GetList(groupId);
        foreach (var item in hashtags)
        {
            // Example: "#Travel" matches "#travel", but "travel" does not match "#travel".
            if (item.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                return false;
            }
        }
        return true;
    }

    private void RefreshComponents()
    {
        // Raises the shared state-changed notification for components that listen to
        // AppStateService.
        AppStateService.NotifyStateChanged();
    }

    private async Task BtnGetKeywordsAI()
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

        // For the search-box AI button, the free-variant popup is shown only after a keyword is
        // entered. An empty keyword gives the warning instead.
        if (!string.IsNullOrEmpty(VideoKeyword))
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }
            ShowLoading = true;
            // The typed keyword is sent in "fromDescription" mode, the same mode the per-video
            // button uses with a description.
            KeywordsAI = await GetKeywordsAI(VideoKeyword, "fromDescription");
            ShowLoading = false;
            // ShowModal opens the search-page modal. The results page uses ShowModalKeywords
            // instead.
            ShowModal = true;
            StateHasChanged();
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noKeyword"), Globals.Langu.Term("alert.enterKeyword"), "warning");
        }
    }

    private async Task BtnGetTitleAI(string title)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }

        // Here the free-variant gate comes before the email check, so a free user sees the popup
        // first.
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
        // The original title is kept so the modal can show it above the alternatives.
        OriginalTitle = title;
        TitlesAI = await GetTitlesAI(title);
        ShowLoading = false;
        ShowModalTitle = true;
        StateHasChanged();
    }

    private async Task BtnGetDescriptionAI(string description)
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

        // The free-variant gate comes after the empty-description check, so an empty description
        // warns even in the free variant.
        if (!string.IsNullOrEmpty(description))
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }
            ShowLoading = true;
            // The reply replaces any earlier AI description.
            DesciptionAI = await GetDescriptionAI(description);
            ShowLoading = false;
            ShowModalDesc = true;
            StateHasChanged();
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"), Globals.Langu.Term("alert.provideSampleDescription"), "warning");
        }
    }

    /// <summary>
    /// Overload for a video's description. It differs from the search-box version in its input and
    /// in the modal it opens.
    /// </summary>
    private async Task BtnGetKeywordsAI(string description)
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
        if (!string.IsNullOrEmpty(description))
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }
            ShowLoading = true;
            KeywordsAI = await GetKeywordsAI(description, "fromDescription");
            ShowLoading = false;
            ShowModalKeywords = true;
            StateHasChanged();
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"), Globals.Langu.Term("alert.provideSampleDescriptionToGetKeywords"), "warning");
        }
    }

    /// <summary>
    /// Sends the text with the Rewrite_Description action and returns the reply unchanged.
    /// </summary>
    private async Task<string> GetDescriptionAI(string description)
    {
        return await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Rewrite_Description, description);
    }

    /// <summary>
    /// The AI reply is trimmed to the text after its first colon, list dashes are removed, and the
    /// rest is split on commas. Items keep any surrounding spaces. An unknown mode leaves an empty
    /// reply, which yields a single empty item.
    /// </summary>
    private async Task<List<string>> GetKeywordsAI(string keywordOrDescription, string mode)
    {
        // Starts empty, so a mode other than the two below makes no AI request.
        string responseText = string.Empty;
        if (mode == "fromDescription")
        {
            responseText = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, keywordOrDescription);
        }
        else if (mode == "fromKeyword")
        {
            responseText = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keywordOrDescription);
        }

        // Only the first colon is used, so a colon inside a keyword after the first one is kept.
        if (responseText.Contains(":"))
        {
            // Example: "Tags: a, b" becomes " a, b", which the split turns into " a" and " b".
            responseText = responseText.Substring(responseText.IndexOf(":") + 1);
        }
        // Only a dash followed by a space is removed. A dash inside a word, as in "how-to", stays.
        responseText = responseText.Replace(@"- ", @"");
        return responseText.Split(',').ToList();
    }

    /// <summary>
    /// Titles are split one per line. A leading "1. " style numbering is stripped and each line is
    /// trimmed. Blank lines stay in the list as empty strings.
    /// </summary>
    private async Task<List<string>> GetTitlesAI(string title)
    {
        string responseText = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, title);

        // Example: "Titles:\n1. A\n2. B" keeps "\n1. A\n2. B", which ends as the lines "", "A" and
        // "B".
        if (responseText.Contains(":"))
        {
            responseText = responseText.Substring(responseText.IndexOf(":") + 1);
        }

        responseText = responseText.Replace(@"- ", @"");
        // Splitting on '\n' alone leaves any '\r' at the line ends for the Trim below.
        string[] parts = responseText.Split('\n');

        for (int i = 0; i < parts.Length; i++)
        {
            // The pattern needs digits, a dot and at least one space, so "1.A" keeps its number.
            // Trim also drops a trailing carriage return.
            parts[i] = Regex.Replace(parts[i], @"^\d+\.\s+", "").Trim();
        }

        return parts.ToList();
    }

    /// <summary>
    /// Dots are removed as well as dashes. Each comma-separated item is trimmed and given a leading
    /// "#" if it lacks one. Example: "tech, #ai." gives "#tech" and "#ai".
    /// </summary>
    private async Task<List<string>> GetHashtagsWithAI(string keyword)
    {
        var finalList = new List<string>();

        string responseText = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);

        if (responseText.Contains(":"))
        {
            responseText = responseText.Substring(responseText.IndexOf(":") + 1);
        }

        // Every dot is removed, including dots inside an item. Example: "web2.0" becomes "web20".
        responseText = responseText.Replace(@"- ", @"")
            .Replace(@".", @"");

        var splitHashtags = responseText.Split(',');

        
        foreach (var tag in splitHashtags)
        {
            // Example: " travel" becomes "#travel", and an empty item becomes just "#".
            var hashtag = tag.Trim();
            if (!hashtag.Trim().StartsWith("#"))
                hashtag = @"#" + hashtag;

            finalList.Add(hashtag);
        }

        return finalList;
    }

    /// <summary>
    /// Right-clicking a suggestion puts it into the search box and closes the modal. Empty entries
    /// are ignored.
    /// </summary>
    private void Right_Clicked(string keyword)
    {
        if (!string.IsNullOrEmpty(keyword))
        {
            VideoKeyword = keyword;
            // CloseModal also clears every AI list, so the other suggestions are gone once one is
            // chosen.
            CloseModal();
        }
    }

    private void AddAllKeywords()
    {
        // Passes the current KeywordsAI list as it is. The modal stays open afterwards.
        OptimizeDataBindService.AppendTags(KeywordsAI);
    }

    private void BtnAddKeyword(string keyword)
    {
        OptimizeDataBindService.AppendTag(keyword);
    }

    private void BtnAddHashtag(string hashtag)
    {
        OptimizeDataBindService.AppendHashTag(hashtag);
    }

    private void UseTitle(string title)
    {
        // Hands the chosen title to the shared service. The modal stays open, so another title can
        // be used as well.
        OptimizeDataBindService.AddTitle(title);
    }
    private void UseDescription(string description)
    {
        OptimizeDataBindService.AddDescription(description);
    }

    /// <summary>
    /// This rewrites the current AI description again, feeding the last result back in as input. It
    /// has no connectivity or variant check of its own.
    /// </summary>
    private async Task ReWriteDesc()
    {
        if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
            return;
        }
        ShowLoading = true;
        // Example: pressing it twice rewrites the first rewrite, not the video's original
        // description.
        DesciptionAI = await GetDescriptionAI(DesciptionAI);
        ShowLoading = false;
        StateHasChanged();
    }

    private async Task CopyToClipboard() 
    {
        // Copies what the textarea holds, since its binder writes edits back to DesciptionAI on
        // change.
        await JS.InvokeVoidAsync("copyToClipboard", DesciptionAI);
        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
    }
    /// <summary>
    /// All modal flags and AI result lists are reset together, so only one modal shows at a time
    /// and stale suggestions never reappear.
    /// </summary>
    private void CloseModal()
    {
        ShowModal = false;
        ShowModalTitle=false; 
        ShowModalDesc = false;
        ShowModalKeywords = false;
        ShowModelHashtags = false;
        TitlesAI.Clear();
        KeywordsAI.Clear();
        HashtagsAI.Clear();
        DesciptionAI = string.Empty;
        // One render removes whichever modal was open.
        StateHasChanged();
    }

    private void HandleMouseOver(string hoverText)
    {
        // Passes the translated hover text to listeners of AppStateService.
        AppStateService.NotifyHoverChanged(hoverText);
    }
    #endregion
    #region Rendering

    /// <summary>
    /// Inserted as raw markup whenever ShowLoading is true, on either page.
    /// </summary>
    private const string LoadingOverlayMarkup = "<div class=\"overlay-loading\" scroll=\"no\"><div class=\"spinner\"></div></div>";

    /// <summary>
    /// The page has two states. Until IsDiscovered is set, only the header and the search form
    /// render. Once it is set, the header and the results page render instead. Each part sits in
    /// its own region, so the sequence numbers inside one helper never clash with those of another.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenRegion(0);
        RenderHeader(builder);
        builder.CloseRegion();

        if (!IsDiscovered)
        {
            builder.OpenRegion(1);
            RenderSearchPage(builder);
            builder.CloseRegion();
            // Returning here skips the results page entirely.
            return;
        }

        builder.OpenRegion(2);
        RenderResultsPage(builder);
        builder.CloseRegion();
    }

    /// <summary>
    /// These wrappers bind each handler to this component, so Blazor re-renders the page after the
    /// handler finishes.
    /// </summary>
    private EventCallback<MouseEventArgs> OnClick(Action action) =>
        EventCallback.Factory.Create<MouseEventArgs>(this, action);

    /// <summary>
    /// Async version. Blazor awaits the task, re-rendering after its first await and again when it
    /// completes.
    /// </summary>
    private EventCallback<MouseEventArgs> OnClickAsync(Func<Task> action) =>
        EventCallback.Factory.Create<MouseEventArgs>(this, action);

    /// <summary>
    /// The term is translated when the hover fires, not when the page renders.
    /// </summary>
    private EventCallback<MouseEventArgs> OnHover(string termKey) =>
        EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(termKey)));

    /// <summary>
    /// The menu id is captured here, while the mouse position comes from the event.
    /// </summary>
    private EventCallback<MouseEventArgs> OnContextMenu(string menuId) =>
        EventCallback.Factory.Create<MouseEventArgs>(this, e => ShowContextMenu(e, menuId));

    /// <summary>
    /// The header is the same in both page states.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "main-header");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
        builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
        // The sidebar toggle runs in the browser through ToggleSidebar.
        builder.AddAttribute(7, "onclick", OnClickAsync(ToggleSidebar));
        builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
        builder.CloseElement();
        builder.AddMarkupContent(9, "<img src=\"images/discover11.png\" width=\"40\" alt=\"image\">");
        builder.OpenElement(10, "div");
        builder.OpenElement(11, "h4");
        builder.AddAttribute(12, "class", "mb-0");
        builder.AddContent(13, Globals.Langu.Term("discover.discover"));
        builder.CloseElement();
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "sub-title");
        builder.AddContent(16, Globals.Langu.Term("discover.discoverHeading"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSearchPage(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid position-relative");
        // Sequence 2 is used only while loading. Skipping a sequence number is allowed, because
        // the numbers only need to increase.
        if (ShowLoading)
        {
            builder.AddMarkupContent(2, LoadingOverlayMarkup);
        }
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row d-flex flex-row-1 mt-0");
        builder.AddAttribute(5, "id", "main-area");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row main-con-row");

        builder.OpenRegion(8);
        RenderSearchForm(builder);
        builder.CloseRegion();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-md-12");
        // The history panel renders only when GetLastTags found rows.
        if (HasKeywordSearchEarlier)
        {
            builder.OpenRegion(11);
            RenderKeywordHistory(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();

        if (ShowModal)
        {
            builder.OpenRegion(12);
            // A null close title leaves the close button without a tooltip.
            RenderModal(builder, "customModalLabel", Globals.Langu.Term("modal.aiSuggestedKeywords"), null, "modal-body",
                RenderKeywordSuggestions, RenderAddAllKeywordsFooter);
            builder.CloseRegion();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSearchForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "py-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "heading-sec");
        builder.OpenElement(6, "h5");
        builder.AddAttribute(7, "class", "text-white mb-0");
        builder.AddContent(8, Globals.Langu.Term("discover.discoverVideosAndStats"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "left-content-sec py-3 px-3");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "d-lg-flex align-items-center mb-3");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "label-sec");
        builder.OpenRegion(15);
        RenderOptionLabel(builder, "type-keyword", Globals.Langu.Term("discover.lblKeyword"));
        builder.CloseRegion();
        builder.CloseElement();
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "text-area-sec d-flex align-items-center");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "flex-grow-1 position-relative");
        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "placeholder", Globals.Langu.Term("discover.writeAnyKeywords"));
        builder.AddAttribute(22, "type", "text");
        builder.AddAttribute(23, "class", "form-control");
        builder.AddAttribute(24, "id", "type-keyword");
        // Focus and blur set IsInputFieldFocus, which shows and hides the dropdown below.
        builder.AddAttribute(25, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, SetFocusToInputField));
        builder.AddAttribute(26, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, UnSetFocusToInputField));
        builder.AddAttribute(27, "onmouseover", OnHover("discover.enterKeywordToDiscoverVideos"));
        builder.AddAttribute(28, "autocomplete", "off");
        // FormatValue together with CreateBinder and SetUpdatesAttributeName is the code form of
        // @bind on the value attribute.
        builder.AddAttribute(29, "value", BindConverter.FormatValue(VideoKeyword));
        // The binder updates VideoKeyword on change, that is on blur or Enter, not on every
        // keystroke.
        builder.AddAttribute(30, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => VideoKeyword = value, VideoKeyword));
        // This tells the renderer that the browser changes "value" itself, so the input's current
        // text is tracked between renders.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "list-sugg-sec");
        // When the input is unfocused, the display value is left empty, so the stylesheet's
        // default visibility applies.
        builder.AddAttribute(33, "style", "display: " + (IsInputFieldFocus ? "block" : ""));
        // The suggestion items use mousedown, not click, because mousedown fires before the
        // input's blur hides the list.
        foreach (var keyword in LastKeywords)
        {
            // Each history entry reuses the same sequence numbers, since the entries are siblings
            // made in a loop.
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "list-item");
            // Each lambda captures its own foreach variable, so each item acts on its own keyword.
            builder.AddAttribute(36, "onmousedown", OnClick(() => SelectKeyword(keyword)));
            builder.OpenElement(37, "span");
            builder.AddContent(38, keyword.Keyword);
            builder.CloseElement();
            builder.OpenElement(39, "img");
            builder.AddAttribute(40, "src", "images/cross.png");
            builder.AddAttribute(41, "class", "list-item-cross");
            builder.AddAttribute(42, "alt", "image");
            builder.AddAttribute(43, "role", "button");
            builder.AddAttribute(44, "onmousedown", OnClick(() => DeleteThisSearchedKeywords(keyword)));
            builder.CloseElement();
            builder.CloseElement();
        }
        // The "clear all" row appears only when there is history to clear.
        if (LastKeywords.Count > 0)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "list-item");
            builder.AddAttribute(47, "role", "button");
            builder.AddAttribute(48, "onmousedown", OnClick(DeleteAllSearchedKeywords));
            builder.OpenElement(49, "span");
            builder.AddContent(50, Globals.Langu.Term("btn.clearAll"));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(51, "button");
        builder.AddAttribute(52, "class", "btn btn-transparent");
        // The AI button beside the box sends the typed keyword.
        builder.AddAttribute(53, "onclick", OnClickAsync(BtnGetKeywordsAI));
        builder.AddAttribute(54, "onmouseover", OnHover("btn.getKeywordsAI"));
        builder.AddAttribute(55, "title", Globals.Langu.Term("btn.getKeywordsAI"));
        builder.AddMarkupContent(56, "<img src=\"images/ailogo.png\" width=\"36\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "d-lg-flex align-items-center mb-3");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "label-sec");
        builder.OpenRegion(61);
        RenderOptionLabel(builder, "no-video", Globals.Langu.Term("discover.lblNumOfVideos"));
        builder.CloseRegion();
        builder.CloseElement();
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "text-area-sec");
        builder.OpenElement(64, "select");
        builder.AddAttribute(65, "name", "txtNoVideo");
        builder.AddAttribute(66, "class", "form-select");
        builder.AddAttribute(67, "id", "no-video");
        // Both events are attached. The binder updates VideoCount on input, and then
        // HandleSelectionChange may reset it on change.
        builder.AddAttribute(68, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleSelectionChange));
        builder.AddAttribute(69, "onmouseover", OnHover("discover.selectTheNumberOfVdeos"));
        builder.AddAttribute(70, "value", BindConverter.FormatValue(VideoCount));
        // The select binds as an int, so every option value must parse as a number.
        builder.AddAttribute(71, "oninput", EventCallback.Factory.CreateBinder(this, (int value) => VideoCount = value, VideoCount));
        builder.SetUpdatesAttributeName("value");
        builder.OpenRegion(72);
        // Values and texts are the same here, and the int binder parses the value.
        RenderOptions(builder, ("5", "5"), ("10", "10"), ("25", "25"), ("50", "50"), ("75", "75"), ("100", "100"));
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "d-lg-flex align-items-center mb-3");
        // The empty label column shows only on large screens (d-none d-lg-block), where it lines
        // the button up with the fields above.
        builder.AddMarkupContent(75, "<div class=\"label-sec d-lg-block d-none\"><label for=\"no-video\" class=\"text-white text-nowrap\"></label></div>");
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "text-lg-start text-center");
        builder.OpenElement(78, "button");
        builder.AddAttribute(79, "title", Globals.Langu.Term("btn.findVideos"));
        builder.AddAttribute(80, "class", "btn btn-custom");
        builder.AddAttribute(81, "onclick", OnClickAsync(FindVideoClicked));
        builder.AddAttribute(82, "onmouseover", OnHover("discover.clickToDiscoverVideos"));
        builder.AddContent(83, Globals.Langu.Term("btn.go"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderKeywordHistory(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "bottom-content-sec mt-3 mb-3");
        // This heading is fixed English text, not taken from Globals.Langu.
        builder.AddMarkupContent(4, "<div class=\"heading-sec\"><h5 class=\"text-white mb-0\">Keyword searched earlier</h5></div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-md-12");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "keyword-serach-sec p-3");
        foreach (var tag in ListTag)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "title", Globals.Langu.Term("discover.clickToSelectKeyword"));
            builder.AddAttribute(13, "class", "keyword-serach-item");
            builder.AddAttribute(14, "role", "button");
            // Clicking an entry only fills the keyword box through SelectKeyword(string).
            builder.AddAttribute(15, "onclick", OnClick(() => SelectKeyword(tag.Keyword)));
            builder.OpenElement(16, "span");
            builder.AddContent(17, tag.Keyword);
            builder.CloseElement();
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "delete-sec");
            builder.OpenElement(20, "img");
            builder.AddAttribute(21, "title", Globals.Langu.Term("discover.removekeyword"));
            builder.AddAttribute(22, "src", "images/delete-icon.png");
            builder.AddAttribute(23, "width", "20");
            builder.AddAttribute(24, "role", "button");
            builder.AddAttribute(25, "alt", "image");
            // Stopping propagation keeps the delete click from also selecting the keyword in the
            // parent item.
            builder.AddEventStopPropagationAttribute(26, "onclick", true);
            builder.AddAttribute(27, "onclick", OnClick(() => RemoveKeywordFromHistory(tag)));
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

    private void RenderKeywordSuggestions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddContent(1, Globals.Langu.Term("modal.KeywordSuggestionsInstructionsForTags"));
        builder.CloseElement();
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
        foreach (var keyword in KeywordsAI)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "keyword-serach-item px-3 py-1");
            builder.AddAttribute(6, "style", "cursor: pointer");
            // A left click appends the keyword to the shared service. A right click, through
            // Right_Clicked, puts it into the search box and closes the modal.
            builder.AddAttribute(7, "onclick", OnClick(() => BtnAddKeyword(keyword)));
            builder.AddAttribute(8, "oncontextmenu", OnClick(() => Right_Clicked(keyword)));
            builder.OpenElement(9, "span");
            builder.AddContent(10, keyword);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Shared by both keyword modals, on the search page and on the results page.
    /// </summary>
    private void RenderAddAllKeywordsFooter(RenderTreeBuilder builder)
    {
        builder.OpenRegion(0);
        // Passed with dismiss false, so the button gets no data-bs-dismiss attribute, and its
        // handler does not close the modal either.
        RenderFooterButton(builder, "btn btn-custom", false, Globals.Langu.Term("btn.addAllKeywords"), OnClick(AddAllKeywords), Globals.Langu.Term("btn.addAllKeywords"));
        builder.CloseRegion();
        builder.OpenRegion(1);
        RenderFooterButton(builder, "btn btn-secondary", true, Globals.Langu.Term("btn.closeThisWindow"), OnClick(CloseModal), Globals.Langu.Term("btn.close"));
        builder.CloseRegion();
    }

    private void RenderResultsPage(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid position-relative");
        if (ShowLoading)
        {
            builder.AddMarkupContent(2, LoadingOverlayMarkup);
        }
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row d-flex flex-row-1 mt-0");
        builder.AddAttribute(5, "id", "main-area");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row main-con-row");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-lg-9 px-0");
        builder.AddAttribute(10, "id", "discover-left");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "px-3");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "left-content-sec py-3");
        builder.OpenRegion(15);
        RenderSortAndFilter(builder);
        builder.CloseRegion();
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "dis-con-sec");
        // With an empty or null list the container stays empty, and the sort bar still renders.
        if (VideoList != null && VideoList.Count > 0)
        {
            foreach (var video in VideoList)
            {
                // A region per video gives each RenderVideo call its own sequence-number scope.
                // This lets the same numbers repeat inside the loop without confusing the diff.
                builder.OpenRegion(18);
                RenderVideo(builder, video);
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-lg-3 px-0");
        builder.AddAttribute(21, "id", "discover-right");
        // The right column shows either the statistics or the selected video's keywords, switched
        // by ShowKeywords.
        if (!ShowKeywords)
        {
            // Only one of the two regions renders, because the two conditions are opposites.
            builder.OpenRegion(22);
            RenderStatistics(builder);
            builder.CloseRegion();
        }
        if (ShowKeywords)
        {
            builder.OpenRegion(23);
            RenderVideoKeywords(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();
        builder.CloseElement();

        // The four modal blocks are separate ifs. Each opener sets a single flag, and CloseModal
        // clears them all.
        if (ShowModalTitle)
        {
            builder.OpenRegion(24);
            RenderModal(builder, "aiTitleLabel", Globals.Langu.Term("modal.aiSuggestedTitles"), Globals.Langu.Term("btn.closeThePopup"), "modal-body",
                content =>
                {
                    // The body is a RenderFragment with its own builder, so its sequence numbers
                    // start again at 0.
                    content.OpenElement(0, "h4");
                    content.AddContent(1, OriginalTitle);
                    content.CloseElement();
                    content.OpenElement(2, "div");
                    content.AddAttribute(3, "class", "ms-2 my-3 aiTitle-key");
                    foreach (var title in TitlesAI)
                    {
                        content.OpenElement(4, "div");
                        content.AddAttribute(5, "class", "d-flex align-items-center gap-2 mb-2");
                        content.OpenElement(6, "div");
                        content.AddAttribute(7, "class", "flex-grow-1 ai-title");
                        content.AddContent(8, title);
                        content.CloseElement();
                        content.OpenElement(9, "button");
                        content.AddAttribute(10, "class", "btn btn-custom");
                        // Use sends this title to the shared service.
                        content.AddAttribute(11, "onclick", OnClick(() => UseTitle(title)));
                        content.AddAttribute(12, "title", Globals.Langu.Term("btn.useThisTitle"));
                        content.AddContent(13, Globals.Langu.Term("btn.use"));
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                },
                content => RenderFooterButton(content, "btn btn-secondary", true, Globals.Langu.Term("btn.closeThePopup"), OnClick(CloseModal), Globals.Langu.Term("btn.close")));
            builder.CloseRegion();
        }

        if (ShowModalDesc)
        {
            builder.OpenRegion(25);
            RenderModal(builder, "aiDesLabel", Globals.Langu.Term("modal.descriptionFromAI"), Globals.Langu.Term("btn.closeThePopup"), "modal-body",
                content =>
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "ms-2 my-3");
                    content.OpenElement(2, "textarea");
                    content.AddAttribute(3, "class", "ai-des-sec");
                    // The textarea is two-way bound, so edits reach DesciptionAI on change.
                    content.AddAttribute(4, "value", BindConverter.FormatValue(DesciptionAI));
                    content.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => DesciptionAI = value, DesciptionAI));
                    content.SetUpdatesAttributeName("value");
                    content.CloseElement();
                    content.CloseElement();
                },
                content =>
                {
                    content.OpenRegion(0);
                    // Rewrite, Copy and Use all read DesciptionAI, the text currently in the
                    // textarea.
                    RenderFooterButton(content, "btn btn-custom", true, null, OnClickAsync(ReWriteDesc), Globals.Langu.Term("btn.generateAnotherReWrite"));
                    content.CloseRegion();
                    content.OpenRegion(1);
                    RenderFooterButton(content, "btn btn-custom", true, null, OnClickAsync(CopyToClipboard), Globals.Langu.Term("btn.copyToClipboard"));
                    content.CloseRegion();
                    content.OpenRegion(2);
                    RenderFooterButton(content, "btn btn-custom", true, null, OnClick(() => UseDescription(DesciptionAI)), Globals.Langu.Term("btn.use"));
                    content.CloseRegion();
                    content.OpenRegion(3);
                    RenderFooterButton(content, "btn btn-secondary", true, null, OnClick(CloseModal), Globals.Langu.Term("btn.close"));
                    content.CloseRegion();
                });
            builder.CloseRegion();
        }

        if (ShowModalKeywords)
        {
            builder.OpenRegion(26);
            // On the results page, keyword items go through RenderSuggestedTags, so each one also
            // gets a context menu with group and search actions.
            RenderModal(builder, "customModalLabel", Globals.Langu.Term("modal.aiSuggestedKeywords"), Globals.Langu.Term("btn.closeThePopup"), "modal-body pt-0",
                content => RenderSuggestedTags(content, "keyword-top py-3", Globals.Langu.Term("modal.KeywordSuggestionsInstructionsForTags"), KeywordsAI, false),
                RenderAddAllKeywordsFooter);
            builder.CloseRegion();
        }

        if (ShowModelHashtags)
        {
            builder.OpenRegion(27);
            // With isHashtag true, clicks append hashtags and the menus offer the hashtag actions.
            RenderModal(builder, "customModalLabel", Globals.Langu.Term("modal.aiSuggestedhashtags"), Globals.Langu.Term("btn.closeThePopup"), "modal-body",
                content => RenderSuggestedTags(content, null, Globals.Langu.Term("modal.KeywordSuggestionsInstructionsForHashtag"), HashtagsAI, true),
                content => RenderFooterButton(content, "btn btn-secondary", true, Globals.Langu.Term("btn.closeThisWindow"), OnClick(CloseModal), Globals.Langu.Term("btn.close")));
            builder.CloseRegion();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSortAndFilter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "heading-sec-dis d-flex align-items-center row mb-3 sort-sec");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex gap-2 flex-wrap w-100");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "mb-lg-0 mb-2 pe-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex align-items-center gap-2");
        builder.OpenRegion(8);
        RenderOptionLabel(builder, "type-keyword", Globals.Langu.Term("discover.lblSort"));
        builder.CloseRegion();
        builder.OpenElement(9, "select");
        builder.AddAttribute(10, "name", "txtsort");
        builder.AddAttribute(11, "class", "form-select");
        builder.AddAttribute(12, "id", "sort");
        builder.AddAttribute(13, "onmouseover", OnHover("discover.clickToSort"));
        // The enum is formatted as its name, which selects the matching option.
        builder.AddAttribute(14, "value", BindConverter.FormatValue(SortedBy));
        // Option values must match Sortmode names for the enum binder to parse them. Dislikes is
        // not offered here, although GetSorted handles it.
        builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder<Sortmode>(this, value => SortedBy = value, SortedBy));
        builder.SetUpdatesAttributeName("value");
        builder.OpenRegion(16);
        RenderOptions(builder,
            ("Likes", Globals.Langu.Term("discover.likes")),
            ("Comments", Globals.Langu.Term("discover.comments")),
            ("Views", Globals.Langu.Term("discover.views")),
            ("Ranking", Globals.Langu.Term("discover.ranking")),
            ("Published", Globals.Langu.Term("discover.published")));
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "d-flex align-items-center gap-2");
        builder.OpenRegion(20);
        RenderOptionLabel(builder, "type-keyword", Globals.Langu.Term("discover.lblFilter"));
        builder.CloseRegion();
        builder.OpenElement(21, "select");
        builder.AddAttribute(22, "name", "txtfilter");
        builder.AddAttribute(23, "class", "form-select");
        builder.AddAttribute(24, "id", "filter");
        builder.AddAttribute(25, "onmouseover", OnHover("discover.clickToFilter"));
        builder.AddAttribute(26, "value", BindConverter.FormatValue(FilteredBy));
        // Only Likes, Comments and Views are offered. FilteredBy starts as Likes, so a filter
        // always applies, and with a minimum of 0 nothing is removed.
        builder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder<Filtermode>(this, value => FilteredBy = value, FilteredBy));
        builder.SetUpdatesAttributeName("value");
        builder.OpenRegion(28);
        RenderOptions(builder,
            ("Likes", Globals.Langu.Term("discover.likes")),
            ("Comments", Globals.Langu.Term("discover.comments")),
            ("Views", Globals.Langu.Term("discover.views")));
        builder.CloseRegion();
        builder.CloseElement();
        builder.OpenRegion(29);
        RenderOptionLabel(builder, "type-keyword", Globals.Langu.Term("discover.min"));
        builder.CloseRegion();
        builder.OpenElement(30, "input");
        builder.AddAttribute(31, "type", "text");
        builder.AddAttribute(32, "class", "form-control");
        builder.AddAttribute(33, "id", "type-count");
        builder.AddAttribute(34, "placeholder", "Minimum Count");
        builder.AddAttribute(35, "onmouseover", OnHover("discover.enterMinimumCount"));
        builder.AddAttribute(36, "value", BindConverter.FormatValue(SortMinCount));
        // The minimum count binds as an int. Non-numeric text is not parsed into SortMinCount.
        builder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => SortMinCount = value, SortMinCount));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(38, "button");
        builder.AddAttribute(39, "title", Globals.Langu.Term("discover.sortAndFilterVideo"));
        builder.AddAttribute(40, "class", "btn btn-custom flex-grow-1");
        builder.AddAttribute(41, "onclick", OnClickAsync(SortButtonCliked));
        builder.AddAttribute(42, "onmouseover", OnHover("discover.clickToSortAndFilter"));
        builder.AddContent(43, Globals.Langu.Term("btn.go"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "text-dis-start");
        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "class", "btn btn-custom txet-nowrap");
        // DiscoverNewKeyword returns to the search form without clearing the results.
        builder.AddAttribute(48, "onclick", OnClick(DiscoverNewKeyword));
        builder.AddAttribute(49, "title", Globals.Langu.Term("discover.generateForNewTopic"));
        builder.AddAttribute(50, "onmouseover", OnHover("discover.clickToNewDIscover"));
        builder.AddContent(51, Globals.Langu.Term("discover.discoverNewKeyword"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderVideo(RenderTreeBuilder builder, YouTuber.VideoInfo video)
    {
        // Menu ids include the video id, so each video's right-click menu targets its own list
        // element.
        var titleMenuId = "descoverTitleMenu-" + video.VideoID;
        // The thumbnail menu gets its own id, separate from the title menu's.
        var thumbnailMenuId = "descoverthumbnaillMenu-" + video.VideoID;
        // The ratio is computed per video during rendering and stored in a shared field.
        // RenderStat reads it right after, before the next video overwrites it. Example: 12,000
        // views and 300 likes give "40:1".
        var viewsToLikesRatio = Ratio(video.ViewCount, video.NumLikes);
        // A ratio of 0 shows as "0" rather than "0:1". Ratio gives 0 when views are fewer than
        // likes.
        ViewsToLikes = viewsToLikesRatio > 0 ? viewsToLikesRatio.ToString() + ":" + 1.ToString() : "0";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "discover-detail-sec");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-start gap-2");
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "src", "images/ailogo.png");
        builder.AddAttribute(6, "width", "25");
        builder.AddAttribute(7, "alt", "image");
        // Passes video.Title as stored, not the decoded text shown below.
        builder.AddAttribute(8, "onclick", OnClickAsync(() => BtnGetTitleAI(video.Title)));
        builder.AddAttribute(9, "onmouseover", OnHover("btn.getAlternativeTitlesFromAI"));
        builder.AddAttribute(10, "title", Globals.Langu.Term("btn.getAlternativeTitlesFromAI"));
        builder.CloseElement();
        builder.OpenElement(11, "h5");
        builder.AddAttribute(12, "oncontextmenu", OnContextMenu(titleMenuId));
        builder.AddAttribute(13, "onmouseover", OnHover("discover.rightClickToCopyTitleAndUrl"));
        // Titles may arrive HTML-encoded, so they are decoded before display. AddContent then
        // encodes them again for safe output.
        builder.AddContent(14, System.Web.HttpUtility.HtmlDecode(video.Title));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "d-lg-flex gap-3");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "discover-detail-left-sec text-center");
        builder.OpenElement(19, "img");
        builder.AddAttribute(20, "style", "cursor:pointer");
        // A left click opens the video through ShowUrl and the system handler.
        builder.AddAttribute(21, "onclick", OnClick(() => ShowUrl(video.URL)));
        builder.AddAttribute(22, "oncontextmenu", OnContextMenu(thumbnailMenuId));
        builder.AddAttribute(23, "src", video.Thumbnail);
        builder.AddAttribute(24, "width", "250");
        builder.AddAttribute(25, "class", "d-block mb-2 m-auto");
        builder.AddAttribute(26, "alt", "Thumbnail");
        builder.AddAttribute(27, "onmouseover", OnHover("discover.rightClickToViewVideoCopyUrl"));
        builder.CloseElement();
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "btn btn-custom mb-3");
        builder.AddAttribute(30, "onclick", OnClickAsync(() => ViewKeywordClicked(video.VideoID, video.Description)));
        builder.AddAttribute(31, "title", Globals.Langu.Term("btn.viewKeywords"));
        builder.AddAttribute(32, "onmouseover", OnHover("discover.clickToViewKeywords"));
        builder.AddContent(33, Globals.Langu.Term("btn.viewKeywords"));
        builder.CloseElement();
        builder.OpenElement(34, "ul");
        builder.AddAttribute(35, "id", thumbnailMenuId);
        builder.AddAttribute(36, "class", "contextmenu-ul");
        builder.OpenElement(37, "li");
        builder.OpenElement(38, "a");
        // The "view video" entry is a plain link to the URL, with no click handler.
        builder.AddAttribute(39, "href", video.URL);
        builder.AddAttribute(40, "class", "text-decoration-none text-white");
        builder.AddMarkupContent(41, "<img src=\"images/viewVideo.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(42, Globals.Langu.Term("context.viewVideo"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenRegion(43);
        RenderMenuAction(builder, "images/Copy-thumbnail-url-1.png", Globals.Langu.Term("context.copyThumbnailURL"), OnClickAsync(() => CopyToClipboard(video.Thumbnail, thumbnailMenuId)));
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "discover-detail-right-sec w-100");
        builder.OpenElement(46, "textarea");
        builder.AddAttribute(47, "class", "text-sec");
        // The description is the textarea's content. It is not bound, so edits there are not read
        // back.
        builder.AddContent(48, video.Description);
        builder.CloseElement();
        builder.OpenElement(49, "ul");
        builder.OpenRegion(50);
        // Each count is formatted for this video with Globals.FormatNumber.
        RenderStat(builder, Globals.Langu.Term("discover.likes"), "images/icon1.png", Globals.FormatNumber(video.NumLikes));
        builder.CloseRegion();
        builder.OpenRegion(51);
        RenderStat(builder, Globals.Langu.Term("discover.views"), "images/icon3.png", Globals.FormatNumber(video.ViewCount));
        builder.CloseRegion();
        builder.OpenRegion(52);
        RenderStat(builder, Globals.Langu.Term("discover.comments"), "images/icon4.png", Globals.FormatNumber(video.CommentCount));
        builder.CloseRegion();
        builder.OpenRegion(53);
        // ViewsToLikes was set at the top of this method for this video.
        RenderStat(builder, Globals.Langu.Term("discover.imgViewsToLikes"), "images/icon6.png", ViewsToLikes);
        builder.CloseRegion();
        builder.OpenElement(54, "li");
        builder.AddAttribute(55, "title", Globals.Langu.Term("btn.getDescriptionAltAI"));
        builder.AddAttribute(56, "onmouseover", OnHover("btn.getDescriptionAltAI"));
        // Both this button and the keyword button below send this video's description.
        builder.AddAttribute(57, "onclick", OnClickAsync(() => BtnGetDescriptionAI(video.Description)));
        builder.AddMarkupContent(58, "<img src=\"images/ailogo.png\" width=\"25\" alt=\"image\">");
        builder.CloseElement();
        builder.OpenElement(59, "li");
        builder.AddAttribute(60, "title", Globals.Langu.Term("btn.getKeywordAI"));
        builder.AddAttribute(61, "onmouseover", OnHover("btn.getKeywordAI"));
        builder.AddAttribute(62, "onclick", OnClickAsync(() => BtnGetKeywordsAI(video.Description)));
        builder.AddMarkupContent(63, "<img src=\"images/ailogo.png\" width=\"25\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(64, "ul");
        // The title menu comes after the card body, and the h5 right click finds it by
        // titleMenuId.
        builder.AddAttribute(65, "id", titleMenuId);
        builder.AddAttribute(66, "class", "contextmenu-ul");
        builder.OpenRegion(67);
        RenderMenuAction(builder, "images/copyclipboard.png", Globals.Langu.Term("context.copyClipboard"), OnClickAsync(() => CopyToClipboard(video.Title, titleMenuId)));
        builder.CloseRegion();
        builder.OpenRegion(68);
        RenderMenuAction(builder, "images/copyclipboard.png", Globals.Langu.Term("context.copyURL"), OnClickAsync(() => CopyToClipboard(video.URL, titleMenuId)));
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderStatistics(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main-content-right-sec");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "right-sidebar-main-heading");
        // The heading shows Keyword, the term of the search that produced these results.
        builder.AddContent(4, Keyword);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "right-sidebar-sub-heading");
        builder.AddContent(7, Globals.Langu.Term("stats.averageStats"));
        builder.CloseElement();
        builder.OpenElement(8, "ul");
        builder.AddAttribute(9, "class", "right-sidebar-list");
        builder.OpenRegion(10);
        RenderStat(builder, Globals.Langu.Term("btn.likes"), "images/icon1.png", AvgLikes);
        builder.CloseRegion();
        builder.OpenRegion(11);
        RenderStat(builder, Globals.Langu.Term("btn.views"), "images/icon3.png", AvgViews);
        builder.CloseRegion();
        builder.OpenRegion(12);
        RenderStat(builder, Globals.Langu.Term("btn.comments"), "images/icon4.png", AvgComments);
        builder.CloseRegion();
        builder.OpenRegion(13);
        RenderStat(builder, Globals.Langu.Term("btn.ratioViewsToComments"), "images/icon5.png", AvgViewsToComments);
        builder.CloseRegion();
        builder.OpenRegion(14);
        RenderStat(builder, Globals.Langu.Term("btn.ratioViewsToLikes"), "images/icon6.png", AvgViewsToLikes);
        builder.CloseRegion();
        builder.CloseElement();
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "right-sidebar-sub-heading");
        builder.AddContent(17, Globals.Langu.Term("stats.audianceCentiment"));
        builder.CloseElement();
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "ms-2 my-3");
        builder.OpenElement(20, "img");
        // Empty until GetAudienceSentiment sets it.
        builder.AddAttribute(21, "src", SentimentIcon);
        builder.CloseElement();
        builder.AddContent(22, " ");
        builder.AddContent(23, AudienceSentiment);
        builder.CloseElement();
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "right-sidebar-sub-heading mt-2");
        builder.AddContent(26, Globals.Langu.Term("stats.rankingDefuculty"));
        builder.CloseElement();
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "ranking-sec");
        builder.OpenRegion(29);
        // The colour class is appended after " mb-2 ", giving for example " mb-2 color-green".
        RenderRankingDifficulty(builder, FirstRankDifficulty, FirstProgress, " mb-2 " + FirstProgressColor);
        builder.CloseRegion();
        builder.OpenRegion(30);
        RenderRankingDifficulty(builder, LastRankDifficulty, LastProgress, "mb-2 " + LastProgressColor);
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The progress bar value is expected on a 0 to 100 scale, to match max.
    /// </summary>
    private static void RenderRankingDifficulty(RenderTreeBuilder builder, string label, int progress, string cssClass)
    {
        // Example: a label and score 62 render the label, a space and 62 in a span, then a bar at
        // 62 of 100.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ms-2");
        builder.AddContent(2, label);
        builder.AddContent(3, " ");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "ranking-pre");
        builder.AddContent(6, progress);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", cssClass);
        builder.OpenElement(9, "progress");
        builder.AddAttribute(10, "value", progress);
        builder.AddAttribute(11, "max", "100");
        builder.AddAttribute(12, "class", "w-100");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderVideoKeywords(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main-content-right-sec");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "right-sidebar-main-heading");
        builder.AddContent(4, Globals.Langu.Term("discover.lblKeywordHead"));
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "ms-2 my-3");
        builder.AddContent(7, Globals.Langu.Term("discover.txtBlockViewKeyword"));
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "right-sidebar-sub-heading");
        builder.AddContent(10, Globals.Langu.Term("discover.lblTag"));
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap");
        // These null checks guard the lists returned by the keyword lookups.
        if (Tags != null)
        {
            foreach (var tag in Tags)
            {
                builder.OpenRegion(13);
                // With inModal false, page items use the ordinary context menu and the hover hint.
                RenderTagItem(builder, tag, false, false);
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "right-sidebar-sub-heading mt-2");
        builder.AddContent(16, Globals.Langu.Term("discover.lblHashtag"));
        builder.CloseElement();
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap");
        if (Hashtags != null)
        {
            foreach (var hashtag in Hashtags)
            {
                builder.OpenRegion(19);
                RenderTagItem(builder, hashtag, true, false);
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "text-end");
        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "class", "btn btn-custom-clear btn-back");
        builder.AddAttribute(24, "onclick", OnClick(BackButtonClicked));
        builder.AddAttribute(25, "title", Globals.Langu.Term("btn.back"));
        builder.AddContent(26, Globals.Langu.Term("btn.back"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// introClass may be null, in which case the intro div gets no class attribute.
    /// </summary>
    private void RenderSuggestedTags(RenderTreeBuilder builder, string introClass, string introText, List<string> items, bool isHashtag)
    {
        builder.OpenElement(0, "div");
        // With a null introClass the attribute is left out rather than set empty.
        if (introClass != null)
        {
            builder.AddAttribute(1, "class", introClass);
        }
        builder.AddContent(2, introText);
        builder.CloseElement();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
        foreach (var item in items)
        {
            builder.OpenRegion(5);
            RenderTagItem(builder, item, isHashtag, true);
            builder.CloseRegion();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Modal items open the modal-specific context menu and get no hover hint. Items on the page
    /// use the ordinary menu and hint.
    /// </summary>
    private void RenderTagItem(RenderTreeBuilder builder, string tag, bool isHashtag, bool inModal)
    {
        // The context-menu id is built from the tag text. A tag and a hashtag with the same text
        // still get different ids because of the prefix. Two identical tags in one list share an
        // id.
        var menuId = (isHashtag ? "hashtagsmenu-" : "tagsmenu-") + tag;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "keyword-serach-item px-3 py-1 curser-pointer");
        builder.AddAttribute(2, "oncontextmenu", inModal
            ? EventCallback.Factory.Create<MouseEventArgs>(this, e => ShowModalContextMenu(e, menuId))
            : OnContextMenu(menuId));
        // A left click appends the item to the optimize page's tag or hashtag list.
        builder.AddAttribute(3, "onclick", isHashtag ? OnClick(() => BtnAddHashtag(tag)) : OnClick(() => BtnAddKeyword(tag)));
        if (!inModal)
        {
            builder.AddAttribute(4, "onmouseover", OnHover(isHashtag ? "discover.leftAndRightClickOnHashtag" : "discover.leftAndRightClickOnTag"));
        }
        builder.OpenElement(5, "span");
        builder.AddContent(6, tag);
        builder.CloseElement();
        builder.CloseElement();

        // The menu list is a sibling of the item and is found by its id when it is shown.
        builder.OpenElement(7, "ul");
        builder.AddAttribute(8, "id", menuId);
        builder.AddAttribute(9, "class", "contextmenu-ul");
        builder.OpenRegion(10);
        RenderMenuAction(builder, "images/copyclipboard.png", Globals.Langu.Term("context.copyClipboard"), OnClickAsync(() => CopyToClipboard(tag, menuId)));
        builder.CloseRegion();
        builder.OpenRegion(11);
        RenderMenuAction(builder, "images/analyze1.png",
            Globals.Langu.Term(isHashtag ? "context.getSimilarHashtagAI" : "context.getSimilarTagAI"),
            isHashtag ? OnClickAsync(() => SearchHashtagWithAI(tag, menuId)) : OnClickAsync(() => SearchTagWithAI(tag, menuId)));
        builder.CloseRegion();
        builder.OpenRegion(12);
        RenderMenuAction(builder, "images/analyze1.png",
            Globals.Langu.Term(isHashtag ? "context.searchHashtag" : "context.searchTag"),
            isHashtag ? OnClick(() => SearchHashtag(tag)) : OnClick(() => SearchTag(tag)));
        builder.CloseRegion();
        builder.OpenElement(13, "li");
        builder.AddAttribute(14, "class", "position-relative");
        builder.OpenElement(15, "a");
        builder.AddAttribute(16, "class", "text-decoration-none text-white");
        builder.AddMarkupContent(17, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\">");
        builder.AddContent(18, Globals.Langu.Term("context.addGroup"));
        builder.CloseElement();
        // The submenu lists groups of the matching kind: hashtag groups for hashtags and tag
        // groups for tags.
        builder.OpenElement(19, "ul");
        builder.AddAttribute(20, "class", "contextmenu-ul-sub");
        if (isHashtag)
        {
            foreach (var group in ListHashtagGroups)
            {
                builder.OpenRegion(21);
                // group.Id is captured for each iteration, so each entry adds to its own group.
                RenderGroupItem(builder, group.GroupName, OnClickAsync(() => AddToHashtagGroup(group.Id, tag, menuId)));
                builder.CloseRegion();
            }
        }
        else
        {
            foreach (var group in ListTagGroups)
            {
                builder.OpenRegion(22);
                RenderGroupItem(builder, group.GroupName, OnClickAsync(() => AddToTagGroup(group.Id, tag, menuId)));
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The modal is shown by rendering it with the "show" class and display:block, not through the
    /// Bootstrap script. Closing it always goes through CloseModal.
    /// </summary>
    private void RenderModal(RenderTreeBuilder builder, string labelId, string heading, string closeTitle, string bodyClass, RenderFragment body, RenderFragment footer)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal fade show");
        // Every modal rendered here gets the element id "customModal".
        builder.AddAttribute(2, "id", "customModal");
        builder.AddAttribute(3, "tabindex", "-1");
        // aria-labelledby is fixed to "customModalLabel", whatever labelId the heading receives.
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
        builder.AddAttribute(16, "id", labelId);
        builder.AddContent(17, heading);
        builder.CloseElement();
        builder.OpenElement(18, "button");
        builder.AddAttribute(19, "type", "button");
        builder.AddAttribute(20, "class", "btn btn-transparent");
        builder.AddAttribute(21, "data-bs-dismiss", "modal");
        builder.AddAttribute(22, "aria-label", "Close");
        // Closing goes through CloseModal, which clears the flags so the modal drops out of the
        // next render.
        builder.AddAttribute(23, "onclick", OnClick(CloseModal));
        if (closeTitle != null)
        {
            builder.AddAttribute(24, "title", closeTitle);
        }
        builder.AddMarkupContent(25, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", bodyClass);
        // AddContent with a RenderFragment renders the body inside this div.
        builder.AddContent(28, body);
        builder.CloseElement();
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "modal-footer");
        builder.AddContent(31, footer);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderFooterButton(RenderTreeBuilder builder, string cssClass, bool dismiss, string title, EventCallback<MouseEventArgs> onClick, string text)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", cssClass);
        // dismiss adds data-bs-dismiss, and a null title leaves out the tooltip.
        if (dismiss)
        {
            builder.AddAttribute(3, "data-bs-dismiss", "modal");
        }
        if (title != null)
        {
            builder.AddAttribute(4, "title", title);
        }
        builder.AddAttribute(5, "onclick", onClick);
        builder.AddContent(6, text);
        builder.CloseElement();
    }

    private static void RenderMenuAction(RenderTreeBuilder builder, string icon, string text, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenElement(0, "li");
        builder.OpenElement(1, "a");
        builder.AddAttribute(2, "class", "text-decoration-none text-white");
        // The handler sits on the anchor, so clicking the icon or the text runs it.
        builder.AddAttribute(3, "onclick", onClick);
        // The icon path is placed into raw markup. Callers pass only constant image paths.
        builder.AddMarkupContent(4, $"<img src=\"{icon}\" width=\"20\" alt=\"image\">");
        builder.AddContent(5, text);
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderGroupItem(RenderTreeBuilder builder, string groupName, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenElement(0, "li");
        // Unlike RenderMenuAction, the handler sits on the li element itself.
        builder.AddAttribute(1, "onclick", onClick);
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "text-decoration-none text-white");
        builder.AddMarkupContent(4, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\"> ");
        builder.AddContent(5, groupName);
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderStat(RenderTreeBuilder builder, string title, string icon, string value)
    {
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "title", title);
        // The value is added as text, so it is encoded, while the icon path goes into raw markup.
        builder.AddMarkupContent(2, $"<img src=\"{icon}\" alt=\"image\">");
        builder.OpenElement(3, "span");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderOptionLabel(RenderTreeBuilder builder, string forId, string text)
    {
        builder.OpenElement(0, "label");
        // forId links the label to the control that has that id.
        builder.AddAttribute(1, "for", forId);
        builder.AddAttribute(2, "class", "text-white text-nowrap options-title");
        builder.AddContent(3, text);
        builder.CloseElement();
    }

    /// <summary>
    /// All options share the same sequence numbers. That is allowed because they are siblings
    /// emitted in a loop.
    /// </summary>
    private static void RenderOptions(RenderTreeBuilder builder, params (string Value, string Text)[] options)
    {
        // The options render in the order given, and the first one is selected when the bound
        // value matches none.
        foreach (var option in options)
        {
            builder.OpenElement(0, "option");
            builder.AddAttribute(1, "value", option.Value);
            builder.AddContent(2, option.Text);
            builder.CloseElement();
        }
    }
    #endregion
}
