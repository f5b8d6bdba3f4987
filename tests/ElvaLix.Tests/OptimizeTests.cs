/*
 * Drives the Optimize panel through bUnit. Pages push text into it through
 * OptimizeDataBindService, the analyze button scores it, the AI buttons fetch suggestions, and the
 * upload button saves a record whose tasks later fill in the per-service video ids. MainLayout is
 * rendered to answer its prompt about pending tasks, and the Upload page lists finished uploads
 * and clears them. Helpers count toasts by their translated text, read input values, and make
 * unique Vimeo accounts and temporary video files. The tests then read the database and the
 * servers' state files under STUBS_STATE to confirm what arrived.
 */
using System.Text.Json;
using Bunit;
using ElvaLix.API;
using ElvaLix.Services;
using ElvaLix.Views.Components;
using ElvaLix.Views.Pages;
using ElvaLix.Views.Shared;
using VelrevanModels;
using Xunit;

namespace ElvaLix.Tests;

// The Optimize panel, the upload queue and the Uploads report against the stand-in servers
// (stubs/with-services.sh). Each context gets its own OptimizeDataBindService, so the events reach
// only the panel rendered here. The tests share the upload tables, so they run one after another.
public class OptimizeTests
{
    /// <summary>
    /// Upper bound for waiting on replies from the servers, such as AI suggestions and the
    /// pending-task prompt.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    // The queue takes one task per timer tick, and the ticks are 20 s apart.
    static readonly TimeSpan UploadWait = TimeSpan.FromSeconds(90);
    /// <summary>
    /// The DBManager registered in TestApp's services. Rows written through it are what the
    /// rendered pages list and upload.
    /// </summary>
    static DBManager Db => TestApp.Services.GetRequiredService<DBManager>();

    /// <summary>
    /// The new service is handed back through the out parameter, so a test can raise the same
    /// events the rendered Optimize component subscribes to.
    /// </summary>
    static BunitContext NewContext(out OptimizeDataBindService service)
    {
        var ctx = TestApp.NewContext();
        service = new OptimizeDataBindService();
        ctx.Services.AddSingleton(service);
        return ctx;
    }

    /// <summary>
    /// Matches the translated text of the key, not the key itself, so a toast counts only if the
    /// right message was passed to addToast.
    /// </summary>
    static int Toasts(BunitContext ctx, string key) =>
        ctx.JSInterop.Invocations.Count(i => i.Identifier == "addToast" && i.Arguments.Contains(Globals.Langu.Term(key)));

    /// <summary>
    /// The previous email is restored in finally, so a failing assertion inside act still leaves
    /// Globals.UserEmail as it was for later tests.
    /// </summary>
    static void WithEmail(Action act)
    {
        string before = Globals.UserEmail;
        Globals.UserEmail = "ann@example.com";
        try { act(); } finally { Globals.UserEmail = before; }
    }

    /// <summary>
    /// An input with no value attribute reads as "", so an emptied field compares equal to the
    /// empty string.
    /// </summary>
    static string Field(IRenderedComponent<Optimize> cut, string css, int index) => cut.FindAll(css)[index].GetAttribute("value") ?? "";

    /// <summary>
    /// Takes the last span of each recommendation row, which holds the advice text.
    /// </summary>
    static List<string> Recommendations(IRenderedComponent<Optimize> cut) => cut.FindAll(".rec-item span:last-child").Select(e => e.TextContent).ToList();

