/*
 * Drives a page that analyzes one YouTube video and offers AI helpers for its title, description,
 * keywords and hashtags. AnalyzeVideo turns the typed URL or bare ID into a video ID, fetches the
 * details through YouTuber, fills the display fields via ShowVideo and records the search in the
 * LastVideoMgr history. ShowVideo also copies the results into static YouTuber properties, and
 * OnInitialized reads them back, so a page created later shows the last analysis again without a
 * new request. Most AI actions first check connectivity, then whether the product variant is the
 * free one, then call Globals.aiBrain and parse the text into lists shown in modals. Chosen items
 * are passed to OptimizeDataBindService or saved into tag and hashtag groups in the database.
 */
using Flurl;
using Flurl.Http;
using System.IO.Compression;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using VelrevanModels;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using static VelrevanModels.GroupTagModel;
using static VelrevanModels.FavTagModel;
using static VelrevanModels.GroupHashTagModel;
using static VelrevanModels.FavHashTagModel;
using Microsoft.AspNetCore.Components.Web;
using System.Text.RegularExpressions;
using static VelrevanModels.LastVideoModel;

namespace ElvaLix.Views.Pages
{
    [Route("/analyze")]
    public partial class Analyze : LayoutComponentBase
    {
        [Inject] private OptimizeDataBindService OptimizeDataBindService { get; set; } = null!;
        [Inject] AppStateService AppStateService { get; set; } = null!;
        [Inject] private DBManager Db { get; set; } = null!;

        /// <summary>
        /// Reference to the Optimize child component, typed on the Razor side; this class never
        /// reads it.
        /// </summary>
        private ElvaLix.Views.Components.Optimize optimize = null!;
        /// <summary>
        /// Bound to the input box; holds whatever the user typed, a full URL or a bare video ID,
        /// until AnalyzeVideo parses it.
        /// </summary>
        string VideoURL = string.Empty;

        /// <summary>
        /// Display strings for the analyzed video; counts are already formatted text, and
        /// ViewsToLikes has the "N:1" form built in ShowVideo.
        /// </summary>
        string VideoTitle = string.Empty;
        string VideoDescription = string.Empty;
        string Thumbnail = string.Empty;
        string Like = string.Empty;
        string Comment = string.Empty;
        string View = string.Empty;
        string ViewsToLikes = string.Empty;
       
        /// <summary>
        /// The title the user asked AI alternatives for, kept so the title modal can show it next
        /// to the suggestions.
        /// </summary>
        string OriginalTitle = string.Empty;
        string DesciptionAI = string.Empty;
        /// <summary>
        /// AI result lists; CloseModal clears them in place, while the AI methods replace them with
        /// new lists.
        /// </summary>
        List<string> TitlesAI = new();
        List<string> KeywordsAI = new();

        List<string> Keywords = new();
        List<string> Hashtags = new();
        List<string> HashtagsAI = new();

        /// <summary>
        /// Lightweight id and name pairs for the group pickers, built once in OnInitialized from
        /// the database rows.
        /// </summary>
        List<DisplayTagGroup> ListTagGroups = new();
        List<DisplayHashtagGroup> ListHashtagGroups = new();

