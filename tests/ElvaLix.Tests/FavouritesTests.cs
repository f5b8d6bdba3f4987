/*
 * Drives the FavoriteTag, FavoriteHashtag, FavoriteVideos and FavoriteChannels pages through
 * bUnit, typing and clicking as a user would, then checks both the rendered markup and the rows
 * that DBManager stored. Each test renders in a fresh context from TestApp, but the database is
 * read through TestApp.Services and outlives each test, so every group name is made unique.
 * Handlers on OptimizeDataBindService are added just before the try and removed in finally, which
 * also restores ProdCode. Steps that fetch videos, channels or AI suggestions are awaited with
 * WaitForAssertion for up to 30 seconds.
 */
using IElement = AngleSharp.Dom.IElement;
using Bunit;
using ElvaLix.Services;
using ElvaLix.Views.Pages;
using VelrevanModels;
using Xunit;

namespace ElvaLix.Tests;

// The four favourites pages against the stand-in servers' data (stubs/Services/data.json).
// Every group name is unique; each channel of the data is used by one test only, because the
// cache of channel videos is kept per channel id.
public class FavouritesTests
{
    /// <summary>
    /// Comes from the app-wide provider, so tests read and seed the same rows the pages write,
    /// whichever context rendered them.
    /// </summary>
    static DBManager Db => TestApp.Services.GetRequiredService<DBManager>();
    /// <summary>
    /// Adds a space and the first eight hex digits of a new Guid, so "Cooking" becomes "Cooking "
    /// plus eight digits. Without this, GroupId and the other Single lookups would throw once a
    /// name from an earlier run was still stored.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Looks up each expected toast or label through the app's own terms, so assertions follow
    /// whatever text the active language gives.
    /// </summary>
    static string T(string key) => Globals.Langu.Term(key);

    /// <summary>
    /// Collects the second argument of each recorded "addToast" call, in call order, with "" for
    /// null. Tests use the index: Skip(2) drops the two toasts raised while the groups were being
    /// added.
    /// </summary>
    static List<string> Toasts(BunitContext ctx) => ctx.JSInterop.Invocations
        .Where(i => i.Identifier == "addToast").Select(i => i.Arguments[1]?.ToString() ?? "").ToList();

    // Finds and fires in one dispatch, so a render still pending from an async handler cannot
    // replace the element's handler in between.
    static void Act<TPage>(IRenderedComponent<TPage> cut, Action action) where TPage : Microsoft.AspNetCore.Components.IComponent =>
        cut.InvokeAsync(action).GetAwaiter().GetResult();

    /// <summary>
    /// Sets the globals that the AI steps run under. Callers save ProdCode beforehand and put it
    /// back in finally, while UserEmail is left as set here.
    /// </summary>
    static void AllowAI()
    {
        Globals.ProdCode = "trj6pro";
        Globals.UserEmail = "ann@example.com";
    }

    // Tag and hashtag pages share one layout: group table, then the items of one group.
    const string AddButton = "div.text-lg-start.text-center > button.btn-custom";

