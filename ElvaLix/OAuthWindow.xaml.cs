/*
 * Runs a Vimeo OAuth sign-in inside a web view window. When the page appears, it sizes and centres
 * the window and loads the authorization URL from the Vimeo service. Every navigation is watched,
 * and once the browser heads for the redirect URL with a query value, the code in it is exchanged
 * for a token. If the reply names a user, an account is saved unless that channel already exists,
 * and the window closes. In either case, both state services are then notified.
 */
using System.Globalization;
using ElvaLix.API;
using ElvaLix.Services;
using VelrevanModels;
using static VelrevanModels.ChannelPageModel;

namespace ElvaLix
{
    public partial class OAuthWindow : ContentPage
    {
        Vimeo vimeoService;
        ChannelPageModel ChannelPageModel;
        AppStateService AppStateService;
        OptimizeDataBindService OptimizeDataBindService;
        public string _appid;
        public string _appsecret;
        public string _redurecturl;

        public OAuthWindow(string appId, string appSecret, string redirectUrl, ChannelPageModel channelPageModel, AppStateService appStateService, OptimizeDataBindService optimizeDataBindService)
        {
            InitializeComponent();
            ChannelPageModel = channelPageModel;
            AppStateService = appStateService;
            OptimizeDataBindService = optimizeDataBindService;
            this._appid = appId;
            this._appsecret = appSecret;
            this._redurecturl = redirectUrl;
            // The service gets the same three values kept in the fields, so the redirect it
            // reports matches the one the sign-in page was given.
            vimeoService = new Vimeo(_appid, _appsecret, _redurecturl);
            // Subscribed here so the handler is in place before OnAppearing sets the Source.
            oauthWindow.Navigating += WebView_Navigating;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var displayInfo = DeviceDisplay.MainDisplayInfo;

            // On a 1920x1080 display, the window is capped at 702 tall and 480 wide, then placed
            // at X 720 and Y 189; centring uses the caps, not the actual size.
            Window.MaximumHeight = displayInfo.Height * 0.65;
            Window.MaximumWidth = displayInfo.Width * 0.25;

            Window.X = (displayInfo.Width - Window.MaximumWidth) / 2;
            Window.Y = (displayInfo.Height - Window.MaximumHeight) / 2;

            var url = vimeoService.RequestUrl();
            oauthWindow.Source = new UrlWebViewSource
            {
                Url = url
            };
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Requiring "=" skips a redirect that carries no query.
            if (e.Url.StartsWith(vimeoService.RedirectUrl) && e.Url.Contains("="))
            {
                // Takes the text after the first '=' up to the next '&', so "…?code=abc&state=x"
                // gives "abc"; the code must be the first query value.
                string code = e.Url
         .Split('=')[1]
         .Split('&')[0];

                // Cancelling stops the web view loading the redirect URL itself, since the page is
                // only needed for its query string. It is set before the first await, while the
                // web view still reads it.
                e.Cancel = true;
                dynamic tokenResponse = null;
                try
                {
                    tokenResponse = await vimeoService.GetAccessTokenAsync(code);
                }
                catch (Exception)
                {
                    // A refused code leaves the window open, as a reply without a user does.
                }
                // The null-conditional chain means a null reply, or one without a user, skips both
                // saving and closing.
                if (tokenResponse?.user?.uri != null)
                {
                    string userUrl = tokenResponse.user.uri;
                    // A uri such as "/users/12345" splits into "", "users" and "12345", so index 2
                    // is the id.
                    string channelId = userUrl
                  .Split('/')[2];

                    bool existingChannel = ChannelPageModel.IsChannelExisting(channelId);
                    if (!existingChannel)
                    {

                        // A fixed pattern and culture keep the stored date text the same on any
                        // machine locale.
                        CultureInfo enUS = CultureInfo.CreateSpecificCulture("en-US");
                        Accounts accounts = new Accounts()
                        {
                            AccountType = AccountType.Vimeo,
                            ChannelId = channelId,
                            Title = tokenResponse.user.name,
                            AddedOn = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", enUS),
                            AppId = _appid,
                            AppSecret = _appsecret,
                            Description = "",
                            SuccessCode = tokenResponse.access_token,
                        };

                        ChannelPageModel.SaveChannelsOrPage(accounts);
                  
                    }
                    // The page is hidden and emptied before its window is closed.
                    IsVisible = false;
                    Content = null;
                    Application.Current.CloseWindow(this.Window);

                }

                // Runs whenever the redirect is reached, whether or not sign-in succeeded.
                RefreshSettingsComponents();
            }
        }

        private void RefreshSettingsComponents()
        {
            AppStateService.NotifyStateChanged();
            OptimizeDataBindService.NotifyStateChanged();
        }
    }
}