        /// <summary>
        /// ShowLoading drives the loading overlay; the ShowModal flags select which AI result modal
        /// is open, and CloseModal resets all of them together.
        /// </summary>
        bool ShowLoading = false;
        bool ShowKeywords = false;
        bool ShowModalTitle = false;
        bool ShowModalDesc = false;
        bool ShowModalKeywords = false;
        bool ShowModelHashtags = false;
        /// <summary>
        /// Toggled by the input focus handlers and cleared by SelectVideo; the Razor markup reads
        /// it.
        /// </summary>
        bool IsInputFieldFocus = false;
        /// <summary>
        /// Set once a video has been analyzed or restored, so the markup can show the results
        /// section.
        /// </summary>
        bool IsAnalyzed = false;


        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private HttpClient _httpClient { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        /// <summary>
        /// Single YouTuber instance used for URL parsing, ID extraction, the details request and
        /// hashtag extraction.
        /// </summary>
        private YouTuber youtuberObject = new YouTuber();
        private YouTuber.VideoInfo _video = new YouTuber.VideoInfo();

        /// <summary>
        /// Raw group rows loaded by GetTagGroups and GetHashtagGroups; they are kept after the
        /// display lists are built from them.
        /// </summary>
        List<GroupTag>? _groupTags;
        List<GroupHashTag>? _groupHashtag;

        /// <summary>
        /// Search history shown to the user, loaded from LastVideoMgr and edited in memory together
        /// with the database.
        /// </summary>
        List<LastVideo> LastVideos = new List<LastVideo>();

        /// <summary>
        /// Id and name of a tag group, all the picker needs, kept apart from the database model.
        /// </summary>
        public class DisplayTagGroup
        {
            public int Id { get; set; }
            public string GroupName { get; set; } = null!;
        }
        public class DisplayHashtagGroup
        {
            public int Id { get; set; }
            public string GroupName { get; set; } = null!;
        }

        /// <summary>
        /// Loads both group lists first, then restores the previous analysis only when
        /// AnalyzedVideoUrl is non-null, which ShowVideo sets after a successful fetch.
        /// </summary>
        protected override void OnInitialized()
        {
            ListTagGroups = GetTagGroups();
            ListHashtagGroups = GetHashtagGroups();

            if (YouTuber.AnalyzedVideoUrl != null)
            {
                // Hashtags and Keywords take the very list instances held in the static YouTuber
                // properties, not copies.
                Hashtags = YouTuber.AnalyzedHashtags;
                VideoURL = YouTuber.AnalyzedVideoUrl;
                VideoTitle = YouTuber.AnalyzedVideoTitle;
                VideoDescription = YouTuber.AnalyzedVideoDescription;
                Thumbnail = YouTuber.AnalyzedThumbnail;
                Like = YouTuber.AnalyzedLikes;
                Comment = YouTuber.AnalyzedComments;
                View = YouTuber.AnalyzedViews;
                Keywords = YouTuber.AnalyzedKeywords;
                ViewsToLikes = YouTuber.AnalyzedViewsToLikes;
                IsAnalyzed = true;
            }
            // History is loaded last and on every page initialization, so it reflects additions
            // made by earlier analyses.
            GetLastFiveSearchedVideos();
        }
        void SetFocusToInputField()
        {
            IsInputFieldFocus = true;
        }
        void UnSetFocusToInputField()
        {
            IsInputFieldFocus = false;
        }
        void GetLastFiveSearchedVideos()
        {
            LastVideos = Db.LastVideoMgr.GetLastFiveVideos();
        }

        /// <summary>
        /// Only fills the input; the user still has to start AnalyzeVideo for the picked entry.
        /// </summary>
        void SelectVideo(LastVideo lastVideo)
        {
            VideoURL = lastVideo.VideoURL;
            IsInputFieldFocus = false;
        }
        /// <summary>
        /// Removes the entry from the shown list and deletes its row by ID, so the screen and the
        /// database stay in step without a reload.
        /// </summary>
        void DeleteThisSearchedVideo(LastVideo lastVideo)
        {
            LastVideos.Remove(lastVideo);
            Db.LastVideoMgr.Delete(lastVideo.ID);
        }
        void DeleteAllSearchedVideos()
        {
            LastVideos.Clear();
            Db.LastVideoMgr.DeleteAll();
        }
        /// <summary>
        /// Checks run in this order: connectivity, then the free-variant feature allowance, then
        /// the input; each failing check shows a popup or toast and stops before any request is
        /// made.
        /// </summary>
        private async void AnalyzeVideo()
        {
            if(Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            
            // ProdCode is compared with the lowercased variant name, so only the free variant asks
            // IsFeatureAllowed about the "AnalyzeVideo" feature.
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool value = await Globals.IsFeatureAllowed($"AnalyzeVideo");
                if (value == false)
                {
                    AppStateService.TogglePopup();
                    return;
                }
            }

            if (string.IsNullOrEmpty(VideoURL) == false)
            {
                // Loading is switched on before parsing, and the finally block clears it and
                // re-renders on every exit from the try, including the early returns after
                // invalid-URL toasts.
                ShowLoading = true;
                string videoId = "";

                try
                {
                    // Any input containing "http" counts as a URL, since "https" contains "http";
                    // everything else is treated as a bare video ID.
                    if (VideoURL.Contains("http") || VideoURL.Contains("https"))
                    {
                        // The URL must contain one of the listed watch, short-link or shorts
                        // forms; a URL from any other site or path gets the invalid-URL toast.
                        if (VideoURL.Contains("https://www.youtube.com/watch?v=") == false &&
                            VideoURL.Contains("http://www.youtube.com/watch?v=") == false &&
                            VideoURL.Contains("https://youtu.be/") == false &&
                            VideoURL.Contains("http://youtu.be/") == false &&
                            VideoURL.Contains("https://www.youtube.com/shorts/") == false &&
                            VideoURL.Contains("http://www.youtube.com/shorts/") == false &&
                            VideoURL.Contains("https://youtube.com/shorts/") == false &&
                            VideoURL.Contains("http://youtube.com/shorts/") == false &&
                            VideoURL.Contains("https://youtube.com?v") == false &&
                            VideoURL.Contains("http://youtube.com?v") == false)
                        {
                            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidURL"),
                            Globals.Langu.Term("alert.enterValidVideoURL"), "warning");
                            return;
                        }
                        // When YouTuber does not accept the URL, the whole URL text is passed on
                        // as the video ID unchanged.
                        if (youtuberObject.IsValidURL(VideoURL))
                        {
                            videoId = youtuberObject.GetVideoIDFromURL(VideoURL);
                        }
                        else
                        {
                            videoId = VideoURL;
                        }
                    }
                    else
                    {
                        // Bare IDs may hold only letters, digits, underscore and hyphen, so
                        // "abc_123-X" passes, while "abc 123" or "abc?x" gets the invalid-URL
                        // toast.
                        string pattern = @"^[a-zA-Z0-9_-]+$";
                        Regex regex = new Regex(pattern);
                        bool isMatch = regex.IsMatch(VideoURL);
                        if (isMatch)
                        {
                            videoId = VideoURL;
                        }
                        else
                        {
                            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidURL"),
                            Globals.Langu.Term("alert.enterValidVideoURL"), "warning");
                            return;
                        }
                    }

                    //call to api
                    var result = await youtuberObject.GetVideoDetails(videoId);

                    // A null result shows nothing and leaves the earlier analysis on screen; the
                    // finally block still clears the loading state.
                    if (result != null)
                    {
                        _video = youtuberObject.GetVidInfoFromJson(result);
                        // Hashtags are taken from the description text, not from a separate field
                        // of the response, and are stored statically so OnInitialized can restore
                        // them.
                        Hashtags = youtuberObject.GetVideoHashTags(_video.Description);
                        YouTuber.AnalyzedHashtags = Hashtags;
                        ShowVideo(_video);
                        // History gets the URL and title reported in the fetched video info, not
                        // the raw text the user typed.
                        Db.LastVideoMgr.Add(new LastVideo { VideoURL = _video.URL, VideoTitle = _video.Title });
                        IsAnalyzed = true;
                        ShowLoading = false;
                    }
                }
                finally
                {
                    ShowLoading = false;
                    this.StateHasChanged();
                }
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.fieldCantBeEmpty"),
                    Globals.Langu.Term("alert.enterValidVideoURL"), "warning");
            }
        }
        /// <summary>
        /// Copies fetched values into the display fields and mirrors them into the static YouTuber
        /// properties that OnInitialized restores from.
        /// </summary>
        private async void ShowVideo(YouTuber.VideoInfo vidinfo)
        {
            VideoTitle = vidinfo.Title;
            VideoDescription = vidinfo.Description;
            Thumbnail = vidinfo.Thumbnail;
            // Counts of zero or less show as "0"; positive counts go through Globals.FormatNumber.
            Like = vidinfo.NumLikes > 0 ? Globals.FormatNumber(vidinfo.NumLikes) : "0";
            Comment = vidinfo.CommentCount > 0 ? Globals.FormatNumber(vidinfo.CommentCount) : "0";
            View = vidinfo.ViewCount > 0 ? Globals.FormatNumber(vidinfo.ViewCount) : "0";
            Keywords = vidinfo.Keywords;

            YouTuber.AnalyzedVideoUrl = VideoURL;
            YouTuber.AnalyzedVideoTitle = VideoTitle;
            YouTuber.AnalyzedVideoDescription = VideoDescription;
            YouTuber.AnalyzedThumbnail = Thumbnail;
            YouTuber.AnalyzedLikes = Like;
            YouTuber.AnalyzedComments = Comment;
            YouTuber.AnalyzedViews = View;
            YouTuber.AnalyzedKeywords = Keywords;

            if (Like == "")
            {
                ViewsToLikes = "";
            }
            else
            {
                // Integer division of views by likes, falling back to the view count when there
                // are no likes; 1500 views and 100 likes give 15, shown as "15:1", 200 views and 0
                // likes give "200:1", and 50 views with 100 likes give 0, shown as "0".
                long result = vidinfo.NumLikes != 0 ? vidinfo.ViewCount / vidinfo.NumLikes : vidinfo.ViewCount;
                ViewsToLikes = (result > 0) ? result.ToString() + ":" + 1.ToString() : "0";
                // ViewsToLikes is written to the static store only in this branch; the other
                // branch changes the page field alone.
                YouTuber.AnalyzedViewsToLikes = ViewsToLikes;
            }
        }

        public void ViewKeywordsClicked()
        {
            ShowKeywords = true;
            this.StateHasChanged();
        }
        /// <summary>
        /// Integer ratio of a to b, so 7 and 2 give 3; when b is zero it returns a, as with a zero
        /// like count in ShowVideo.
        /// </summary>
        public int Ratio(int a, int b)
        {
            if (b != 0)
            {
                return a / b;
            }
            else
            {
                return a; // If b is zero, return a as the ratio is undefined
            }
        }

        /// <summary>
        /// Maps each stored tag group to its ID and name; with no rows the same empty list is
        /// returned.
        /// </summary>
        private List<DisplayTagGroup> GetTagGroups()
        {
            List<DisplayTagGroup> list = new List<DisplayTagGroup>();
            _groupTags = Db.GroupTagMgr.GetList();
            if (_groupTags.Count >= 1)
            {
                foreach (var item in _groupTags)
                {
                    var displayTagGroup = new DisplayTagGroup();
                    displayTagGroup.Id = item.ID;
                    displayTagGroup.GroupName = item.GroupName;
                    list.Add(displayTagGroup);
                }
                return list;
            }
            return list;
        }

        /// <summary>
        /// Same mapping as GetTagGroups, for hashtag groups.
        /// </summary>
        private List<DisplayHashtagGroup> GetHashtagGroups()
        {
            List<DisplayHashtagGroup> list = new List<DisplayHashtagGroup>();
            _groupHashtag = Db.GroupHashTagMgr.GetList();
            if (_groupHashtag.Count >= 1)
            {
                foreach (var item in _groupHashtag)
                {
                    var displayhashtagGroup = new DisplayHashtagGroup();
                    displayhashtagGroup.Id = item.ID;
                    displayhashtagGroup.GroupName = item.GroupName;
                    list.Add(displayhashtagGroup);
                }
                return list;
            }
            return list;
        }

        /// <summary>
        /// Passes the mouse position in client coordinates to the JS menu so it opens where the
        /// user clicked.
        /// </summary>
        private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
        {
            await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
        }
        private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
        {
            await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
        }
        /// <summary>
        /// Copies the text, shows a success toast, then closes the named context menu.
        /// </summary>
        private async Task CopyToClipboard(string text, string contextMenuId)
        {
            await JS.InvokeVoidAsync("copyToClipboard", text);
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copied"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }

        /// <summary>
        /// Does not navigate itself; it writes the tag into the tag finder route in
        /// Globals.ACTIVE_SIDEBAR_SECTION and then raises AppStateService's state change.
        /// </summary>
        private void SearchTag(string tag)
        {
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (!string.IsNullOrEmpty(tag))
            {
                Globals.ACTIVE_SIDEBAR_SECTION = $"/tagfinder/{tag}";
                RefreshComponents();
            }
        }
        private void SearchHashtag(string hashtag)
        {
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (!string.IsNullOrEmpty(hashtag))
            {
                // Every "#" is removed so the route segment is the bare word; "#travel" becomes
                // "/hashtagfinder/travel".
                hashtag = hashtag.Replace("#", string.Empty);
                Globals.ACTIVE_SIDEBAR_SECTION = $"/hashtagfinder/{hashtag}";
                RefreshComponents();
            }
        }

        /// <summary>
        /// Available only outside the free variant; the free variant gets the popup instead of an
        /// AI call.
        /// </summary>
        private async Task SearchTagWithAI(string tag, string contextMenuId)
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
            // Loading is switched on before the empty-tag check, so an empty tag just turns it off
            // again with no request.
            ShowLoading = true;
            if (!string.IsNullOrEmpty(tag))
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

                // "fromKeyword" selects the more-tags-for-a-tag AI action inside GetKeywordsAI.
                KeywordsAI = await GetKeywordsAI(tag, "fromKeyword");
                ShowModalKeywords = true;
            }
            ShowLoading = false;
            this.StateHasChanged();
        }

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
            ShowLoading = true;
            // Unlike SearchTagWithAI, the context menu is closed before the empty check, so it
            // closes even when nothing is searched.
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            if (!string.IsNullOrEmpty(hashtag))
            {
                HashtagsAI = await GetHashtagsWithAI(hashtag);
                ShowModelHashtags = true;
            }
            ShowLoading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// An empty tag only closes the menu; a duplicate in the chosen group returns right after
        /// ValidateTag shows its warning toast, without closing the menu.
        /// </summary>
        private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                if (!ValidateTag(groupId, tag))
                {
                    return;
                }
                var obj = new FavTag { Tag = tag, GroupID = groupId };
                Db.FavTagMgr.Add(obj);
                StateHasChanged();
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.tagSuccessfullyAdded"),
                    $"{tag} {Globals.Langu.Term("alert.addedToSelectedGroup")}", "success");
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }
        /// <summary>
        /// Compares trimmed, lowercased text against every tag already in the group, so " SEO "
        /// matches "seo"; on a match it shows a warning toast and returns false.
        /// </summary>
        public bool ValidateTag(int groupId, string tag)
        {
            List<FavTag> list = Db.FavTagMgr.GetList(groupId);
            foreach (var item in list)
            {
                if (item.Tag.Trim().ToLower() == tag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"),
                    Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same flow as AddToTagGroup, writing a FavHashTag row into the hashtag group.
        /// </summary>
        private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
        {
            if (!string.IsNullOrEmpty(hashtag))
            {
                if (!ValidateHashtag(groupId, hashtag))
                {
                    return;
                }
                var obj = new FavHashTag { HashTag = hashtag, GroupID = groupId };
                Db.FavHashTagMgr.Add(obj);
                StateHasChanged();
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.hashtagSuccessfullyAdded"),
                    $"{hashtag} {Globals.Langu.Term("alert.addedToSelectedGoup")}", "success");
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }
        /// <summary>
        /// Same trimmed, case-insensitive duplicate check as ValidateTag, run over the group's
        /// hashtags.
        /// </summary>
        public bool ValidateHashtag(int groupId, string hashtag)
        {
            List<FavHashTag> list = Db.FavHashTagMgr.GetList(groupId);
            foreach (var item in list)
            {
                if (item.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"),
                    Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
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


        private void BtnAddHashtag(string hashtag)
        {
            OptimizeDataBindService.AppendHashTag(hashtag);
        }
        /// <summary>
        /// Checks run in this order: connectivity, free-variant popup, then an empty user email,
        /// which gets a failure toast before any AI call.
        /// </summary>
        private async Task BtnGetTitleAI(string title)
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

            if(string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"),
                Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            ShowLoading = true;
            // OriginalTitle is set before the await so the modal can show the source title next to
            // the suggestions.
            OriginalTitle = title;
            TitlesAI = await GetTitlesAI(title);
            ShowLoading = false;
            ShowModalTitle = true;
            this.StateHasChanged();
        }

        /// <summary>
        /// Here the email check comes before the description check, and the free-variant check is
        /// reached only for a non-empty description.
        /// </summary>
        private async Task BtnGetDescriptionAI(string description)
        {
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"),
                Globals.Langu.Term("alert.failed-msg"), "danger");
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
                DesciptionAI = await GetDescriptionAI(description);
                ShowLoading = false;
                ShowModalDesc = true;
                this.StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"),
                    Globals.Langu.Term("alert.provideSampleDescription"), "warning");
            }
        }

        /// <summary>
        /// Same checks and order as BtnGetDescriptionAI, asking for tags from the description
        /// through the "fromDescription" mode.
        /// </summary>
        private async Task BtnGetKeywordsAI(string description)
        {
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"),
                Globals.Langu.Term("alert.failed-msg"), "danger");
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
                this.StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"),
                    Globals.Langu.Term("alert.provideSampleDescriptionToGetKeywords"), "warning");
            }
        }

        /// <summary>
        /// Parses a numbered AI list; "Titles:\n1. Foo\n2. Bar" loses the text up to its first
        /// colon, splits on newlines into "", "1. Foo" and "2. Bar", and the regex then leaves "",
        /// "Foo" and "Bar", keeping the empty entry.
        /// </summary>
        private async Task<List<string>> GetTitlesAI(string title)
        {
            string rawResponse = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, title);

            // Only the first colon counts, so a colon inside a suggested title after an earlier
            // one survives.
            if (rawResponse.Contains(":"))
            {
                rawResponse = rawResponse.Substring(rawResponse.IndexOf(":") + 1);
            }

            // Every "- " is removed, including ones in the middle of a title, so dash bullets are
            // stripped as well.
            rawResponse = rawResponse.Replace("- ", "");

            string[] numberedItems = rawResponse.Split('\n');

            // Extract only the text after the numbering
            for (int i = 0; i < numberedItems.Length; i++)
            {
                numberedItems[i] = Regex.Replace(numberedItems[i], @"^\d+\.\s+", "").Trim();
            }

            return numberedItems.ToList();
        }

        private async Task<string> GetDescriptionAI(string description)
        {
            return await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Rewrite_Description, description);
        }

        /// <summary>
        /// Only the two known mode strings reach the AI; any other mode leaves the response empty,
        /// and splitting that yields one empty string.
        /// </summary>
        private async Task<List<string>> GetKeywordsAI(string keywordOrDescription, string mode)
        {
            string rawResponse = string.Empty;

            if(mode == "fromDescription")
            {
                rawResponse = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, keywordOrDescription);
            }
            else if(mode == "fromKeyword")
            {
                rawResponse = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keywordOrDescription);
            }

            if (rawResponse.Contains(":"))
            {
                rawResponse = rawResponse.Substring(rawResponse.IndexOf(":") + 1);
            }

            rawResponse = rawResponse.Replace("- ", "");

            // Items are not trimmed, so "Tags: a, b" becomes " a" and " b" with their leading
            // spaces.
            return rawResponse.Split(',').ToList();
        }
        /// <summary>
        /// Parses a comma-separated AI reply into hashtags; "Hashtags: #a, b." becomes "#a" and
        /// "#b" after the prefix, the dots and the spaces are removed.
        /// </summary>
        private async Task<List<string>> GetHashtagsWithAI(string keyword)
        {
            List<string> hashtags = new List<string>();
            string rawResponse = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);

            if (rawResponse.Contains(":"))
            {
                rawResponse = rawResponse.Substring(rawResponse.IndexOf(":") + 1);
            }

            // Dots are removed everywhere in the reply, not only at its end.
            rawResponse = rawResponse.Replace("- ", "").Replace(".", "");
            string[] hashtagsArray = rawResponse.Split(',');

            foreach (string item in hashtagsArray)
            {
                string modifiedItem = item.Trim(); // Remove leading and trailing spaces
                // Items without a leading "#" get one, so an empty item becomes "#".
                if (!modifiedItem.StartsWith("#"))
                {
                    modifiedItem = "#" + modifiedItem;
                }
                hashtags.Add(modifiedItem);
            }

            return hashtags;
        }

        /// <summary>
        /// Sends the current AI description back through the rewrite action, replacing it with a
        /// new rewrite of itself.
        /// </summary>
        private async Task ReWriteDesc()
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            ShowLoading = true;
            DesciptionAI = await GetDescriptionAI(DesciptionAI);
            ShowLoading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// Copies the AI description, not the video's own description.
        /// </summary>
        private async Task CopyToClipboard()
        {
            //copy to clipboard here and show toast message
            await JS.InvokeVoidAsync("copyToClipboard", DesciptionAI);
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        }
        /// <summary>
        /// Closes every AI modal at once and empties the AI results in place, so the next open
        /// starts blank.
        /// </summary>
        private void CloseModal()
        {
            ShowModalTitle = false;
            ShowModalDesc = false;
            ShowModalKeywords = false;
            ShowModelHashtags = false;

            TitlesAI.Clear();
            KeywordsAI.Clear();
            HashtagsAI.Clear();

            DesciptionAI = string.Empty;
            this.StateHasChanged();
        }

        /// <summary>
        /// Sends the whole AI keyword list to OptimizeDataBindService in a single call.
        /// </summary>
        private void AddAllKeywords()
        {
            OptimizeDataBindService.AppendTags(KeywordsAI);
        }

        private void BtnAddKeyword(string keyword)
        {
            OptimizeDataBindService.AppendTag(keyword);
        }

        private void UseTitle(string title)
        {
            OptimizeDataBindService.AddTitle(title);
        }
        private void UseDescription(string description)
        {
            OptimizeDataBindService.AddDescription(description);
        }
        /// <summary>
        /// Forwards the hover text to AppStateService so other components can read it.
        /// </summary>
        void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }
    }
}