    /// <summary>
    /// Group names are checked before they are stored. " " gives the empty-name toast, and the
    /// upper-cased copy of an existing name gives the duplicate toast, so the duplicate test
    /// ignores case. After that the group's tags are added, searched, sent to
    /// OptimizeDataBindService, and handled through their context menu.
    /// </summary>
    [Fact]
    public void TagGroupsAddListOpenSearchAndSendTagsToOptimizeAndToOtherGroups()
    {
        using var ctx = TestApp.NewContext();
        // Tag and Tags are subscribed before any click, so a tag sent by a click is caught.
        var optimize = ctx.Services.GetRequiredService<OptimizeDataBindService>();
        var cut = ctx.Render<FavoriteTag>();
        string cooking = Unique("Cooking"), other = Unique("Other");
        var sent = new List<string>();
        var sentAll = new List<string>();
        Action<string> onTag = sent.Add;
        Action<List<string>> onTags = sentAll.AddRange;
        optimize.Tag += onTag;
        optimize.Tags += onTags;
        // Saved here because AllowAI changes ProdCode partway through, and the finally block
        // restores it.
        string edition = Globals.ProdCode;
        try
        {
            Act(cut, () => { cut.Find("#type-keyword").Change(cooking); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(other); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(" "); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(cooking.ToUpper()); cut.Find(AddButton).Click(); });
            Assert.Equal(new[] { T("hashtag.enterGroupName"), T("alert.groupNameAlreadyExist") }, Toasts(ctx));
            // Only one row exists even though the upper-cased name was submitted too.
            Assert.Single(Db.GroupTagMgr.GetList(), g => g.GroupName == cooking);

            // Each group row holds an open button and a delete button. Excluding .btn-delete picks
            // the open button, which shows the group's tag list.
            Act(cut, () => { cut.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == cooking).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });
            // "" is refused as empty. " Fresh Pasta" is refused as a duplicate of "fresh pasta",
            // so the check trims the input and ignores case. The text is set and the button
            // clicked in two separate dispatches.
            foreach (var tag in new[] { "fresh pasta", "pasta dough", "italian cooking", "", " Fresh Pasta" })
            {
                Act(cut, () => { cut.Find(".text-area-sec input").Change(tag); });
                Act(cut, () => { cut.Find(AddButton).Click(); });
            }
            // The list keeps insertion order and shows only the three accepted tags.
            Assert.Equal(new[] { "fresh pasta", "pasta dough", "italian cooking" }, cut.FindAll(".keyword-serach-item > span:first-child").Select(s => s.TextContent));
            // Positions 2 and 3 hold the tag toasts, in the same order as the refused inputs.
            Assert.Equal(new[] { T("alert.pleaseEnterKeyword"), T("alert.keywordAlreadyExists") }, Toasts(ctx).Skip(2));

            Act(cut, () => { cut.Find("input.bg-search-input").Change("pasta"); });
            Act(cut, () => { cut.Find(".btn-custom-search").Click(); });
            // "pasta" keeps the two tags that contain it, in order, and drops "italian cooking".
            Assert.Equal(new[] { "fresh pasta", "pasta dough" }, cut.FindAll(".keyword-serach-item > span:first-child").Select(s => s.TextContent));

            // Index 1 of the filtered list is "pasta dough". Clicking it raises Tag once with that
            // text.
            Act(cut, () => { cut.FindAll(".keyword-serach-item")[1].Click(); });
            Assert.Equal(new[] { "pasta dough" }, sent);

            // Context menu of "pasta dough": copy, add to the other group, AI similar, tag finder.
            var menu = cut.Find("#tagsmenu-" + Db.FavTagMgr.GetList(GroupId(cooking)).Single(t => t.Tag == "pasta dough").ID);
            // The copy link is clicked outside Act. The test only checks the recorded
            // copyToClipboard call and does not wait for a render.
            menu.QuerySelectorAll("li > a")[0].Click();
            Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "copyToClipboard" && (string)i.Arguments[0]! == "pasta dough");
            // The submenu lists the other groups by name. Picking the one named other stores a
            // copy of the tag in that group.
            Act(cut, () => { cut.FindAll("#" + menu.Id + " .contextmenu-ul-sub li").Single(li => li.TextContent.Trim() == other).Click(); });
            Assert.Equal(new[] { "pasta dough" }, Db.FavTagMgr.GetList(GroupId(other)).Select(t => t.Tag));

            AllowAI();
            Act(cut, () => { cut.Find("#" + menu.Id).QuerySelectorAll("li > a")[1].Click(); });
            // Waits up to 30 seconds for the suggestions modal to fill, then records the
            // suggestions in order. The footer button must then send that same list through the
            // Tags event.
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .keyword-serach-item")), TimeSpan.FromSeconds(30));
            var suggested = cut.FindAll("#customModal .keyword-serach-item span").Select(s => s.TextContent).ToList();
            Act(cut, () => { cut.Find("#customModal .modal-footer .btn-custom").Click(); });
            Assert.Equal(suggested, sentAll);

