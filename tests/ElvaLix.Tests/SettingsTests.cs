/*
 * Drives the settings, language, licence, update, sidebar and layout screens, together with the
 * platform services they call: the launcher, connectivity, the application handler and the window
 * list. xUnit builds a new instance of this class for every test, so each test gets its own bUnit
 * context, and Dispose resets the edition, the language and the application handler afterwards.
 * Platform singletons are replaced through SetPlatform and restored in finally blocks. Account
 * tests run the OAuth and password flows through the Settings page and then check the rows in the
 * channel table of DBManager.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Bunit;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using ElvaLix.Views.Components;
using ElvaLix.Views.Pages;
using ElvaLix.Views.Shared;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using VelrevanModels;
using Xunit;
using static VelrevanModels.ChannelPageModel;

namespace ElvaLix.Tests;

// These tests change what the whole process shares (preferences, the edition, the language, the
// platform's launcher, connectivity and application handler), so they run alone and put it back.
[CollectionDefinition(nameof(SettingsTests), DisableParallelization = true)]
public class SettingsTestsCollection { }

[Collection(nameof(SettingsTests))]
public class SettingsTests : IDisposable
{
    /// <summary>
    /// A new context per test, because xUnit creates one instance of the class per test and calls
    /// Dispose after each.
    /// </summary>
    readonly BunitContext ctx = TestApp.NewContext();
    readonly DBManager db = TestApp.Services.GetRequiredService<DBManager>();
    /// <summary>
    /// Taken from this context's services, so it is the same state object that pages rendered in
    /// ctx read and write.
    /// </summary>
    readonly AppStateService state;
    /// <summary>
    /// Cast to the concrete Application so tests can set Handler and inspect Windows.
    /// </summary>
    readonly Application app = (Application)TestApp.Services.GetRequiredService<IApplication>();

    public SettingsTests()
    {
        state = ctx.Services.GetRequiredService<AppStateService>();
    }

    public void Dispose()
    {
        ctx.Dispose();
        // The edition, the language and the handler are put back for the next test, including
        // anything the language and licence tests changed.
        Globals.ProdCode = string.Empty;
        Globals.AppLanguage = "en";
        Globals.Langu = new Langu.Langu("en");
        app.Handler = null;
    }

    /// <summary>
    /// Unlike the count in the research tests, this matches the translated text in any argument
    /// position and only asks whether such a call exists.
    /// </summary>
    bool Toasted(string key) =>
        ctx.JSInterop.Invocations.Any(i => i.Identifier == "addToast" && i.Arguments.Contains(Globals.Langu.Term(key)));

    /// <summary>
    /// Calls a static method by name, public or not, with the implementation as its only argument.
    /// It is used for Launcher.SetDefault and Connectivity.SetCurrent, and a missing method makes
    /// the ! throw.
    /// </summary>
    static void SetPlatform(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, new[] { implementation });

    /// <summary>
    /// Records the last URI opened. TryOpenAsync records as well, while file requests are accepted
    /// and ignored.
    /// </summary>
    class CapturingLauncher : ILauncher
    {
        public Uri Opened;
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { Opened = uri; return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(true);
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    /// <summary>
    /// Always reports no network access. Change raises ConnectivityChanged by hand, with that
    /// state, to whoever has subscribed.
    /// </summary>
    class Offline : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Array.Empty<ConnectionProfile>();
        public NetworkAccess NetworkAccess => NetworkAccess.None;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        public void Change() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }

    /// <summary>
    /// Records only the command names passed to Invoke. Every other handler member does nothing or
    /// returns null.
    /// </summary>
    class RecordingHandler : IElementHandler
    {
        public List<string> Commands = new();
        public object PlatformView => null;
        public IElement VirtualView { get; private set; }
        public IMauiContext MauiContext => null;
        public void SetMauiContext(IMauiContext mauiContext) { }
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object args) => Commands.Add(command);
        public void DisconnectHandler() { }
    }

    [Fact]
    public void PreferencesAreSavedToThePreferencesFileAndShownAgain()
    {
        // Every key that must appear in preferences.json after saving.
        string[] keys = { "Lang", "Region", "UseProxies", "ProxyAddress", "IsDefaultSettings", "UserApiKey", "UserClientId", "UserClientSecret", "LanguageAI" };
        // The globals are snapshotted as a tuple and restored through tuple deconstruction in
        // finally, so the saved values do not leak into other tests.
        var before = (Globals.Lang, Globals.Region, Globals.UseProxies, Globals.ProxyAddress, Globals.IsDefaultSettings, Globals.UserApiKey, Globals.UserClientId, Globals.UserClientSecret, Globals.LanguageAI);
        try
        {
            var page = ctx.Render<Settings>();
            page.Find("#set-lang").Change("fr");
            page.Find("#set-region").Change("ca");
            page.Find("#set-useproxies").Change(true);
            // The proxies are typed with "\n" line breaks, and the saved text is expected to use
            // "\r\n".
            page.Find("#set-proxies").Change("10.1.1.1:8080\n10.1.1.2:3128(bob|pw)");
            page.Find("#set-default").Change(false);
            page.Find("#set-apikey").Change("my-key");
            page.Find("#set-clientid").Change("my-client");
            page.Find("#set-clientsecret").Change("my-secret");
            page.Find("#set-langai").Change("German");
            page.Find("#save-settings").Click();
            Assert.True(Toasted("settings.saved"));

            // The preferences file sits where the README says, under the user's local data folder.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly()!.GetName().Name!, "preferences.json");
            // The path is passed as the failure message so a wrong location shows where the file
            // was looked for.
            Assert.True(File.Exists(file), file);
            var saved = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            Assert.All(keys, k => Assert.True(saved.ContainsKey(k), k));
            // YouTuber splits the proxy list on "\r\n" and makes its proxy from it.
            Assert.Equal("10.1.1.1:8080\r\n10.1.1.2:3128(bob|pw)", (string)saved["ProxyAddress"]!);
            // Built from the globals as saved, and the list must have exactly one entry.
            Assert.Single(new YouTuber(Globals.UseProxies, Globals.ProxyAddress, Globals.Lang, Globals.Region).ProxyServersList);

            // A fresh render must read the saved values back into the inputs and checkboxes.
            var again = ctx.Render<Settings>();
            Assert.Equal("fr", again.Find("#set-lang").GetAttribute("value"));
            Assert.Equal("ca", again.Find("#set-region").GetAttribute("value"));
            Assert.True(again.Find("#set-useproxies").HasAttribute("checked"));
            Assert.False(again.Find("#set-default").HasAttribute("checked"));
            Assert.Equal("my-client", again.Find("#set-clientid").GetAttribute("value"));
            Assert.Equal("German", again.Find("#set-langai").GetAttribute("value"));
        }
        finally
        {
            (Globals.Lang, Globals.Region, Globals.UseProxies, Globals.ProxyAddress, Globals.IsDefaultSettings, Globals.UserApiKey, Globals.UserClientId, Globals.UserClientSecret, Globals.LanguageAI) = before;
        }
    }

    [Fact]
    public async Task YouTubeConnectExchangesThePastedCodeAndKeepsTheRefreshTokenForUploads()
    {
        // The capturing launcher replaces the platform default so that the sign-in URL can be
        // read. The finally block installs a PrintLauncher again.
        var launcher = new CapturingLauncher();
        SetPlatform(typeof(Launcher), "SetDefault", launcher);
        try
        {
            var page = ctx.Render<Settings>();
            page.Find("#youtube-signin").Click();
            page.WaitForAssertion(() => Assert.NotNull(launcher.Opened));
            // The opened URL must start with the OAuth address and ask for an S256 code challenge.
            Assert.StartsWith(YouTuber.OAUTH_URL, launcher.Opened.ToString());
            Assert.Contains("code_challenge_method=S256", launcher.Opened.Query);

            // The user signs in in the browser and copies the code the consent page shows.
            string consent = await Globals.Client.GetStringAsync(launcher.Opened);
            // The code is the content of the textarea with id "code". The account title is the
            // bold name after "Signed in as", HTML-decoded.
            string code = Regex.Match(consent, @"<textarea id=""code""[^>]*>([^<]+)<").Groups[1].Value;
            string title = System.Net.WebUtility.HtmlDecode(Regex.Match(consent, @"Signed in as <b>([^<]+)</b>").Groups[1].Value);
            // Accounts left with the same title are deleted so that the Single below counts only
            // this connection.
            foreach (var old in db.ChannelPageMgr.GetChannel().Where(a => a.Title == title))
                db.ChannelPageMgr.Delete(old.ID);

            page.Find("#youtube-code").Change(code);
            page.Find("#youtube-connect").Click();
            page.WaitForAssertion(() => Assert.Contains(title, page.Find("#settings-accounts table").TextContent), TimeSpan.FromSeconds(10));
            // The stored account must be a YouTube one, with a channel ID starting "UC" and the
            // app's OAuth client ID.
            var account = db.ChannelPageMgr.GetChannel().Single(a => a.Title == title);
            Assert.Equal(AccountType.YouTube, account.AccountType);
            Assert.StartsWith("UC", account.ChannelId);
            Assert.Equal(YouTuber.OAUTH_CLIENT_ID, account.AppId);

            // UploadVideo refreshes with SuccessCode under the client named by AppId.
            var refreshed = await Globals.Client.PostAsync(YouTuber.OAUTH_SHORT_TOKEN, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "client_id", account.AppId }, { "client_secret", YouTuber.OAUTH_CLIENT_SECRET },
                { "refresh_token", account.SuccessCode }, { "grant_type", "refresh_token" },
            }));
            // A successful status shows that the stored refresh token is accepted for that client.
            Assert.True(refreshed.IsSuccessStatusCode);

            // A code that was already used is refused and nothing more is stored.
            page.Find("#youtube-signin").Click();
            page.Find("#youtube-code").Change(code);
            page.Find("#youtube-connect").Click();
            page.WaitForAssertion(() => Assert.True(Toasted("settings.codeNotAccepted")), TimeSpan.FromSeconds(10));
            Assert.Single(db.ChannelPageMgr.GetChannel(), a => a.Title == title);
        }
        finally
        {
            SetPlatform(typeof(Launcher), "SetDefault", new PrintLauncher());
        }
    }

    [Fact]
    public void VimeoConnectOpensOAuthWindowWhichStoresTheAccount()
    {
        // The application handler the host installs at launch opens and closes the windows.
        app.Handler = new ApplicationHandler(new MauiContext(TestApp.Services));
        // A unique app ID is used so the account can be found among rows left by earlier runs.
        string appId = "vimeo-" + Guid.NewGuid().ToString("N");
        var page = ctx.Render<Settings>();
        page.Find("#vimeo-appid").Change(appId);
        page.Find("#vimeo-secret").Change("secret");
        page.Find("#vimeo-redirect").Change("https://localhost/vimeo-callback");
        page.Find("#vimeo-connect").Click();

        // The OAuth window completes the exchange and saves the account. Its success code must be
        // non-empty, its channel ID must appear in the table, and no OAuthWindow may remain open.
        page.WaitForAssertion(() => Assert.Contains(db.ChannelPageMgr.GetChannel(), a => a.AppId == appId), TimeSpan.FromSeconds(10));
        var account = db.ChannelPageMgr.GetChannel().Single(a => a.AppId == appId);
        Assert.Equal(AccountType.Vimeo, account.AccountType);
        Assert.False(string.IsNullOrEmpty(account.SuccessCode));
        page.WaitForAssertion(() => Assert.Contains(account.ChannelId, page.Find("#settings-accounts table").TextContent));
        Assert.DoesNotContain(app.Windows, w => w.Page is OAuthWindow);

        // A code the token endpoint refuses: the redirect is not loaded and no account is added.
        var refused = new OAuthWindow(appId, "secret", "https://localhost/vimeo-callback", db.ChannelPageMgr, state, new OptimizeDataBindService());
        var redirect = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://localhost/vimeo-callback?code=refused&state=x");
        ((IWebViewController)refused.FindByName<WebView>("oauthWindow")).SendNavigating(redirect);
        Assert.True(redirect.Cancel);
        Thread.Sleep(2000);
        Assert.Single(db.ChannelPageMgr.GetChannel(), a => a.AppId == appId);
    }

    [Fact]
    public async Task DailyMotionConnectStoresUserIdAndRefreshTokenAndDeleteRemovesTheAccount()
    {
        var page = ctx.Render<Settings>();
        page.Find("#dm-clientid").Change("dm-client");
        page.Find("#dm-connect").Click();
        // Only the client ID is filled, so connecting must ask for every field.
        Assert.True(Toasted("settings.fillAllFields"));

        // A unique user name of "dm" plus eight hex characters.
        string user = "dm" + Guid.NewGuid().ToString("N")[..8];
        page.Find("#dm-secret").Change("dm-secret");
        page.Find("#dm-user").Change(user);
        page.Find("#dm-password").Change("pw");
        page.Find("#dm-connect").Click();
        page.WaitForAssertion(() => Assert.Contains(user, page.Find("#settings-accounts table").TextContent), TimeSpan.FromSeconds(10));

        var account = db.ChannelPageMgr.GetChannel().Single(a => a.Title == user);
        Assert.Equal(AccountType.DailyMotion, account.AccountType);
        // The upload refreshes with Refresh_Token and posts to user/<ChannelId>/videos.
        var dm = new DailyMotion(account.AppId, account.AppSecret, account.Refresh_Token);
        // The stored app ID, secret and refresh token must still produce a new token. The channel
        // ID must be "x" followed by lower-case letters and digits.
        Assert.False(string.IsNullOrEmpty(await dm.GetRefreshToken()));
        Assert.Matches("^x[0-9a-z]+$", account.ChannelId);

        // The delete button in the user's row removes the account from the database and from the
        // rendered accounts table.
        page.FindAll("tr.account-row").Single(r => r.TextContent.Contains(user)).QuerySelector(".delete-account")!.Click();
        Assert.DoesNotContain(db.ChannelPageMgr.GetChannel(), a => a.Title == user);
        Assert.DoesNotContain(user, page.Find("#settings-accounts").TextContent);
    }

    [Fact]
    public void ChosenLanguageIsSavedAndTheLayoutStartsInIt()
    {
        var page = ctx.Render<Language>();
        // Picking French and saving sets AppLanguage to "fr" and shows the restart notice.
        page.FindAll("div.form-control").Single(d => d.TextContent == "French").Click();
        page.FindAll("button").Single(b => b.TextContent == Globals.Langu.Term("btn.save")).Click();
        Assert.Equal("fr", Globals.AppLanguage);
        Assert.Contains(Globals.Langu.Term("modal.restartRequired"), page.Markup);

        // After the restart the layout loads the saved language before it draws anything.
        var layout = ctx.Render<MainLayout>();
        Assert.Equal("fr", Globals.Langu.CurLang);
        Assert.Contains(new Langu.Langu("fr").Term("sidebar.settings"), layout.Find("#side-menu").TextContent);
    }

    [Fact]
    public void LicenceScreensCheckTheirFieldsAndTheRefusedKeysShowTheLicenceProblem()
    {
        var layout = ctx.Render<MainLayout>();
        // The layout starts on the licence screen, which offers a free licence key.
        layout.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.getYourFreeLicenceKey"), layout.Markup));
        // Uses the last button with the translated label, because more than one button can carry
        // the same text.
        AngleSharp.Dom.IElement Button(string key) => layout.FindAll("button").Last(b => b.TextContent == Globals.Langu.Term(key));

        // Activating with no key raises a toast. With a key filled in, a second form appears, and
        // submitting it empty marks two fields as required.
        Button("main.activateLicense").Click();
        Assert.True(Toasted("alert.pleaseEnterTheValidLicenseKey"));
        layout.Find($"input[placeholder='{Globals.Langu.Term("main.enterYourLicenseKey")}']").Change("ABCD-1234-EFGH-5678");
        Button("main.activateLicense").Click();
        Button("main.activate").Click();
        Assert.Equal(2, Regex.Matches(layout.Markup, Regex.Escape(Globals.Langu.Term("main.thisFieldIsRequired"))).Count);
        // A name with an address that has no domain ending must be rejected as an invalid e-mail.
        layout.Find("#txt-licence").Change("Ann");
        layout.Find("#newPw").Change("ann@example");
        Button("main.activate").Click();
        Assert.Contains(Globals.Langu.Term("main.pleaseEnterValidEmail"), layout.Markup);

        layout.Find("#newPw").Change("ann@example.com");
        Button("main.activate").Click();
        // A well-formed form still ends in activationError, because the key is refused.
        layout.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.activationError"), layout.Markup), TimeSpan.FromSeconds(10));

        // The free-key path fails the same way, and the edition must stay empty.
        var free = ctx.Render<MainLayout>();
        free.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.getYourFreeLicenceKey"), free.Markup));
        free.FindAll("button").Last(b => b.TextContent == Globals.Langu.Term("main.getYourFreeLicenceKey")).Click();
        free.Find("#txt-licence").Change("Ann");
        free.Find("#newPw").Change("ann@example.com");
        free.FindAll("button").Last(b => b.TextContent == Globals.Langu.Term("main.activate")).Click();
        free.WaitForAssertion(() => Assert.Contains(Globals.Langu.Term("main.activationError"), free.Markup), TimeSpan.FromSeconds(10));
        Assert.Equal(string.Empty, Globals.ProdCode);
    }

    [Fact]
    public async Task UpdateIsDownloadedAndItsInstallerStartedEveryTime()
    {
        _ = app;
        // The log of the started installer is deleted first, so after round n it must have exactly
        // n lines.
        string folder = Globals.GetAppDownloadPath();
        string log = Path.Combine(folder, "PeldaRa-installer.log");
        File.Delete(log);
        for (int round = 1; round <= 2; round++)
        {
            // Each round builds a new Updater that must see version 6.4 as a download, clear
            // earlier files, download the archive, and report it ready at 100 percent.
            var updater = new Updater(Globals.APP_CAST_URL);
            Assert.Equal("download", updater.IsUpdateAvailable());
            Assert.Equal("6.4", updater.NewVersion);
            updater.DeleteDownloadedFiles();
            await updater.DownloadUpdate(Path.Combine(folder, "peldara.zip"));
            Assert.True(updater.ReadyToInstall);
            Assert.Equal(100, Updater.ProgressPercent);

            // Installing starts the installer, which adds one log line, and the downloaded archive
            // must be gone afterwards.
            updater.InstallUpdate();
            await WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length == round);
            Assert.False(File.Exists(Path.Combine(folder, "peldara.zip")));
        }
    }

    static async Task WaitFor(Func<bool> condition)
    {
        // Polls up to 50 times at 100 ms, about five seconds, then asserts once more so that a
        // timeout fails the test.
        for (int i = 0; i < 50 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task FreeEditionGetsOneUseAFeatureADayThenTheUpgradePopup()
    {
        string feature = "Feature" + Guid.NewGuid().ToString("N");
        // Each feature name gets one use: the second call for the same name is refused, while a
        // new name is allowed again.
        Assert.True(await Globals.IsFeatureAllowed(feature));
        Assert.False(await Globals.IsFeatureAllowed(feature));
        Assert.True(await Globals.IsFeatureAllowed(feature + "b"));

        // The free edition is set here, and Dispose resets ProdCode afterwards.
        Globals.ProdCode = "trjfree";
        var layout = ctx.Render<MainLayout>();
        var analyze = ctx.Render<Analyze>();
        // The page reopens on a video analysed earlier in this process, if any.
        analyze.FindAll("button").Where(b => b.TextContent == Globals.Langu.Term("analyze.analyzeAnotherVideo")).FirstOrDefault()?.Click();
        string upgrade = Globals.Langu.Term("main.unlockPeldaRaFeatures");
        var go = () => analyze.FindAll("button").First(b => b.TextContent == Globals.Langu.Term("btn.go")).Click();
        go();
        // The first Go may spend the day's one allowed run. If the popup has not appeared, a
        // second Go must bring it up.
        await Task.Delay(500);
        if (!state.IsUpgradedPopup)
            go();
        layout.WaitForAssertion(() => Assert.Contains(upgrade, layout.Markup));
        // The variant button closes the popup and clears the flag in the shared state.
        layout.Find("#varient-btn").Click();
        Assert.False(state.IsUpgradedPopup);
        Assert.DoesNotContain(upgrade, layout.Markup);
    }

    [Fact]
    public void WithoutConnectionActionsShowTheConnectionPopupAndOkClosesIt()
    {
        var layout = ctx.Render<MainLayout>();
        string lost = Globals.Langu.Term("main.connectionErrorMsg");
        Assert.DoesNotContain(lost, layout.Markup);
        // Globals and the pages share one service, and it passes on the platform's changes.
        Assert.Same(TestApp.Services.GetRequiredService<InternetConnectivityService>(), Globals._internetConnectivityService);
        var offline = new Offline();
        SetPlatform(typeof(Connectivity), "SetCurrent", offline);
        try
        {
            // A new service created while Offline is current must pass the platform's change on
            // with NetworkAccess.None.
            var watcher = new InternetConnectivityService();
            ConnectivityChangedEventArgs heard = null;
            watcher.ConnectivityChanged += (_, e) => heard = e;
            offline.Change();
            Assert.Equal(NetworkAccess.None, heard?.NetworkAccess);
            // Starting YouTube sign-in while offline must make the layout show the connection-lost
            // message.
            var settings = ctx.Render<Settings>();
            settings.Find("#youtube-signin").Click();
            layout.WaitForAssertion(() => Assert.Contains(lost, layout.Markup));
        }
        finally
        {
            // The platform's real connectivity is restored before OK is clicked.
            SetPlatform(typeof(Connectivity), "SetCurrent", new InterfaceConnectivity());
        }
        // OK hides the message and leaves the state marked as connected again.
        layout.FindAll("button").Single(b => b.TextContent == Globals.Langu.Term("main.ok")).Click();
        Assert.DoesNotContain(lost, layout.Markup);
        Assert.True(state.IsInternetConnected);
    }

    [Fact]
    public void HelpAndPrivacyPagesOpenAndExitQuitsTheApplication()
    {
        // Each page must render its translated heading.
        Assert.Contains(Globals.Langu.Term("help.helpHeading"), ctx.Render<Help>().Markup);
        Assert.Contains(Globals.Langu.Term("privacy.privacyHeading"), ctx.Render<PrivacyPolicy>().Markup);

        var handler = new RecordingHandler();
        // The recording handler takes the place of the application's handler, so Exit in the
        // sidebar can be seen to invoke "Terminate".
        app.Handler = handler;
        var sidebar = ctx.Render<Sidebar>();
        sidebar.FindAll("li").Single(li => li.TextContent.Trim() == Globals.Langu.Term("sidebar.exit")).Click();
        Assert.Contains("Terminate", handler.Commands);
    }
}