    static string VideoFile()
    {
        // A fresh name per call keeps the upload tests from sharing or overwriting files.
        string path = Path.Combine(Path.GetTempPath(), "optimize-" + Guid.NewGuid().ToString("N") + ".mp4");
        // Writes 600 × 1024 = 614,400 generated bytes. The upload test later compares them byte
        // for byte with the copies the servers stored.
        File.WriteAllBytes(path, Enumerable.Range(0, 600 * 1024).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }

    static ChannelPageModel.Accounts VimeoAccount()
    {
        // NextInt64's upper bound is exclusive, so the id is a nine-digit number from 100000000 to
        // 999999998.
        string user = Random.Shared.NextInt64(100000000, 999999999).ToString();
        var account = new ChannelPageModel.Accounts { AccountType = ChannelPageModel.AccountType.Vimeo, ChannelId = user, Title = "Vimeo " + user, SuccessCode = $"vimeo.{user}.t" };
        // Saved before any panel is rendered, so the Vimeo choice and the upload queue can find
        // the account by its ChannelId.
        Db.ChannelPageMgr.SaveChannelsOrPage(account);
        return account;
    }

    [Fact]
    public void PanelTakesWhatPagesSendAndScoresWithColourAndRecommendations()
    {
        using var ctx = NewContext(out var service);
        var cut = ctx.Render<Optimize>();

        // The service events update the component from outside a UI event, so each one is raised
        // on the renderer's dispatcher.
        cut.InvokeAsync(() => service.AddTitle("Pasta carbonara at home the easy way"));
        cut.InvokeAsync(() => service.AddDescription("Pasta carbonara made simple. Subscribe for more! https://example.com #pasta #food #cooking #italian"));
        cut.InvokeAsync(() => service.AppendHashTag("#recipe"));
        cut.InvokeAsync(() => service.AppendTags(new List<string> { "pasta", "carbonara" }));
        cut.InvokeAsync(() => service.AppendTag("dinner"));
        Assert.Equal("Pasta carbonara at home the easy way", Field(cut, "input.form-control", 1));
        // Line endings are normalised by dropping "\r". The appended hashtag lands on its own line
        // after the existing ones.
        Assert.EndsWith("#italian\n#recipe", cut.FindAll("textarea")[0].GetAttribute("value")!.Replace("\r", ""));
        // AppendTags and AppendTag both add to the tags textarea, joined by commas in arrival
        // order.
        Assert.Equal("pasta,carbonara,dinner", cut.FindAll("textarea")[1].GetAttribute("value"));
        // One showOptimize call for each of the five service calls above.
        Assert.Equal(5, ctx.JSInterop.Invocations.Count(i => i.Identifier == "showOptimize"));

        // Title 18+8+5, description 12+2+5+5+6, tags 14+5 (22 characters: no points, one advice).
        cut.FindAll("input.form-control")[0].Change("pasta");
        cut.Find(".btn-analyze").Click();
        // 31 title points + 30 description points + 19 tag points = 80, which falls in the yellow
        // band.
        Assert.Equal("80%", cut.Find(".totalscore").TextContent);
        Assert.Contains("score-yellow", cut.Find(".totalscore").ClassName);
        var advice = Recommendations(cut);
        Assert.Contains(Globals.Langu.Term("score.putSomeTags"), advice);
        Assert.DoesNotContain(Globals.Langu.Term("score.addMoreTags"), advice);
        // With the tags too short for points, the advice asks for some tags but not for more tags.
        // Five items come back in total.
        Assert.Equal(5, advice.Count);

        cut.Find("#CheckThumbnail").Change(true);
        cut.Find("#CheckPlaylists").Change(true);
        cut.Find(".btn-analyze").Click();
        // Ticking both checkboxes adds 10 points, from 80 to 90, and moves the score into the
        // green band.
        Assert.Equal("90%", cut.Find(".totalscore").TextContent);
        Assert.Contains("score-green", cut.Find(".totalscore").ClassName);

        cut.FindAll("input.form-control")[1].Change("");
        cut.Find(".btn-analyze").Click();
        // An empty title loses its 31 points, so 90 − 31 = 59, and the advice now asks for a
        // title.
        Assert.Equal("59%", cut.Find(".totalscore").TextContent);
        Assert.Contains("score-yellow", cut.Find(".totalscore").ClassName);
        Assert.Contains(Globals.Langu.Term("score.addTitle"), Recommendations(cut));
        cut.FindAll("textarea")[0].Change("");
        cut.FindAll("textarea")[1].Change("");
        cut.Find(".btn-analyze").Click();
        // Emptying the description and the tags removes 30 + 19 more, so 59 − 49 = 10, which is
        // shown in red.
        Assert.Equal("10%", cut.Find(".totalscore").TextContent);
        Assert.Contains("score-red", cut.Find(".totalscore").ClassName);
    }

    [Fact]
    public void AiHelpersGiveTitlesDescriptionAndTagsAndRefuseEmptyFields()
    {
        using var ctx = NewContext(out _);
        var cut = ctx.Render<Optimize>();
        // An AI handler renders once more when it ends, so each element is found and clicked in
        // one step on the renderer's thread.
        void Tap(Func<AngleSharp.Dom.IElement> find) => cut.InvokeAsync(() => find().Click()).Wait();
        void Ask(int button) => WithEmail(() => Tap(() => cut.FindAll("img.opt-ai-btn")[button]));
        // With every field empty, the four AI buttons only raise refusal toasts: one noTitle, two
        // noDescription and one noKeyword. No modal opens.
        for (int i = 0; i < 4; i++) Ask(i);
        Assert.Equal(1, Toasts(ctx, "alert.noTitle"));
        Assert.Equal(2, Toasts(ctx, "alert.noDescription"));
        Assert.Equal(1, Toasts(ctx, "alert.noKeyword"));
        Assert.Empty(cut.FindAll("#customModal"));

        cut.FindAll("input.form-control")[1].Change("pasta carbonara");
        Ask(0);
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .ai-title")), Wait);
        // Some suggestion elements may be empty, so the first one with text is used.
        string title = cut.FindAll("#customModal .ai-title").Select(e => e.TextContent).First(t => t.Length > 0);
        // Suggestions must come without a leading list number such as "1.".
        Assert.DoesNotMatch(@"^\d+\.", title);
        // The button next to the chosen suggestion copies its text into the title input.
        Tap(() => cut.FindAll("#customModal .ai-title").First(e => e.TextContent == title).ParentElement!.QuerySelector("button")!);
        Assert.Equal(title, Field(cut, "input.form-control", 1));
        Tap(() => cut.Find("#customModal .btn-secondary"));

        cut.FindAll("textarea")[0].Change("A creamy pasta carbonara recipe with eggs and cheese.");
        Ask(1);
        // Waits until the AI has filled the description box in the modal.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.Find("textarea.ai-des-sec").GetAttribute("value") ?? ""), Wait);
        string first = cut.Find("textarea.ai-des-sec").GetAttribute("value")!;
        // The first custom button in the modal asks for a rewrite. The wait below passes only once
        // the text differs from the first result.
        WithEmail(() => Tap(() => cut.FindAll("#customModal .btn-custom")[0]));
        cut.WaitForAssertion(() => Assert.NotEqual(first, cut.Find("textarea.ai-des-sec").GetAttribute("value")), Wait);
        string rewrite = cut.Find("textarea.ai-des-sec").GetAttribute("value")!;
        // The third custom button copies the current rewrite into the panel's description
        // textarea.
        Tap(() => cut.FindAll("#customModal .btn-custom")[2]);
        Assert.Equal(rewrite, cut.FindAll("textarea")[0].GetAttribute("value"));
        Tap(() => cut.Find("#customModal .btn-secondary"));

        Ask(2);
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .keyword-serach-item")), Wait);
        var words = cut.FindAll("#customModal .keyword-serach-item").Select(e => e.TextContent).ToList();
        Tap(() => cut.FindAll("#customModal .keyword-serach-item")[0]);
        // The tags textarea was empty, so after one click it holds exactly the clicked keyword.
        Assert.Equal(words[0], cut.FindAll("textarea")[1].GetAttribute("value"));
        Tap(() => cut.Find("#customModal .btn-secondary"));

        Ask(3);
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .keyword-serach-item")), Wait);
        var more = cut.FindAll("#customModal .keyword-serach-item").Select(e => e.TextContent).ToList();
        Tap(() => cut.Find("#customModal button[title]"));
        // The titled button adds every listed keyword. Afterwards the tags field equals the listed
        // words joined by commas, and exactly one toast says all were added.
        Assert.Equal(string.Join(",", more), cut.FindAll("textarea")[1].GetAttribute("value"));
        Assert.Equal(1, Toasts(ctx, "alert.allKeywordsAdded"));
    }

    [Fact]
    public async Task UploadSendsTheFileToEachChosenChannelAndRecordsTheIds()
    {
        // YouTube: the last channel of the stand-in's data; DailyMotion: a user made by the password
        // grant, stored with the id from user/me as the Settings page stores it; Vimeo: a token.
        string ytChannel = "UCt1Vf8Gz6Pc3Ry5Md0NkSu_";
        // The account's SuccessCode is built from the channel id in the form the YouTube server
        // accepts as a refresh token.
        Db.ChannelPageMgr.SaveChannelsOrPage(new ChannelPageModel.Accounts { AccountType = ChannelPageModel.AccountType.YouTube, ChannelId = ytChannel, Title = "Byte Sized Tech", AppId = YouTuber.OAUTH_CLIENT_ID, SuccessCode = $"1//{ytChannel}.t" });
        // A fresh user name for each run makes the password grant create a new DailyMotion user.
        var dm = new API.DailyMotion("dm-app", "dm-secret", "", "opt-" + Guid.NewGuid().ToString("N")[..8], "pw");
        // GetUserAsync returns a JObject here. Its id is the ChannelId the upload form offers for
        // this account.
        string dmUser = ((Newtonsoft.Json.Linq.JObject)(await dm.GetUserAsync())!)["id"]!.ToString();
        // The refresh token from the grant is stored, so the queued DailyMotion task can sign in
        // again later.
        Db.ChannelPageMgr.SaveChannelsOrPage(new ChannelPageModel.Accounts { AccountType = ChannelPageModel.AccountType.DailyMotion, ChannelId = dmUser, Title = dm.UserName, AppId = "dm-app", AppSecret = "dm-secret", Refresh_Token = dm.RefreshToken });
        var vimeo = VimeoAccount();
        string file = VideoFile();
        string title = "My clip " + Guid.NewGuid().ToString("N")[..6];

        using var ctx = NewContext(out _);
        var cut = ctx.Render<Optimize>();
        // Each missing field, then no channel, then a cancelled file choice stops the upload.
        void Upload(string refusal)
        {
            // Each refusal uses a different key, so a count of exactly one proves the latest click
            // raised it.
            cut.Find("button.btn-custom.mb-3").Click();
            Assert.Equal(1, Toasts(ctx, refusal));
        }
        Upload("alert.enterAppropriateTitle");
        cut.FindAll("input.form-control")[1].Change(title);
        Upload("alert.enterAppropriateDescription");
        cut.FindAll("textarea")[0].Change("Clip & more #one");
        Upload("alert.enterAppropriateTag");
        cut.FindAll("textarea")[1].Change("clip,short,a longer tag");
        Upload("alert.selectAtleastOneChannel");
        cut.Find("#privacy").Change("unlisted");
        cut.Find("#youtube").Change(ytChannel);
        cut.Find("#vimeo").Change(vimeo.ChannelId);
        cut.Find("#dailymotion").Change(dmUser);
        // ELVALIX_PICK_FILE sets what the file chooser returns. A path that does not exist counts
        // as no video chosen, and no record is saved.
        Environment.SetEnvironmentVariable("ELVALIX_PICK_FILE", file + ".missing");
        Upload("alert.noVideoSelected");
        Assert.DoesNotContain(Db.UploadVideoMgr.GetUploadVideos(), v => v.Title == title);
        Environment.SetEnvironmentVariable("ELVALIX_PICK_FILE", file);
        // With a real file, the click saves the record, clears the form and queues one task per
        // chosen channel.
        cut.Find("button.btn-custom.mb-3").Click();

        // The record exists straight after the click, before any upload has finished.
        var saved = Db.UploadVideoMgr.GetUploadVideos().Single(v => v.Title == title);
        Assert.Equal(file, saved.FilePath);
        Assert.Equal("", Field(cut, "input.form-control", 1));
        cut.WaitForAssertion(() =>
        {
            var v = Db.UploadVideoMgr.GetUploadVideos(saved.Id)!;
            // The wait ends once each service has written an id. "Failed" also counts as written,
            // so success is checked separately below.
            Assert.False(string.IsNullOrEmpty(v.YTVideoId) || string.IsNullOrEmpty(v.VMVideoId) || string.IsNullOrEmpty(v.DMVideoId));
        }, UploadWait);
        var done = Db.UploadVideoMgr.GetUploadVideos(saved.Id)!;
        Assert.DoesNotContain("Failed", new[] { done.YTVideoId, done.VMVideoId, done.DMVideoId });
        // CompletedOn is stored as a two-digit, two-digit, four-digit date followed by a 24-hour
        // time.
        Assert.Matches(@"^\d\d-\d\d-\d{4} \d\d:\d\d:\d\d$", done.CompletedOn);

        // The stand-ins now hold the videos: YouTube with the file's bytes, title, tags and privacy
        // (asked through the shared client after the Vimeo upload), Vimeo, and DailyMotion with
        // its title as typed.
        Assert.Equal(new[] { "clip", "short", "a longer tag" }, await new YouTuber().GetVideoKeywords(done.YTVideoId));
        // The servers keep their received files and a state.json in this directory.
        string state = Environment.GetEnvironmentVariable("STUBS_STATE")!;
        // The .bin copies must match the temporary file byte for byte, which shows the whole file
        // was sent.
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(state, "uploads", "youtube", done.YTVideoId + ".bin")));
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(state, "uploads", "vimeo", done.VMVideoId + ".bin")));
        var stub = JsonDocument.Parse(File.ReadAllText(Path.Combine(state, "state.json"))).RootElement;
        Assert.Equal("unlisted", stub.GetProperty("videos").EnumerateArray().Single(v => v.GetProperty("id").GetString() == done.YTVideoId).GetProperty("privacy").GetString());
        // Vimeo keeps the title and the tags in the order they were typed.
        Assert.Equal(title, stub.GetProperty("vimeo").GetProperty(done.VMVideoId).GetProperty("name").GetString());
        Assert.Equal(new[] { "clip", "short", "a longer tag" }, stub.GetProperty("vimeo").GetProperty(done.VMVideoId).GetProperty("tags").EnumerateArray().Select(t => t.GetString()));
        var dmVideo = stub.GetProperty("dmVideos").GetProperty(done.DMVideoId);
        Assert.Equal(title, dmVideo.GetProperty("title").GetString());
        // The description reaches DailyMotion unchanged, ampersand and hashtag included.
        Assert.Equal("Clip & more #one", dmVideo.GetProperty("description").GetString());
    }

    [Fact]
    public void PendingTasksAtStartAreDeletedOnNoAndUploadedOnYes()
    {
        // With no panel listening, asking for the pending tasks does nothing.
        new OptimizeDataBindService().StartPendingTask();

        var vimeo = VimeoAccount();
        string file = VideoFile();
        // Each call saves an upload record and a Pending task that points to it. By default the
        // task is for Vimeo, using the test account's token.
        int Queue(string title, TaskModel.TaskType type = TaskModel.TaskType.Vimeo)
        {
            // A DailyMotion task names an account that was deleted meanwhile.
            int id = Db.UploadVideoMgr.SaveUploadVideo(new UploadVideoModel.UploadedVideo { Title = title, Description = "d", Tags = "t", FilePath = file, VimeoId = vimeo.ChannelId, VimeoAccessToken = vimeo.SuccessCode, DailyMotionId = "deleted-" + title });
            Db.TaskMgr.CreateTask(new TaskModel.Task { UploadVideoId = id, TaskType = type, Status = TaskModel.Status.Pending, AddedOn = "2025-01-01" });
            return id;
        }

        Queue("pending-no-" + Guid.NewGuid().ToString("N"));
        using (var ctx = NewContext(out _))
        {
            // A fresh context renders MainLayout, which finds pending tasks at start and shows its
            // prompt.
            var layout = ctx.Render<MainLayout>();
            layout.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.thereAreSomePendingVideosForUploading"), layout.Markup), Wait);
            layout.InvokeAsync(() => layout.FindAll(".modal-footer button").First(b => b.TextContent == Globals.Langu.Term("main.no")).Click()).Wait();
            // Answering no deletes every pending task and their prompt, with a single toast.
            Assert.Equal(0, Db.TaskMgr.GetTaskCount(TaskModel.Status.Pending));
            Assert.Equal(1, Toasts(ctx, "alert.pendingVideosDeleted"));
            Assert.DoesNotContain(Globals.Langu.Term("main.thereAreSomePendingVideosForUploading"), layout.Markup);
        }

        int yes = Queue("pending-yes-" + Guid.NewGuid().ToString("N"));
        using (var ctx = NewContext(out _))
        {
            var layout = ctx.Render<MainLayout>();
            layout.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.thereAreSomePendingVideosForUploading"), layout.Markup), Wait);
            layout.InvokeAsync(() => layout.FindAll(".modal-footer button").First(b => b.TextContent == Globals.Langu.Term("main.yes")).Click()).Wait();
            // Answering yes runs the task. Vimeo answers with a numeric video id, which the record
            // then keeps.
            layout.WaitForAssertion(() => Assert.Matches(@"^\d+$", Db.UploadVideoMgr.GetUploadVideos(yes)!.VMVideoId ?? ""), UploadWait);
            Assert.Equal(0, Db.TaskMgr.GetTaskCount(TaskModel.Status.Pending));
        }

        // An upload that cannot run is closed as failed, not retried.
        int orphan = Queue("pending-orphan-" + Guid.NewGuid().ToString("N"), TaskModel.TaskType.Dailymotion);
        using (var ctx = NewContext(out _))
        {
            var layout = ctx.Render<MainLayout>();
            layout.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.thereAreSomePendingVideosForUploading"), layout.Markup), Wait);
            layout.InvokeAsync(() => layout.FindAll(".modal-footer button").First(b => b.TextContent == Globals.Langu.Term("main.yes")).Click()).Wait();
            // The DailyMotion account named by the task does not exist, so the task ends with
            // DMVideoId set to "Failed" and no task stays pending.
            layout.WaitForAssertion(() => Assert.Equal("Failed", Db.UploadVideoMgr.GetUploadVideos(orphan)!.DMVideoId), UploadWait);
            Assert.Equal(0, Db.TaskMgr.GetTaskCount(TaskModel.Status.Pending));
        }
    }

    [Fact]
    public void UploadsReportListsFinishedUploadsOpensTheVideoAndIsCleared()
    {
        var vimeo = VimeoAccount();
        string channel = "UC" + Guid.NewGuid().ToString("N")[..22];
        Db.ChannelPageMgr.SaveChannelsOrPage(new ChannelPageModel.Accounts { AccountType = ChannelPageModel.AccountType.YouTube, ChannelId = channel, Title = "Report channel" });
        // A finished YouTube upload with an id and a completion time.
        Db.UploadVideoMgr.SaveUploadVideo(new UploadVideoModel.UploadedVideo { Title = "Report ok", YouTubeId = channel, YTVideoId = "abcDEF12345", CompletedOn = "05-03-2024 14:07:09" });
        // A failed Vimeo upload whose ErrorName is shown as the tooltip of its cross icon.
        Db.UploadVideoMgr.SaveUploadVideo(new UploadVideoModel.UploadedVideo { Title = "Report failed", VimeoId = vimeo.ChannelId, VMVideoId = "Failed", ErrorName = "Upload limit exceeded!", CompletedOn = "06-03-2024 09:00:00" });
        // A record without CompletedOn is left out of the report.
        Db.UploadVideoMgr.SaveUploadVideo(new UploadVideoModel.UploadedVideo { Title = "Report unfinished", YouTubeId = channel });

        using var ctx = NewContext(out _);
        var cut = ctx.Render<Upload>();
        var ok = cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Report ok"));
        Assert.Contains("Report channel", ok.TextContent);
        // The stored day-month-year string is shown with the month spelled out and no leading zero
        // on the day.
        Assert.Contains("5 March, 2024, 14:07:09", ok.TextContent);
        Assert.NotNull(ok.QuerySelector("img[src='images/youtube2.png']"));
        Assert.NotNull(ok.QuerySelector("img[src='images/checked.png']"));
        var failed = cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Report failed"));
        Assert.Contains(vimeo.Title, failed.TextContent);
        Assert.NotNull(failed.QuerySelector("td[title='Upload limit exceeded!'] img[src='images/cross.png']"));
        Assert.DoesNotContain("Report unfinished", cut.Markup);

        cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Report ok")).QuerySelector("img[src='images/open-link.png']")!.Click();
        // The open-link icon calls openUrl with a YouTube watch address ending in the stored video
        // id.
        Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "openUrl" && Equals(i.Arguments[0], "https://www.youtube.com/watch?v=abcDEF12345"));

        cut.Find("button.btn-custom").Click();
        // Clearing with no row selected opens no confirmation.
        Assert.Empty(cut.FindAll("#deleteModal"));
        cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Report ok")).Click();
        Assert.Contains("upload-table-selected", cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Report ok")).ClassName);
        cut.Find("button.btn-custom").Click();
        cut.Find("#deleteModal .btn-danger").Click();
        // Confirming the clear removes every upload record, including the failed and unfinished
        // ones, and the page then shows its empty message.
        Assert.Empty(Db.UploadVideoMgr.GetUploadVideos());
        Assert.Contains(Globals.Langu.Term("upload.noUploadsCurrently"), cut.Markup);
        Assert.Equal(1, Toasts(ctx, "alert.reportCleared"));
    }
}
