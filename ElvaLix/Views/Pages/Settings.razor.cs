/*
 * Lets the user edit the app-wide Globals preferences and connect or remove YouTube, Vimeo and
 * DailyMotion accounts kept in Db.ChannelPageMgr. Preferences are copied into local fields on init
 * and written back only by SaveSettings. YouTube sign-in takes two calls in order:
 * OpenYouTubeSignIn makes a PKCE verifier and opens the consent URL, then ConnectYouTube trades
 * the pasted code for a token with that same verifier. The YouTube and DailyMotion paths end in
 * SaveAccount, which refuses a known channel id, stamps the date, saves, reloads ChannelList and
 * notifies OptimizeDataBindService; Vimeo accounts arrive through AppStateService.OnChange
 * instead.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using ElvaLix.API;
using ElvaLix.Services;
using VelrevanModels;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using static VelrevanModels.ChannelPageModel;

namespace ElvaLix.Views.Pages
{
    [Route("/settings")]
    public partial class Settings : ComponentBase, IDisposable
    {
        [Inject] private OptimizeDataBindService OptimizeDataBindService { get; set; } = null!;
        [Inject] AppStateService AppStateService { get; set; } = null!;
        [Inject] private DBManager Db { get; set; } = null!;
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        // Preferences
        string Lang = string.Empty;
        string Region = string.Empty;
        bool UseProxies = false;
        string ProxyAddress = string.Empty;
        bool IsDefaultSettings = true;
        string UserApiKey = string.Empty;
        string UserClientId = string.Empty;
        string UserClientSecret = string.Empty;
        string LanguageAI = string.Empty;

        /// <summary>
        /// Choices for LanguageAI; SaveSettings copies the chosen name to Globals.LanguageAI as it
        /// stands, without the trimming the text fields get.
        /// </summary>
        List<string> AILanguages = new() { "English", "French", "German", "Spanish", "Italian", "Portuguese", "Dutch", "Hindi" };

        /// <summary>
        /// Only LoadAccounts assigns this, replacing the whole list from the database on init,
        /// after each delete or save, and on every OnChange; it is never edited in place.
        /// </summary>
        List<Accounts> ChannelList = new();

        // YouTube connect
        string YouTubeCode = string.Empty;
        /// <summary>
        /// Set by OpenYouTubeSignIn and sent again by ConnectYouTube; under PKCE the code is
        /// accepted only with the verifier whose hash went into the consent URL, so opening sign-in
        /// again makes a code from the earlier consent page fail.
        /// </summary>
        string CodeVerifier = string.Empty;
        /// <summary>
        /// Remembered from sign-in so ConnectYouTube stores the same client id as the account's
        /// AppId, even if the settings are saved differently between the two steps.
        /// </summary>
        string YouTubeClientId = string.Empty;
        /// <summary>
        /// Shows the paste box once the consent page is opened; cleared only after a connect that
        /// got as far as SaveAccount.
        /// </summary>
        bool ShowYouTubeCode = false;

        // Vimeo connect
        string VimeoAppId = string.Empty;
        string VimeoAppSecret = string.Empty;
        string VimeoRedirectUrl = string.Empty;

        // DailyMotion connect
        string DMClientId = string.Empty;
        string DMClientSecret = string.Empty;
        string DMUserName = string.Empty;
        string DMPassword = string.Empty;

        /// <summary>
        /// True while ConnectYouTube or ConnectDailyMotion waits on the network; each resets it in
        /// finally, so errors and early returns clear it too.
        /// </summary>
        bool ShowLoading = false;

        /// <summary>
        /// Edits stay in these fields until SaveSettings runs; leaving the page without saving
        /// leaves Globals as they were.
        /// </summary>
        protected override void OnInitialized()
        {
            Lang = Globals.Lang;
            Region = Globals.Region;
            UseProxies = Globals.UseProxies;
            ProxyAddress = Globals.ProxyAddress;
            IsDefaultSettings = Globals.IsDefaultSettings;
            UserApiKey = Globals.UserApiKey;
            UserClientId = Globals.UserClientId;
            UserClientSecret = Globals.UserClientSecret;
            LanguageAI = Globals.LanguageAI;
            LoadAccounts();
            // OAuthWindow stores the Vimeo account on its own and then raises OnChange.
            AppStateService.OnChange += OnAccountsChanged;
        }

        /// <summary>
        /// AppStateService holds the handler; without this removal a later OnChange would still
        /// reload and re-render this page after it is gone.
        /// </summary>
        public void Dispose()
        {
            AppStateService.OnChange -= OnAccountsChanged;
        }

        private void OnAccountsChanged()
        {
            // OnChange may be raised off the renderer's thread, and Blazor only allows rendering
            // through the component's own dispatcher, so the reload and StateHasChanged are
            // marshalled there.
            InvokeAsync(() =>
            {
                LoadAccounts();
                StateHasChanged();
            });
        }

        private void LoadAccounts()
        {
            ChannelList = Db.ChannelPageMgr.GetChannel();
        }

        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// Writes every field back, text trimmed; nothing is validated, so an emptied field
        /// replaces the stored value.
        /// </summary>
        private async Task SaveSettings()
        {
            Globals.Lang = Lang.Trim();
            Globals.Region = Region.Trim();
            Globals.UseProxies = UseProxies;
            // YouTuber splits the proxy list on "\r\n", while a text area gives "\n".
            Globals.ProxyAddress = ProxyAddress.Replace("\r\n", "\n").Replace("\n", "\r\n").Trim();
            Globals.IsDefaultSettings = IsDefaultSettings;
            Globals.UserApiKey = UserApiKey.Trim();
            Globals.UserClientId = UserClientId.Trim();
            Globals.UserClientSecret = UserClientSecret.Trim();
            Globals.LanguageAI = LanguageAI;
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.saved"), Globals.Langu.Term("settings.savedMsg"), "success");
        }

        /// <summary>
        /// The toast appears only when Delete reports success, but the list is reloaded and
        /// listeners notified either way.
        /// </summary>
        private async Task DeleteAccount(Accounts account)
        {
            if (Db.ChannelPageMgr.Delete(account.ID))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.deleted"), account.Title + " " + Globals.Langu.Term("settings.accountDeleted"), "success");
            }
            LoadAccounts();
            OptimizeDataBindService.NotifyStateChanged();
        }

        /// <summary>
        /// Base64url without padding, the form PKCE uses: 32 bytes give 44 Base64 characters ending
        /// in one '=', so 43 remain, the minimum length PKCE allows for a verifier.
        /// </summary>
        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Opens Google's consent page with a PKCE challenge; the code it shows is pasted back into
        /// the page and exchanged in ConnectYouTube.
        /// </summary>
        private async Task OpenYouTubeSignIn()
        {
            // Checked before any verifier is made, so an offline click leaves the earlier sign-in
            // state untouched.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            // With default settings the built-in client is used; otherwise the user's own client
            // id, and an empty one stops here.
            YouTubeClientId = Globals.IsDefaultSettings ? YouTuber.OAUTH_CLIENT_ID : Globals.UserClientId;
            if (string.IsNullOrEmpty(YouTubeClientId))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("settings.enterClientId"), "warning");
                return;
            }
            CodeVerifier = Base64Url(RandomNumberGenerator.GetBytes(32));
            // The S256 challenge: SHA-256 of the verifier's ASCII bytes, also 32 bytes and so also
            // 43 characters after Base64Url.
            string challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(CodeVerifier)));
            string url = YouTuber.OAUTH_URL
                + "?client_id=" + Uri.EscapeDataString(YouTubeClientId)
                + "&redirect_uri=" + Uri.EscapeDataString(YouTuber.OAUTH_REDIR_URI)
                + "&response_type=code"
                + "&scope=" + Uri.EscapeDataString(YouTuber.OAUTH_SCOPE)
                + "&access_type=offline"
                + "&code_challenge=" + challenge
                + "&code_challenge_method=S256";
            // Clears a code left from an earlier attempt before the paste box is shown.
            YouTubeCode = string.Empty;
            ShowYouTubeCode = true;
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
        }

        private async Task ConnectYouTube()
        {
            if (string.IsNullOrWhiteSpace(YouTubeCode))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("settings.pasteTheCode"), "warning");
                return;
            }
            ShowLoading = true;
            try
            {
                YouTuber youTuber = new YouTuber();
                // The redirect URI sent here is the one put in the consent URL, which the OAuth
                // exchange requires; an empty token is taken as a rejected code.
                string accessToken = await youTuber.GetShortAccessToken(YouTubeCode.Trim(), CodeVerifier, YouTuber.OAUTH_REDIR_URI);
                if (string.IsNullOrEmpty(accessToken))
                {
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.connectFailed"), Globals.Langu.Term("settings.codeNotAccepted"), "danger");
                    return;
                }
                var parameters = new Dictionary<string, string>
                {
                    { "part", "snippet,statistics" },
                    { "mine", "true" },
                    { "access_token", accessToken }
                };
                // mine=true asks for the channel of the account that granted the token.
                dynamic channel = await youTuber.GetYTApiResult("channels", parameters);
                if (channel == null)
                {
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.connectFailed"), Globals.Langu.Term("settings.noChannelFound"), "danger");
                    return;
                }
                // Only the first channel of the response is stored.
                string channelId = channel.items[0].id;
                string title = channel.items[0].snippet.title;
                // SaveAccount also returns normally after refusing a duplicate, so the paste box
                // closes in both cases.
                await SaveAccount(new Accounts
                {
                    AccountType = AccountType.YouTube,
                    ChannelId = channelId,
                    Title = title,
                    Description = "",
                    // UploadVideo refreshes with the refresh token kept in SuccessCode, using the
                    // built-in client only when AppId is the built-in client id.
                    AppId = YouTubeClientId,
                    SuccessCode = YouTuber.RefresToken,
                });
                ShowYouTubeCode = false;
                YouTubeCode = string.Empty;
            }
            catch (Exception ex)
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.connectFailed"), ex.Message, "danger");
            }
            finally
            {
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Only opens the sign-in window and returns; nothing here saves or reloads, and
        /// ChannelList catches up through OnAccountsChanged.
        /// </summary>
        private async Task ConnectVimeo()
        {
            if (string.IsNullOrWhiteSpace(VimeoAppId) || string.IsNullOrWhiteSpace(VimeoAppSecret) || string.IsNullOrWhiteSpace(VimeoRedirectUrl))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("settings.fillAllFields"), "warning");
                return;
            }
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            var oauthWindow = new OAuthWindow(VimeoAppId.Trim(), VimeoAppSecret.Trim(), VimeoRedirectUrl.Trim(), Db.ChannelPageMgr, AppStateService, OptimizeDataBindService);
            // A separate MAUI window holding the OAuth page, handed the same database manager and
            // services this page uses.
            Microsoft.Maui.Controls.Application.Current.OpenWindow(new Microsoft.Maui.Controls.Window(oauthWindow));
        }

        private async Task ConnectDailyMotion()
        {
            if (string.IsNullOrWhiteSpace(DMClientId) || string.IsNullOrWhiteSpace(DMClientSecret) || string.IsNullOrWhiteSpace(DMUserName) || string.IsNullOrWhiteSpace(DMPassword))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("settings.fillAllFields"), "warning");
                return;
            }
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            ShowLoading = true;
            try
            {
                // The password is passed as typed while the other fields are trimmed, so its
                // spaces count.
                DailyMotion dm = new DailyMotion(DMClientId.Trim(), DMClientSecret.Trim(), "", DMUserName.Trim(), DMPassword);
                // GetUserAsync signs in with the password grant first, which sets the tokens.
                dynamic user = await dm.GetUserAsync();
                if (user == null)
                {
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.connectFailed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                    return;
                }
                await SaveAccount(new Accounts
                {
                    AccountType = AccountType.DailyMotion,
                    // The upload uses this id as the user segment of its create-video URL.
                    ChannelId = (string)user.id,
                    Title = (string)user.username,
                    Description = (string)user.description ?? "",
                    AppId = DMClientId.Trim(),
                    AppSecret = DMClientSecret.Trim(),
                    SuccessCode = dm.Accesstoken,
                    Refresh_Token = dm.RefreshToken,
                });
                // The password field is emptied once SaveAccount returns, also after a duplicate
                // refusal; after a failure it stays so the user can retry.
                DMPassword = string.Empty;
            }
            catch (Exception ex)
            {
                // The inner exception's message is shown when there is one, otherwise the outer
                // one.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.connectFailed"), ex.InnerException?.Message ?? ex.Message, "danger");
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task SaveAccount(Accounts account)
        {
            // Duplicates are found by ChannelId alone; the account type is not part of the check.
            if (Db.ChannelPageMgr.IsChannelExisting(account.ChannelId))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), account.Title + " " + Globals.Langu.Term("settings.accountAlreadyConnected"), "warning");
                return;
            }
            // Day-month-year with a 24-hour clock; the fixed en-US culture keeps ':' as the time
            // separator whatever the machine's culture.
            account.AddedOn = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
            Db.ChannelPageMgr.SaveChannelsOrPage(account);
            LoadAccounts();
            // Tells OptimizeDataBindService listeners that the stored accounts changed, as
            // DeleteAccount does.
            OptimizeDataBindService.NotifyStateChanged();
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("settings.accountConnected"), account.Title + " " + Globals.Langu.Term("settings.accountConnectedMsg"), "success");
        }
    }
}