            Act(cut, () => { cut.Find("#" + menu.Id).QuerySelectorAll("li > a")[2].Click(); });
            // The third menu link sets the sidebar section to the tag finder route. The tag keeps
            // its space in the route.
            Assert.Equal("/tagfinder/pasta dough", Globals.ACTIVE_SIDEBAR_SECTION);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see the saved product code and
            // these lists get no more events.
            Globals.ProdCode = edition;
            optimize.Tag -= onTag;
            optimize.Tags -= onTags;
        }
    }

    /// <summary>
    /// Single throws if the name is missing or stored twice. Unique names rule out the second case.
    /// </summary>
    static int GroupId(string tagGroup) => Db.GroupTagMgr.GetList().Single(g => g.GroupName == tagGroup).ID;

    /// <summary>
    /// Same flow as the tag test, with hashtag rules. "" is refused as empty. " " plus the
    /// lower-cased name is refused as a duplicate, so names are trimmed and compared ignoring case.
    /// </summary>
    [Fact]
    public void HashtagGroupsAddListOpenSearchAndSendHashtagsToOptimizeAndToOtherGroups()
    {
        using var ctx = TestApp.NewContext();
        var optimize = ctx.Services.GetRequiredService<OptimizeDataBindService>();
        var cut = ctx.Render<FavoriteHashtag>();
        string food = Unique("Food"), other = Unique("Trips");
        var sent = new List<string>();
        var sentAll = new List<string>();
        Action<string> onHashtag = sent.Add;
        Action<List<string>> onAll = sentAll.AddRange;
        optimize.Hashtags += onHashtag;
        optimize.Tags += onAll;
        string edition = Globals.ProdCode;
        try
        {
            Act(cut, () => { cut.Find("#type-keyword").Change(food); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(other); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(""); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(" " + food.ToLower()); cut.Find(AddButton).Click(); });
            Assert.Equal(new[] { T("alert.enterGroupName"), T("alert.groupNameAlreadyExist") }, Toasts(ctx));

            Act(cut, () => { cut.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == food).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });
            // "" is refused as empty. "streetfood" is refused for lacking a leading '#'. "#Pasta"
            // is refused as a duplicate of "#pasta", ignoring case. Only the first two are stored.
            foreach (var hashtag in new[] { "#pasta", "#homemadepasta", "", "streetfood", "#Pasta" })
            {
                Act(cut, () => { cut.Find(".text-area-sec input").Change(hashtag); });
                Act(cut, () => { cut.Find(AddButton).Click(); });
            }
            Assert.Equal(new[] { "#pasta", "#homemadepasta" }, cut.FindAll(".keyword-serach-item > span:first-child").Select(s => s.TextContent));
            Assert.Equal(new[] { T("alert.pleaseEnterHashtag"), T("alert.hashtagMustBeStartWithHash"), T("alert.hashtagAlreadyExists") }, Toasts(ctx).Skip(2));

            Act(cut, () => { cut.Find("input.bg-search-input").Change("home"); });
            Act(cut, () => { cut.Find(".btn-custom-search").Click(); });
            // "home" matches only "#homemadepasta", so the next click on the first item sends that
            // hashtag.
            Assert.Equal(new[] { "#homemadepasta" }, cut.FindAll(".keyword-serach-item > span:first-child").Select(s => s.TextContent));
            Act(cut, () => { cut.Find(".keyword-serach-item").Click(); });
            Assert.Equal(new[] { "#homemadepasta" }, sent);

            // After the search one item is left, so the first context menu on the page is that
            // item's menu.
            var menu = cut.Find("ul.contextmenu-ul");
            menu.QuerySelectorAll("li > a")[0].Click();
            Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "copyToClipboard" && (string)i.Arguments[0]! == "#homemadepasta");
            Act(cut, () => { cut.FindAll("#" + menu.Id + " .contextmenu-ul-sub li").Single(li => li.TextContent.Trim() == other).Click(); });
            int otherId = Db.GroupHashTagMgr.GetList().Single(g => g.GroupName == other).ID;
            Assert.Equal(new[] { "#homemadepasta" }, Db.FavHashTagMgr.GetList(otherId).Select(h => h.HashTag));

            AllowAI();
            Act(cut, () => { cut.Find("#" + menu.Id).QuerySelectorAll("li > a")[1].Click(); });
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .keyword-serach-item")), TimeSpan.FromSeconds(30));
            var suggested = cut.FindAll("#customModal .keyword-serach-item span").Select(s => s.TextContent).ToList();
            // AI suggestions on this page must each begin with '#'.
            Assert.All(suggested, s => Assert.StartsWith("#", s));
            Act(cut, () => cut.Find("#customModal .modal-footer .btn-custom").Click());
            Assert.Equal(suggested, sentAll);

            Act(cut, () => { cut.Find("#" + menu.Id).QuerySelectorAll("li > a")[2].Click(); });
            // The hashtag finder route leaves out the leading '#'.
            Assert.Equal("/hashtagfinder/homemadepasta", Globals.ACTIVE_SIDEBAR_SECTION);
        }
        finally
        {
            Globals.ProdCode = edition;
            optimize.Hashtags -= onHashtag;
            optimize.Tags -= onAll;
        }
    }

    /// <summary>
    /// Checks deletion at two levels on both pages. Deleting one item removes only that row.
    /// Deleting a group, after its confirm dialog, removes the group row and every item stored
    /// under it.
    /// </summary>
    [Fact]
    public void DeletingTagOrHashtagOrTheirGroupRemovesTheStoredItems()
    {
        using var ctx = TestApp.NewContext();
        string tags = Unique("Tags"), hashtags = Unique("Hashtags");

        var tagPage = ctx.Render<FavoriteTag>();
        Act(tagPage, () => { tagPage.Find("#type-keyword").Change(tags); tagPage.Find(AddButton).Click(); });
        int tagGroup = GroupId(tags);
        Act(tagPage, () => { tagPage.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == tags).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });
        foreach (var tag in new[] { "a tag", "b tag", "c tag" })
        {
            Act(tagPage, () => { tagPage.Find(".text-area-sec input").Change(tag); });
            Act(tagPage, () => { tagPage.Find(AddButton).Click(); });
        }
        // The first delete icon belongs to "a tag", the first one added, so "b tag" and "c tag"
        // remain.
        Act(tagPage, () => { tagPage.Find(".keyword-serach-item .delete-sec img").Click(); });
        Assert.Equal(new[] { "b tag", "c tag" }, Db.FavTagMgr.GetList(tagGroup).Select(t => t.Tag));
        var tagPage2 = ctx.Render<FavoriteTag>();
        // A fresh render shows the group table again. Its second column holds the group's item
        // count, now "2".
        Assert.Equal("2", tagPage2.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == tags).Children[1].TextContent);
        Act(tagPage2, () => { tagPage2.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == tags).QuerySelector("button.btn-delete")!.Click(); });
        // Deleting a group takes two steps: the row's delete button opens #deleteAccountModel, and
        // its danger button confirms.
        Act(tagPage2, () => { tagPage2.Find("#deleteAccountModel .btn-danger").Click(); });
        Assert.DoesNotContain(tagPage2.FindAll("tbody tr"), tr => tr.Children[0].TextContent == tags);
        Assert.DoesNotContain(Db.GroupTagMgr.GetList(), g => g.ID == tagGroup);
        // Reading by the old group id returns no rows, so the group's items were deleted along
        // with it.
        Assert.Empty(Db.FavTagMgr.GetList(tagGroup));

        var hashPage = ctx.Render<FavoriteHashtag>();
        Act(hashPage, () => { hashPage.Find("#type-keyword").Change(hashtags); hashPage.Find(AddButton).Click(); });
        int hashGroup = Db.GroupHashTagMgr.GetList().Single(g => g.GroupName == hashtags).ID;
        Act(hashPage, () => { hashPage.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == hashtags).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });
        foreach (var hashtag in new[] { "#a", "#b" })
        {
            Act(hashPage, () => { hashPage.Find(".text-area-sec input").Change(hashtag); });
            Act(hashPage, () => { hashPage.Find(AddButton).Click(); });
        }
        Act(hashPage, () => { hashPage.Find(".keyword-serach-item .delete-sec img").Click(); });
        Assert.Equal(new[] { "#b" }, Db.FavHashTagMgr.GetList(hashGroup).Select(h => h.HashTag));
        var hashPage2 = ctx.Render<FavoriteHashtag>();
        Act(hashPage2, () => { hashPage2.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == hashtags).QuerySelector("button.btn-delete")!.Click(); });
        Act(hashPage2, () => { hashPage2.Find("#deleteAccountModel .btn-danger").Click(); });
        Assert.DoesNotContain(Db.GroupHashTagMgr.GetList(), g => g.ID == hashGroup);
        Assert.Empty(Db.FavHashTagMgr.GetList(hashGroup));
    }

    /// <summary>
    /// Returns the first button whose trimmed text equals text. First throws when there is none.
    /// </summary>
    static IElement Button(IRenderedComponent<FavoriteVideos> cut, string text) =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// Adds videos by URL or by id, then refuses bad input. It then searches, lists a video's
    /// stored tags and hashtags, copies one of each into other groups, applies an AI title, and
    /// deletes first a video and then the group.
    /// </summary>
    [Fact]
    public void VideoGroupsAddVideosByUrlOrIdThenSearchViewTagsAndUseTheirActions()
    {
        string group = Unique("Pasta"), tagGroup = Unique("Video tags"), hashtagGroup = Unique("Video hashtags");
        // These groups are written straight to the database before the page renders. They are the
        // targets the tag and hashtag submenus offer later in this test.
        Db.GroupTagMgr.Add(new GroupTagModel.GroupTag { GroupName = tagGroup });
        Db.GroupHashTagMgr.Add(new GroupHashTagModel.GroupHashTag { GroupName = hashtagGroup });
        using var ctx = TestApp.NewContext();
        var optimize = ctx.Services.GetRequiredService<OptimizeDataBindService>();
        var cut = ctx.Render<FavoriteVideos>();
        var titles = new List<string>();
        Action<string> onTitle = titles.Add;
        optimize.Title += onTitle;
        string edition = Globals.ProdCode;
        try
        {
            Act(cut, () => { cut.Find("#type-keyword").Change(group); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(""); cut.Find(AddButton).Click(); });
            Act(cut, () => { cut.Find("#type-keyword").Change(group.ToUpper()); cut.Find(AddButton).Click(); });
            Assert.Equal(new[] { T("alert.enterGroupName"), T("alert.groupNameAlreadyExist") }, Toasts(ctx));
            Act(cut, () => { cut.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == group).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });
            int groupId = Db.GroupVideoMgr.GetList().Single(g => g.GroupName == group).ID;

            // By URL, by ids with '_' and '-' (YouTube ids use both), then refusals.
            foreach (var input in new[] { "https://www.youtube.com/watch?v=aP3xQ9vLm2K", "Wq8_ZtR4nYc", "k7Jd-2sPqVx", "aP3xQ9vLm2K", "", "https://example.com/x", "zzzzzzzzzzz" })
            {
                // Each input is awaited until either a toast or a stored video appears. The sum
                // must grow because adding a video includes an asynchronous fetch. The repeated
                // "aP3xQ9vLm2K" adds a toast, not a row.
                int before = Toasts(ctx).Count + Db.FavVideoMgr.GetVideoCount(groupId);
                Act(cut, () => { cut.Find("input[placeholder='" + T("favVideo.enterVideoURL") + "']").Change(input); });
                Act(cut, () => { cut.Find("button[title='" + T("btn.addVideo") + "']").Click(); });
                // The input is passed as the assertion message, so a timeout names the input that
                // raised neither a toast nor a row.
                cut.WaitForAssertion(() => Assert.True(Toasts(ctx).Count + Db.FavVideoMgr.GetVideoCount(groupId) > before, input), TimeSpan.FromSeconds(30));
            }
            // In order, after the two group toasts: the repeated id, the empty input, the
            // non-YouTube URL, and then the last id.
            Assert.Equal(new[] { T("alert.videoAlreadyExist"), T("alert.pleaseEnterVideoURLId"), T("alert.pleaseEnterValidURL"), T("alert.pleaseEnterValidId") }, Toasts(ctx).Skip(2));
            var stored = Db.FavVideoMgr.GetList(groupId);
            // Only the three accepted inputs are stored, in the order added. The URL form is
            // stored as its bare id.
            Assert.Equal(new[] { "aP3xQ9vLm2K", "Wq8_ZtR4nYc", "k7Jd-2sPqVx" }, stored.Select(v => v.VideoId));
            // Keywords and HashTags are stored as one string, each entry followed by ", ", so the
            // last entry is followed by a trailing ", " too.
            Assert.StartsWith("fresh pasta, homemade pasta, ", stored[0].Keywords);
            Assert.Equal("#pasta, #homemadepasta, #italiancooking, ", stored[0].HashTags);
            // GetVideoInfo must return the same stored keywords as GetList for that video and
            // group.
            Assert.Equal(stored[0].Keywords!.Split(", ")[0], Db.FavVideoMgr.GetVideoInfo("aP3xQ9vLm2K", groupId).Keywords!.Split(", ")[0]);
            Assert.Contains("mushroom", stored[1].Keywords);
            Assert.StartsWith("#", stored[1].HashTags);

            Act(cut, () => { cut.Find("input.bg-search-input").Change("lasagna"); });
            Act(cut, () => { cut.Find(".btn-custom-search").Click(); });
            // "lasagna" leaves one card, and its title is that of the third stored video.
            Assert.Equal(new[] { stored[2].Title }, cut.FindAll(".discover-detail-sec h5").Select(h => h.TextContent));

            // Tags and hashtags of the video as stored (no leading space, no blank chip), each with its menu.
            Act(cut, () => Button(cut, T("context.viewKeywords")).Click());
            cut.WaitForAssertion(() => Assert.Contains("lasagna", cut.Find("#fav-vid-right").TextContent));
            var tagMenus = cut.FindAll("#fav-vid-right ul.contextmenu-ul").Where(u => u.Id.StartsWith("favvideotagsmenu-")).ToList();
            // Each tag menu's id is "favvideotagsmenu-" followed by the tag. Splitting with
            // RemoveEmptyEntries drops the empty piece after the trailing ", ", so the page must
            // show no blank chip.
            Assert.Equal(stored[2].Keywords!.Split(", ", StringSplitOptions.RemoveEmptyEntries), tagMenus.Select(u => u.Id["favvideotagsmenu-".Length..]));
            // The second tag of the lasagna video goes to tagGroup. That group was empty until
            // now, so the single stored tag must be that one.
            Act(cut, () => cut.FindAll("ul.contextmenu-ul").First(u => u.Id == tagMenus[1].Id).QuerySelectorAll(".contextmenu-ul-sub li").Single(li => li.TextContent.Trim() == tagGroup).Click());
            int tagGroupId = GroupId(tagGroup);
            Assert.Equal("bolognese sauce", Db.FavTagMgr.GetList(tagGroupId).Single().Tag);
            // Likewise, the second hashtag menu copies "#italianfood" into the empty hashtag
            // group.
            var hashtagMenu = cut.FindAll("#fav-vid-right ul.contextmenu-ul").Where(u => u.Id.StartsWith("favvideohashtagsmenu-")).ElementAt(1);
            Act(cut, () => cut.FindAll("ul.contextmenu-ul").First(u => u.Id == hashtagMenu.Id).QuerySelectorAll(".contextmenu-ul-sub li").Single(li => li.TextContent.Trim() == hashtagGroup).Click());
            int hashtagGroupId = Db.GroupHashTagMgr.GetList().Single(g => g.GroupName == hashtagGroup).ID;
            Assert.Equal("#italianfood", Db.FavHashTagMgr.GetList(hashtagGroupId).Single().HashTag);

            // AI on the title, as on Discover.
            AllowAI();
            // The AI logo on the card opens the title modal. "Use" must raise Title exactly once,
            // with the text shown in .ai-title.
            Act(cut, () => { cut.Find(".discover-detail-sec img[src='images/ailogo.png']").Click(); });
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .ai-title")), TimeSpan.FromSeconds(30));
            Act(cut, () => { cut.FindAll("#customModal button").First(b => b.TextContent == T("btn.use")).Click(); });
            Assert.Equal(cut.Find("#customModal .ai-title").TextContent, Assert.Single(titles));
            Act(cut, () => { cut.FindAll("#customModal button").First(b => b.TextContent == T("btn.close")).Click(); });

            // The search still shows only the lasagna video, so the first delete button found is
            // that card's. After the confirm, two videos are left.
            Act(cut, () => Button(cut, T("context.delete")).Click());
            Act(cut, () => { cut.Find("#deleteAccountModel .btn-danger").Click(); });
            Assert.Equal(2, Db.FavVideoMgr.GetVideoCount(groupId));

            // A new render shows the group table again. Deleting the group also leaves the old
            // group id with no videos.
            var again = ctx.Render<FavoriteVideos>();
            Act(again, () => { again.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == group).QuerySelector("button.btn-delete")!.Click(); });
            Act(again, () => { again.Find("#deleteAccountModel .btn-danger").Click(); });
            Assert.DoesNotContain(Db.GroupVideoMgr.GetList(), g => g.ID == groupId);
            Assert.Equal(0, Db.FavVideoMgr.GetVideoCount(groupId));
        }
        finally
        {
            Globals.ProdCode = edition;
            optimize.Title -= onTitle;
        }
    }

    /// <summary>
    /// Item 0 of a channel's main menu lists its videos, and item 2 deletes the channel.
    /// </summary>
    static IElement ChannelMenuItem(IRenderedComponent<FavoriteChannels> cut, string channelId, int item) =>
        cut.Find("#favChannelMainMenu-" + channelId).QuerySelectorAll("li > a")[item];

    static void OpenChannelGroup(IRenderedComponent<FavoriteChannels> cut, string group) =>
        Act(cut, () => { cut.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == group).QuerySelector("button.btn-custom:not(.btn-delete)")!.Click(); });

    /// <summary>
    /// Channels can be added as a handle URL, a /c/ URL, a /channel/ URL, or a bare id. A shortened
    /// id, a repeat and "" are refused. Opening a channel fetches its videos once and caches them
    /// by channel id, and a refresh fetches again what was deleted.
    /// </summary>
    [Fact]
    public void ChannelGroupsAddChannelsByUrlOrIdListCacheSearchAndRefreshTheirVideos()
    {
        const string nonna = "UC7kF2mPq9RtXz4LbN8cVwYs", wander = "UCq3TzW8vBnM1xKpR5dLgHe0", pixel = "UCm9Yh2Ld5Xc8Np0Qr4sTfVb", iron = "UCb6Jr0Ks3Wn7Hd9Lp2xQmZa";
        string group = Unique("Channels"), tagGroup = Unique("Channel tags");
        Db.GroupTagMgr.Add(new GroupTagModel.GroupTag { GroupName = tagGroup });
        using var ctx = TestApp.NewContext();
        var cut = ctx.Render<FavoriteChannels>();
        Act(cut, () => { cut.Find("#type-keyword").Change(group); cut.Find("div.text-lg-start.text-center > button.btn-custom").Click(); });
        Act(cut, () => { cut.Find("#type-keyword").Change(""); cut.Find("div.text-lg-start.text-center > button.btn-custom").Click(); });
        // The trailing space is trimmed, so the name matches the existing group and gives the
        // duplicate toast.
        Act(cut, () => { cut.Find("#type-keyword").Change(group + " "); cut.Find("div.text-lg-start.text-center > button.btn-custom").Click(); });
        Assert.Equal(new[] { T("alert.enterGroupName"), T("alert.groupNameAlreadyExist") }, Toasts(ctx));
        OpenChannelGroup(cut, group);
        int groupId = Db.GroupChannelMgr.GetList().Single(g => g.GroupName == group).ID;

        foreach (var input in new[] { "https://www.youtube.com/@nonnaskitchenlab", "https://www.youtube.com/c/WanderFarAway", "https://www.youtube.com/channel/" + pixel, iron, "UCb6Jr0Ks3Wn7Hd9Lp2xQm", iron, "" })
        {
            int before = Toasts(ctx).Count + Db.FavChannelMgr.GetChannelCount(groupId);
            Act(cut, () => { cut.Find("#type-keyword").Change(input); });
            Act(cut, () => { cut.Find("button[title='" + T("btn.addChannel") + "']").Click(); });
            cut.WaitForAssertion(() => Assert.True(Toasts(ctx).Count + Db.FavChannelMgr.GetChannelCount(groupId) > before, input), TimeSpan.FromSeconds(30));
        }
        // Toasts after the two group toasts: the id two characters short is invalid, the second
        // iron is a duplicate, and "" is empty.
        Assert.Equal(new[] { T("alert.pleaseEnterValidChannelUrlId"), T("alert.channelAlreadyExist"), T("alert.pleaseEnterChannelUrlId") }, Toasts(ctx).Skip(2));
        // The four URL and id forms all resolve to channel ids, stored in input order, and the
        // page shows each channel's title.
        Assert.Equal(new[] { nonna, wander, pixel, iron }, Db.FavChannelMgr.GetList(groupId).Select(c => c.ChannelId));
        Assert.Equal(new[] { "Nonna's Kitchen Lab", "Wander Far Away", "PixelForge Gaming", "Iron & Oats Fitness" }, cut.FindAll(".channel-title").Select(t => t.TextContent));

        // The channel's videos, fetched once and then kept.
        Act(cut, () => ChannelMenuItem(cut, nonna, 0).Click());
        // Six in the data, and any uploaded to the channel since.
        cut.WaitForAssertion(() => Assert.True(cut.FindAll(".discover-detail-sec").Count >= 6), TimeSpan.FromSeconds(30));
        // The first open stores the fetched list in the cache, one row per rendered card. The
        // published time and view count are carried over from the fetched data.
        var cached = Db.ChannelVideosMgr.GetList(nonna);
        Assert.Equal(cut.FindAll(".discover-detail-sec").Count, cached.Count);
        var pasta = cached.Single(v => v.VideoId == "aP3xQ9vLm2K");
        Assert.Equal(new DateTime(2024, 2, 11, 15, 0, 0), pasta.PublishedDate);
        Assert.Equal(3482117, pasta.ViewCount);

        Act(cut, () => { cut.Find("input.bg-search-input").Change("PASTA"); });
        Act(cut, () => { cut.Find(".btn-custom-search").Click(); });
        // The search ignores case: "PASTA" still leaves three cards.
        Assert.Equal(3, cut.FindAll(".discover-detail-sec").Count);

        Act(cut, () => cut.Find(".discover-detail-sec").QuerySelectorAll("button").First(b => b.TextContent == T("context.viewKeywords")).Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#fav-vid-right .keyword-serach-item")), TimeSpan.FromSeconds(30));
        // Takes the first keyword of the first matching video and sends it to tagGroup through the
        // first context menu. The hashtags in the same panel start with '#'.
        string tag = cut.Find("#fav-vid-right .keyword-serach-item span").TextContent;
        Act(cut, () => { cut.FindAll("#fav-vid-right ul.contextmenu-ul").First().QuerySelectorAll(".contextmenu-ul-sub li").Single(li => li.TextContent.Trim() == tagGroup).Click(); });
        Assert.Equal(new[] { tag }, Db.FavTagMgr.GetList(GroupId(tagGroup)).Select(t => t.Tag));
        Assert.Contains(cut.FindAll("#fav-vid-right .keyword-serach-item span"), s => s.TextContent.StartsWith("#"));

        // Delete the newest video; a refresh fetches it again.
        Act(cut, () => { cut.Find("input.bg-search-input").Change(""); });
        Act(cut, () => { cut.Find(".btn-custom-search").Click(); });
        // With the search cleared, the first card is taken as the newest. Deleting it after the
        // confirm removes one cached row and its card.
        string newest = cut.Find(".discover-detail-sec h5").TextContent;
        Act(cut, () => { cut.Find(".discover-detail-sec").QuerySelectorAll("button").First(b => b.TextContent == T("context.delete")).Click(); });
        Act(cut, () => { cut.Find("#deleteAccountModel .btn-danger").Click(); });
        Assert.Equal(cached.Count - 1, Db.ChannelVideosMgr.GetList(nonna).Count);
        Assert.DoesNotContain(cut.FindAll(".discover-detail-sec h5"), h => h.TextContent == newest);
        // Refresh fetches again, so the deleted video returns and the card count matches the first
        // fetch.
        Act(cut, () => { cut.Find("button[title='Refresh']").Click(); });
        cut.WaitForAssertion(() => Assert.Equal(cached.Count, cut.FindAll(".discover-detail-sec").Count), TimeSpan.FromSeconds(30));
        Assert.Contains(cut.FindAll(".discover-detail-sec h5"), h => h.TextContent == newest);
    }

    /// <summary>
    /// Deleting a channel removes its cached videos. Deleting the group removes the rest. Editing a
    /// cached row shows that reopening a channel reads the cache instead of fetching.
    /// </summary>
    [Fact]
    public void RemovingAChannelOrItsGroupRemovesTheirCachedVideos()
    {
        const string tech = "UCt1Vf8Gz6Pc3Ry5Md0NkSu_", street = "UCh4Xw9Ae2Bq7Tm1Jc5Ls-Do";
        string group = Unique("Cached");
        using var ctx = TestApp.NewContext();
        var cut = ctx.Render<FavoriteChannels>();
        Act(cut, () => { cut.Find("#type-keyword").Change(group); cut.Find("div.text-lg-start.text-center > button.btn-custom").Click(); });
        OpenChannelGroup(cut, group);
        int groupId = Db.GroupChannelMgr.GetList().Single(g => g.GroupName == group).ID;
        // Both ids are submitted without waiting between them. The wait that follows lasts until
        // both channel items are shown.
        foreach (var id in new[] { tech, street })
        {
            Act(cut, () => { cut.Find("#type-keyword").Change(id); });
            Act(cut, () => { cut.Find("button[title='" + T("btn.addChannel") + "']").Click(); });
        }
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".channel-item").Count), TimeSpan.FromSeconds(30));
        Act(cut, () => ChannelMenuItem(cut, tech, 0).Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".discover-detail-sec")), TimeSpan.FromSeconds(30));

        // A stored video whose description holds one hashtag shows that hashtag.
        var video = Db.ChannelVideosMgr.GetList(tech).First();
        // This edit exists only in the stored row. If it appears later, the page must have read
        // the cache and not fetched again.
        video.Description = "Only one #gadgets here";
        Db.ChannelVideosMgr.Update(video);

        // Each new render starts at the group table, so the group is opened again before a
        // channel's menu can be reached.
        cut = ctx.Render<FavoriteChannels>();
        OpenChannelGroup(cut, group);
        Act(cut, () => ChannelMenuItem(cut, street, 0).Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".discover-detail-sec")), TimeSpan.FromSeconds(30));

        cut = ctx.Render<FavoriteChannels>();
        OpenChannelGroup(cut, group);
        Act(cut, () => ChannelMenuItem(cut, tech, 0).Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".discover-detail-sec")), TimeSpan.FromSeconds(30));
        // The card with the edited description must be present, and its keywords panel must list
        // the one hashtag taken from that description.
        Act(cut, () => cut.FindAll(".discover-detail-sec").Single(d => d.TextContent.Contains("Only one #gadgets"))
            .QuerySelectorAll("button").First(b => b.TextContent == T("context.viewKeywords")).Click());
        cut.WaitForAssertion(() => Assert.Contains("#gadgets", cut.Find("#fav-vid-right").TextContent), TimeSpan.FromSeconds(30));

        cut = ctx.Render<FavoriteChannels>();
        OpenChannelGroup(cut, group);
        // Menu item 2 deletes tech after the confirm. Only street stays in the group, and tech's
        // cache is empty.
        Act(cut, () => ChannelMenuItem(cut, tech, 2).Click());
        Act(cut, () => { cut.Find("#deleteAccountModel .btn-danger").Click(); });
        Assert.Equal(new[] { street }, Db.FavChannelMgr.GetList(groupId).Select(c => c.ChannelId));
        Assert.Empty(Db.ChannelVideosMgr.GetList(tech));

        cut = ctx.Render<FavoriteChannels>();
        // Deleting the group also clears street's cached videos along with the group's channel
        // rows.
        Act(cut, () => { cut.FindAll("tbody tr").Single(tr => tr.Children[0].TextContent == group).QuerySelector("button.btn-delete")!.Click(); });
        Act(cut, () => { cut.Find("#deleteAccountModel .btn-danger").Click(); });
        Assert.DoesNotContain(Db.GroupChannelMgr.GetList(), g => g.ID == groupId);
        Assert.Empty(Db.FavChannelMgr.GetList(groupId));
        Assert.Empty(Db.ChannelVideosMgr.GetList(street));
    }
}
