/*
 * Drives a Blazor component where a user writes a video's title, description and tags, scores
 * them, asks an AI service for suggested titles, descriptions and keywords, and queues the video
 * for upload to the YouTube, Vimeo and Dailymotion accounts stored in the local database.
 * Suggestions pushed from the injected data-bind service arrive through events subscribed at
 * initialization and land in the same form fields the user edits. Clicking upload saves one upload
 * row plus one pending task per chosen platform. StartUploading then starts a 20-second timer that
 * pulls a single pending task, runs the matching platform upload and closes the task through
 * UpdateTask. While an upload runs, a shared 300 ms timer keeps re-rendering the component so
 * progress values held in Globals show up, and Globals.IsError and ErrorName carry a failure from
 * the upload method into the stored task.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Text;
using ElvaLix;
using ElvaLix.Classes;
using ElvaLix.Services;
using VelrevanModels;

namespace ElvaLix.Views.Components
{
    public partial class Optimize:ComponentBase
    {
        [Inject] private OptimizeDataBindService OptimizeDataBindService { get; set; }
        [Inject] private AppStateService AppStateService { get; set; }
        [Inject] private DBManager Db { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        //Inputs
        private string OriginalTitle = string.Empty;
        /// <summary>
        /// Holds the latest AI-written description shown in the description modal. CopyToClipboard
        /// copies it, ReWriteDesc sends it back for another rewrite, and CloseModal empties it.
        /// </summary>
        private string DesciptionAI = string.Empty;

        private string MainKeyword = string.Empty;
        private string URL = string.Empty;
        private string Title = string.Empty;
        private string Description = string.Empty;
        private string Tags = string.Empty;
        /// <summary>
        /// Text shown for the score. BtnAnalyzeIt sets it to the number followed by a percent sign,
        /// so a score of 72 shows as "72%".
        /// </summary>
        private string TotalScore = "___";
        /// <summary>
        /// CSS class name that BtnAnalyzeIt picks from the score range.
        /// </summary>
        private string ScoreColor = string.Empty;
        /// <summary>
        /// Passed to the YouTube upload as the video's privacy setting.
        /// </summary>
        private string Privacy = "public";
        /// <summary>
        /// Kept after scoring and replaced with a fresh instance once an upload has been queued.
        /// </summary>
        API.Score score = new API.Score();
        /// <summary>
        /// Suggestions shown in the title and keyword modals. CloseModal clears both lists.
        /// </summary>
        private List<string> TitlesAI = new List<string>();
        private List<string> KeywordsAI = new List<string>();

        /// <summary>
        /// Both flags feed the score calculation and are reset to false after an upload is queued.
        /// </summary>
        private bool HasThumbnail = false;
        private bool HasPlaylist = false;

        //Modal
        private bool ShowModalTitle = false;
        private bool ShowModalDesc = false;
        private bool ShowModalKeywords = false;
        /// <summary>
        /// Set only while an AI request is being awaited. Each AI button handler sets it before the
        /// request and clears it afterwards.
        /// </summary>
        private bool ShowLoading = false;

        /// <summary>
        /// Channel ids picked in the form, one per platform. An empty string means that platform is
        /// not chosen, and BtnUpload_Click requires at least one of them to be non-empty.
        /// </summary>
        private string SelectedVimeoId = string.Empty;
        private string SelectedYouTubeId = string.Empty;
        private string SelectedDailymotionId = string.Empty;

        /// <summary>
        /// Stored account records looked up from the selected ids when an upload is queued. A null
        /// record means no task is created for that platform.
        /// </summary>
        private VelrevanModels.ChannelPageModel.Accounts vimeoChannel = null;
        private VelrevanModels.ChannelPageModel.Accounts youtubeChannel = null;
        private VelrevanModels.ChannelPageModel.Accounts dailymotionChannel = null;

        /// <summary>
        /// Picker lists built by GetChannelsOrPage, one per platform. No two entries in a list
        /// share a ChannelId.
        /// </summary>
        private List<Channel> YouTubeAccounts = new List<Channel>();
        private List<Channel> VimeoAccounts = new List<Channel>();
        private List<Channel> DailymotionAccounts = new List<Channel>();

        /// <summary>
        /// Display projection of a stored account, holding only the fields the channel pickers
        /// need.
        /// </summary>
        private class Channel
        {
            public string ChannelId;
            public string Title;
            public string AddedOn;
            public string ImageIcon;
            public string ChannelUrl;

        }

        /// <summary>
        /// Queue timer created by StartUploading. Each call disposes the previous timer, so one
        /// instance drives the queue for this component.
        /// </summary>
        System.Threading.Timer? TaskTimer;
        VelrevanModels.TaskModel.Task currentTask = null;
        /// <summary>
        /// Interval in milliseconds of the shared re-render timer that runs during an upload.
        /// </summary>
        private const int REFRESH_WAIT = 300;
        /// <summary>
        /// Set by StartTimer and cleared by StopTimer. StartTask does nothing while it is set, so a
        /// new task cannot begin during a running upload.
        /// </summary>
        private bool _disableTimer = false;
        /// <summary>
        /// Set while a queue tick is awaiting AssignAllTasks, so overlapping ticks skip their turn.
        /// </summary>
        private bool _isTaskRunning = false;

        protected override async Task OnInitializedAsync()
        {
            // Each service event is routed to its matching handler, so suggestions chosen
            // elsewhere flow into this form.
            OptimizeDataBindService.Tags += OptimizeDataBindService_Tags;
            OptimizeDataBindService.Tag += OptimizeDataBindService_Tag;
            OptimizeDataBindService.Hashtags += OptimizeDataBindService_Hashtag;
            OptimizeDataBindService.Title += OptimizeDataBindService_Title;
            OptimizeDataBindService.Description += OptimizeDataBindService_Description;
            OptimizeDataBindService.Start_PendingTask += OptimizeDataBindService_StartPendingTask;
            OptimizeDataBindService.OnChange += OptimizeDataBindService_OnChange;

            // Globals.TimerStateChange is shared through Globals. It is replaced here with a new
            // 300 ms instance, and StartTimer and StopTimer start and stop it around each upload.
            Globals.TimerStateChange = new System.Timers.Timer(REFRESH_WAIT);
            Globals.TimerStateChange.Elapsed += TimerStateChange_Elapsed;

            // Loads the account lists before the first render.
            GetChannelsOrPage();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Re-reads the stored accounts when the service signals a change. Existing entries are
        /// kept, and only ChannelIds not already listed are appended.
        /// </summary>
        private void OptimizeDataBindService_OnChange()
        {
            GetChannelsOrPage();
            StateHasChanged();
        }

        /// <summary>
        /// Lets the service resume the upload queue from outside this component.
        /// </summary>
        private void OptimizeDataBindService_StartPendingTask()
        {
            StartUploading();
        }

        /// <summary>
        /// Elapsed fires on a timer thread, so the re-render is passed to the component's
        /// dispatcher through InvokeAsync rather than calling StateHasChanged directly.
        /// </summary>
        private void TimerStateChange_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        /// <summary>
        /// Each service handler fills the form field and then calls the page script's showOptimize
        /// function. These JS calls are not awaited.
        /// </summary>
        private void OptimizeDataBindService_Title(string title)
        {
            UseTitle(title);
            JS.InvokeVoidAsync("showOptimize");
        }

        private void OptimizeDataBindService_Description(string description)
        {
            UseDescription(description);
            JS.InvokeVoidAsync("showOptimize");
        }

        private void OptimizeDataBindService_Tag(string keyword)
        {
            AddKeyword(keyword);
            JS.InvokeVoidAsync("showOptimize");
        }

        /// <summary>
        /// Appends the hashtag on a new line, or uses it alone when the description is empty. For
        /// example, description "Intro" and hashtag "#cats" give "Intro", a line break, then
        /// "#cats".
        /// </summary>
        private void OptimizeDataBindService_Hashtag(string hashtag)
        {
            StringBuilder sb = new StringBuilder(Description);
            if(!string.IsNullOrEmpty(Description))
                sb.AppendLine();

            sb.Append(hashtag);

            Description = sb.ToString();

            JS.InvokeVoidAsync("showOptimize");
            JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.added"), Globals.Langu.Term("alert.hashtagadded"), "success");
            StateHasChanged();
        }

        /// <summary>
        /// Joins the keywords with commas, replacing the current tags. Only the keyword in the last
        /// position gets no trailing comma, so ["a", "b", "a"] becomes "a,b,a".
        /// </summary>
        private void OptimizeDataBindService_Tags(List<string> keywords)
        {
            string Keywords = string.Empty;

            for (int i = 0; i < keywords.Count; i++)
            {
                string key = keywords[i];
                if (i != keywords.Count - 1)
                {
                    Keywords += key + ",";
                }
                else
                {
                    Keywords += key;
                }
            }

            this.Tags = Keywords;
            JS.InvokeVoidAsync("showOptimize");
            JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.added"), Globals.Langu.Term("alert.addedToOptimizeCollection"), "success");
            StateHasChanged();
        }

        /// <summary>
        /// Checks connectivity first. In the free variant only, it then asks whether the feature is
        /// allowed, and a refusal opens the popup instead of scoring.
        /// </summary>
        private async Task BtnAnalyzeIt()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                this.AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool isFeatureAllowed = await Globals.IsFeatureAllowed("AnalyzeIt");
                if (isFeatureAllowed == false)
                {
                    this.AppStateService.TogglePopup();
                    return;
                }
            }

            // API.Score computes the score from the current field values and the thumbnail and
            // playlist flags.
            this.score = new API.Score(Title, Description, Tags, MainKeyword, HasThumbnail, HasPlaylist);
            int scr = this.score.TotalScore;
            // Below 50 is red, 50 through 80 is yellow and above 80 is green. A score of 80 gives
            // score-yellow and 81 gives score-green.
            if (scr < 50)
                this.ScoreColor = "score-red";
            else if (scr >= 50 && scr <= 80)
                this.ScoreColor = "score-yellow";
            else
                this.ScoreColor = "score-green";

            this.TotalScore = this.score.TotalScore.ToString() + "%";
            StateHasChanged();
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first failure with a warning toast: URL,
        /// title, description, tags, then at least one selected channel. The file picker opens only
        /// after every check passes.
        /// </summary>
        private async Task BtnUpload_Click()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                this.AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool isFeatureAllowed = await Globals.IsFeatureAllowed("UploadVideo");
                if (isFeatureAllowed == false)
                {
                    this.AppStateService.TogglePopup();
                    return;
                }
            }

            // The URL is optional. When one is given, it only has to contain "http" somewhere in
            // it.
            if (!string.IsNullOrEmpty(URL))
            {
                if (!URL.Contains("http"))
                {
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidURL"), Globals.Langu.Term("alert.pleaseEnterValidURL"), "warning");
                    return;
                }
            }

            if (string.IsNullOrEmpty(Title))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.enterAppropriateTitle"), Globals.Langu.Term("alert.titleFieldEmptyCantBeEmpty"), "warning");
                return;
            }

            if (string.IsNullOrEmpty(Description))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.enterAppropriateDescription"), Globals.Langu.Term("alert.descriptionRecommendationForRanking"), "warning");
                return;
            }

            if (string.IsNullOrEmpty(Tags))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.enterAppropriateTag"), Globals.Langu.Term("alert.tagRecommendationForRanking"), "warning");
                return;
            }

            if (string.IsNullOrEmpty(SelectedYouTubeId)
                && string.IsNullOrEmpty(SelectedVimeoId)
                && string.IsNullOrEmpty(SelectedDailymotionId))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.selectAtleastOneChannel"), Globals.Langu.Term("alert.selectAtleastOneChannelToUploadVideo"), "warning");
                return;
            }

            // Resolves each selected id to its stored account. The account's ChannelId, Category
            // and SuccessCode are copied onto the upload below.
            if (!string.IsNullOrEmpty(SelectedVimeoId))
            {
                vimeoChannel = Db.ChannelPageMgr.GetChannel(SelectedVimeoId);
            }

            if (!string.IsNullOrEmpty(SelectedYouTubeId))
            {
                youtubeChannel = Db.ChannelPageMgr.GetChannel(SelectedYouTubeId);
            }

            if (!string.IsNullOrEmpty(SelectedDailymotionId))
            {
                dailymotionChannel = Db.ChannelPageMgr.GetChannel(SelectedDailymotionId);
            }

            VelrevanModels.UploadVideoModel.UploadedVideo upload = new VelrevanModels.UploadVideoModel.UploadedVideo();

            // Limits the picker to .mp4 files for the WinUI platform entry.
            FilePickerFileType fileTypes = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, new[] { ".mp4" } }
                });

            PickOptions options = new PickOptions
            {
                PickerTitle = Globals.Langu.Term("optimize.pleaseSelectVideo"),
                FileTypes = fileTypes
            };

            // A null result means the user cancelled the picker. The method then shows a warning
            // and keeps the form as it is.
            FileResult result = await FilePicker.Default.PickAsync(options);

            if (result != null && result.FullPath != null)
            {
                upload.FilePath = result.FullPath;
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noVideoSelected"), Globals.Langu.Term("alert.pleaseSelectVideoToUpload"), "warning");
                return;
            }

            upload.Title = Title;
            upload.YouTubeId = youtubeChannel == null ? string.Empty : youtubeChannel.ChannelId;
            upload.VimeoId = vimeoChannel == null ? string.Empty : vimeoChannel.ChannelId;
            upload.DailyMotionId = dailymotionChannel == null ? string.Empty : dailymotionChannel.ChannelId;
            upload.Tags = Tags;
            upload.Description = Description;
            upload.YouTubeCategory = youtubeChannel == null ? "" : youtubeChannel.Category;
            upload.DailymotionCategory = dailymotionChannel == null ? "" : dailymotionChannel.Category;
            upload.VimeoCategory = vimeoChannel == null ? "" : vimeoChannel.Category;
            // Each platform's SuccessCode is stored as that platform's access token on the upload
            // row, and the uploads later read it from there.
            upload.YoutubeAccessToken = youtubeChannel == null ? "" : youtubeChannel.SuccessCode;
            upload.VimeoAccessToken = vimeoChannel == null ? "" : vimeoChannel.SuccessCode;
            upload.DailyMotionAccessToken = dailymotionChannel == null ? "" : dailymotionChannel.SuccessCode;

            // The upload row is saved first because every task refers to it by the returned id. A
            // value of zero or less means it was not stored, and then no tasks are made and the
            // form is kept.
            int uploadVideoId = Db.UploadVideoMgr.SaveUploadVideo(upload);
            if (uploadVideoId > 0)
            {
                // Creates one pending task per resolved account, in the order Dailymotion,
                // YouTube, Vimeo. Each task copies the current Globals.IsError and ErrorName.
                List<VelrevanModels.TaskModel.Task> addTask = new List<VelrevanModels.TaskModel.Task>();

                if (dailymotionChannel != null)
                {
                    VelrevanModels.TaskModel.Task task = new VelrevanModels.TaskModel.Task();
                    task.UploadVideoId = uploadVideoId;
                    task.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
                    task.Status = TaskModel.Status.Pending;
                    task.TaskType = TaskModel.TaskType.Dailymotion;
                    task.Error = Globals.IsError;
                    task.ErrorName = Globals.ErrorName;

                    addTask.Add(task);
                }

                if (youtubeChannel != null)
                {
                    VelrevanModels.TaskModel.Task task = new VelrevanModels.TaskModel.Task();
                    task.UploadVideoId = uploadVideoId;
                    task.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
                    task.Status = TaskModel.Status.Pending;
                    task.TaskType = TaskModel.TaskType.YouTube;
                    task.Error = Globals.IsError;
                    task.ErrorName = Globals.ErrorName;

                    addTask.Add(task);
                }

                if (vimeoChannel != null)
                {
                    VelrevanModels.TaskModel.Task task = new VelrevanModels.TaskModel.Task();
                    task.UploadVideoId = uploadVideoId;
                    task.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
                    task.Status = TaskModel.Status.Pending;
                    task.TaskType = TaskModel.TaskType.Vimeo;
                    task.Error = Globals.IsError;
                    task.ErrorName = Globals.ErrorName;

                    addTask.Add(task);
                }

                bool Saved = false;
                foreach (var t in addTask)
                {
                    Saved = Db.TaskMgr.CreateTask(t);
                }

                // Clears the form for the next video. The queued tasks read everything they need
                // from the stored rows.
                this.Title = string.Empty;
                this.Description = string.Empty;
                this.Tags = string.Empty;
                this.TotalScore = "---";
                this.URL = string.Empty;
                this.MainKeyword = string.Empty;
                this.HasThumbnail = false;
                this.HasPlaylist = false;
                this.score = new API.Score();

                // Starts the queue only when Globals does not mark an upload as busy.
                if (Saved && !Globals.IsBusy)
                {
                    this.StartUploading();
                }

                // The selection is cleared after StartUploading. This does not affect the queued
                // tasks, because they look up their accounts by the ids stored on the upload row.
                this.SelectedVimeoId = string.Empty;
                this.SelectedYouTubeId = string.Empty;
                this.SelectedDailymotionId = string.Empty;
                vimeoChannel = null;
                youtubeChannel = null;
                dailymotionChannel = null;
            }
        }

        /// <summary>
        /// AI features are closed to the free variant outright, and the popup opens instead.
        /// BtnAnalyzeIt and BtnUpload_Click ask IsFeatureAllowed instead. A user email must also be
        /// set before any AI call.
        /// </summary>
        private async Task BtnGetTitlesAI()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                this.AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                this.AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            // The current title is the seed for suggestions. OriginalTitle keeps that seed while
            // the modal lists the results.
            if (!string.IsNullOrEmpty(Title))
            {
                ShowLoading = true;
                OriginalTitle = Title;
                this.TitlesAI = await GetTitlesAI();
                ShowLoading = false;
                ShowModalTitle = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noTitle"), Globals.Langu.Term("alert.provideSampleTitle"), "warning");
            }
        }

        private async Task BtnGetDescriptionAI()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                this.AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                this.AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            // Sends the form's description for a rewrite and opens the description modal with the
            // result.
            if (!string.IsNullOrEmpty(Description))
            {
                ShowLoading = true;
                DesciptionAI = await GetDescriptionAI(Description);
                ShowLoading = false;
                ShowModalDesc = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noDescription"), Globals.Langu.Term("alert.provideSampleDescription"), "warning");
            }
        }

        private async Task BtnGetKeywordsAI()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                this.AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                this.AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            // In this mode keywords are generated from the description, so the description, not
            // the tags, must be non-empty.
            if (!string.IsNullOrEmpty(Description))
            {
                ShowLoading = true;
                KeywordsAI = await GetKeywordsAI("fromDescription");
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
        /// Same flow as BtnGetKeywordsAI, but seeded with the current tags through the fromKeyword
        /// mode.
        /// </summary>
        private async Task BtnGetMoreTagsAI()
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                this.AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            if (!string.IsNullOrEmpty(Tags))
            {
                ShowLoading = true;
                KeywordsAI = await GetKeywordsAI("fromKeyword");
                ShowLoading = false;
                ShowModalKeywords = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noKeyword"), Globals.Langu.Term("alert.enterKeyword"), "warning");
            }
        }

        /// <summary>
        /// Turns the AI's free-text reply into a list. Text up to and including the first colon is
        /// dropped and every "- " is removed. The rest is split on newlines, and a leading "number.
        /// " with its following spaces is stripped from each line before trimming. For example, "1.
        /// First idea" and "2. Second idea" on separate lines give ["First idea", "Second idea"].
        /// </summary>
        private async Task<List<string>> GetTitlesAI()
        {
            string response;

            response = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, Title);

            if (response.Contains(":"))
            {
                response = response.Substring(response.IndexOf(":") + 1);
            }
            response = response.Replace("- ", "");

            string[] aiTitles = response.Split('\n');
            for (int i = 0; i < aiTitles.Length; i++)
            {
                aiTitles[i] = System.Text.RegularExpressions.Regex.Replace(aiTitles[i], @"^\d+\.\s+", "").Trim();
            }
            return aiTitles.ToList();
        }

        private async Task<string> GetDescriptionAI(string description)
        {
            return await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Rewrite_Description, description);
        }

        /// <summary>
        /// The mode picks the AI action and the seed: "fromDescription" sends Description and
        /// "fromKeyword" sends Tags. Any other mode leaves the response empty and returns a single
        /// empty entry.
        /// </summary>
        private async Task<List<string>> GetKeywordsAI(string mode)
        {
            string response = string.Empty;

            if (mode == "fromDescription")
            {
                response = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, Description);
            }
            else if (mode == "fromKeyword")
            {
                response = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, Tags);
            }

            // The reply is cleaned like the titles but split on commas, and the entries are not
            // trimmed. For example, "Tags: cats, dogs" gives [" cats", " dogs"].
            if (response.Contains(":"))
            {
                response = response.Substring(response.IndexOf(":") + 1);
            }
            response = response.Replace("- ", "");

            return response.Split(',').ToList();
        }

        private void UseTitle(string title)
        {
            this.Title = title;
            StateHasChanged();
        }

        private void UseDescription(string description)
        {
            this.Description = description;
            StateHasChanged();
        }

        /// <summary>
        /// Replaces the current tags with all AI keywords joined by commas, then confirms with a
        /// toast.
        /// </summary>
        private async Task AddAllKeywords()
        {
            string keywords = string.Empty;
            this.Tags = string.Empty;

            foreach (string key in KeywordsAI)
            {
                if (KeywordsAI.Last() != key)
                {
                    keywords += key + ",";
                }
                else
                {
                    keywords += key;
                }
            }

            this.Tags = keywords;
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.added"), Globals.Langu.Term("alert.allKeywordsAdded"), "success");
            StateHasChanged();
        }

        /// <summary>
        /// Appends one keyword to the comma-separated tags, adding a comma only when tags already
        /// exist. For example, "" plus "cats" gives "cats", and then "cats" plus "dogs" gives
        /// "cats,dogs". Duplicates are not filtered.
        /// </summary>
        private void AddKeyword(string keyword)
        {
            if (string.IsNullOrEmpty(Tags))
            {
                Tags += keyword;
            }
            else
            {
                Tags += "," + keyword;
            }
            StateHasChanged();
        }

        private void AddHashtag(string hashtag)
        {
        }

        /// <summary>
        /// Closes every modal at once and discards all suggestions, so seeing them again needs a
        /// new AI call.
        /// </summary>
        private void CloseModal()
        {
            ShowModalTitle = false;
            ShowModalDesc = false;
            ShowModalKeywords = false;
            TitlesAI.Clear();
            KeywordsAI.Clear();
            DesciptionAI = string.Empty;
            StateHasChanged();
        }

        /// <summary>
        /// Copies the AI description through the page script's copyToClipboard function, then
        /// confirms with a toast.
        /// </summary>
        private async Task CopyToClipboard()
        {
            await JS.InvokeVoidAsync("copyToClipboard", DesciptionAI);

            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        }

        /// <summary>
        /// Sends the previous AI result back, not the form's description, so each click rewrites
        /// the last suggestion.
        /// </summary>
        private async Task ReWriteDesc()
        {
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                this.AppStateService.TogglePopup();
                return;
            }

            ShowLoading = true;
            DesciptionAI = await GetDescriptionAI(DesciptionAI);
            ShowLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Builds the per-platform pickers from all stored accounts. An account is appended only if
        /// its ChannelId is not already in that platform's list, so repeated calls add new accounts
        /// without duplicates. Entries are never removed or refreshed here, accounts of any other
        /// type are ignored, and a null or empty result leaves the lists unchanged.
        /// </summary>
        public void GetChannelsOrPage()
        {
            List<VelrevanModels.ChannelPageModel.Accounts> channelpages = this.Db.ChannelPageMgr.GetChannel();

            if (channelpages != null && channelpages.Count > 0)
            {
                foreach (VelrevanModels.ChannelPageModel.Accounts cnl in channelpages)
                {
                    if (cnl.AccountType == VelrevanModels.ChannelPageModel.AccountType.YouTube)
                    {
                        if (!YouTubeAccounts.Any(acc => acc.ChannelId == cnl.ChannelId))
                        {
                            YouTubeAccounts.Add(new Channel
                            {
                                ChannelId = cnl.ChannelId,
                                ImageIcon = "images/youtube.png",
                                Title = cnl.Title,
                                AddedOn = cnl.AddedOn,
                                ChannelUrl = "https://www.youtube.com/channel/" + cnl.Title
                            });
                        }
                    }
                    else if (cnl.AccountType == VelrevanModels.ChannelPageModel.AccountType.Vimeo)
                    {
                        if (!VimeoAccounts.Any(acc => acc.ChannelId == cnl.ChannelId))
                        {
                            VimeoAccounts.Add(new Channel
                            {
                                ChannelId = cnl.ChannelId,
                                ImageIcon = "images/vimeo.png",
                                Title = cnl.Title,
                                AddedOn = cnl.AddedOn,
                                ChannelUrl = "https://vimeo.com/user" + cnl.Title
                            });
                        }
                    }
                    else if (cnl.AccountType == VelrevanModels.ChannelPageModel.AccountType.DailyMotion)
                    {
                        if (!DailymotionAccounts.Any(acc => acc.ChannelId == cnl.ChannelId))
                        {
                            DailymotionAccounts.Add(new Channel
                            {
                                ChannelId = cnl.ChannelId,
                                ImageIcon = "images/dailymotion.png",
                                Title = cnl.Title,
                                AddedOn = cnl.AddedOn,
                                ChannelUrl = "http://www.dailymotion.com/" + cnl.Title
                            });
                        }
                    }
                }
            }
        }

        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// Each call replaces the earlier timer with a new one that fires at once and then every
        /// 20000 ms. The _isTaskRunning flag keeps a tick from starting a second pass while an
        /// earlier one is still awaiting, so at most one pending task is processed at a time from
        /// this component.
        /// </summary>
        public void StartUploading()
        {
            TaskTimer?.Dispose();
            TaskTimer = new System.Threading.Timer(async (state) =>
            {
                if (!_isTaskRunning)
                {
                    _isTaskRunning = true;
                    try
                    {
                        await AssignAllTasks(state);
                    }
                    finally
                    {
                        _isTaskRunning = false;
                    }
                }
            }, null, 0, 20000);
        }

        /// <summary>
        /// Runs StartTask on the thread pool and completes only when it finishes. This keeps
        /// _isTaskRunning set for the whole upload.
        /// </summary>
        private async Task AssignAllTasks(Object state)
        {
            await Task.Run(async () =>
            {
                await StartTask();
            });
        }

        /// <summary>
        /// Handles at most one pending task per call: it fetches the task, loads its upload row,
        /// and runs the upload for the task's platform while the re-render timer is on. If no task
        /// is pending or the upload row is missing, nothing runs and nothing is written.
        /// </summary>
        public async Task StartTask()
        {
            if (!_disableTimer)
            {
                // currentTask is kept in a field because UpdateTask reads its ID, type and
                // dates after the upload returns. It must not be replaced before the matching
                // UpdateTask call.
                currentTask = Db.TaskMgr.GetTasks(TaskModel.Status.Pending);
                if (currentTask != null)
                {
                    var uploadvideo = Db.UploadVideoMgr.GetUploadVideos(currentTask.UploadVideoId);
                    if (uploadvideo != null)
                    {
                        // StartTimer sets _disableTimer, so any StartTask call during this upload
                        // returns at once. It also starts the 300 ms re-render timer for the
                        // progress display.
                        StartTimer();
                        // The channel is looked up by the platform's id stored on the upload row.
                        // A task type outside these three runs no upload but still reaches
                        // StopTimer.
                        switch (currentTask.TaskType)
                        {
                            case TaskModel.TaskType.Dailymotion:
                                VelrevanModels.ChannelPageModel.Accounts channel = Db.ChannelPageMgr.GetChannel(uploadvideo.DailyMotionId);
                                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingVideo"), $"{Globals.Langu.Term("alert.uploading")} \"{uploadvideo.Title}\" {Globals.Langu.Term("alert.to")} \"{channel?.Title}\".", "success");
                                await DailyMotionUploading(channel, uploadvideo);
                                break;
                            case TaskModel.TaskType.YouTube:
                                channel = Db.ChannelPageMgr.GetChannel(uploadvideo.YouTubeId);
                                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingVideo"), $"{Globals.Langu.Term("alert.uploading")} \"{uploadvideo.Title}\" {Globals.Langu.Term("alert.to")} \"{channel?.Title}\".", "success");
                                await YouTubeUploading(channel, uploadvideo);
                                break;
                            case TaskModel.TaskType.Vimeo:
                                channel = Db.ChannelPageMgr.GetChannel(uploadvideo.VimeoId);
                                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingVideo"), $"{Globals.Langu.Term("alert.uploading")} \"{uploadvideo.Title}\" {Globals.Langu.Term("alert.to")} \"{channel?.Title}\".", "success");
                                await VimeoUploading(channel, uploadvideo);
                                break;
                        }

                        // Clears _disableTimer and stops the re-render timer, so a later tick can
                        // take the next pending task.
                        StopTimer();
                    }
                }
            }
        }

        private void StartTimer()
        {
            _disableTimer = true;
            Globals.TimerStateChange.Start();
        }


        private void StopTimer()
        {
            _disableTimer = false;
            Globals.TimerStateChange.Stop();
        }

        /// <summary>
        /// Sets Globals.IsBusy, uploads with the chosen privacy, and sorts the result text into
        /// three outcomes. These are the "NoLocationHeader" marker, a non-empty result with no
        /// global error (success, using the static API.YouTuber.videoId), or anything else, where
        /// the result text is shown as the reason. Each outcome, including a thrown exception,
        /// closes the task through UpdateTask.
        /// </summary>
        public async Task YouTubeUploading(ChannelPageModel.Accounts channel, UploadVideoModel.UploadedVideo uploadinfo)
        {
            try
            {
                Globals.IsBusy = true;
                string URL = string.Empty;

                API.YouTuber yt = new API.YouTuber(uploadinfo, channel);

                Globals.ShowYoutubeUploadProgress = true;
                URL = await yt.UploadVideo(Privacy);

                if (URL == "NoLocationHeader")
                {
                    uploadinfo.YTVideoId = "Failed";
                    this.UpdateTask(uploadinfo);
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingVideo"), Globals.Langu.Term("alert.locationHeaderNotPresentInResponse"), "warning");
                }
                else if (!string.IsNullOrEmpty(URL) && !Globals.IsError)
                {
                    uploadinfo.YTVideoId = API.YouTuber.videoId;
                    this.UpdateTask(uploadinfo);
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.videoUploaded"), $"{Globals.Langu.Term("alert.videoUploadedSuccessfullyTo")} {channel.Title} {Globals.Langu.Term("alert.itWillTakeSometimeToShowUp")}", "success");
                }
                else
                {
                    uploadinfo.YTVideoId = "Failed";
                    this.UpdateTask(uploadinfo);
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingFailed"), Globals.Langu.Term("alert.uploadingFailedDueTo") + " " + URL, "danger");
                }

                // videoId is static, so it is cleared after each run. Otherwise the next YouTube
                // upload could report this one's id.
                API.YouTuber.videoId = string.Empty;
            }
            catch (Exception exp)
            {
                // The task is closed as failed, so the queue does not retry it every 20 seconds.
                uploadinfo.YTVideoId = "Failed";
                Globals.IsError = true;
                Globals.ErrorName = exp.Message;
                this.UpdateTask(uploadinfo);
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.error"), Globals.Langu.Term("alert.anErrorOccurred") + exp.Message, "warning");
            }
            finally
            {
                // Runs in finally so the progress display is reset and hidden even after a
                // failure.
                Globals.PercentYouTubeUpload = 0;
                Globals.ShowYoutubeUploadProgress = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Authenticates with the account's app id, secret and refresh token, uploads the file at
        /// the stored path, and keeps the returned id as DMVideoId. Success and failure both close
        /// the task through UpdateTask.
        /// </summary>
        public async Task DailyMotionUploading(ChannelPageModel.Accounts channel, UploadVideoModel.UploadedVideo uploadinfo)
        {
            try
            {
                API.DailyMotion dm = new API.DailyMotion(channel.AppId, channel.AppSecret, channel.Refresh_Token, "", "");
                Globals.ShowDailyMotionUploadProgress = true;
                uploadinfo.DMVideoId = await dm.GetFileUploadResponse(uploadinfo.FilePath, uploadinfo);
                // An empty id means the upload was refused; the catch below records it as failed.
                if (string.IsNullOrEmpty(uploadinfo.DMVideoId))
                    throw new Exception(Globals.ErrorName);

                UpdateTask(uploadinfo);

                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.videoUploaded"), $"{Globals.Langu.Term("alert.videoUploadedSuccessfullyTo")} {channel.Title}. {Globals.Langu.Term("alert.itWillTakeSometimeToShowUp")}", "success");
            }
            catch (Exception exp)
            {
                // The task is closed as failed, so the queue does not retry it every 20 seconds.
                uploadinfo.DMVideoId = "Failed";
                Globals.IsError = true;
                Globals.ErrorName = exp.Message;
                this.UpdateTask(uploadinfo);
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadingFailed"), Globals.Langu.Term("alert.uploadingFailedDueTo") + " " + exp.Message, "warning");
            }
            finally
            {
                Globals.PercentDailyMotionUpload = 0;
                Globals.ShowDailyMotionUploadProgress = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Checks the account's remaining quota first, using the access token stored on the upload
        /// row. A quota of zero or less closes the task as failed with a fixed message. A quota
        /// text that is not an integer makes Int32.Parse throw, and the catch turns that into a
        /// failure.
        /// </summary>
        public async Task VimeoUploading(ChannelPageModel.Accounts channel, UploadVideoModel.UploadedVideo uploadinfo)
        {
            try
            {
                API.Vimeo vm = new API.Vimeo(uploadinfo.VimeoAccessToken);
                string quota = await vm.GetUserQuotaAsync();
                if (Int32.Parse(quota) > 0)
                {
                    Globals.ShowVimeoUploadProgress = true;
                    uploadinfo.VMVideoId = await vm.UploadVideoAsync(uploadinfo);
                    // An empty id means the upload failed; the catch below records it as failed.
                    if (string.IsNullOrEmpty(uploadinfo.VMVideoId))
                        throw new Exception(Globals.ErrorName);
                    UpdateTask(uploadinfo);
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.videoUploaded"), $"{Globals.Langu.Term("alert.videoUploadedSuccessfullyTo")} {channel?.Title} . {Globals.Langu.Term("alert.itWillTakeSometimeToShowUp")}", "success");
                }
                else
                {
                    uploadinfo.VMVideoId = "Failed";
                    Globals.IsError = true;
                    Globals.ErrorName = "Upload limit exceeded!";
                    UpdateTask(uploadinfo);
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.uploadFailed"), Globals.Langu.Term("alert.youHaveExceededYourVimeoLimit"), "warning");
                }
            }
            catch (Exception exp)
            {
                // The task is closed as failed, so the queue does not retry it every 20 seconds.
                uploadinfo.VMVideoId = "Failed";
                Globals.IsError = true;
                Globals.ErrorName = exp.Message;
                this.UpdateTask(uploadinfo);
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.error"), Globals.Langu.Term("alert.anErrorOccurred") + exp.Message, "warning");
            }
            finally
            {
                Globals.PercentVimeoUpload = 0;
                Globals.ShowVimeoUploadProgress = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Marks currentTask as Done whether the upload worked or not, and writes the outcome to
        /// both the task and the upload row. The stored video id is the one for currentTask's
        /// platform, such as YTVideoId for a YouTube task. currentTask must already be set, which
        /// StartTask does before any upload method runs. Error and ErrorName are taken from the
        /// globals at call time.
        /// </summary>
        public bool UpdateTask(UploadVideoModel.UploadedVideo uploadinfo)
        {
            string VideoId = string.Empty;
            if (currentTask.TaskType == TaskModel.TaskType.YouTube)
            {
                VideoId = uploadinfo.YTVideoId;
            }
            else if (currentTask.TaskType == TaskModel.TaskType.Vimeo)
            {
                VideoId = uploadinfo.VMVideoId;
            }
            else if (currentTask.TaskType == TaskModel.TaskType.Dailymotion)
            {
                VideoId = uploadinfo.DMVideoId;
            }

            // A fixed en-US culture keeps the completion time's format (day-month-year, then
            // 24-hour time) the same whatever the user's culture is.
            System.Globalization.CultureInfo cultureinfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            if (Globals.IsError)
            {
                var task = new VelrevanModels.TaskModel.Task()
                {
                    ID = currentTask.ID,
                    CompletedOn = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", cultureinfo),
                    UploadVideoId = currentTask.UploadVideoId,
                    AddedOn = currentTask.AddedOn,
                    Status = TaskModel.Status.Done,
                    TaskType = currentTask.TaskType,
                    Error = Globals.IsError,
                    ErrorName = Globals.ErrorName
                };

                bool isUpdated = Db.TaskMgr.UpdateTask(task);

                // Globals.IsError and ErrorName are shared across all uploads and are also copied
                // onto new tasks. They are reset here, right after they are stored, so the next
                // task does not inherit this failure. On this path the upload row is updated even if the task update
                // fails.
                Globals.IsError = false;
                Globals.ErrorName = string.Empty;

                Db.UploadVideoMgr.UpdateUploadedVideo(currentTask.UploadVideoId, VideoId, task.TaskType.ToString(), task.ErrorName, task.Error);

                return isUpdated;
            }
            else
            {
                // On this path the upload row is updated only after the task update has gone
                // through, so a failed task write leaves the row untouched.
                var task = new VelrevanModels.TaskModel.Task()
                {
                    ID = currentTask.ID,
                    CompletedOn = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", cultureinfo),
                    UploadVideoId = currentTask.UploadVideoId,
                    AddedOn = currentTask.AddedOn,
                    Status = TaskModel.Status.Done,
                    TaskType = currentTask.TaskType,
                    Error = Globals.IsError,
                    ErrorName = Globals.ErrorName
                };

                bool isUpdated = Db.TaskMgr.UpdateTask(task);
                if (isUpdated)
                {
                    Db.UploadVideoMgr.UpdateUploadedVideo(currentTask.UploadVideoId, VideoId, task.TaskType.ToString(), task.ErrorName, task.Error);
                }

                return isUpdated;
            }
        }
    }
}
