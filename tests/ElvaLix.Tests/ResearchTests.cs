/*
 * Drives the app's research pages (Home, Discover, Analyze, TagFinder, HashtagFinder, Generate,
 * Thumbnail) through bUnit by clicking and changing elements, then waits up to Wait for the
 * asynchronous results to render. Assertions read the rendered markup, the toast, chart and
 * clipboard calls that bUnit's JS interop records, the route written to
 * Globals.ACTIVE_SIDEBAR_SECTION, and rows in the DBManager history tables. The shared static
 * state (Globals.ProdCode, Globals.UserEmail, Globals.aiBrain and the static result lists on
 * YouTuber and AIBrain) is set by the constructor or reset at the start of a test. The helpers put
 * back what they change in finally blocks, so a failing assertion does not leak an e-mail or a
 * broken AI client into the next test.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using ElvaLix.Views.Pages;
using VelrevanModels;
using Xunit;

namespace ElvaLix.Tests;

// The research pages in bunit against the stand-in servers (stubs/with-services.sh). The pages
// keep their last results in static fields, so these tests run one after another in this class.
public class ResearchTests
{
    /// <summary>
    /// The upper bound for every WaitForAssertion here, because searches and AI calls finish
    /// asynchronously after the click that starts them has already returned.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    // A paid edition with no e-mail, whatever other test classes left behind.
    public ResearchTests()
    {
        // The discard evaluates the property only for its effect of making the shared provider
        // exist before the globals below are written.
        _ = TestApp.Services;
        // The edition is stored as the lower-cased enum name. The free-edition test switches it to
        // TRJFREE and restores this same value in its finally block.
        Globals.ProdCode = Globals.SOFTWARE_VARIANT.TRJ6PRO.ToString().ToLower();
        // Tests that need an address get one only for the length of a call through WithEmail,
        // which puts this empty value back.
        Globals.UserEmail = string.Empty;
    }

    /// <summary>
    /// Resolved from the app-wide provider rather than from a bUnit context, so rows seeded here
    /// and rows the pages write can be checked through the same managers.
    /// </summary>
    static DBManager Db => TestApp.Services.GetRequiredService<DBManager>();

    /// <summary>
    /// Counts only addToast calls whose first argument equals the translated title. Invocations
    /// build up over the context's whole life, so the count covers every component rendered in that
    /// context, which is why tests expect exactly 1 after a single bad action.
    /// </summary>
    static int Toasts(BunitContext ctx, string title) =>
        ctx.JSInterop.Invocations.Count(i => i.Identifier == "addToast" && Equals(i.Arguments[0], Globals.Langu.Term(title)));

    /// <summary>
    /// Sets a fixed address, awaits the action, and clears the address in finally even when the
    /// action throws.
    /// </summary>
    static async Task WithEmail(Func<Task> act)
    {
        Globals.UserEmail = "ann@example.com";
        try { await act(); } finally { Globals.UserEmail = string.Empty; }
    }

    /// <summary>
    /// One empty event-args instance, shared by every simulated click, mouse-down and context-menu
    /// event.
    /// </summary>
    static readonly MouseEventArgs Mouse = new();

    // The AI service out of reach: its requests fail to connect.
    static async Task WithAiUnreachable(Func<Task> act)
    {
        // Kept so the real brain can be put back afterwards.
        var brain = Globals.aiBrain;
        Globals.aiBrain = new AIBrain();
        // Reflection swaps the brain's private _client for an HttpClient whose proxy is loopback
        // port 9, so every request made through it fails at connect time. If the field were
        // renamed, GetField would return null and the ! would surface as a NullReferenceException
        // here.
        typeof(AIBrain).GetField("_client", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(Globals.aiBrain, new HttpClient(new HttpClientHandler { Proxy = new System.Net.WebProxy("http://127.0.0.1:9") }));
        // The e-mail is set as in the successful AI calls, so the client is the only thing that
        // differs between the failing and passing runs. The saved brain returns even if the action
        // throws.
        try { await WithEmail(act); } finally { Globals.aiBrain = brain; }
    }

    [Fact]
    public async Task HomeListsRecentKeywordsChartsHistoryAndGoesToDiscover()
    {
        // A fresh GUID suffix keeps the keyword unique, so leftovers in the shared database cannot
        // match the later lookups by text.
        string word = "home-" + Guid.NewGuid().ToString("N");
        Db.LastKeywordsMgr.Add(new LastKeywordsModel.LastKeyword { Keyword = word });
        using var ctx = TestApp.NewContext();
        var cut = ctx.Render<Home>();

        // Clicking Go with the keyword box still empty must raise exactly one fieldCantBeEmpty
        // toast.
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal(1, Toasts(ctx, "alert.fieldCantBeEmpty"));

        // The chart is drawn asynchronously. Arguments[0] holds the three category labels and
        // Arguments[2] the counts, and the keyword seeded above makes the first count at least 1.
        cut.WaitForAssertion(() => Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "createChart"), Wait);
        var chart = ctx.JSInterop.Invocations.First(i => i.Identifier == "createChart");
        Assert.Equal(new[] { "Keywords", "Tags", "Hashtags" }, (string[])chart.Arguments[0]!);
        Assert.True(((int[])chart.Arguments[2]!)[0] >= 1);
        // Picking sort option "1" draws the chart again, so a second createChart call with a
        // non-zero keyword count must appear.
        await cut.Find("#sort-by").ChangeAsync(new ChangeEventArgs { Value = "1" });
        Assert.Equal(2, ctx.JSInterop.Invocations.Count(i => i.Identifier == "createChart" && ((int[])i.Arguments[2]!)[0] >= 1));

        // History items react to mouse-down, not click. Choosing one fills #type-keyword with that
        // keyword.
        await cut.FindAll(".list-sugg-sec .list-item").First(e => e.TextContent == word).MouseDownAsync(Mouse);
        cut.WaitForAssertion(() => Assert.Equal(word, cut.Find("#type-keyword").GetAttribute("value")), Wait);
        // With 25 videos chosen, Go navigates by writing the count and then the keyword into the
        // route, for example "/discover/25/home-<guid>".
        await cut.Find("#no-video").ChangeAsync(new ChangeEventArgs { Value = "25" });
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal($"/discover/25/{word}", Globals.ACTIVE_SIDEBAR_SECTION);

        // The cross inside the same item deletes the keyword from the database at once and from
        // the rendered list after a re-render.
        await cut.FindAll(".list-sugg-sec .list-item").First(e => e.TextContent == word).QuerySelector(".list-item-cross")!.MouseDownAsync(Mouse);
        Assert.DoesNotContain(Db.LastKeywordsMgr.Get(), k => k.Keyword == word);
        cut.WaitForAssertion(() => Assert.DoesNotContain(word, cut.Find(".list-sugg-sec").TextContent), Wait);

        // The last home menu link routes to /help. The first one asks JS to open the optimize view
        // rather than changing the route.
        await cut.FindAll(".home-menu-con a").Last().ClickAsync(Mouse);
        Assert.Equal("/help", Globals.ACTIVE_SIDEBAR_SECTION);
        await cut.FindAll(".home-menu-con a").First().ClickAsync(Mouse);
        Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "openOptimize");
    }

    [Fact]
    public async Task HomeAiKeywordIdeasGoToOptimizeOrIntoTheBox()
    {
        using var ctx = TestApp.NewContext();
        // Everything the page sends to Optimize is collected here. Tag delivers one keyword and
        // Tags delivers a batch, and both append to the same list in call order.
        var optimize = ctx.Services.GetRequiredService<OptimizeDataBindService>();
        var added = new List<string>();
        optimize.Tag += added.Add;
        optimize.Tags += added.AddRange;
        var cut = ctx.Render<Home>();
        await cut.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "pasta" });
        // A failed AI request clears the overlay and says so.
        await WithAiUnreachable(() => cut.Find($"button[title='{Globals.Langu.Term("btn.getKeywordsAI")}']").ClickAsync(Mouse));
        // After the failed request there must be one failed toast, no open modal and no leftover
        // spinner.
        Assert.Equal(1, Toasts(ctx, "alert.failed"));
        Assert.Empty(cut.FindAll("#customModal"));
        Assert.DoesNotContain("spinner", cut.Markup);
        await WithEmail(() => cut.Find($"button[title='{Globals.Langu.Term("btn.getKeywordsAI")}']").ClickAsync(Mouse));
        // The real request opens #customModal with idea items, and at least one of them must
        // contain the typed keyword.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("#customModal .keyword-serach-item")), Wait);
        var ideas = cut.FindAll("#customModal .keyword-serach-item").Select(e => e.TextContent).ToList();
        Assert.Contains(ideas, i => i.Contains("pasta"));

        // Clicking the first idea raises Tag with it, and "add all" then raises Tags with every
        // idea. With ideas [a, b, c] the list becomes [a, a, b, c], which is
        // ideas.Take(1).Concat(ideas).
        await cut.FindAll("#customModal .keyword-serach-item")[0].ClickAsync(Mouse);
        await cut.Find($"#customModal button[title='{Globals.Langu.Term("btn.addAllKeywords")}']").ClickAsync(Mouse);
        Assert.Equal(ideas.Take(1).Concat(ideas), added);

        // A right-click on an idea closes the modal and copies that idea into the keyword box
        // instead of sending it to Optimize.
        await cut.FindAll("#customModal .keyword-serach-item")[1].ContextMenuAsync(Mouse);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#customModal")), Wait);
        Assert.Equal(ideas[1], cut.Find("#type-keyword").GetAttribute("value"));
    }

    [Fact]
    public async Task DiscoverFindsVideosWithStatsShowsTagsAndSortsAfterComingBack()
    {
        using var ctx = TestApp.NewContext();
        // An empty restored list makes the page open at its search form instead of showing earlier
        // results.
        YouTuber.CurrentSearchedList = new List<YouTuber.VideoInfo>();
        var first = ctx.Render<Discover>();
        // The search button is the last .btn-custom on the form. An empty keyword must give
        // exactly one toast.
        await first.FindAll("button.btn-custom").Last().ClickAsync(Mouse);
        Assert.Equal(1, Toasts(ctx, "alert.fieldCantBeEmpty"));

        await first.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "pasta" });
        await first.FindAll("button.btn-custom").Last().ClickAsync(Mouse);
        // The search must render five result cards, each with a title, a thumbnail and counts,
        // while the right panel shows the summary.
        first.WaitForAssertion(() => Assert.Equal(5, first.FindAll(".discover-detail-sec").Count), Wait);
        Assert.Contains("Fresh Pasta From Scratch | Nonna's 3-Ingredient Dough", first.FindAll(".discover-detail-sec h5").Select(e => e.TextContent));
        Assert.Contains("i.ytimg.com/vi/aP3xQ9vLm2K", first.Find(".discover-detail-sec img[alt=Thumbnail]").GetAttribute("src"));
        Assert.Contains("Audience sentiment", first.Find("#discover-right").TextContent);
        // Five of the summary figures in the right sidebar must be neither "0" nor empty.
        Assert.Equal(5, first.FindAll("#discover-right .right-sidebar-list li span").Count(s => s.TextContent != "0" && s.TextContent != ""));

        // The first card's button swaps the right panel to that video's tags and hashtags. Its
        // back button restores the summary.
        await first.FindAll(".discover-detail-sec button.btn-custom")[0].ClickAsync(Mouse);
        first.WaitForAssertion(() => Assert.Contains("homemade pasta", first.Find("#discover-right").TextContent), Wait);
        Assert.Contains("#homemadepasta", first.Find("#discover-right").TextContent);
        await first.Find("#discover-right .btn-back").ClickAsync(Mouse);
        first.WaitForAssertion(() => Assert.Contains("Audience sentiment", first.Find("#discover-right").TextContent), Wait);

        // Coming back to /discover restores the list; sorting works on the restored list.
        var again = ctx.Render<Discover>();
        Assert.Equal(5, again.FindAll(".discover-detail-sec").Count);
        // Sorting by Views and applying the sort must put the pasta video first while keeping all
        // five cards.
        await again.Find("#sort").ChangeAsync(new ChangeEventArgs { Value = "Views" });
        await again.Find($"button[title='{Globals.Langu.Term("discover.sortAndFilterVideo")}']").ClickAsync(Mouse);
        again.WaitForAssertion(() => Assert.Equal("Fresh Pasta From Scratch | Nonna's 3-Ingredient Dough", again.FindAll(".discover-detail-sec h5")[0].TextContent), Wait);
        Assert.Equal(5, again.FindAll(".discover-detail-sec").Count);
    }

    [Fact]
    public void DiscoverCopesWithNoResultsHugeCountsAndKeywordsThatNeedEncoding()
    {
        using var ctx = TestApp.NewContext();
        // Nothing matches: the yt-dlp fallback runs, finds nothing, and the page ends without a spinner.
        var none = ctx.Render<Discover>(p => p.Add(d => d.NoOfVideos, "5").Add(d => d.Keyword, "zzqx" + Guid.NewGuid().ToString("N")));
        // The page must reach its right panel and remove the loading overlay even though no card
        // appears, and it must show exactly one pleaseWait toast while the fallback runs.
        none.WaitForAssertion(() => Assert.Contains("discover-right", none.Markup), Wait);
        none.WaitForAssertion(() => Assert.Empty(none.FindAll(".overlay-loading")), Wait);
        Assert.Empty(none.FindAll(".discover-detail-sec"));
        Assert.Equal(1, Toasts(ctx, "alert.pleaseWait"));

        // 2.7 billion views: averages and ratios beyond int.
        var big = ctx.Render<Discover>(p => p.Add(d => d.NoOfVideos, "5").Add(d => d.Keyword, "minecraft speedrun"));
        big.WaitForAssertion(() => Assert.Equal("Minecraft Speedrun World Record Attempt (Live Reaction)", big.FindAll(".discover-detail-sec h5")[0].TextContent), Wait);
        // The first card must show this ratio text, which is produced from the very large counts
        // the search returns.
        Assert.Contains("148:1", big.Find(".discover-detail-sec").TextContent);

        // A keyword with "#" or "&" reaches the search as typed.
        var hash = ctx.Render<Discover>(p => p.Add(d => d.NoOfVideos, "5").Add(d => d.Keyword, "#couchto5k"));
        hash.WaitForAssertion(() => Assert.Equal("Couch to 5K: Week 1 Running Plan for Beginners", hash.FindAll(".discover-detail-sec h5")[0].TextContent), Wait);
    }

    [Fact]
    public async Task AnalyzeTakesUrlsAndIdsShowsDetailsTagsAndRestores()
    {
        using var ctx = TestApp.NewContext();
        // With no analysed URL kept from an earlier test, the first render shows the input form.
        YouTuber.AnalyzedVideoUrl = null;
        var cut = ctx.Render<Analyze>();
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        cut.WaitForAssertion(() => Assert.Equal(1, Toasts(ctx, "alert.fieldCantBeEmpty")), Wait);
        // A URL that is not a YouTube one passes the empty check but must raise invalidURL.
        await cut.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "https://vimeo.com/12345" });
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        cut.WaitForAssertion(() => Assert.Equal(1, Toasts(ctx, "alert.invalidURL")), Wait);

        // Covers the four accepted input shapes: a watch?v= link, a youtu.be link, a shorts link
        // and a bare video ID.
        foreach (var (input, title) in new[] {
            ("https://www.youtube.com/watch?v=Ix7mQ2bRt5G", "Couch to 5K: Week 1 Running Plan for Beginners"),
            ("https://youtu.be/Vr2tY8uN4mB", "Japan Travel Guide 2025: 14 Days on a Rail Pass"),
            ("https://www.youtube.com/shorts/Oz5wH2cB9xN", "Minecraft Speedrun World Record Attempt (Live Reaction)"),
            ("Gv6-rK2oNp9", "Build Your Own Home Server With a Raspberry Pi 5") })
        {
            var page = ctx.Render<Analyze>();
            // A fresh render may reopen on the previously analysed video. In that case the first
            // button goes back to the input form before the next input is typed.
            if (page.FindAll("#type-keyword").Count == 0)
                await page.FindAll("button.btn-custom")[0].ClickAsync(Mouse);
            page.WaitForElement("#type-keyword", Wait);
            await page.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = input });
            await page.Find("button.btn-custom").ClickAsync(Mouse);
            page.WaitForAssertion(() => Assert.Contains(title, page.Find(".discover-detail-sec h5").TextContent), Wait);
        }
        // The last analysed video is restored on render. Opening its keywords shows its tags and
        // hashtags, and the analysis also added it to the last-five-videos history.
        var last = ctx.Render<Analyze>();
        Assert.Contains("Raspberry Pi 5", last.Find(".discover-detail-sec h5").TextContent);
        await last.Find($"button[title='{Globals.Langu.Term("context.viewKeywords")}']").ClickAsync(Mouse);
        last.WaitForAssertion(() => Assert.Contains("home server", last.Markup), Wait);
        Assert.Contains("#raspberrypi", last.Markup);
        Assert.Contains(Db.LastVideoMgr.GetLastFiveVideos(), v => v.VideoTitle == "Build Your Own Home Server With a Raspberry Pi 5");

        // A video with a single tag and a single hashtag shows them.
        YouTuber.AnalyzedKeywords = new List<string> { "only-tag" };
        // The static lists are set before rendering, and the page shows them once viewKeywords is
        // opened.
        YouTuber.AnalyzedHashtags = new List<string> { "#onlyhashtag" };
        var single = ctx.Render<Analyze>();
        await single.Find($"button[title='{Globals.Langu.Term("context.viewKeywords")}']").ClickAsync(Mouse);
        single.WaitForAssertion(() => Assert.Contains("#onlyhashtag", single.Markup), Wait);
        Assert.Contains("only-tag", single.Markup);
    }

    [Fact]
    public async Task TagFinderSuggestsAndCollectsVideoTagsPerSearchAndRestoresOnce()
    {
        using var ctx = TestApp.NewContext();
        // Empty static lists, so the page has nothing to restore and starts at the form.
        YouTuber.FoundTags = new List<string>();
        YouTuber.FoundVdoTags = new List<string>();
        var empty = ctx.Render<TagFinder>();
        await empty.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal(1, Toasts(ctx, "alert.fieldCantBeEmpty"));
        // The video-count choices offered, in this order.
        Assert.Equal(new[] { "5", "10", "15", "20", "30", "40", "50" }, empty.FindAll("#no-video option").Select(o => o.GetAttribute("value")));

        // Returns the full text of the .bottom-content-sec whose h5 equals the translated heading.
        // First throws if that section is missing.
        string Section(IRenderedComponent<TagFinder> c, string heading) =>
            c.FindAll(".bottom-content-sec").First(s => s.QuerySelector("h5")!.TextContent == Globals.Langu.Term(heading)).TextContent;
        // Passing Tag as a parameter starts the search on render.
        var page = ctx.Render<TagFinder>(p => p.Add(t => t.Tag, "pasta"));
        page.WaitForAssertion(() => Assert.Contains("pasta dough", Section(page, "tag.suggestedTag")), Wait);
        Assert.Contains("homemade pasta", Section(page, "tag.tagsUsedinVideos"));
        // Google's suggestions keep their digits.
        Assert.Contains("couch to 5k", await new YouTuber().GetSuggestedGoogle("couch to"));

        // A second search must replace the video tags, so a tag from the first search disappears.
        await page.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "japan travel" });
        await page.Find("button.btn-custom").ClickAsync(Mouse);
        page.WaitForAssertion(() => Assert.Contains("jr pass", Section(page, "tag.tagsUsedinVideos")), Wait);
        Assert.DoesNotContain("homemade pasta", Section(page, "tag.tagsUsedinVideos"));

        // Coming back restores the last search once; a search there shows only its own tags, once.
        int found = page.FindAll("[id^='vdotagsmenu-']").Count;
        var again = ctx.Render<TagFinder>();
        Assert.Equal(found, again.FindAll("[id^='vdotagsmenu-']").Count);
        await again.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "minecraft speedrun" });
        await again.Find("button.btn-custom").ClickAsync(Mouse);
        again.WaitForAssertion(() => Assert.Contains("world record", Section(again, "tag.tagsUsedinVideos")), Wait);
        Assert.DoesNotContain("jr pass", Section(again, "tag.tagsUsedinVideos"));
        // Menu IDs are built from the tag text, so exactly one element with this ID means the tag
        // was not listed twice.
        Assert.Single(again.FindAll("[id='vdotagsmenu-world record']"));

        // The failed AI call leaves one failed toast and no spinner. With an address set, the same
        // image fills the AI tags section.
        await WithAiUnreachable(() => again.Find("img.curser-pointer").ClickAsync(Mouse));
        Assert.Equal(1, Toasts(ctx, "alert.failed"));
        Assert.DoesNotContain("spinner", again.Markup);
        await WithEmail(() => again.Find("img.curser-pointer").ClickAsync(Mouse));
        again.WaitForAssertion(() => Assert.Contains("speedrun", Section(again, "tag.aiTags")), Wait);
        // Clear removes every video tag menu but keeps the last searched term in the keyword
        // search list.
        await again.Find("button.btn-custom-clear").ClickAsync(Mouse);
        again.WaitForAssertion(() => Assert.Empty(again.FindAll("[id^='vdotagsmenu-']")), Wait);
        Assert.Contains("minecraft speedrun", again.Find(".keyword-serach-sec").TextContent);
    }

    [Fact]
    public async Task HashtagFinderSuggestsAndCollectsVideoHashtagsPerSearch()
    {
        using var ctx = TestApp.NewContext();
        // Empty static lists make the page start at its form, the same as in the tag finder.
        YouTuber.FoundHashtag = new List<string>();
        YouTuber.FoundVdoHashtag = new List<string>();
        var empty = ctx.Render<HashtagFinder>();
        await empty.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal(1, Toasts(ctx, "alert.fieldCantBeEmpty"));
        Assert.Equal(new[] { "5", "10", "15", "20", "30", "40", "50" }, empty.FindAll("#no-video option").Select(o => o.GetAttribute("value")));

        string Section(IRenderedComponent<HashtagFinder> c, string heading) =>
            c.FindAll(".bottom-content-sec").First(s => s.QuerySelector("h5")!.TextContent == Globals.Langu.Term(heading)).TextContent;
        // The Hashtag parameter starts a search for "pasta" on render.
        var page = ctx.Render<HashtagFinder>(p => p.Add(t => t.Hashtag, "pasta"));
        page.WaitForAssertion(() => Assert.Contains("#homemadepasta", Section(page, "hashtag.suggestedHashtags")), Wait);
        Assert.Contains("#italiancooking", Section(page, "hashtag.hashtagsUsedinVideos"));

        // A "#"-prefixed term is searched, and its results must replace the earlier video
        // hashtags.
        await page.Find("#type-keyword").ChangeAsync(new ChangeEventArgs { Value = "#minecraft" });
        await page.Find("button.btn-custom").ClickAsync(Mouse);
        page.WaitForAssertion(() => Assert.Contains("#speedrun", Section(page, "hashtag.hashtagsUsedinVideos")), Wait);
        Assert.DoesNotContain("#italiancooking", Section(page, "hashtag.hashtagsUsedinVideos"));
        int found = page.FindAll("[id^='vdohashtagsmenu-']").Count;
        // A new render restores the same number of hashtag menus as the page that ran the search.
        Assert.Equal(found, ctx.Render<HashtagFinder>().FindAll("[id^='vdohashtagsmenu-']").Count);

        // With an address set, the AI image fills the AI hashtags section. Clear then empties the
        // video hashtag menus and keeps the term in the search list.
        await WithEmail(() => page.Find("img.curser-pointer").ClickAsync(Mouse));
        page.WaitForAssertion(() => Assert.Contains("#gaming", Section(page, "hashtag.aiHashtag")), Wait);
        await page.Find("button.btn-custom-clear").ClickAsync(Mouse);
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("[id^='vdohashtagsmenu-']")), Wait);
        Assert.Contains("#minecraft", page.Find(".keyword-serach-sec").TextContent);
    }

    [Fact]
    public async Task GenerateWritesFourBoxesForATopicAndThumbnailShowsItsImage()
    {
        using var ctx = TestApp.NewContext();
        // Clearing the static description and topic keeps text from earlier runs out of the
        // textarea.
        AIBrain.Description = string.Empty;
        AIBrain.TopicToGenerate = string.Empty;
        var cut = ctx.Render<Generate>();
        // Even with an address, generating from an empty textarea must raise emptyField and
        // nothing else.
        await WithEmail(() => cut.Find("button.btn-custom").ClickAsync(Mouse));
        Assert.Equal(1, Toasts(ctx, "alert.emptyField"));
        await cut.Find("textarea").ChangeAsync(new ChangeEventArgs { Value = "street food in bangkok" });
        // With a topic typed but no address, the request must end in a failed toast.
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal(1, Toasts(ctx, "alert.failed"));
        await WithEmail(() => cut.Find("button.btn-custom").ClickAsync(Mouse));
        // A successful run renders four non-blank boxes. Their text is read from the value
        // attribute or, failing that, from the element's content, and one box must carry the
        // #streetfood hashtag.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("textarea.text-sec").Count), Wait);
        var boxes = cut.FindAll("textarea.text-sec").Select(t => t.GetAttribute("value") ?? t.TextContent).ToList();
        Assert.All(boxes, b => Assert.False(string.IsNullOrWhiteSpace(b)));
        Assert.Contains(boxes, b => b.Contains("#streetfood"));
        // The first copy button sends the generated title to copyToClipboard.
        await cut.FindAll("button.btn-copy")[0].ClickAsync(Mouse);
        Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "copyToClipboard" && Equals(i.Arguments[0], AIBrain.Title));
        // Clicking the main button again must leave the textarea holding the topic typed earlier.
        await cut.Find("button.btn-custom").ClickAsync(Mouse);
        cut.WaitForAssertion(() => Assert.Equal("street food in bangkok", cut.Find("textarea").GetAttribute("value")), Wait);

        var thumb = ctx.Render<Thumbnail>();
        // The count is taken first so that the empty prompt can be shown to add no image and the
        // filled prompt to add at least one.
        int images = thumb.FindAll("img").Count;
        await thumb.Find("button.btn-custom").ClickAsync(Mouse);
        Assert.Equal(images, thumb.FindAll("img").Count);
        await thumb.Find("textarea").ChangeAsync(new ChangeEventArgs { Value = "a bowl of pasta" });
        await thumb.Find("button.btn-custom").ClickAsync(Mouse);
        thumb.WaitForAssertion(() => Assert.True(thumb.FindAll("img").Count > images), Wait);
    }

    [Fact]
    public void RepeatedSearchesMoveTheirHistoryDateToToday()
    {
        string name = "again-" + Guid.NewGuid().ToString("N");
        // An old AddedOn value is written straight into the rows so that the later Adds have a
        // date to move.
        string old = "2000-01-01";
        Db.LastKeywordsMgr.Add(new LastKeywordsModel.LastKeyword { Keyword = name });
        Db.LastTagMgr.Add(new LastTagModel.LastTag { Tag = name });
        Db.LastHashtagMgr.Add(new LastHashtagModel.LastHashtag { Hashtag = name });
        Db.LastVideoMgr.Add(new LastVideoModel.LastVideo { VideoURL = name, VideoTitle = "old" });
        // One parameterised UPDATE per table, sent through the keyword manager's connection, which
        // reaches all four tables. The table and column names are fixed strings from this array,
        // and the values are passed as ? parameters.
        foreach (var (table, column) in new[] { ("lastkeyword", "keyword"), ("lasttag", "tag"), ("lasthashtag", "hashtag"), ("lastvideo", "videourl") })
            Db.LastKeywordsMgr.DbConn.Execute($"UPDATE {table} SET AddedOn = ? WHERE {column} = ?", old, name);

        // Adding each value again must return 1 for each of the four managers.
        Assert.Equal(1, Db.LastKeywordsMgr.Add(new LastKeywordsModel.LastKeyword { Keyword = name }));
        Assert.Equal(1, Db.LastTagMgr.Add(new LastTagModel.LastTag { Tag = name }));
        Assert.Equal(1, Db.LastHashtagMgr.Add(new LastHashtagModel.LastHashtag { Hashtag = name }));
        Assert.Equal(1, Db.LastVideoMgr.Add(new LastVideoModel.LastVideo { VideoURL = name, VideoTitle = "new" }));

        var today = DateTime.Now;
        // Single, looked up by today's date, shows that the row moved to today instead of gaining
        // a second row.
        Assert.Single(Db.LastKeywordsMgr.GetKeyword(today), k => k.Keyword == name);
        Assert.Single(Db.LastTagMgr.GetTag(today), t => t.Tag == name);
        Assert.Single(Db.LastHashtagMgr.GetHashtag(today), h => h.Hashtag == name);
        // Videos are checked with raw SQL using the yyyy-MM-dd form of today's date. The title
        // must be the new one, so the repeated Add also replaces the title.
        Assert.Single(Db.LastVideoMgr.DbConn.Query<LastVideoModel.LastVideo>("SELECT * FROM lastvideo WHERE videourl = ? AND AddedOn = ?", name, today.ToString("yyyy-MM-dd")), v => v.VideoTitle == "new");
    }

    [Fact]
    public async Task FreeEditionCountPickedInDiscoverAndTheFindersSnapsBackToFive()
    {
        // Free edition for this test only. The finally block restores the paid code that the
        // constructor sets.
        Globals.ProdCode = Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower();
        // No earlier results to restore, so each page shows its search form.
        YouTuber.CurrentSearchedList = new List<YouTuber.VideoInfo>();
        YouTuber.FoundTags = new List<string>();
        YouTuber.FoundVdoTags = new List<string>();
        YouTuber.FoundHashtag = new List<string>();
        YouTuber.FoundVdoHashtag = new List<string>();
        try
        {
            using var ctx = TestApp.NewContext();
            // Renders page T, sends input and then change for "10" on #no-video, and returns the
            // value the select shows afterwards.
            async Task<string> PickTen<T>() where T : IComponent
            {
                var cut = ctx.Render<T>();
                // A browser raises input, then change, for one pick.
                await cut.Find("#no-video").InputAsync(new ChangeEventArgs { Value = "10" });
                await cut.Find("#no-video").ChangeAsync(new ChangeEventArgs { Value = "10" });
                return cut.Find("#no-video").GetAttribute("value")!;
            }
            // On all three pages the pick must fall back to "5", and the shared app state must
            // have raised the upgrade popup.
            Assert.Equal(new[] { "5", "5", "5" }, new[] { await PickTen<Discover>(), await PickTen<TagFinder>(), await PickTen<HashtagFinder>() });
            Assert.True(ctx.Services.GetRequiredService<AppStateService>().IsUpgradedPopup);
        }
        finally
        {
            Globals.ProdCode = Globals.SOFTWARE_VARIANT.TRJ6PRO.ToString().ToLower();
        }
    }
}
