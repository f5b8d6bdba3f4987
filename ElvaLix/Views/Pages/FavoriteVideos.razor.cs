/*
 * Manages favorite YouTube videos sorted into user-named groups, and builds all of its markup in
 * code through a RenderTreeBuilder. The user can add groups, open one, add videos to it by URL or
 * bare ID, search or delete them, and send a title, description, tag or hashtag to an AI helper;
 * chosen suggestions go to a shared data-binding service. Page state lives in fields: ShowVideos
 * switches between the group table and the open group's videos, the Show* flags decide which
 * dialogs BuildRenderTree appends, and _groupId ties adds, searches and reloads to the group
 * opened by BtnViewGroup. Data is read and written through the managers on Db, while toasts,
 * context menus, clipboard and sidebar go through JavaScript interop by function name. Deletions
 * take two steps: a click stores the item in _group or _favVideo and opens a confirmation popup,
 * and the Yes button then calls the delete method.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElvaLix.Services;
using ElvaLix.API;

using ElvaLix.Classes;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using ElvaLix.Views.Components;

using static VelrevanModels.FavVideoModel;
using static VelrevanModels.GroupVideoModel;
using static VelrevanModels.GroupTagModel;
using static VelrevanModels.FavHashTagModel;
using static VelrevanModels.FavTagModel;
using static VelrevanModels.GroupHashTagModel;
using System.Linq;
using Langu;


namespace ElvaLix.Views.Pages
{
    /// <summary>
    /// Routes the page at "/favoritevideos". The class derives from ComponentBase and overrides
    /// BuildRenderTree instead of using a markup template, so every element and event binding below
    /// is created in code.
    /// </summary>
    [Route("/favoritevideos")]
    public class FavoriteVideos : ComponentBase
    {
        #region "Injected services"

        /// <summary>
        /// Receives the tags, hashtags, titles and descriptions the user picks from AI suggestions.
        /// The page only pushes values into it and never reads them back.
        /// </summary>
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }

        /// <summary>
        /// Used for the internet-connection popup, the popup shown by TogglePopup, the hover text
        /// sent by HandleMouseOver, and the state-change notice sent by RefreshComponents.
        /// </summary>
        [Inject]
        private AppStateService AppStateService { get; set; }

        /// <summary>
        /// Gives access to the group, favorite video, tag group, hashtag group, favorite tag and
        /// favorite hashtag managers. Every read and write on this page goes through these
        /// managers, and all of those calls are synchronous.
        /// </summary>
        [Inject]
        private VelrevanModels.DBManager Db { get; set; }

        /// <summary>
        /// Runs browser-side functions named by string, such as "addToast", "showContextMenu",
        /// "copyToClipboard" and "closeThisContextMenu". Those names must match functions loaded in
        /// the page.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private System.Net.Http.HttpClient _httpClient { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        #endregion


        #region "Class variables"

        /// <summary>
        /// Local variables
        /// </summary>
        string GroupName = string.Empty;
        /// <summary>
        /// Bound to the video URL or ID input in RenderVideoSection. BtnAddVideoAsync reads it and
        /// clears it only after a successful save, so failed adds keep the text for correction.
        /// </summary>
        string VideoURL = string.Empty;
        /// <summary>
        /// Bound to the search box. BtnSearchVideo sends it to the video manager's search together
        /// with the open group's ID.
        /// </summary>
        string SearchedKeyword = string.Empty;
        /// <summary>
        /// Scratch value that RenderVideo overwrites for each video just before rendering that
        /// video's ratio statistic, so between renders it holds the last rendered video's ratio.
        /// </summary>
        string ViewsToLikes = string.Empty;
        /// <summary>
        /// Title shown at the top of the AI title modal. BtnGetTitleAI sets it before the request
        /// so the modal can show the original above the suggestions.
        /// </summary>
        string OriginalTitle = string.Empty;
        /// <summary>
        /// Holds the AI-written description. The description modal's textarea is bound to it, so
        /// any edits made there are what ReWriteDesc sends back, what the copy button copies and
        /// what the Use button hands on. CloseModal resets it to empty.
        /// </summary>
        string DesciptionAI = string.Empty;
        /// <summary>
        /// AI results for the title, keyword and hashtag modals, which CloseModal empties together.
        /// KeywordsAI is filled by both BtnGetKeywordsAI and SearchTagWithAI, so whichever ran last
        /// fills the keywords modal.
        /// </summary>
        List<string> TitlesAI = new List<string>();
        List<string> KeywordsAI = new List<string>();
        List<string> HashtagsAI = new List<string>();
        /// <summary>
        /// Tags and hashtags of the video whose keywords are shown in the side panel.
        /// BtnViewKeyword fills them by splitting the stored comma strings.
        /// </summary>
        List<string> Keywords = new List<string>();
        List<string> Hashtags = new List<string>();
        /// <summary>
        /// Groups shown in the group table. OnInitialized and ShowGroups replace it from the
        /// database, and DeleteGroup removes from it in place.
        /// </summary>
        List<GroupVideo> ListGroups = new List<GroupVideo>();
        /// <summary>
        /// Tag and hashtag groups offered in the add-to-group submenu of each tag or hashtag
        /// context menu. They are assigned only in OnInitialized, so they reflect the database as
        /// it was when the page started.
        /// </summary>
        List<DisplayTagGroup> ListTagGroups = new List<DisplayTagGroup>();
        List<DisplayHashtagGroup> ListHashtagGroups = new List<DisplayHashtagGroup>();
        List<FavVideo> FilteredFavVideos = new List<FavVideo>();
        /// <summary>
        /// Videos listed for the open group. BtnViewGroup and BtnAddVideoAsync set it to the
        /// group's full list, BtnSearchVideo sets it to search results, and DeleteVideo removes
        /// from it directly.
        /// </summary>
        List<FavVideo> FavVideos = new List<FavVideo>();

        List<GroupVideo> _listGroups = new List<GroupVideo>();
        List<GroupTag> _groupTags = new List<GroupTag>();
        List<GroupHashTag> _groupHashtag = new List<GroupHashTag>();
        List<FavVideo> _favVideos = new List<FavVideo>();
        /// <summary>
        /// Group picked for deletion by BtnDeleteGroup. It is held until DeleteGroup runs, because
        /// the confirmation popup's Yes button calls DeleteGroup with no arguments.
        /// </summary>
        GroupVideo? _group = new GroupVideo();
        /// <summary>
        /// Video picked for deletion by BtnDeleteVideo, held the same way until DeleteVideo runs.
        /// </summary>
        FavVideo? _favVideo = new FavVideo();
        /// <summary>
        /// Details of the video last fetched by BtnAddVideoAsync. Each add overwrites it before the
        /// FavVideo record is built from it.
        /// </summary>
        YouTuber.VideoInfo? _video;
        /// <summary>
        /// False shows the group table and true shows the open group's video section. BtnViewGroup
        /// sets it, and DeleteGroup clears it.
        /// </summary>
        private bool ShowVideos = false;
        private bool ShowKeywords = false;
        /// <summary>
        /// While true, BuildRenderTree adds a full overlay with a spinner. Handlers set it around
        /// slow work and clear it afterwards.
        /// </summary>
        private bool ShowLoading = false;
        /// <summary>
        /// Each flag makes BuildRenderTree append one dialog after the main content. CloseModal
        /// clears the four AI flags together, and the two delete flags are changed by their toggle
        /// and delete methods.
        /// </summary>
        private bool ShowModalTitle = false;
        private bool ShowModalDesc = false;
        private bool ShowModalKeywords = false;
        private bool ShowModalHashtags = false;
        private bool ShowDeleteGroupPopup = false;
        private bool ShowDeleteVideoPopup = false;
        /// <summary>
        /// ID of the group whose videos are open. It starts at 0 and is set only in BtnViewGroup;
        /// adding, searching and the duplicate-video check all use it.
        /// </summary>
        private int _groupId;
        #endregion


        #region "Page load methods"

        /// <summary>
        /// Lifecycle initialized method
        /// </summary>
        protected override void OnInitialized()
        {
            // Loads the group table and the tag and hashtag groups once, when the component first
            // initializes. Tag and hashtag groups are not reloaded anywhere else on this page.
            ListGroups = this.Db.GroupVideoMgr.GetList();
            ListTagGroups = GetTagGroups();
            ListHashtagGroups = GetHashtagGroups();
        }

        #endregion


        #region "Events and methods"

        /// <summary>
        /// This is to insert the new FAVORITE Video in favorite group. this is called when ADD button is clicked.
        /// </summary>
        async Task BtnAddVideoAsync()
        {
            // The connection is checked before anything else, so an offline user sees the
            // connection popup and the loading overlay never appears.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            // Set before the first await, so the overlay can appear while details and keywords are
            // fetched. Every early return below clears it again.
            ShowLoading = true;

            // Non-empty input that contains "http" is treated as a URL. Any other non-empty text
            // goes to the bare-ID branch further down.
            string videoUrl = this.VideoURL;

            // Null or empty input skips both branches and shows the empty-field toast at the end.
            if (!string.IsNullOrEmpty(videoUrl))
            {
                if (videoUrl.Contains("http"))
                {
                    if ((!videoUrl.Contains("https://www.youtube.com/watch?v=") && !videoUrl.Contains("http://www.youtube.com/watch?v=")) && (!videoUrl.Contains("https://youtu.be/") && !videoUrl.Contains("http://youtu.be/")) && (!videoUrl.Contains("https://www.youtube.com/shorts/") && !videoUrl.Contains("http://www.youtube.com/shorts/")))
                    {
                        ShowLoading = false;
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidURL"), Globals.Langu.Term("alert.pleaseEnterValidURL"), "warning");
                        return;
                    }

                    string videoid = "";
                    string tags = "";
                    string hashtags = "";

                    // After the substring test, YouTuber.IsValidURL decides a second time. The ID
                    // is extracted from the URL only when that check passes, and a failure shows
                    // the same invalid-URL toast.
                    YouTuber yt = new YouTuber();
                    if (yt.IsValidURL(videoUrl))
                    {
                        videoid = yt.GetVideoIDFromURL(videoUrl);
                    }
                    else
                    {
                        ShowLoading = false;
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidURL"), Globals.Langu.Term("alert.pleaseEnterValidURL"), "warning");
                        return;
                    }

                    // An ID already saved in the open group is rejected before any network
                    // request. ValidateVideo shows its own toast, so only the overlay needs
                    // clearing here.
                    if (!ValidateVideo(this._groupId, videoid))
                    {
                        ShowLoading = false;
                        return;
                    }

                    // A null result means the details could not be fetched and leads to the
                    // invalid-ID toast. A non-null result is parsed into _video, and the parsed ID
                    // is the one used to request keywords.
                    var result = await yt.GetVideoDetails(videoid);

                    if (result is not null)
                    {
                        this._video = yt.GetVidInfoFromJson(result);
                        List<string> listtags = await yt.GetVideoKeywords(this._video.VideoID);
                        // Tags are joined as "tag, " pairs, so a saved string always ends with ",
                        // " unless it is empty. BtnViewKeyword splits on ", ".
                        if (listtags.Count >= 1)
                        {
                            foreach (string tag in listtags)
                            {
                                tags = tags + tag + ", ";
                            }
                        }

                        // Hashtags are only looked for when the description contains '#'. A video
                        // with none saves an empty HashTags string, which RenderKeywordsPanel
                        // later reports as no hashtags found.
                        if (this._video.Description.Contains('#'))
                        {
                            List<string> listHashtags = YouTuber.GetHashTagsFromText(this._video.Description);

                            foreach (string hashtag in listHashtags)
                            {
                                hashtags = hashtags + hashtag + ", ";
                            }
                        }

                        // Data to be saved in the favorite video table.
                        var favVideo = new FavVideo
                        {
                            Title = this._video.Title,
                            Description = this._video.Description,
                            Keywords = tags,
                            HashTags = hashtags,
                            ViewCount = this._video.ViewCount,
                            LikeCount = this._video.NumLikes,
                            DislikeCount = this._video.NumDislikes,
                            CommentCount = this._video.CommentCount,
                            PublishedDate = this._video.Published,
                            Thumbnail = this._video.Thumbnail,
                            URL = this._video.URL,
                            ChannelTitle = this._video.ChannelTitle,
                            ChannelID = this._video.ChannelID,
                            Category = this._video.Category,
                            VideoId = this._video.VideoID,
                            GroupID = this._groupId
                        };

                        // The record is saved first, and the list is then reread from the database
                        // for the open group. The new video therefore appears as the manager
                        // stored it, and an earlier search result in FavVideos is replaced by the
                        // full list.
                        this.Db.FavVideoMgr.Add(favVideo);
                        this.VideoURL = String.Empty;

                        _favVideos = this.Db.FavVideoMgr.GetList(this._groupId);
                        // ToList gives FavVideos its own list, so when DeleteVideo removes an item
                        // from FavVideos, _favVideos is left unchanged.
                        FavVideos = _favVideos.ToList();
                        ShowLoading = false;
                        // Asks for a render now; Blazor also renders again once the event
                        // handler's task completes.
                        this.StateHasChanged();
                    }
                    else
                    {
                        ShowLoading = false;
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidId"), Globals.Langu.Term("alert.pleaseEnterValidId"), "warning");
                        return;
                    }
                }
                else
                {
                    // Once videoid is set from the bare text, this branch repeats the URL branch's
                    // steps: duplicate check, detail fetch, joining of tags and hashtags, save,
                    // and reload.
                    string videoid = "";
                    string tags = "";
                    string hashtags = "";

                    YouTuber yt = new YouTuber();

                    // With no "http" in the input, the text is taken as a bare video ID. Only
                    // ASCII letters, digits, '-' and '_' pass this pattern, so any other character
                    // shows the invalid-ID toast.
                    string pattern = @"^[a-zA-Z0-9_-]+$";
                    Regex rg = new Regex(pattern);
                    bool matches = rg.IsMatch(videoUrl);
                    if (matches)
                    {
                        videoid = videoUrl;
                    }
                    else
                    {
                        ShowLoading = false;
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidId"), Globals.Langu.Term("alert.pleaseEnterValidId"), "warning");
                        return;
                    }

                    if (!ValidateVideo(this._groupId, videoid))
                    {
                        ShowLoading = false;
                        return;
                    }

                    var result = await yt.GetVideoDetails(videoid);

                    if (result is not null)
                    {
                        this._video = yt.GetVidInfoFromJson(result);
                        List<string> listtags = await yt.GetVideoKeywords(this._video.VideoID);
                        // Tags are joined the same way as in the URL branch, each one followed by
                        // ", ".
                        if (listtags.Count >= 1)
                        {
                            foreach (string tag in listtags)
                            {
                                tags = tags + tag + ", ";
                            }
                        }

                        if (this._video.Description.Contains('#'))
                        {
                            List<string> listHashtags = YouTuber.GetHashTagsFromText(this._video.Description);

                            foreach (string hashtag in listHashtags)
                            {
                                hashtags = hashtags + hashtag + ", ";
                            }
                        }

                        // Data to be saved in the favorite video table.
                        var favVideo = new FavVideo
                        {
                            Title = this._video.Title,
                            Description = this._video.Description,
                            Keywords = tags,
                            HashTags = hashtags,
                            ViewCount = this._video.ViewCount,
                            LikeCount = this._video.NumLikes,
                            DislikeCount = this._video.NumDislikes,
                            CommentCount = this._video.CommentCount,
                            PublishedDate = this._video.Published,
                            Thumbnail = this._video.Thumbnail,
                            URL = this._video.URL,
                            ChannelTitle = this._video.ChannelTitle,
                            ChannelID = this._video.ChannelID,
                            Category = this._video.Category,
                            VideoId = this._video.VideoID,
                            GroupID = this._groupId
                        };

                        this.Db.FavVideoMgr.Add(favVideo);
                        this.VideoURL = String.Empty;

                        _favVideos = this.Db.FavVideoMgr.GetList(this._groupId);
                        FavVideos = _favVideos.ToList();
                        ShowLoading = false;
                        this.StateHasChanged();
                    }
                    else
                    {
                        ShowLoading = false;
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidId"), Globals.Langu.Term("alert.pleaseEnterValidId"), "warning");
                        return;
                    }
                }
            }
            else
            {
                // Reached only when the input is null or empty. Whitespace-only input does not
                // land here; it goes to the bare-ID branch, where the pattern rejects it and the
                // invalid-ID toast appears.
                ShowLoading = false;
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterVideoURLId"), "warning");
            }
        }

        /// <summary>
        /// Validate if new video is already exist or not
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="videoid"></param>
        /// <returns>boolean</returns>
        public bool ValidateVideo(int groupId, string videoid)
        {
            // Loads the group's videos and compares IDs after trimming and lowercasing both sides,
            // so " AbC" and "abc" count as the same video. The toast is started without awaiting,
            // so the method can return its result synchronously. It returns false at the first
            // match and true otherwise, including when the group is empty.
            List<FavVideo> DataList = this.Db.FavVideoMgr.GetList(groupId);

            foreach (var document in DataList)
            {
                if (document.VideoId.Trim().ToLower() == videoid.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.videoAlreadyExist"), "warning");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Search Video
        /// </summary>
        private void BtnSearchVideo()
        {
            // Replaces the shown list with the manager's search result for the keyword within the
            // open group; the matching rules belong to the manager. Opening the group again, or
            // adding a video, brings back the full list.
            FavVideos = Db.FavVideoMgr.Search(SearchedKeyword, this._groupId);
            this.StateHasChanged();
        }

        /// <summary>
        /// To View Keywords and HashTags
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="hashtags"></param>
        private async Task BtnViewKeyword(string keywords, string hashtags)
        {
            // On the TRJFREE variant the keyword view first needs IsFeatureAllowed("ViewKeyword").
            // If that check fails, only the AppStateService popup is toggled. Other variants skip
            // the check.
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                var allowed = await Globals.IsFeatureAllowed("ViewKeyword");
                if (!allowed)
                {
                    AppStateService.TogglePopup();
                    return;
                }
            }

            ShowLoading = true;
            // Splitting on the ", " separator is what turns the stored "a, b, " form back into
            // separate entries. See RenderKeywordsPanel for how empty values are handled.
            Keywords = keywords.Split(", ").ToList();
            Hashtags = hashtags.Split(", ").ToList();
            ShowLoading = false;
            // The browser's "ShowKeyword" function runs before the panel flag is set.
            // RenderKeywordsPanel draws the panel only while ShowKeywords is true.
            await JS.InvokeVoidAsync("ShowKeyword");
            ShowKeywords = true;

            this.StateHasChanged();
        }

        /// <summary>
        /// To delete video with confirmation
        /// </summary>
        /// <param name="favVideo"></param>
        private void BtnDeleteVideo(FavVideo favVideo)
        {
            // Only records the video and opens the confirmation popup. The deletion itself happens
            // in DeleteVideo when Yes is clicked.
            this._favVideo = favVideo;
            ShowDeleteVideoPopup = true;
        }

        /// <summary>
        /// This is to insert the new FAVORITE Video group. this is called when "+" button is clicked.
        /// </summary>
        async Task BtnAddGroup()
        {
            // The duplicate check runs before the empty check. Example: with a group named
            // "Music", typing "  music " fails in ValidateForm. Typing "   " passes it, unless a
            // stored group name is blank after trimming, and then reaches the no-name toast.
            if (!ValidateForm())
            {
                return;
            }

            if (!string.IsNullOrEmpty(GroupName.Trim()))
            {
                this.ShowLoading = true;
                var newGroup = new GroupVideo
                {
                    GroupName = this.GroupName
                };

                // After the insert, ShowGroups clears the input and rereads all groups, so the
                // table shows the new group as stored in the database.
                this.Db.GroupVideoMgr.Add(newGroup);

                this.ShowGroups();
                this.ShowLoading = false;

                this.StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noGroupNameProvided"), Globals.Langu.Term("alert.enterGroupName"), "warning");
            }
        }

        /// <summary>
        /// Refresh View Groups list.
        /// </summary>
        private void ShowGroups()
        {
            // Clears the bound group-name input, then replaces ListGroups with a fresh list from
            // the database.
            this.GroupName = string.Empty;
            
            _listGroups = Db.GroupVideoMgr.GetList();
            ListGroups = _listGroups;
        }

        /// <summary>
        /// validate add group
        /// </summary>
        /// <returns>bool</returns>
        public bool ValidateForm()
        {
            // Compares the typed name with every stored group name after trimming and lowercasing
            // both sides. At the first match it starts the already-exists toast without awaiting
            // it and returns false.
            List<GroupVideo> DataList = this.Db.GroupVideoMgr.GetList();

            foreach (var document in DataList)
            {
                if (document.GroupName.Trim().ToLower() == GroupName.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.groupNameAlreadyExist"), "warning");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// To View list of Favorite Videos
        /// </summary>
        /// <param name="group"></param>
        private void BtnViewGroup(GroupVideo group)
        {
            // Videos are loaded only when the group ID is positive. With 0 or less, the video
            // lists keep what they held before, but the video section is still shown.
            this.ShowLoading = true;
            this._groupId = group.ID;
            if (this._groupId > 0)
            {

                _favVideos = this.Db.FavVideoMgr.GetList(this._groupId);
                // Here FilteredFavVideos and FavVideos refer to the same list instance as
                // _favVideos, whereas the add path gives FavVideos its own copy.
                FilteredFavVideos = _favVideos;
                FavVideos = _favVideos;
            }
            this.ShowLoading = false;
            ShowVideos = true;

            this.StateHasChanged();
        }

        /// <summary>
        /// Delete Group
        /// </summary>
        /// <param name="group"></param>
        private void BtnDeleteGroup(GroupVideo group)
        {
            // Stores the group and opens the confirmation popup; DeleteGroup does the deletion
            // when Yes is clicked.
            this._group = group;
            ShowDeleteGroupPopup = true;
        }

        /// <summary>
        /// To show or hide delete group popup
        /// </summary>
        void ToggleDeleteGroupPopup()
        {
            // Used as the cancel action of the group confirmation popup. It hides the popup but
            // leaves _group set until the next BtnDeleteGroup call overwrites it.
            ShowDeleteGroupPopup = !ShowDeleteGroupPopup;
        }

        /// <summary>
        /// Delete group method
        /// </summary>
        private void DeleteGroup()
        {
            ShowDeleteGroupPopup = false;
            this.ShowLoading = true;
            // The group is removed from the shown list first. Then its row and all of its favorite
            // videos are deleted through the managers. ShowVideos is cleared so the group table
            // returns, and _group is reset to an empty GroupVideo.
            ListGroups.Remove(this._group);

            this.Db.GroupVideoMgr.Delete(this._group.ID);
            this.Db.FavVideoMgr.DeleteGroupVideo(this._group.ID);

            this.ShowLoading = false;
            this.ShowVideos = false;
            this._group = new GroupVideo();
        }

        /// <summary>
        /// To show or hide delete video popup
        /// </summary>
        void ToggleDeleteVideoPopup()
        {
            // Cancel action of the video confirmation popup; _favVideo stays set until
            // BtnDeleteVideo overwrites it.
            ShowDeleteVideoPopup = !ShowDeleteVideoPopup;
        }

        /// <summary>
        /// Delete Video
        /// </summary>
        private void DeleteVideo()
        {
            ShowDeleteVideoPopup = false;
            this.ShowLoading = true;
            // The video is removed from FavVideos and deleted from the database by ID.
            // ShowKeywords is then cleared, so the side panel closes after any video deletion, and
            // _favVideo is reset.
            FavVideos.Remove(this._favVideo);

            this.Db.FavVideoMgr.Delete(this._favVideo.ID);

            this.ShowLoading = false;
            this.ShowKeywords = false;
            this._favVideo = new FavVideo();
        }

        /// <summary>
        /// Get Tag Group
        /// </summary>
        /// <returns>List of DisplayTagGroup</returns>
        private List<DisplayTagGroup> GetTagGroups()
        {
            // Copies each stored tag group's ID and name into a DisplayTagGroup. With no tag
            // groups, the returned list is empty; both return statements give the same list. The
            // raw records are kept in _groupTags.
            List<DisplayTagGroup> groupTags = new List<DisplayTagGroup>();
            _groupTags = Db.GroupTagMgr.GetList();
            if (_groupTags.Count >= 1)
            {
                foreach (var groupTag in _groupTags)
                {
                    DisplayTagGroup tagGroup = new DisplayTagGroup();
                    tagGroup.Id = groupTag.ID;
                    tagGroup.GroupName = groupTag.GroupName;
                    groupTags.Add(tagGroup);
                }
                return groupTags;
            }
            return groupTags;
        }

        /// <summary>
        /// Get Hashtag Groups
        /// </summary>
        /// <returns>List of DisplayHashtagGroup</returns>
        private List<DisplayHashtagGroup> GetHashtagGroups()
        {
            // Copies each stored hashtag group's ID and name into a DisplayHashtagGroup. With none
            // stored, an empty list is returned, and the raw records are kept in _groupHashtag.
            List<DisplayHashtagGroup> groupHashtags = new List<DisplayHashtagGroup>();
            _groupHashtag = Db.GroupHashTagMgr.GetList();
            if (_groupHashtag.Count >= 1)
            {
                foreach (var groupHashtag in _groupHashtag)
                {
                    DisplayHashtagGroup hashtagGroup = new DisplayHashtagGroup();
                    hashtagGroup.Id = groupHashtag.ID;
                    hashtagGroup.GroupName = groupHashtag.GroupName;
                    groupHashtags.Add(hashtagGroup);
                }
                return groupHashtags;
            }
            return groupHashtags;
        }

        /// <summary>
        /// To display context menu
        /// </summary>
        /// <param name="e"></param>
        /// <param name="elimentId"></param>
        private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
        {
            // The ID must match the id attribute of a contextmenu-ul list rendered by RenderVideo,
            // RenderTagItem or RenderHashtagItem. ClientX and ClientY are the click's viewport
            // coordinates.
            await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        /// <summary>
        /// To display model context menu
        /// </summary>
        /// <param name="e"></param>
        /// <param name="elimentId"></param>
        private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
        {
            // Used for tags and hashtags shown inside an AI modal. RenderTagItem and
            // RenderHashtagItem choose it when inModal is true.
            await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        /// <summary>
        /// To copy
        /// </summary>
        /// <param name="text"></param>
        /// <param name="contextMenuId"></param>
        private async Task CopyToClipboard(string text, string contextMenuId)
        {
            // Copies the text, confirms with a success toast, then closes the menu the action came
            // from. The menu ID is the same one that was passed when the menu was opened.
            await JS.InvokeVoidAsync("copyToClipboard", text);
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }

        /// <summary>
        /// Redirect to Tag Finder Module
        /// </summary>
        /// <param name="tag"></param>
        private void SearchTag(string tag)
        {
            // An empty tag does nothing. Otherwise the target is written to the shared
            // Globals.ACTIVE_SIDEBAR_SECTION, and RefreshComponents sends the notice; for example,
            // the tag "cooking tips" gives "/tagfinder/cooking tips". The page never calls
            // Navigation itself.
            if (!string.IsNullOrEmpty(tag))
            {
                if (!Globals._internetConnectivityService.IsConnected)
                {
                    AppStateService.OpenInternetConnectionIssuePopup();
                    return;
                }
                Globals.ACTIVE_SIDEBAR_SECTION = "/tagfinder" + "/" + $"{tag}";
                RefreshComponents();
            }
        }

        /// <summary>
        /// Redirect to Hashtag Finder Module
        /// </summary>
        /// <param name="hashtag"></param>
        private void SearchHashtag(string hashtag)
        {
            if (!string.IsNullOrEmpty(hashtag))
            {
                if (!Globals._internetConnectivityService.IsConnected)
                {
                    AppStateService.OpenInternetConnectionIssuePopup();
                    return;
                }
                // Every '#' is removed, not just a leading one, so "#travel" becomes
                // "/hashtagfinder/travel".
                hashtag = hashtag.Replace("#", string.Empty);
                Globals.ACTIVE_SIDEBAR_SECTION = "/hashtagfinder" + "/" + $"{hashtag}";
                RefreshComponents();
            }
        }

        /// <summary>
        /// Get similar tags from AI
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="contextMenuId"></param>
        private async Task SearchTagWithAI(string tag, string contextMenuId)
        {
            // Checks run in this order: connection, then the TRJFREE variant, then a user email.
            // On TRJFREE the popup is always shown, with no feature check like the one in
            // BtnViewKeyword. Only after all checks pass is the overlay shown and the menu closed.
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
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            ShowLoading = true;
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            // An empty tag skips the request, so the overlay is cleared and no modal opens.
            // Otherwise the results replace KeywordsAI and open the keywords modal, the same modal
            // BtnGetKeywordsAI uses.
            if (!string.IsNullOrEmpty(tag))
            {
                this.KeywordsAI = await FindTagsWithAI(tag);
                this.ShowModalKeywords = true;
            }
            ShowLoading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// Get similar hashtags from AI 
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="contextMenuId"></param>
        private async Task SearchHashtagWithAI(string tag, string contextMenuId)
        {
            // Uses the same check order as SearchTagWithAI: connection, TRJFREE variant, then user
            // email.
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
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            ShowLoading = true;
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            if (!string.IsNullOrEmpty(tag))
            {
                // The results replace HashtagsAI and open the hashtags modal. Each entry already
                // starts with '#', because FindHashtagsWithAI adds it.
                this.HashtagsAI = await FindHashtagsWithAI(tag);
                this.ShowModalHashtags = true;
            }
            ShowLoading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// To add tag into favorite group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="tag"></param>
        /// <param name="contextMenuId"></param>
        private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
        {
            // An empty tag only closes the menu. Otherwise, a duplicate in the chosen tag group
            // stops the add, and ValidateTag's toast is the only feedback. A new tag is saved with
            // the group's ID, after which a success toast names the tag and the menu closes.
            if (!string.IsNullOrEmpty(tag))
            {
                if (!this.ValidateTag(groupId, tag))
                {
                    return;
                }
                FavTag favTag = new FavTag()
                {
                    Tag = tag,  
                    GroupID = groupId  
                };
                this.Db.FavTagMgr.Add(favTag);
                this.StateHasChanged();

                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.tagSuccessfullyAdded"), tag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success"); // success
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }

        /// <summary>
        /// To validate if tag is already exist
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool ValidateTag(int groupId, string tag)
        {
            // Lists the tags already in the group and compares each one trimmed and lowercased
            // against the new tag, so "Travel " and "travel" clash. At the first match it starts
            // the toast without awaiting it and returns false.
            List<FavTag> DataList = this.Db.FavTagMgr.GetList(groupId);

            foreach (var document in DataList)
            {
                if (document.Tag.Trim().ToLower() == tag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// To add hashtag into favorite group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="hashtag"></param>
        /// <param name="contextMenuId"></param>
        private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
        {
            // Works like AddToTagGroup, but checks with ValidateHashtag and saves a FavHashTag
            // into the chosen hashtag group.
            if (!string.IsNullOrEmpty(hashtag))
            {
                if (!this.ValidateHashtag(groupId, hashtag))
                {
                    return;
                }
                FavHashTag favHashTag = new FavHashTag()
                {
                    HashTag = hashtag,
                    GroupID = groupId
                };
                this.Db.FavHashTagMgr.Add(favHashTag);
                this.StateHasChanged();

                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.hashtagSuccessfullyAdded"), hashtag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success"); // success
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }

        }

        /// <summary>
        /// To validate if hashtag is already exist
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="hashtag"></param>
        /// <returns></returns>
        public bool ValidateHashtag(int groupId, string hashtag)
        {
            // Compares the group's stored hashtags trimmed and lowercased against the new one, so
            // "#Beach" and "#beach " clash. It returns false at the first match after starting the
            // toast.
            List<FavHashTag> DataList = this.Db.FavHashTagMgr.GetList(groupId);

            foreach (var document in DataList)
            {
                if (document.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExist"), "warning");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Refresh all components
        /// </summary>
        private void RefreshComponents()
        {
            // Sends AppStateService's state-change notice. SearchTag and SearchHashtag call this
            // right after writing Globals.ACTIVE_SIDEBAR_SECTION.
            AppStateService.NotifyStateChanged();
        }

        /// <summary>
        /// To show/hide sidebar
        /// </summary>
        /// <returns></returns>
        private async Task ToggleSidebar()
        {
            // The sidebar toggle is handled entirely by the browser function; no page field
            // changes.
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        /// <summary>
        /// To get alternative title from AI
        /// </summary>
        /// <param name="title"></param>
        private async Task BtnGetTitleAI(string title)
        {
            // Same check order as the other AI actions: connection, TRJFREE variant, then user
            // email. The original title is stored for the modal heading, and the parsed
            // suggestions fill TitlesAI.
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
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            this.ShowLoading = true;
            this.OriginalTitle = title;

            this.TitlesAI = await GetTitlesAI(title);

            this.ShowLoading = false;
            this.ShowModalTitle = true;
            this.StateHasChanged();
        }

        /// <summary>
        /// To get alternative description from AI
        /// </summary>
        /// <param name="description"></param>
        private async Task BtnGetDescriptionAI(string description)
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
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            // An empty description is not sent; a warning toast asks for one instead. Otherwise
            // the rewritten text fills DesciptionAI and the description modal opens.
            if (!string.IsNullOrEmpty(description))
            {
                this.ShowLoading = true;
                this.DesciptionAI = await GetDescriptionAI(description);
                this.ShowLoading = false;
                this.ShowModalDesc = true;
                this.StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"), Globals.Langu.Term("alert.provideSampleDescription"), "warning");
            }
        }

        /// <summary>
        /// To get keywords from AI
        /// </summary>
        /// <param name="description"></param>
        private async Task BtnGetKeywordsAI(string description)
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
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            // Works like BtnGetDescriptionAI, but the reply is parsed into a keyword list and
            // shown in the keywords modal instead.
            if (!string.IsNullOrEmpty(description))
            {
                this.ShowLoading = true;
                this.KeywordsAI = await GetKeywordsAI(description);
                this.ShowLoading = false;
                this.ShowModalKeywords = true;
                this.StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"), Globals.Langu.Term("alert.provideSampleDescriptionToGetKeywords"), "warning");
            }
        }

        /// <summary>
        /// To get similar tags from AI for given tag
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private async Task<List<string>> FindTagsWithAI(string keyword)
        {
            // Everything up to and including the first colon is dropped. Then every "- " is
            // removed, and the rest is split on commas without trimming. Example: "Tags: - hiking,
            // - trails" becomes " hiking, trails" and then [" hiking", " trails"].
            string newTags = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keyword);
            if (newTags.Contains(":"))
            {
                newTags = newTags.Substring(newTags.IndexOf(":") + 1);
            }
            newTags = newTags.Replace("- ", "");
            string[] arrNewTags = newTags.Split(',');
            return arrNewTags.ToList();
        }

        /// <summary>
        /// To get similar hashtags from AI for given hashtag
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private async Task<List<string>> FindHashtagsWithAI(string keyword)
        {
            List<string> hashtags = new List<string>();
            // Parsed like FindTagsWithAI, but all periods are also removed, and each piece is
            // trimmed and given a leading '#' when it lacks one. Example: "Try: travel, #beach."
            // gives ["#travel", "#beach"]. An empty piece, such as one after a trailing comma,
            // becomes "#".
            string newTags = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);
            if (newTags.Contains(":"))
            {
                newTags = newTags.Substring(newTags.IndexOf(":") + 1);
            }
            newTags = newTags.Replace("- ", "").Replace(".", "");
            string[] arrnewTags = newTags.Split(',');

            foreach (var tag in arrnewTags)
            {
                string newTag = tag.Trim();
                if (!newTag.StartsWith("#"))
                {
                    newTag = "#" + newTag;
                }
                hashtags.Add(newTag);
            }
            return hashtags;
        }

        /// <summary>
        /// To get alternative titles from AI for given title
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        private async Task<List<string>> GetTitlesAI(string title)
        {
            // The reply is cut after the first colon and cleared of "- ", then split into lines.
            // Each line loses a leading number such as "2. " and surrounding spaces. Example:
            // "Ideas:\n1. Best Hikes\n2. Easy Trails" gives ["", "Best Hikes", "Easy Trails"]; the
            // empty first entry comes from the line break right after the colon.
            string newTitles = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, title);
            if (newTitles.Contains(":"))
            {
                newTitles = newTitles.Substring(newTitles.IndexOf(":") + 1);
            }
            // Every "- " is removed, including inside a title, so "Red - Blue" becomes "Red Blue".
            newTitles = newTitles.Replace("- ", "");
            string[] arrNewTitles = newTitles.Split('\n');
            for (int i = 0; i < arrNewTitles.Length; i++)
            {
                arrNewTitles[i] = Regex.Replace(arrNewTitles[i], @"^\d+\.\s+", "").Trim();
            }
            return arrNewTitles.ToList();
        }

        /// <summary>
        /// To get alternative description from AI for given description
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        private async Task<string> GetDescriptionAI(string description)
        {
            // Returns the AI reply unchanged; descriptions get none of the colon or dash cleanup
            // applied to lists.
            return await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Rewrite_Description, description);
        }

        /// <summary>
        /// To get keywords from AI for given description
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        private async Task<List<string>> GetKeywordsAI(string description)
        {
            // Parsed the same way as FindTagsWithAI: the text after the first colon is kept, "- "
            // is removed, and the rest is split on commas with spaces left in place.
            string newKeywords = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, description);
            if (newKeywords.Contains(":"))
            {
                newKeywords = newKeywords.Substring(newKeywords.IndexOf(":") + 1);
            }
            newKeywords = newKeywords.Replace("- ", "");
            List<string> listTags = newKeywords.Split(',').ToList();
            return listTags;
        }

        /// <summary>
        /// To rewrite description using AI
        /// </summary>
        private async Task ReWriteDesc()
        {
            // Sends the modal's current text, including any edits, back for another rewrite and
            // replaces it with the reply. Only the connection and TRJFREE checks run here.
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
            this.ShowLoading = true;
            this.DesciptionAI = await GetDescriptionAI(this.DesciptionAI);
            this.ShowLoading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// To copy description from ai modal
        /// </summary>
        /// <returns></returns>
        private async Task CopyToClipboard()
        {
            // Copies DesciptionAI, which includes any edits made in the modal's textarea through
            // its binding.
            await JS.InvokeVoidAsync("copyToClipboard", this.DesciptionAI);
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        }

        /// <summary>
        /// Common method to close all modal
        /// </summary>
        private void CloseModal()
        {
            // Closes every AI modal at once, whichever one is open, and clears their data so a
            // later modal does not show older suggestions.
            ShowModalTitle = false;
            ShowModalDesc = false;
            ShowModalKeywords = false;
            ShowModalHashtags = false;
            TitlesAI.Clear();
            KeywordsAI.Clear();
            HashtagsAI.Clear();
            DesciptionAI = string.Empty;
            this.StateHasChanged();
        }

        /// <summary>
        /// To add all AI keywords in keyword input field of add video
        /// </summary>
        private void AddAllKeywords()
        {
            // Hands the whole AI keyword list to the shared service in one call.
            OptimizeDataBindService.AppendTags(KeywordsAI);
        }

        /// <summary>
        /// To add Keyword in add source popup's keyword input field
        /// </summary>
        /// <param name="keyword"></param>
        private void BtnAddKeyword(string keyword)
        {
            // Called by a left click on any tag item, whether in the side panel or the keywords
            // modal.
            OptimizeDataBindService.AppendTag(keyword);
        }

        /// <summary>
        /// To add title from AI to original title
        /// </summary>
        /// <param name="title"></param>
        private void UseTitle(string title)
        {
            // Called by a Use button in the title modal with that suggestion's text.
            OptimizeDataBindService.AddTitle(title);
        }

        /// <summary>
        /// To add description from AI to original 
        /// </summary>
        /// <param name="description"></param>
        private void UseDescription(string description)
        {
            // Called from the description modal with the current DesciptionAI, edits included.
            OptimizeDataBindService.AddDescription(description);
        }

        /// <summary>
        /// To add hashtag from AI in add source popup's hashtag input field
        /// </summary>
        /// <param name="hashtag"></param>
        private void BtnAddHashtag(string hashtag)
        {
            // Called by a left click on any hashtag item, whether in the side panel or the
            // hashtags modal.
            OptimizeDataBindService.AppendHashTag(hashtag);
        }

        /// <summary>
        /// Handle hover text
        /// </summary>
        /// <param name="hoverText"></param>
        private void HandleMouseOver(string hoverText)
        {
            // Pushes the translated hover text to AppStateService. The Hover helper builds the
            // callbacks that call this method.
            AppStateService.NotifyHoverChanged(hoverText);
        }
        #endregion


        #region "Layout"

        /// <summary>
        /// Close-icon markup shared by the header of the AI modal and the header of the
        /// confirmation popup.
        /// </summary>
        private const string CloseIconMarkup = "<img src=\"images/close.png\" width=\"20\" alt=\"image\">";

        /// <summary>
        /// Builds the page markup
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The top-level sequence numbers 0 to 16 are fixed. Each helper opens its own region,
            // so its numbers restart at 0 and only need to be unique inside it. Output order is
            // header, main container with the optional overlay, either groups or videos, then one
            // block per open dialog after the content.
            RenderHeader(builder, 0);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container-fluid position-relative");
            // The overlay sits inside the relative container, before the main row, and shows
            // whenever a handler holds ShowLoading true.
            if (ShowLoading)
            {
                builder.AddMarkupContent(3, "<div class=\"overlay-loading\" scroll=\"no\"><div class=\"spinner\"></div></div>");
            }
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(6, "id", "main-area");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row main-con-row");
            if (!ShowVideos)
            {
                RenderGroupSection(builder, 9);
            }
            else
            {
                RenderVideoSection(builder, 10);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ShowModalTitle)
            {
                // RenderAIModal takes the body and footer as RenderFragment delegates. Methods
                // such as RenderTitleModalBody convert to them directly, and a lambda supplies a
                // plain close button where there is no custom footer.
                RenderAIModal(builder, 11, "aiTitleLabel", "modal.aiSuggestedTitles", RenderTitleModalBody, b => RenderCloseButton(b, 0));
            }
            if (ShowModalDesc)
            {
                RenderAIModal(builder, 12, "aiDesLabel", "modal.descriptionFromAI", RenderDescriptionModalBody, RenderDescriptionModalFooter);
            }
            if (ShowModalKeywords)
            {
                RenderAIModal(builder, 13, "customModalLabel", "modal.aiSuggestedKeywords", RenderKeywordsModalBody, RenderKeywordsModalFooter);
            }
            if (ShowModalHashtags)
            {
                RenderAIModal(builder, 14, "customModalLabel", "modal.aiSuggestedhashtags", RenderHashtagsModalBody, b => RenderCloseButton(b, 0));
            }
            // Both confirmations reuse one popup. They differ only in their texts and in which
            // toggle and delete methods the No and Yes buttons call.
            if (ShowDeleteGroupPopup)
            {
                RenderConfirmPopup(builder, 15, "modal.deleteGroup", "modal.askToDeleteGroup", ToggleDeleteGroupPopup, DeleteGroup);
            }
            if (ShowDeleteVideoPopup)
            {
                RenderConfirmPopup(builder, 16, "modal.deleteVideo", "modal.askToDeleteVideo", ToggleDeleteVideoPopup, DeleteVideo);
            }
        }

        /// <summary>
        /// Short alias for the translated text of a language key, used throughout the layout code.
        /// </summary>
        private static string Term(string key)
        {
            return Globals.Langu.Term(key);
        }

        /// <summary>
        /// Three overloads let synchronous handlers, asynchronous handlers and handlers that need
        /// the mouse arguments all be wired to mouse events. Creating them with this as the
        /// receiver makes the component re-render after each handler finishes.
        /// </summary>
        private EventCallback<MouseEventArgs> OnMouse(Action action)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, action);
        }

        private EventCallback<MouseEventArgs> OnMouse(Func<Task> action)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, action);
        }

        private EventCallback<MouseEventArgs> OnMouse(Func<MouseEventArgs, Task> action)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, action);
        }

        /// <summary>
        /// Builds an onmouseover callback that translates the key when the hover happens and
        /// forwards the text to HandleMouseOver.
        /// </summary>
        private EventCallback<MouseEventArgs> Hover(string termKey)
        {
            return OnMouse(() => HandleMouseOver(Term(termKey)));
        }

        private void AddBinding(RenderTreeBuilder builder, int sequence, string value, Action<string> setter)
        {
            builder.AddAttribute(sequence, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(sequence + 1, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
        }

        /// <summary>
        /// Renders the header in one region: the sidebar toggle button, the page icon, and the
        /// translated title and subtitle.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "main-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "title", Term("btn.collapseAndExpand"));
            builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
            builder.AddAttribute(7, "onclick", OnMouse(ToggleSidebar));
            builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
            builder.CloseElement();
            builder.AddMarkupContent(9, "<img src=\"images/favVideo.png\" width=\"40\" alt=\"image\">");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Term("favVideo.favVideo"));
            builder.CloseElement();
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "sub-title");
            builder.AddContent(16, Term("favVideo.favVideoHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Section heading with a caller-chosen wrapper class and a translated h5 text.
        /// </summary>
        private void RenderHeading(RenderTreeBuilder builder, int sequence, string cssClass, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "text-white mb-0");
            builder.AddContent(4, Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The label always points at id "type-keyword", which is the id given to the group-name,
        /// video URL and search inputs on this page.
        /// </summary>
        private void RenderLabel(RenderTreeBuilder builder, int sequence, string cssClass, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "label-sec");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", "type-keyword");
            builder.AddAttribute(4, "class", cssClass);
            builder.AddContent(5, Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shown in place of a list when it is empty: no groups, no videos, no tags, or no
        /// hashtags.
        /// </summary>
        private void RenderNotFound(RenderTreeBuilder builder, int sequence, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "not-found-strip");
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "not-found-text text-white mb-0");
            builder.AddContent(4, Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Header cell of the group table, rendered as a td with scope col.
        /// </summary>
        private void RenderTableHeading(RenderTreeBuilder builder, int sequence, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "scope", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "upload-table-heading");
            builder.AddContent(4, Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// One context-menu item: the link carries the click callback, with an icon from images/
        /// and translated text.
        /// </summary>
        private void RenderMenuItem(RenderTreeBuilder builder, int sequence, string icon, string termKey, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.OpenElement(1, "a");
            builder.AddAttribute(2, "class", "text-decoration-none text-white");
            builder.AddAttribute(3, "onclick", onClick);
            builder.AddMarkupContent(4, $"<img src=\"images/{icon}\" width=\"20\" alt=\"image\">");
            builder.AddContent(5, Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Submenu item for one tag or hashtag group. The click is attached to the li, and the
        /// group name is shown as stored, without translation.
        /// </summary>
        private void RenderGroupMenuItem(RenderTreeBuilder builder, int sequence, string groupName, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "onclick", onClick);
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "class", "text-decoration-none text-white");
            builder.AddMarkupContent(4, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\"> ");
            builder.AddContent(5, groupName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Heading of the add-to-group submenu; it has no click handler of its own.
        /// </summary>
        private void RenderAddGroupMenuHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "text-decoration-none text-white");
            builder.AddMarkupContent(2, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(3, Term("context.addGroup"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Group view: the add-group form bound to GroupName with its Add button, then the group
        /// table. The table has one RenderGroupRow per group, or a not-found row spanning all three
        /// columns.
        /// </summary>
        private void RenderGroupSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "py-3");
            RenderHeading(builder, 4, "heading-sec", "favVideo.addGroup");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "left-content-sec py-3 mb-4 px-3");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-lg-flex align-items-center mb-3 gap-2 flex-wrap");
            RenderLabel(builder, 9, "text-white options-title", "favVideo.typeGroupName");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "flex-grow-1 d-flex gap-2");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "text-area-sec");
            builder.OpenElement(14, "input");
            builder.AddAttribute(15, "type", "text");
            builder.AddAttribute(16, "class", "form-control");
            builder.AddAttribute(17, "placeholder", Term("favVideo.enterGroupName"));
            builder.AddAttribute(18, "onmouseover", Hover("favVideo.enterGroupName"));
            builder.AddAttribute(19, "id", "type-keyword");
            AddBinding(builder, 20, GroupName, value => GroupName = value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "text-lg-start text-center");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-custom");
            builder.AddAttribute(26, "onclick", OnMouse(BtnAddGroup));
            builder.AddAttribute(27, "onmouseover", Hover("favVideo.clickToAddGroup"));
            builder.AddContent(28, Term("btn.add"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            RenderHeading(builder, 29, "heading-sec ", "favVideo.selectVideoGroup");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "mt-1");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "table-responsive mt-3 table-con table-con-extra");
            builder.OpenElement(34, "table");
            builder.AddAttribute(35, "class", "table fav-table");
            builder.OpenElement(36, "thead");
            builder.OpenElement(37, "tr");
            builder.AddAttribute(38, "class", "upload-table-head-tr");
            RenderTableHeading(builder, 39, "favVideo.group");
            RenderTableHeading(builder, 40, "favVideo.videos");
            RenderTableHeading(builder, 41, "favVideo.options");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(42, "tbody");
            if (ListGroups.Count > 0)
            {
                foreach (GroupVideo group in ListGroups)
                {
                    // Each row is its own region with the same sequence number 43, so the numbers
                    // inside a row do not depend on the loop.
                    RenderGroupRow(builder, 43, group);
                }
            }
            else
            {
                builder.OpenElement(44, "tr");
                builder.OpenElement(45, "td");
                builder.AddAttribute(46, "colspan", "3");
                RenderNotFound(builder, 47, "favVideo.noGroupAdded");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderGroupRow(RenderTreeBuilder builder, int sequence, GroupVideo group)
        {
            // Counts the group's videos with one database call per row on every render, so the
            // count stays current after adds and deletes.
            int videoCount = Db.FavVideoMgr.GetVideoCount(group.ID);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "td");
            builder.AddContent(2, group.GroupName);
            builder.CloseElement();
            builder.OpenElement(3, "td");
            builder.AddContent(4, videoCount);
            builder.CloseElement();
            builder.OpenElement(5, "td");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "class", "btn btn-custom");
            // The lambdas capture this row's group, so the view and delete buttons act on the row
            // they sit in.
            builder.AddAttribute(8, "onclick", OnMouse(() => BtnViewGroup(group)));
            builder.AddAttribute(9, "title", Term("btn.viewGroup"));
            builder.AddAttribute(10, "onmouseover", Hover("favVideo.clickToViewGroup"));
            builder.AddMarkupContent(11, "<img src=\"images/external-link.png\" width=\"20\" alt=\"image\">");
            builder.CloseElement();
            builder.AddMarkupContent(12, " ");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "btn btn-custom btn-delete");
            builder.AddAttribute(15, "onclick", OnMouse(() => BtnDeleteGroup(group)));
            builder.AddAttribute(16, "title", Term("favVideo.deleteGroup"));
            builder.AddAttribute(17, "onmouseover", Hover("favVideo.clickToDeleteGroup"));
            builder.AddMarkupContent(18, "<img src=\"images/bin.png\" width=\"24\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Video view: the add-video form bound to VideoURL, the search box bound to
        /// SearchedKeyword, the FavVideos list, and a right column holding the keywords panel.
        /// </summary>
        private void RenderVideoSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");
            RenderHeading(builder, 2, "heading-sec", "favVideo.addVideo");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "left-content-sec py-3 px-3");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-lg-flex align-items-center  mb-3 gap-2");
            RenderLabel(builder, 7, "text-white text-nowrap options-title", "favVideo.youTubeVideoUrlId");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "flex-grow-1");
            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "placeholder", Term("favVideo.enterVideoURL"));
            builder.AddAttribute(12, "onmouseover", Hover("favVideo.enterVideoURL"));
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "id", "type-keyword");
            AddBinding(builder, 16, VideoURL, value => VideoURL = value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "text-lg-start text-center");
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "title", Term("btn.addVideo"));
            builder.AddAttribute(22, "class", "btn btn-custom");
            builder.AddAttribute(23, "onclick", OnMouse(BtnAddVideoAsync));
            builder.AddAttribute(24, "onmouseover", Hover("favVideo.clickToAddVideo"));
            builder.AddContent(25, Term("btn.add"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-lg-12");
            builder.AddAttribute(28, "id", "fav-vid-left");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "py-1");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "heading-sec d-flex justify-content-between");
            builder.OpenElement(33, "h5");
            builder.AddAttribute(34, "class", "d-flex align-items-center text-white text-white mb-0");
            builder.AddContent(35, Term("favVideo.favVideo"));
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "d-flex");
            builder.OpenElement(38, "input");
            builder.AddAttribute(39, "placeholder", Term("favVideo.enterTheText"));
            builder.AddAttribute(40, "onmouseover", Hover("favVideo.enterAnyText"));
            builder.AddAttribute(41, "type", "text");
            builder.AddAttribute(42, "class", "form-control bg-search-input w-75");
            builder.AddAttribute(43, "id", "type-keyword");
            AddBinding(builder, 44, SearchedKeyword, value => SearchedKeyword = value);
            builder.CloseElement();
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "text-lg-start text-center ms-2");
            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "title", Term("btn.searchVideo"));
            builder.AddAttribute(50, "class", "btn btn-custom-search");
            builder.AddAttribute(51, "onclick", OnMouse(BtnSearchVideo));
            builder.AddAttribute(52, "onmouseover", Hover("favVideo.clickToSearchVideo"));
            builder.AddMarkupContent(53, "<img src=\"images/search.png\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "left-content-sec py-3 px-3");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "dis-con-sec dis-con-sec-extra");
            // Shows the current FavVideos, which may be the full group or a search result. An
            // empty list shows the no-video strip.
            if (FavVideos.Count > 0)
            {
                foreach (FavVideo video in FavVideos)
                {
                    RenderVideo(builder, 58, video);
                }
            }
            else
            {
                RenderNotFound(builder, 59, "favVideo.noVideoFound");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            // The right column is rendered with the d-none class, and its content exists only
            // while ShowKeywords is true.
            builder.AddAttribute(61, "class", "col-lg-3 d-none");
            builder.AddAttribute(62, "id", "fav-vid-right");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "main-content-right-sec main-content-right-sec-extra");
            if (ShowKeywords)
            {
                RenderKeywordsPanel(builder, 65);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderVideo(RenderTreeBuilder builder, int sequence, FavVideo video)
        {
            // The menu IDs include the video ID, so each video's title menu and thumbnail menu get
            // their own id for showContextMenu to find.
            string titleMenuId = "favVideoTitleMenu-" + video.VideoId;
            string thumbnailMenuId = "favVideoThumbnailMenu-" + video.VideoId;
            // The value from Globals.Ratio is shown as "N:1" when it is positive, and as "0"
            // otherwise. Example: a ratio of 25 reads "25:1".
            int ratio = Globals.Ratio(Convert.ToInt32(video.ViewCount), Convert.ToInt32(video.LikeCount));
            ViewsToLikes = ratio > 0 ? ratio.ToString() + ":" + 1.ToString() : "0";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "discover-detail-sec");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-start gap-2");
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "src", "images/ailogo.png");
            builder.AddAttribute(6, "width", "25");
            builder.AddAttribute(7, "alt", "image");
            // The AI icon next to the title asks for alternative titles. Right-clicking the title
            // itself opens the menu for copying the title or URL.
            builder.AddAttribute(8, "onclick", OnMouse(() => BtnGetTitleAI(video.Title)));
            builder.AddAttribute(9, "title", Term("btn.getAlternativeTitlesFromAI"));
            builder.AddAttribute(10, "onmouseover", Hover("btn.getAlternativeTitlesFromAI"));
            builder.CloseElement();
            builder.OpenElement(11, "h5");
            builder.AddAttribute(12, "oncontextmenu", OnMouse(e => ShowContextMenu(e, titleMenuId)));
            builder.AddAttribute(13, "onmouseover", Hover("favVideo.rightClickToCopyTitleAndUrl"));
            builder.AddContent(14, video.Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-lg-flex gap-3");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "discover-detail-left-sec text-center");
            builder.OpenElement(19, "img");
            builder.AddAttribute(20, "oncontextmenu", OnMouse(e => ShowContextMenu(e, thumbnailMenuId)));
            builder.AddAttribute(21, "onmouseover", Hover("favVideo.rightClickToViewVideoCopyUrl"));
            builder.AddAttribute(22, "src", video.Thumbnail);
            builder.AddAttribute(23, "width", "250");
            builder.AddAttribute(24, "class", "d-block mb-2 m-auto");
            builder.AddAttribute(25, "alt", "image");
            builder.CloseElement();
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "title", Term("btn.viewKeyword"));
            builder.AddAttribute(28, "class", "btn btn-custom mb-3 btn-del-vid");
            // Passes the stored comma strings, which BtnViewKeyword splits for the side panel.
            builder.AddAttribute(29, "onclick", OnMouse(() => BtnViewKeyword(video.Keywords, video.HashTags)));
            builder.AddAttribute(30, "onmouseover", Hover("favVideo.clickToSeeTagsHashtags"));
            builder.AddContent(31, Term("context.viewKeywords"));
            builder.CloseElement();
            builder.AddMarkupContent(32, " ");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "title", Term("btn.deleteVideo"));
            builder.AddAttribute(35, "class", "btn btn-custom mb-3 btn-del-vid");
            builder.AddAttribute(36, "onclick", OnMouse(() => BtnDeleteVideo(video)));
            builder.AddAttribute(37, "onmouseover", Hover("favVideo.clickToDeleteVideo"));
            builder.AddContent(38, Term("context.delete"));
            builder.CloseElement();
            builder.OpenElement(39, "ul");
            builder.AddAttribute(40, "id", thumbnailMenuId);
            builder.AddAttribute(41, "class", "contextmenu-ul");
            builder.OpenElement(42, "li");
            builder.OpenElement(43, "a");
            // The view-video item is a plain link to the stored URL, not a callback.
            builder.AddAttribute(44, "href", video.URL);
            builder.AddAttribute(45, "class", "text-decoration-none text-white");
            builder.AddMarkupContent(46, "<img src=\"images/viewVideo.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(47, Term("context.viewVideo"));
            builder.CloseElement();
            builder.CloseElement();
            RenderMenuItem(builder, 48, "Copy-thumbnail-url-1.png", "context.copyThumbnailURL", OnMouse(() => CopyToClipboard(video.Thumbnail, thumbnailMenuId)));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "discover-detail-right-sec w-100");
            builder.OpenElement(51, "textarea");
            builder.AddAttribute(52, "class", "text-sec");
            // The description is shown in a textarea with no binding, so edits made there are not
            // kept.
            builder.AddContent(53, video.Description);
            builder.CloseElement();
            builder.OpenElement(54, "ul");
            RenderStatistic(builder, 55, Term("btn.likes"), "icon1.png", Globals.FormatNumber(video.LikeCount));
            RenderStatistic(builder, 56, Term("btn.views"), "icon3.png", Globals.FormatNumber(video.ViewCount));
            RenderStatistic(builder, 57, Term("btn.comments"), "icon4.png", Globals.FormatNumber(video.CommentCount));
            RenderStatistic(builder, 58, "Ratio between Views and Likes", "icon6.png", ViewsToLikes);
            // The AI description action and the AI keyword action both send this video's
            // description.
            RenderAIAction(builder, 59, "btn.getDescriptionAltAI", OnMouse(() => BtnGetDescriptionAI(video.Description)));
            RenderAIAction(builder, 60, "btn.getKeywordAI", OnMouse(() => BtnGetKeywordsAI(video.Description)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(61, "ul");
            builder.AddAttribute(62, "id", titleMenuId);
            builder.AddAttribute(63, "class", "contextmenu-ul");
            RenderMenuItem(builder, 64, "copyclipboard.png", "context.copyClipboard", OnMouse(() => CopyToClipboard(video.Title, titleMenuId)));
            RenderMenuItem(builder, 65, "copyclipboard.png", "context.copyURL", OnMouse(() => CopyToClipboard(video.URL, titleMenuId)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one statistic as an li with a title tooltip, an icon from images/, and the value
        /// in a span. AddContent turns the object value into text.
        /// </summary>
        private void RenderStatistic(RenderTreeBuilder builder, int sequence, string title, string icon, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "title", title);
            builder.AddMarkupContent(2, $"<img src=\"images/{icon}\" alt=\"image\">");
            builder.OpenElement(3, "span");
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Clickable AI icon in the statistics list; its tooltip and hover text come from the same
        /// language key.
        /// </summary>
        private void RenderAIAction(RenderTreeBuilder builder, int sequence, string termKey, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "title", Term(termKey));
            builder.AddAttribute(2, "onmouseover", Hover(termKey));
            builder.AddAttribute(3, "onclick", onClick);
            builder.AddMarkupContent(4, "<img src=\"images/ailogo.png\" width=\"25\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderKeywordsPanel(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "right-sidebar-sub-heading");
            builder.AddContent(2, Term("favVideo.tags"));
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap");
            // The stored strings end with ", ", so "a, b, " splits into ["a", "b", ""], which
            // has three entries. An empty string splits into [""], which has one entry, so a count
            // above one means at least one value was saved.
            if (Keywords.Count > 1)
            {
                foreach (string keyword in Keywords)
                {
                    // Empty entries, such as the one after the final ", ", are skipped.
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        RenderTagItem(builder, 5, keyword, false);
                    }
                }
            }
            else
            {
                RenderNotFound(builder, 6, "favVideo.noTagsFound");
            }
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "right-sidebar-sub-heading mt-2");
            builder.AddContent(9, Term("favVideo.hashtags"));
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap");
            if (Hashtags.Count > 1)
            {
                foreach (string hashtag in Hashtags)
                {
                    if (!string.IsNullOrEmpty(hashtag))
                    {
                        RenderHashtagItem(builder, 12, hashtag, false);
                    }
                }
            }
            else
            {
                RenderNotFound(builder, 13, "favVideo.noHashtagsFound");
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderTagItem(RenderTreeBuilder builder, int sequence, string keyword, bool inModal)
        {
            // The menu id is built from the keyword and must match the id given to the ul below,
            // so that the context-menu call can find that list.
            string menuId = "favvideotagsmenu-" + keyword;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "keyword-serach-item px-3 py-1 curser-pointer");
            if (!inModal)
            {
                builder.AddAttribute(2, "onmouseover", Hover("favVideo.leftAndRightClickOnTag"));
            }
            // Inside a modal, the modal-specific menu function is used. Hover text is attached
            // only outside modals.
            builder.AddAttribute(3, "oncontextmenu", inModal ? OnMouse(e => ShowModalContextMenu(e, menuId)) : OnMouse(e => ShowContextMenu(e, menuId)));
            // A left click appends the tag to the shared data-binding service.
            builder.AddAttribute(4, "onclick", OnMouse(() => BtnAddKeyword(keyword)));
            builder.OpenElement(5, "span");
            builder.AddContent(6, keyword);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(7, "ul");
            builder.AddAttribute(8, "id", menuId);
            builder.AddAttribute(9, "class", "contextmenu-ul");
            RenderMenuItem(builder, 10, "copyclipboard.png", "context.copyClipboard", OnMouse(() => CopyToClipboard(keyword, menuId)));
            RenderMenuItem(builder, 11, "analyze1.png", "context.getSimilarTagAI", OnMouse(() => SearchTagWithAI(keyword, menuId)));
            RenderMenuItem(builder, 12, "analyze1.png", "context.searchTag", OnMouse(() => SearchTag(keyword)));
            builder.OpenElement(13, "li");
            builder.AddAttribute(14, "class", "position-relative");
            RenderAddGroupMenuHeader(builder, 15);
            builder.OpenElement(16, "ul");
            builder.AddAttribute(17, "class", "contextmenu-ul-sub");
            // The submenu lists the tag groups loaded at initialization. Each item passes its
            // group's Id, together with the tag, to AddToTagGroup.
            if (ListTagGroups.Count > 0)
            {
                foreach (DisplayTagGroup group in ListTagGroups)
                {
                    RenderGroupMenuItem(builder, 18, group.GroupName, OnMouse(() => AddToTagGroup(group.Id, keyword, menuId)));
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderHashtagItem(RenderTreeBuilder builder, int sequence, string hashtag, bool inModal)
        {
            // Same structure as RenderTagItem, but with hashtag texts, a hashtag menu-id prefix,
            // the hashtag AI search, the hashtag finder redirect and the hashtag groups.
            string menuId = "favvideohashtagsmenu-" + hashtag;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "keyword-serach-item px-3 py-1 curser-pointer");
            if (!inModal)
            {
                builder.AddAttribute(2, "onmouseover", Hover("favVideo.leftAndRightClickOnHashtag"));
            }
            builder.AddAttribute(3, "oncontextmenu", inModal ? OnMouse(e => ShowModalContextMenu(e, menuId)) : OnMouse(e => ShowContextMenu(e, menuId)));
            builder.AddAttribute(4, "onclick", OnMouse(() => BtnAddHashtag(hashtag)));
            builder.OpenElement(5, "span");
            builder.AddContent(6, hashtag);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(7, "ul");
            builder.AddAttribute(8, "id", menuId);
            builder.AddAttribute(9, "class", "contextmenu-ul");
            RenderMenuItem(builder, 10, "copyclipboard.png", "context.copyClipboard", OnMouse(() => CopyToClipboard(hashtag, menuId)));
            RenderMenuItem(builder, 11, "analyze1.png", "context.getSimilarHashtagAI", OnMouse(() => SearchHashtagWithAI(hashtag, menuId)));
            RenderMenuItem(builder, 12, "analyze1.png", "context.searchHashtag", OnMouse(() => SearchHashtag(hashtag)));
            builder.OpenElement(13, "li");
            builder.AddAttribute(14, "class", "position-relative");
            RenderAddGroupMenuHeader(builder, 15);
            builder.OpenElement(16, "ul");
            builder.AddAttribute(17, "class", "contextmenu-ul-sub");
            if (ListHashtagGroups.Count > 0)
            {
                foreach (DisplayHashtagGroup group in ListHashtagGroups)
                {
                    RenderGroupMenuItem(builder, 18, group.GroupName, OnMouse(() => AddToHashtagGroup(group.Id, hashtag, menuId)));
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The modal is rendered already visible, through the "show" class and an inline display:
        /// block, so whether it appears depends only on the Show* flags. The header close button
        /// calls CloseModal, and the body and footer come from the caller's fragments.
        /// </summary>
        private void RenderAIModal(RenderTreeBuilder builder, int sequence, string labelId, string titleKey, RenderFragment body, RenderFragment footer)
        {
            builder.OpenRegion(sequence);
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
            builder.AddAttribute(16, "id", labelId);
            builder.AddContent(17, Term(titleKey));
            builder.CloseElement();
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "btn btn-transparent");
            builder.AddAttribute(21, "data-bs-dismiss", "modal");
            builder.AddAttribute(22, "aria-label", "Close");
            builder.AddAttribute(23, "onclick", OnMouse(CloseModal));
            builder.AddAttribute(24, "title", Term("btn.closeThePopup"));
            builder.AddMarkupContent(25, CloseIconMarkup);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "modal-body");
            builder.AddContent(28, body);
            builder.CloseElement();
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "modal-footer");
            builder.AddContent(31, footer);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Plain close button for modal footers; like the header icon, it calls CloseModal.
        /// </summary>
        private void RenderCloseButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-secondary");
            builder.AddAttribute(3, "data-bs-dismiss", "modal");
            builder.AddAttribute(4, "title", Term("btn.closeThePopup"));
            builder.AddAttribute(5, "onclick", OnMouse(CloseModal));
            builder.AddContent(6, Term("btn.close"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Footer button with a style, click callback and translated label supplied by the caller.
        /// </summary>
        private void RenderDismissButton(RenderTreeBuilder builder, int sequence, string cssClass, EventCallback<MouseEventArgs> onClick, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "data-bs-dismiss", "modal");
            builder.AddAttribute(4, "onclick", onClick);
            builder.AddContent(5, Term(termKey));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the original title, then each AI title with a Use button that passes that title to
        /// UseTitle. An empty TitlesAI leaves only the heading.
        /// </summary>
        private void RenderTitleModalBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h4");
            builder.AddAttribute(1, "class");
            builder.AddContent(2, OriginalTitle);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ms-2 my-3 aiTitle-key");
            if (TitlesAI.Count > 0)
            {
                foreach (string title in TitlesAI)
                {
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "d-flex align-items-center gap-2 mb-2");
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "flex-grow-1 ai-title");
                    builder.AddContent(9, title);
                    builder.CloseElement();
                    builder.OpenElement(10, "button");
                    builder.AddAttribute(11, "class", "btn btn-custom");
                    builder.AddAttribute(12, "onclick", OnMouse(() => UseTitle(title)));
                    builder.AddAttribute(13, "title", Term("btn.useThisTitle"));
                    builder.AddContent(14, Term("btn.use"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The textarea is bound to DesciptionAI through AddBinding, so the rewrite, copy and use
        /// buttons all work on the edited text.
        /// </summary>
        private void RenderDescriptionModalBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ms-2 my-3");
            builder.OpenElement(2, "textarea");
            builder.AddAttribute(3, "class", "ai-des-sec");
            AddBinding(builder, 4, DesciptionAI, value => DesciptionAI = value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Footer of the description modal with four buttons: rewrite again, copy, use, and close.
        /// Only the close button also clears the modal.
        /// </summary>
        private void RenderDescriptionModalFooter(RenderTreeBuilder builder)
        {
            RenderDismissButton(builder, 0, "btn btn-custom", OnMouse(ReWriteDesc), "btn.generateAnotherReWrite");
            RenderDismissButton(builder, 1, "btn btn-custom", OnMouse(CopyToClipboard), "btn.copyToClipboard");
            RenderDismissButton(builder, 2, "btn btn-custom", OnMouse(() => UseDescription(DesciptionAI)), "btn.use");
            RenderDismissButton(builder, 3, "btn btn-secondary", OnMouse(CloseModal), "btn.close");
        }

        /// <summary>
        /// Shows the instructions, then each AI keyword as a tag item with inModal true, so a
        /// right-click opens the modal context menu.
        /// </summary>
        private void RenderKeywordsModalBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class");
            builder.AddContent(2, Term("modal.KeywordSuggestionsInstructionsForTags"));
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
            if (KeywordsAI.Count > 0)
            {
                foreach (string keyword in KeywordsAI)
                {
                    RenderTagItem(builder, 5, keyword, true);
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The add-all button sends the whole KeywordsAI list at once. The close button after it is
        /// rendered in region 6.
        /// </summary>
        private void RenderKeywordsModalFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-custom");
            builder.AddAttribute(3, "title", Term("btn.addAllKeywords"));
            builder.AddAttribute(4, "onclick", OnMouse(AddAllKeywords));
            builder.AddContent(5, Term("btn.addAllKeywords"));
            builder.CloseElement();
            RenderCloseButton(builder, 6);
        }

        /// <summary>
        /// Shows the instructions, then each AI hashtag as a hashtag item with inModal true.
        /// </summary>
        private void RenderHashtagsModalBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class");
            builder.AddContent(2, Term("modal.KeywordSuggestionsInstructionsForHashtag"));
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
            if (HashtagsAI.Count > 0)
            {
                foreach (string hashtag in HashtagsAI)
                {
                    RenderHashtagItem(builder, 5, hashtag, true);
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Shared confirmation dialog with a large inline z-index. The header close icon and No
        /// both call cancel, and Yes calls confirm.
        /// </summary>
        private void RenderConfirmPopup(RenderTreeBuilder builder, int sequence, string titleKey, string questionKey, Action cancel, Action confirm)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade show");
            builder.AddAttribute(2, "id", "deleteAccountModel");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "customModalLabel");
            builder.AddAttribute(5, "aria-hidden", "true");
            builder.AddAttribute(6, "style", "display: block; z-index:9999999;");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "modal-dialog modal-dialog-centered");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "modal-content");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "modal-header");
            builder.OpenElement(13, "h5");
            builder.AddAttribute(14, "class", "modal-title");
            builder.AddAttribute(15, "id", "exampleModalLabel");
            builder.AddContent(16, Term(titleKey));
            builder.CloseElement();
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "type", "button");
            builder.AddAttribute(19, "class", "btn btn-transparent");
            builder.AddAttribute(20, "data-bs-dismiss", "modal");
            builder.AddAttribute(21, "aria-label", "Close");
            builder.AddAttribute(22, "onclick", OnMouse(cancel));
            builder.AddMarkupContent(23, CloseIconMarkup);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "modal-body");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(28, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\">");
            builder.OpenElement(29, "p");
            builder.AddAttribute(30, "class", "mb-0");
            builder.AddContent(31, Term(questionKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "modal-footer");
            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "type", "button");
            builder.AddAttribute(36, "class", "btn btn-secondary");
            builder.AddAttribute(37, "id", "close-modal");
            builder.AddAttribute(38, "onclick", OnMouse(cancel));
            builder.AddContent(39, Term("btn.no"));
            builder.CloseElement();
            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "type", "button");
            builder.AddAttribute(42, "class", "btn btn-danger");
            builder.AddAttribute(43, "onclick", OnMouse(confirm));
            builder.AddContent(44, Term("btn.yes"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        #endregion


        #region "Nested types"

        /// <summary>
        /// Tag group shown in the context menus
        /// </summary>
        public class DisplayTagGroup
        {
            /// <summary>
            /// ID of the tag group, passed to AddToTagGroup as the target group when a submenu item
            /// is clicked.
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// Stored group name, shown as the submenu item's text.
            /// </summary>
            public string GroupName { get; set; }
        }

        /// <summary>
        /// Hashtag group shown in the context menus
        /// </summary>
        public class DisplayHashtagGroup
        {
            /// <summary>
            /// ID of the hashtag group, passed to AddToHashtagGroup as the target group.
            /// </summary>
            public int Id { get; set; }

            public string GroupName { get; set; }
        }

        #endregion
    }
}
