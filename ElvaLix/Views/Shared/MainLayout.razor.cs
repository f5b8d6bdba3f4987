/*
 * Acts as the app's shell layout. It draws the sidebar, page body, footer and optimize panel, then
 * overlays whichever modal dialogs its boolean flags select. At start it builds the shared Langu
 * instance, checks the stored licence, checks for an update and looks for pending tasks; each step
 * only sets flags that BuildRenderTree reads on the next render. Licence activation moves from a
 * key screen to a name and email form and then to a server reply, which either restarts the
 * process, shows an error or opens a follow-up dialog. Download progress arrives through the
 * updater's event and is copied into Globals.PercentUpdate for the update dialog. State shared
 * with other components lives in Globals and AppStateService, and that service's change event
 * triggers re-renders here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using System.Text.RegularExpressions;
using ElvaLix.Views.Components;
using VelrevanModels;

namespace ElvaLix.Views.Shared
{
    /// <summary>
    /// Implements IDisposable so the AppStateService subscription made during initialization can be
    /// removed when the layout is torn down.
    /// </summary>
    public class MainLayout : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Attribute name added to every element so that component-scoped CSS rules, which select
        /// on this attribute, apply here. The raw markup strings in BuildRenderTree write the same
        /// name inline, so a change to this value has to be made in those strings as well.
        /// </summary>
        private const string CssScope = "b-y2m6rdlv2v";

        /// <summary>
        /// Shared UI state. This layout uses its change event, its internet connection popup, its
        /// upgrade popup flag and its hover notification.
        /// </summary>
        [Inject]
        private AppStateService AppStateService { get; set; }
        /// <summary>
        /// Database access. Only TaskMgr is used here, to count pending tasks at start and to
        /// delete them when the user declines.
        /// </summary>
        [Inject]
        private DBManager Db { get; set; }
        /// <summary>
        /// Starts the pending tasks when the user answers Yes in the pending task dialog.
        /// </summary>
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }
        /// <summary>
        /// Used only to call the JavaScript addToast function, which shows every toast in this
        /// layout with a title, a body and a style name.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Licence client kept for the layout's lifetime. It serves the startup check, paid
        /// activation and free activation.
        /// </summary>
        LicenseAPI lic = new LicenseAPI();
        /// <summary>
        /// Starts true so that no licence dialog is drawn before CheckLicense decides. CheckLicense
        /// leaves it true when offline, when the licence is active, and when an older edition is
        /// found.
        /// </summary>
        private bool IsPeldaRaActivated = true;
        /// <summary>
        /// Licence key bound to the key entry input. It is written on the input's change event, not
        /// on every keystroke.
        /// </summary>
        private string License { get; set; } = string.Empty;
        /// <summary>
        /// Name bound to the name field of the activation form and checked by both validation
        /// methods.
        /// </summary>
        private string CustName { get; set; } = string.Empty;
        /// <summary>
        /// Email bound to the email field of the activation form. Both validation methods check it
        /// for presence and format.
        /// </summary>
        private string CustEmail { get; set; } = string.Empty;
        /// <summary>
        /// Message shown under the key field. Next and PaidVersionValidation set it, and
        /// PaidVersionValidation clears it at the start of each run.
        /// </summary>
        private string LicenseMsg { get; set; } = string.Empty;
        /// <summary>
        /// Required message for the name field. Each validation run clears it first.
        /// </summary>
        private string CustNameMsg { get; set; } = string.Empty;
        /// <summary>
        /// Client-side required or format message for the email field, drawn separately from
        /// CustEmailMessage.
        /// </summary>
        private string CustEmailMsg { get; set; } = string.Empty;
        /// <summary>
        /// Short status text set by SetInactiveState and by a failed free activation.
        /// </summary>
        string Message { get; set; } = string.Empty;
        /// <summary>
        /// Server-side email message from free activation. It is cleared before each paid or free
        /// attempt.
        /// </summary>
        private string CustEmailMessage { get; set; } = string.Empty;
        /// <summary>
        /// Created in CheckUpdate only when online and activated. Update, InstallUpdate and the
        /// progress handler all work on this one instance.
        /// </summary>
        private Updater Updater;
        /// <summary>
        /// Set after a successful free activation to show the key-generated dialog. EnterLicenseKey
        /// clears it.
        /// </summary>
        private bool EmailSendPopup { get; set; }
        /// <summary>
        /// Answer from the update check. "download" means an update must be fetched, "install"
        /// means one is ready to install, and any other non-empty text is shown as an error toast.
        /// </summary>
        public string UpdateCheckResult { get; set; } = string.Empty;
        /// <summary>
        /// Shows the pending task dialog. StartPendingTask sets it, and either dialog button clears
        /// it.
        /// </summary>
        private bool ShowPendingTask = false;

        /// <summary>
        /// Chooses which activation the form's Activate button runs: free when true, paid when
        /// false.
        /// </summary>
        private bool IsFreeVersion { get; set; } = false;
        /// <summary>
        /// When this is true and the licence is not active, the licence dialog draws only its
        /// header and the licence problem dialog appears over it.
        /// </summary>
        private bool IsAppSettingHasIssue = false;
        /// <summary>
        /// Inside the licence dialog, true shows the key entry screen and false shows the name and
        /// email form.
        /// </summary>
        private bool IsEntreLicenseScreen = false;
        private bool IsShowLicenseKey = false;
        /// <summary>
        /// Opens the invalid older licence dialog after an activation reply for an unaccepted
        /// product code.
        /// </summary>
        private bool IsOlderInvalidLicense = false;
        /// <summary>
        /// Opens the older edition dialog when the startup check finds an active licence for an
        /// unaccepted product code.
        /// </summary>
        private bool IsOlderVersion = false;
        /// <summary>
        /// Keeps the update dialog open. CheckUpdate sets it, and InstallUpdate and RemindLater
        /// clear it.
        /// </summary>
        public bool IsUpdateAvailable { get; set; }
        /// <summary>
        /// Switches the update dialog's footer from download to install. It is set by an "install"
        /// answer or by the handler once progress reaches 100.
        /// </summary>
        public bool IsDownloadDone { get; set; }

        /// <summary>
        /// The order matters. The language must exist before any Term lookup. The licence check
        /// must run before CheckUpdate, because CheckUpdate only runs while IsPeldaRaActivated
        /// is true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Stored in Globals, so every component that calls Globals.Langu.Term reads this one
            // instance.
            Globals.Langu = new Langu.Langu(Globals.AppLanguage);
            // Subscribed before the first await, so popup changes raised during the licence check
            // already reach this layout. Dispose removes the handler again.
            AppStateService.OnChange += OnPopupStateChanged;
            await CheckLicense();
            // From here on, each progress report from the updater runs ProgressBar, which stores
            // the percentage and re-renders.
            Updater.ProgressChanged += ProgressBar;
            await CheckUpdate();
            // A synchronous database count. It runs even when the licence or update check returned
            // early because the connection was down.
            StartPendingTask();
            // Switched off at start. Update switches it on again once a download begins.
            Globals.TimerStateChange.Enabled = false;
        }
        /// <summary>
        /// Handler for AppStateService.OnChange. InvokeAsync queues the re-render on this
        /// component's dispatcher, because the event can be raised from code outside the render
        /// context.
        /// </summary>
        private void OnPopupStateChanged()
        {
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Without this, the service would keep a reference to this layout and keep asking a
        /// disposed component to render.
        /// </summary>
        public void Dispose()
        {
            AppStateService.OnChange -= OnPopupStateChanged;
        }
        
        /// <summary>
        /// Sorts the stored licence into one of four outcomes, each setting the flags that pick a
        /// dialog. For example, an active licence with code trj6pro is stored in Globals and no
        /// dialog opens. An inactive one with a non-empty code shows the licence problem dialog. An
        /// inactive one with an empty code opens the key entry screen.
        /// </summary>
        private async Task CheckLicense()
        {
            // When offline, the connection popup opens and IsPeldaRaActivated keeps its initial
            // true, so no licence dialog is drawn for this session.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            // Returns whether the licence is active, plus the product code and sale code on
            // record.
            var (IsLicenseActive, ProdCode, SaleCode) = await lic.IsHaveLicense();
            // Three of the accepted codes equal the lowercase SOFTWARE_VARIANT names compared in
            // BuildRenderTree; trj6reseller is the fourth. Any other code on an active licence
            // counts as an older edition.
            if (IsLicenseActive && ProdCode != "trjfree" && ProdCode != "trj6elite" && ProdCode != "trj6pro" && ProdCode != "trj6reseller")
            {
                // Shows the older edition dialog. IsPeldaRaActivated stays true and
                // Globals.ProdCode is not set here, so the upgrade button in the main frame is not
                // drawn.
                IsOlderVersion = true;
                return;
            }
            else if (IsLicenseActive)
            {
                IsPeldaRaActivated = true;
                // BuildRenderTree reads this code to decide on the upgrade button and the upgrade
                // dialog texts.
                Globals.ProdCode = ProdCode;
                Globals.SaleCode = SaleCode;
                // Lets components listening to AppStateService pick up the new product and sale
                // codes.
                AppStateService.NotifyStateChanged();
            }
            else if (!String.IsNullOrEmpty(ProdCode))
            {
                // A product code without an active licence counts as a licence problem, not as a
                // missing licence, so the support dialog opens instead of the form.
                IsPeldaRaActivated = false;
                IsAppSettingHasIssue = true;
            }
            else
            {
                // With no product code at all, the key entry screen opens and the issue flag is
                // cleared so the form body is drawn.
                IsPeldaRaActivated = false;
                IsAppSettingHasIssue = false;
                IsEntreLicenseScreen = true;
            }
        }
        /// <summary>
        /// Click handler of the key screen's activate button. An empty or whitespace-only key such
        /// as "   " gets a warning toast and the screen stays. Any other key moves on to the name
        /// and email form through Next.
        /// </summary>
        private async void ValidateAndNext()
        {
            if (string.IsNullOrWhiteSpace(License))
            {
                // Both the toast title and body are looked up through the shared Langu instance.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterTheValidLicenseKey"), "warning");
            }
            else
            {
                Next();
            }
        }
        /// <summary>
        /// Moves from the key screen to the name and email form with IsFreeVersion false, so the
        /// form's Activate button runs ActivatePaidVersion. The empty check only sets LicenseMsg;
        /// the screen changes either way.
        /// </summary>
        private void Next()
        {
            if (String.IsNullOrEmpty(License))
            {
                LicenseMsg = Globals.Langu.Term("main.thisFieldIsRequired");
            }
            else
            {
                IsFreeVersion = false;

            }
            IsEntreLicenseScreen = false;
        }
        /// <summary>
        /// Skips key entry. The form opens with IsFreeVersion true, so its Activate button runs
        /// ActivateFreeVersion with whatever License holds, which may be empty.
        /// </summary>
        private void GetYourFreeLicenceKey()
        {
            IsEntreLicenseScreen = false;
            IsFreeVersion = true;
        }
        /// <summary>
        /// Back button of the name and email form. It returns to the key entry screen, and the
        /// typed name, email and key stay in their fields.
        /// </summary>
        private void OpenLicenceModel()
        {
            IsPeldaRaActivated = false;
            IsEntreLicenseScreen = true;
        }
        /// <summary>
        /// Returns a Task so the click handler re-renders once the licence reply is handled.
        /// Failures from the licence call are caught here and shown as a toast.
        /// </summary>
        private async Task ActivatePaidVersion()
        {
            // Clears the previous server email message before a new attempt, so an old reply is
            // not shown next to new input.
            CustEmailMessage = string.Empty;
            // Nothing is sent unless key, name and email all pass PaidVersionValidation. Its
            // messages are drawn under the fields on the next render.
            if (PaidVersionValidation())
            {
                try
                {
                    // Sends email, key and name. The reply text and the product code are passed on
                    // together.
                    var (response, proCode) = await lic.CheckLicense(CustEmail, License, CustName);
                    await HandleLicenseResult(response, proCode);
                }
                catch (Exception ex)
                {
                    // The exception text becomes the toast body, with an empty body when the
                    // message is null.
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.somethingWentWrong"), ex.Message ?? "", "danger");
                }
            }
        }
        /// <summary>
        /// Branches on the server reply after lowering its case and removing spaces; for example
        /// "Code Invalid" becomes "codeinvalid". Only an active reply with one of the four accepted
        /// product codes activates the app, and that path ends by restarting the process.
        /// </summary>
        private async Task HandleLicenseResult(string response, string proCode)
        {
            var lowercaseResponse = response.ToLower().Replace(" ", "");

            switch (lowercaseResponse)
            {
                // An exact match on the normalized reply. "Active " and "ACTIVE" both land here.
                case "active":
                    // Uses the same accepted codes as CheckLicense. An active licence for any
                    // other product opens the invalid older licence dialog and the app is not
                    // activated.
                    if (proCode != "trjfree" && proCode != "trj6pro" && proCode != "trj6elite" && proCode != "trj6reseller")
                    {
                        IsOlderInvalidLicense = true;
                        return;
                    }

                    // An empty email leaves Globals.UserEmail as it was.
                    if (!string.IsNullOrEmpty(CustEmail))
                    {
                        Globals.UserEmail = CustEmail;
                    }

                    // These flags close the licence dialogs during the wait before the restart.
                    IsPeldaRaActivated = true;
                    IsEntreLicenseScreen = false;
                    IsAppSettingHasIssue = false;

                    await JS.InvokeVoidAsync("addToast",
                        Globals.Langu.Term("alert.peldaRaActivated"),
                        Globals.Langu.Term("alert.restartingPeldaRa"),
                        "success");

                    // Awaited last, so the success toast has already been requested before the
                    // delay and restart begin.
                    await CloseApplicationWindow();
                    break;

                // No account was found for the email. A toast is shown and the form stays open for
                // another try.
                case "emailinvalid":
                    await JS.InvokeVoidAsync("addToast",
                        Globals.Langu.Term("alert.noAccountFound"),
                        Globals.Langu.Term("alert.pleaseEnterTheEmailYouProvided"),
                        "warning");
                    break;

                // An inactive account and an invalid code both switch to the licence problem
                // dialog; only the Message text differs.
                case "inactive":
                    SetInactiveState("Account Inactive");
                    break;

                case "codeinvalid":
                    SetInactiveState("Code Invalid");
                    break;

                // Any other reply also opens the licence problem dialog, and the normalized reply
                // is shown in a danger toast.
                default:
                    IsPeldaRaActivated = false;
                    IsAppSettingHasIssue = true;
                    IsEntreLicenseScreen = false;

                    await JS.InvokeVoidAsync("addToast",
                        Globals.Langu.Term("alert.somethingWentWrong"),
                        lowercaseResponse ?? "",
                        "danger");
                    break;
            }
        }

        // Closes and restarts the application after a delay
        private async Task CloseApplicationWindow()
        {
            // 4000 ms keeps the success toast on screen before the window goes away.
            var delayMilliseconds = 4000; // Delay before restarting
            await Task.Delay(delayMilliseconds);

            // MainModule.FileName is the path of the running executable, so the new process is the
            // same program.
            var exeFilePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // The new process is started before Quit. In the other order this process could end
            // before the new one is launched.
            System.Diagnostics.Process.Start(exeFilePath);

            Microsoft.Maui.Controls.Application.Current.Quit();
        }

        // Sets the state for inactive account or invalid code
        private void SetInactiveState(string message)
        {
            IsPeldaRaActivated = false;
            // IsEntreLicenseScreen is left as it was. With this flag true the licence dialog draws
            // only its header, so that flag has no visible effect.
            IsAppSettingHasIssue = true;
            Message = message;
        }
        /// <summary>
        /// Free activation path. The Activate button passes CustEmail, CustName and License, while
        /// FreeVersionValidation checks the CustName and CustEmail fields themselves, so the values
        /// checked are the values sent. The licence key is not validated and may be empty.
        /// </summary>
        private async Task ActivateFreeVersion(string email, string name, string license)
        {
            // When offline, the connection popup opens and nothing is sent or validated.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            CustEmailMessage = string.Empty;

            // Globals.UserEmail is set before validation, so even an email that fails the format
            // check is stored.
            if (!String.IsNullOrEmpty(email))
            {
                Globals.UserEmail = email;
            }

            if (FreeVersionValidation())
            {
                // The reply is compared after lowering its case and removing spaces, as in
                // HandleLicenseResult.
                var response = await lic.ActivateFreeVersion(email, license, name);
                if (response.ToLower().Replace(" ", "").Equals("active"))
                {
                    // Activated: the licence dialog closes and the key-generated dialog opens.
                    IsPeldaRaActivated = true;
                    EmailSendPopup = true;

                }
                else if (response.ToLower().Replace(" ", "").Equals("emailinvalid"))
                {
                    // No purchase matches the email. A message appears under the email field and
                    // the form stays open.
                    CustEmailMessage = Globals.Langu.Term("main.enterEmailprovidedPurchase");

                }
                else if (response.ToLower().Replace(" ", "").Equals("invalidemailaddress"))
                {
                    // The server rejected the email's form. The message again goes under the email
                    // field.
                    CustEmailMessage = Globals.Langu.Term("main.enterValidEmailAddress"); ;

                }
                else
                {
                    // Other replies open the licence problem dialog. For example, "Code Invalid"
                    // normalizes to "codeinvalid" and sets Message to "Code Invalid", while an
                    // unrecognized reply sets "Secret Code Invalid".
                    IsPeldaRaActivated = false;
                    IsAppSettingHasIssue = true;
                    if (response.ToLower().Replace(" ", "").Equals("inactive"))
                    {
                        Message = "Account InActive";
                    }
                    else if (response.ToLower().Replace(" ", "").Equals("codeinvalid"))
                    {
                        Message = "Code Invalid";
                    }
                    else
                    {
                        Message = "Secret Code Invalid";
                    }
                }
            }
        }
        /// <summary>
        /// Checks key, name and email in that order and writes a message for each failure, so
        /// several messages can show at once. A badly formed email returns false at once, but it is
        /// checked last, so the key and name messages are already set. Example: empty key, name
        /// "A", email "x" gives a required message under the key, an invalid-email message, and
        /// false.
        /// </summary>
        private bool PaidVersionValidation()
        {
            // All three messages are cleared first, so no message from an earlier attempt lingers.
            CustNameMsg = string.Empty;
            CustEmailMsg = string.Empty;
            LicenseMsg = string.Empty;
            bool IsValid = true;
            if (!String.IsNullOrEmpty(License))
            {
                LicenseMsg = string.Empty;
            }
            else
            {
                LicenseMsg = Globals.Langu.Term("main.thisFieldIsRequired");
                IsValid = false;
            }
            if (!String.IsNullOrEmpty(CustName))
            {
                CustNameMsg = string.Empty;
            }
            else
            {
                CustNameMsg = Globals.Langu.Term("main.thisFieldIsRequired");
                IsValid = false;
            }
            // Presence is checked first; only a non-empty email reaches the format check.
            if (!string.IsNullOrEmpty(CustEmail))
            {
                if (IsValidEmail(CustEmail))
                {
                    CustEmailMsg = string.Empty;
                }
                else
                {
                    CustEmailMsg = Globals.Langu.Term("main.pleaseEnterValidEmail");
                    return false;
                }
            }
            else
            {
                CustEmailMsg = Globals.Langu.Term("main.thisFieldIsRequired");
                IsValid = false;
            }
            return IsValid;
        }
        /// <summary>
        /// Applies the same rules as PaidVersionValidation without the key check, so a free
        /// activation can be sent with an empty key. LicenseMsg is left untouched.
        /// </summary>
        private bool FreeVersionValidation()
        {
            // Only name and email messages are cleared, since only those two fields are checked
            // here.
            CustNameMsg = string.Empty;
            CustEmailMsg = string.Empty;
            bool IsValid = true;
            if (!String.IsNullOrEmpty(CustName))
            {
                CustNameMsg = string.Empty;
            }
            else
            {
                CustNameMsg = Globals.Langu.Term("main.thisFieldIsRequired");
                IsValid = false;
            }
            // An empty email gets the required message; a non-empty one must pass IsValidEmail.
            if (!string.IsNullOrEmpty(CustEmail))
            {
                if (IsValidEmail(CustEmail))
                {
                    CustEmailMsg = string.Empty;
                }
                else
                {
                    CustEmailMsg = Globals.Langu.Term("main.pleaseEnterValidEmail");
                    return false;
                }
            }
            else
            {
                CustEmailMsg = Globals.Langu.Term("main.thisFieldIsRequired");
                IsValid = false;
            }
            return IsValid;
        }
        public static bool IsValidEmail(string email)
        {
            try
            {
                string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
                return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
            }
            catch (RegexMatchTimeoutException)
            {
                // A match timeout, when one is in force, counts as an invalid email.
                return false;
            }
        }
        /// <summary>
        /// Button of the key-generated dialog. It closes that dialog and sets IsPeldaRaActivated
        /// back to false, so the licence dialog is drawn again, opened at the key entry screen.
        /// </summary>
        private void EnterLicenseKey()
        {
            EmailSendPopup = false;
            IsPeldaRaActivated = false;
            IsAppSettingHasIssue = false;
            IsEntreLicenseScreen = true;
        }
        /// <summary>
        /// Button of the upgrade dialog. It toggles AppStateService's popup state, re-renders, then
        /// opens the key entry screen of the licence dialog.
        /// </summary>
        private async Task ActivatePeldaRa()
        {
            await RefreshComponent();
            IsPeldaRaActivated = false;
            IsEntreLicenseScreen = true;
        }
        /// <summary>
        /// Used by both older edition dialogs. It clears both flags so either dialog closes, then
        /// opens the key entry screen.
        /// </summary>
        private void ActivateNewLicense()
        {
            IsOlderVersion = false;
            IsOlderInvalidLicense = false;
            IsPeldaRaActivated = false;
            IsEntreLicenseScreen = true;
        }
        /// <summary>
        /// Asks an updater built from Globals.APP_CAST_URL whether an update exists and maps the
        /// answer onto the dialog flags. For example, "install" sets IsUpdateAvailable and
        /// IsDownloadDone, so the dialog opens straight to the install button. "download" opens it
        /// with the download button, and an empty answer changes nothing visible.
        /// </summary>
        private async Task CheckUpdate()
        {
            // When offline, the connection popup opens and no updater is created.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            if (IsPeldaRaActivated)
            {
                Updater = new Updater(Globals.APP_CAST_URL);
                // IsUpdateAvailable is called synchronously, so the render waits for it.
                UpdateCheckResult = Updater.IsUpdateAvailable();
                if (UpdateCheckResult.Equals("download"))
                {
                    IsUpdateAvailable = true;
                }
                else if (UpdateCheckResult.Equals("install"))
                {
                    IsUpdateAvailable = true;
                    IsDownloadDone = true;
                }
                else
                {
                    // Any other non-empty answer is treated as error text and shown in a danger
                    // toast.
                    IsUpdateAvailable = false;
                    if (!string.IsNullOrEmpty(UpdateCheckResult))
                    {
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.peldaRaUpdateError"), UpdateCheckResult, "danger");
                    }
                }
            }
        }
        /// <summary>
        /// Download button handler. It acts only when the check said "download": it removes old
        /// downloaded files, starts the download on a pool thread without awaiting it, and switches
        /// the timer on. Progress returns through ProgressBar.
        /// </summary>
        public async void Update()
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            if (UpdateCheckResult.Equals("download"))
            {
                // Clears the hide flag for the update progress bar before the download starts.
                Globals.IsHideProgressBarUpdate = false;
                // Runs before the download starts, so it cannot remove the file being written.
                Updater.DeleteDownloadedFiles();
                // Not awaited, so the click handler returns at once while the download continues.
                // Errors inside the download do not reach this method.
                Task.Run(async () =>
                {
                    // The archive is written to peldara.zip under the app's download folder.
                    await Updater.DownloadUpdate(Path.Combine(Globals.GetAppDownloadPath(), "peldara.zip"));
                });
                Globals.TimerStateChange.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the fixed members page in the system's default handler through the MAUI launcher.
        /// The fallback only writes the text to the console.
        /// </summary>
        public async Task OpenMembership()
        {
            string url = "https://videotool.example/members/yourproducts";
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri result))
            {
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(result);
            }
            else
            {
                Console.WriteLine("Invalid URL: " + url);
            }
        }
        /// <summary>
        /// Progress event handler. Reports can come from the download running on a pool thread, so
        /// the re-render goes through InvokeAsync. Example: a report of 100 sets PercentUpdate to
        /// 100, waits 2 seconds, then sets IsDownloadDone, and the dialog swaps the downloading
        /// button for the install button.
        /// </summary>
        private async void ProgressBar(double progress)
        {
            try
            {
                Globals.PercentUpdate = progress;
                if (Globals.PercentUpdate >= 100)
                {
                    await Task.Delay(2000);
                    IsDownloadDone = true;
                }
            }
            finally
            {
                // In finally, so every report re-renders, including the one that waits at 100.
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Hands off to Updater.InstallUpdate, then hides the update dialog and re-renders.
        /// </summary>
        public void InstallUpdate()
        {
            Updater.InstallUpdate();
            IsUpdateAvailable = false;
            StateHasChanged();
        }
        /// <summary>
        /// Hides the dialog for this session only. Nothing is stored, and the next start runs
        /// CheckUpdate again.
        /// </summary>
        public async Task RemindLater()
        {
            IsUpdateAvailable = false;
        }

        private void ToggleLicenseVisibility()
        {
            IsShowLicenseKey = !IsShowLicenseKey;
        }
        /// <summary>
        /// Handler of the upgrade button and of the upgrade dialog's close button. It asks
        /// AppStateService to toggle its popup state, then re-renders through InvokeAsync.
        /// </summary>
        public async Task RefreshComponent()
        {
            AppStateService.TogglePopup();
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Only checks; nothing starts until the user answers the pending dialog. A count of zero
        /// leaves the dialog hidden.
        /// </summary>
        private void StartPendingTask()
        {
            var count = Db.TaskMgr.GetTaskCount(TaskModel.Status.Pending);
            if (count > 0)
            {
                ShowPendingTask = true;
            }
        }
        /// <summary>
        /// Hands the pending tasks to OptimizeDataBindService and closes the dialog.
        /// </summary>
        private void Yes_Click()
        {
            OptimizeDataBindService.StartPendingTask();
            ShowPendingTask = false;
        }
        /// <summary>
        /// DeleteTask is called with no arguments, and the success toast then reports the pending
        /// videos as deleted.
        /// </summary>
        private async Task No_Click()
        {
            Db.TaskMgr.DeleteTask();
            ShowPendingTask = false;
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.pendingVideosDeleted"), Globals.Langu.Term("alert.pendingVideosHasBeenDeletedSuccessfully"), "success");
        }
        /// <summary>
        /// Performs the same restart as CloseApplicationWindow, without the delay. The connection
        /// error dialog's Restart button uses it.
        /// </summary>
        private void RestartApp_Click()
        {
            // Get the executable file path.
            string exeFilePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

            // Start a new process with the same executable file path.
            System.Diagnostics.Process.Start(exeFilePath);

            // Quit the current instance.
            Microsoft.Maui.Controls.Application.Current.Quit();
        }
        /// <summary>
        /// Closes the connection popup.
        /// </summary>
        private void OkInternet_Click()
        {
            AppStateService.CloseInternetConnectionIssuePopup();
        }
        /// <summary>
        /// The upgrade button sends its localized click-to-upgrade text through here.
        /// </summary>
        private void HandleMouseOver(string hoverText)
        {
            // Notify the state container about the hovered text change
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// Hand-written render tree. Each Open or Add call takes a fixed sequence number that the
        /// renderer uses to match frames between renders, so the numbers must stay unique and fixed
        /// to their call site. After the main frame, each dialog is an independent block drawn when
        /// its flag is set; later blocks come later in the DOM, and every element opened in a block
        /// is closed in that block.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Lowercase enum names match the product code strings held in Globals.ProdCode, so
            // TRJFREE gives "trjfree".
            string freeCode = Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower();
            string eliteCode = Globals.SOFTWARE_VARIANT.TRJ6ELITE.ToString().ToLower();
            string proCode = Globals.SOFTWARE_VARIANT.TRJ6PRO.ToString().ToLower();

            // Main frame
            builder.OpenElement(0, "div");
            // Main frame: a row holding the sidebar, the main column with the optional upgrade
            // button, the page body and footer, and the Optimize component.
            builder.AddAttribute(1, "class", "container-fluid");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row flex-nowrap");
            builder.AddAttribute(5, CssScope);
            // Sidebar is rendered with no parameters.
            builder.OpenComponent<Sidebar>(6);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col px-0");
            builder.AddAttribute(10, "id", "main-con-area");
            builder.AddAttribute(11, CssScope);
            // The upgrade button is drawn only for the free and elite product codes. Pro, reseller
            // or an unset code draw none.
            if (Globals.ProdCode == freeCode || Globals.ProdCode == eliteCode)
            {
                builder.OpenElement(12, "button");
                builder.AddAttribute(13, "class", "btn btn-custom btn-variant btn-variant-focus-visible options-title d-flex align-items-center");
                builder.AddAttribute(14, "id", "varient-btn");
                // Pointer cursor for free, no cursor for elite.
                builder.AddAttribute(15, "style", "cursor:" + (Globals.ProdCode == freeCode ? "pointer" : "none"));
                // A click calls RefreshComponent, which toggles AppStateService's popup state and
                // re-renders.
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshComponent));
                // Inside this block the code is free or elite, so elite gets type submit and free
                // gets an empty type.
                builder.AddAttribute(17, "type", Globals.ProdCode == proCode || Globals.ProdCode == eliteCode ? "submit" : "");
                // Hovering sends the localized upgrade hint through HandleMouseOver.
                builder.AddAttribute(18, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("main.clickToUpgrade"))));
                builder.AddAttribute(19, CssScope);
                // Raw markup is inserted as-is, so the scope attribute is written into the string
                // by hand.
                builder.AddMarkupContent(20, "<img src=\"images/upgrade-crown.png\" alt=\"Upgrade\" class=\"me-1 mb-1\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, CssScope);
                builder.AddContent(23, Globals.Langu.Term("main.upgrade"));
                builder.CloseElement();
                builder.CloseElement();
            }
            // Page content of the current route goes here, inside the main column and above the
            // footer.
            builder.AddContent(24, Body);
            builder.AddMarkupContent(25, "\r\n");
            builder.OpenComponent<Footer>(26);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n");
            // Optimize sits beside the main column, inside the same row.
            builder.OpenComponent<Optimize>(28);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Licence activation dialog
            if (!IsPeldaRaActivated)
            {
                // Licence dialog, drawn whenever the licence is not active. With
                // IsAppSettingHasIssue set only the logo header is drawn, and the licence problem
                // dialog rendered later sits over it. Otherwise the body is the key screen or the
                // name and email form.
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "modal fade show");
                builder.AddAttribute(31, "id", "licenseModel");
                builder.AddAttribute(32, "style", "display: block;background-color: #00000082;");
                builder.AddAttribute(33, "aria-modal", "true");
                builder.AddAttribute(34, "role", "dialog");
                builder.AddAttribute(35, CssScope);
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(38, CssScope);
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "modal-content");
                builder.AddAttribute(41, CssScope);
                builder.AddMarkupContent(42, "<div class=\"modal-header\" b-y2m6rdlv2v><img src=\"images/velrevan6.png\" width=\"150\" alt=\"image\" b-y2m6rdlv2v></div>");
                // This check is what empties the dialog body while the licence problem dialog is
                // showing.
                if (!IsAppSettingHasIssue)
                {
                    if (IsEntreLicenseScreen)
                    {
                        // Key entry screen: a key field, a button that checks the key, and a
                        // button that goes straight to the free form.
                        builder.OpenElement(43, "div");
                        builder.AddAttribute(44, "class", "modal-body");
                        builder.AddAttribute(45, "style", "padding: 1.5rem 1.5rem 0rem 1.5rem;");
                        builder.AddAttribute(46, CssScope);
                        builder.OpenElement(47, "p");
                        builder.AddAttribute(48, "class", "mb-0 fw-600");
                        builder.AddAttribute(49, CssScope);
                        builder.AddContent(50, Globals.Langu.Term("main.activateYourPeldaRaApp"));
                        builder.CloseElement();
                        builder.AddMarkupContent(51, "\r\n");
                        builder.OpenElement(52, "div");
                        builder.AddAttribute(53, "class", "d-flex gap-2 align-items-center mt-3 mb-2");
                        builder.AddAttribute(54, CssScope);
                        builder.AddMarkupContent(55, "<label for=\"txt-licence\" class=\"text-nowrap\" b-y2m6rdlv2v>Licence Key</label>\r\n");
                        builder.OpenElement(56, "input");
                        builder.AddAttribute(57, "type", "text");
                        builder.AddAttribute(58, "class", "form-control lic-int");
                        builder.AddAttribute(59, "placeholder", Globals.Langu.Term("main.enterYourLicenseKey"));
                        builder.AddAttribute(60, "autocomplete", "off");
                        // The value attribute plus the onchange binder is the expanded form of
                        // two-way binding. The field is written when the input fires change, and
                        // SetUpdatesAttributeName keeps the renderer's copy of the value in step
                        // with the DOM.
                        builder.AddAttribute(61, "value", BindConverter.FormatValue(License));
                        builder.AddAttribute(62, "onchange", EventCallback.Factory.CreateBinder(this, value => License = value, License));
                        builder.SetUpdatesAttributeName("value");
                        builder.AddAttribute(63, CssScope);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(64, "\r\n");
                        builder.OpenElement(65, "label");
                        builder.AddAttribute(66, "class", "error");
                        builder.AddAttribute(67, CssScope);
                        // Empty unless Next or PaidVersionValidation set a message.
                        builder.AddContent(68, LicenseMsg);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(69, "\r\n");
                        builder.OpenElement(70, "div");
                        builder.AddAttribute(71, "class", "modal-footer justify-content-end");
                        builder.AddAttribute(72, CssScope);
                        builder.OpenElement(73, "button");
                        builder.AddAttribute(74, "class", "btn btn-custom");
                        // The click runs ValidateAndNext, which rejects a blank key with a toast.
                        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ValidateAndNext));
                        builder.AddAttribute(76, CssScope);
                        builder.AddContent(77, Globals.Langu.Term("main.activateLicense"));
                        builder.CloseElement();
                        builder.AddMarkupContent(78, "\r\n");
                        builder.OpenElement(79, "button");
                        builder.AddAttribute(80, "class", "btn btn-custom");
                        // Opens the form in free mode without asking for a key.
                        builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetYourFreeLicenceKey));
                        builder.AddAttribute(82, CssScope);
                        builder.AddContent(83, Globals.Langu.Term("main.getYourFreeLicenceKey"));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        // Name and email form, reached from either button of the key screen.
                        builder.OpenElement(84, "div");
                        builder.AddAttribute(85, "class", "modal-body");
                        builder.AddAttribute(86, "style", "padding: 1.5rem 1.5rem 0rem 1.5rem;");
                        builder.AddAttribute(87, CssScope);
                        builder.OpenElement(88, "p");
                        builder.AddAttribute(89, "class", "mb-0 fw-600");
                        builder.AddAttribute(90, CssScope);
                        builder.AddContent(91, Globals.Langu.Term("main.activateYourPeldaRaApp"));
                        builder.CloseElement();
                        builder.AddMarkupContent(92, "\r\n");
                        builder.OpenElement(93, "div");
                        builder.AddAttribute(94, "class", "d-flex gap-2 align-items-center mt-3 mb-0");
                        builder.AddAttribute(95, CssScope);
                        builder.OpenElement(96, "label");
                        builder.AddAttribute(97, "for", "txt-licence");
                        builder.AddAttribute(98, "class", "text-nowrap width-set");
                        builder.AddAttribute(99, CssScope);
                        builder.AddContent(100, Globals.Langu.Term("main.name"));
                        builder.CloseElement();
                        builder.AddMarkupContent(101, "\r\n");
                        builder.OpenElement(102, "input");
                        builder.AddAttribute(103, "type", "text");
                        builder.AddAttribute(104, "class", "form-control");
                        builder.AddAttribute(105, "id", "txt-licence");
                        builder.AddAttribute(106, "name", "unique-name");
                        builder.AddAttribute(107, "placeholder", Globals.Langu.Term("main.enterYourNameHere"));
                        builder.AddAttribute(108, "autocomplete", "nope");
                        builder.AddAttribute(109, "value", BindConverter.FormatValue(CustName));
                        // Same binding pattern as the key field, writing CustName on change.
                        builder.AddAttribute(110, "onchange", EventCallback.Factory.CreateBinder(this, value => CustName = value, CustName));
                        builder.SetUpdatesAttributeName("value");
                        builder.AddAttribute(111, CssScope);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(112, "\r\n");
                        builder.OpenElement(113, "label");
                        builder.AddAttribute(114, "class", "error");
                        builder.AddAttribute(115, CssScope);
                        builder.AddContent(116, CustNameMsg);
                        builder.CloseElement();
                        builder.AddMarkupContent(117, "\r\n");
                        builder.OpenElement(118, "div");
                        builder.AddAttribute(119, "class", "d-flex gap-2 align-items-center mt-0 mb-0");
                        builder.AddAttribute(120, CssScope);
                        builder.OpenElement(121, "label");
                        builder.AddAttribute(122, "for", "txt-licence");
                        builder.AddAttribute(123, "class", "text-nowrap width-set");
                        builder.AddAttribute(124, CssScope);
                        builder.AddContent(125, Globals.Langu.Term("main.email"));
                        builder.CloseElement();
                        builder.AddMarkupContent(126, "\r\n");
                        builder.OpenElement(127, "input");
                        builder.AddAttribute(128, "type", "email");
                        builder.AddAttribute(129, "class", "form-control color-black");
                        builder.AddAttribute(130, "placeholder", Globals.Langu.Term("main.enterYourEmailHere"));
                        builder.AddAttribute(131, "id", "newPw");
                        builder.AddAttribute(132, "autocomplete", "nope");
                        builder.AddAttribute(133, "value", BindConverter.FormatValue(CustEmail));
                        // Same binding pattern, writing CustEmail on change.
                        builder.AddAttribute(134, "onchange", EventCallback.Factory.CreateBinder(this, value => CustEmail = value, CustEmail));
                        builder.SetUpdatesAttributeName("value");
                        builder.AddAttribute(135, CssScope);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(136, "\r\n");
                        builder.OpenElement(137, "label");
                        builder.AddAttribute(138, "class", "error");
                        builder.AddAttribute(139, CssScope);
                        // Client-side required or format message from the validation methods.
                        builder.AddContent(140, CustEmailMsg);
                        builder.CloseElement();
                        builder.AddMarkupContent(141, "\r\n");
                        builder.OpenElement(142, "label");
                        builder.AddAttribute(143, "class", "error");
                        builder.AddAttribute(144, CssScope);
                        // Server-side message from free activation, for example when the email
                        // matches no purchase.
                        builder.AddContent(145, CustEmailMessage);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(146, "\r\n");
                        builder.OpenElement(147, "div");
                        builder.AddAttribute(148, "class", "modal-footer justify-content-end");
                        builder.AddAttribute(149, CssScope);
                        builder.OpenElement(150, "button");
                        builder.AddAttribute(151, "class", "btn btn-custom");
                        // Back returns to the key entry screen through OpenLicenceModel.
                        builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenLicenceModel));
                        builder.AddAttribute(153, CssScope);
                        builder.AddContent(154, Globals.Langu.Term("main.back"));
                        builder.CloseElement();
                        // IsFreeVersion, set by the key screen's buttons, picks which activation
                        // the Activate button runs. Both buttons carry the same label.
                        if (IsFreeVersion)
                        {
                            builder.OpenElement(155, "button");
                            builder.AddAttribute(156, "class", "btn btn-custom");
                            // The lambda reads the fields at click time, so edits made after this
                            // render are sent.
                            builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActivateFreeVersion(CustEmail, CustName, License)));
                            builder.AddAttribute(158, CssScope);
                            builder.AddContent(159, Globals.Langu.Term("main.activate"));
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(160, "button");
                            builder.AddAttribute(161, "class", "btn btn-custom");
                            // Paid activation validates key, name and email, then sends them to
                            // the licence server.
                            builder.AddAttribute(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivatePaidVersion));
                            builder.AddAttribute(163, CssScope);
                            builder.AddContent(164, Globals.Langu.Term("main.activate"));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                // Closes modal-content, modal-dialog and the outer modal div in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Licence problem dialog
            if (!IsPeldaRaActivated && IsAppSettingHasIssue)
            {
                // Licence problem dialog. It offers a support link and a Close button; nothing
                // here leads back to the form.
                builder.OpenElement(165, "div");
                builder.AddAttribute(166, "class", "modal fade show");
                builder.AddAttribute(167, "id", "contactSupportModel");
                builder.AddAttribute(168, "style", "display: block;background-color: #00000082;");
                builder.AddAttribute(169, "aria-modal", "true");
                builder.AddAttribute(170, "role", "dialog");
                builder.AddAttribute(171, CssScope);
                builder.OpenElement(172, "div");
                builder.AddAttribute(173, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(174, CssScope);
                builder.OpenElement(175, "div");
                builder.AddAttribute(176, "class", "modal-content");
                builder.AddAttribute(177, CssScope);
                builder.OpenElement(178, "div");
                builder.AddAttribute(179, "class", "modal-header");
                builder.AddAttribute(180, CssScope);
                builder.OpenElement(181, "h1");
                builder.AddAttribute(182, "class", "modal-title fs-5");
                builder.AddAttribute(183, "id", "customModalLabel");
                builder.AddAttribute(184, CssScope);
                builder.AddContent(185, Globals.Langu.Term("main.activationError"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(186, "\r\n");
                builder.OpenElement(187, "div");
                builder.AddAttribute(188, "class", "modal-body");
                builder.AddAttribute(189, CssScope);
                builder.OpenElement(190, "div");
                builder.AddAttribute(191, "class", "d-flex gap-2 align-items-center mt-3 mb-2 flex-column justify-content-center");
                builder.AddAttribute(192, CssScope);
                builder.AddMarkupContent(193, "<img src=\"images/exclamation.png\" width=\"60\" class=\"me-1\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(194, "p");
                builder.AddAttribute(195, "class", "mb-0 text-center");
                builder.AddAttribute(196, CssScope);
                builder.AddContent(197, Globals.Langu.Term("main.theresAnIssueWithYourLicense"));
                builder.AddMarkupContent(198, " <br b-y2m6rdlv2v> ");
                builder.AddContent(199, Globals.Langu.Term("main.pleaseContactSupportForAssistance"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(200, "\r\n");
                builder.OpenElement(201, "div");
                builder.AddAttribute(202, "class", "modal-footer justify-content-end");
                builder.AddAttribute(203, CssScope);
                builder.OpenElement(204, "a");
                // The link wraps a button without its own handler, so the link does the
                // navigation.
                builder.AddAttribute(205, "href", "https://valtevia.com/support/");
                builder.AddAttribute(206, CssScope);
                builder.OpenElement(207, "button");
                builder.AddAttribute(208, "class", "btn btn-custom");
                builder.AddAttribute(209, CssScope);
                builder.AddContent(210, Globals.Langu.Term("main.contactSupport"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(211, "\r\n");
                builder.OpenElement(212, "button");
                builder.AddAttribute(213, "class", "btn btn-custom");
                // Close quits the whole application rather than dismissing the dialog.
                builder.AddAttribute(214, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Microsoft.Maui.Controls.Application.Current.Quit()));
                builder.AddAttribute(215, CssScope);
                builder.AddContent(216, Globals.Langu.Term("main.close"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Free licence sent dialog
            if (EmailSendPopup)
            {
                // Key-generated dialog, shown after a successful free activation. Its only button,
                // EnterLicenseKey, closes it and reopens key entry.
                builder.OpenElement(217, "div");
                builder.AddAttribute(218, "class", "modal fade show");
                builder.AddAttribute(219, "id", "emailSendModel");
                builder.AddAttribute(220, "style", "display: block;background-color: #00000082;");
                builder.AddAttribute(221, "aria-modal", "true");
                builder.AddAttribute(222, "role", "dialog");
                builder.AddAttribute(223, CssScope);
                builder.OpenElement(224, "div");
                builder.AddAttribute(225, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(226, CssScope);
                builder.OpenElement(227, "div");
                builder.AddAttribute(228, "class", "modal-content");
                builder.AddAttribute(229, CssScope);
                builder.OpenElement(230, "div");
                builder.AddAttribute(231, "class", "modal-header");
                builder.AddAttribute(232, CssScope);
                builder.OpenElement(233, "h1");
                builder.AddAttribute(234, "class", "modal-title fs-5");
                builder.AddAttribute(235, "id", "customModalLabel");
                builder.AddAttribute(236, CssScope);
                builder.AddContent(237, Globals.Langu.Term("main.licenceKeySend"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(238, "\r\n");
                builder.OpenElement(239, "div");
                builder.AddAttribute(240, "class", "modal-body");
                builder.AddAttribute(241, CssScope);
                builder.OpenElement(242, "div");
                builder.AddAttribute(243, "class", "d-flex gap-2 align-items-center mt-3 mb-2 flex-column justify-content-center");
                builder.AddAttribute(244, CssScope);
                builder.AddMarkupContent(245, "<img src=\"images/exclamation.png\" width=\"60\" class=\"me-1\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(246, "p");
                builder.AddAttribute(247, "class", "mb-0 text-center");
                builder.AddAttribute(248, CssScope);
                builder.AddContent(249, Globals.Langu.Term("main.yourLicenseKeyHasBeenGenerated"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(250, "\r\n");
                builder.OpenElement(251, "div");
                builder.AddAttribute(252, "class", "modal-footer justify-content-end");
                builder.AddAttribute(253, CssScope);
                builder.OpenElement(254, "button");
                builder.AddAttribute(255, "class", "btn btn-custom");
                builder.AddAttribute(256, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EnterLicenseKey));
                builder.AddAttribute(257, CssScope);
                builder.AddContent(258, Globals.Langu.Term("main.enterLicenseKey"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Upgrade dialog
            if (AppStateService.IsUpgradedPopup)
            {
                // Upgrade dialog, drawn while AppStateService.IsUpgradedPopup is true. The block
                // only runs then, so the computed display style is always block. Texts and
                // purchase link differ for the free and elite codes; other codes get neither text
                // nor link but still get the unlock button.
                builder.OpenElement(259, "div");
                builder.AddAttribute(260, "class", "modal fade show");
                builder.AddAttribute(261, "id", "upgradeModel");
                builder.AddAttribute(262, "style", "display: " + (AppStateService.IsUpgradedPopup ? "block" : "none") + ";background-color: #00000082;");
                builder.AddAttribute(263, "aria-modal", "true");
                builder.AddAttribute(264, "role", "dialog");
                builder.AddAttribute(265, CssScope);
                builder.OpenElement(266, "div");
                builder.AddAttribute(267, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(268, CssScope);
                builder.OpenElement(269, "div");
                builder.AddAttribute(270, "class", "modal-content");
                builder.AddAttribute(271, CssScope);
                builder.OpenElement(272, "div");
                builder.AddAttribute(273, "class", "modal-header");
                builder.AddAttribute(274, CssScope);
                builder.AddMarkupContent(275, "<img src=\"images/velrevan6.png\" width=\"150\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(276, "button");
                builder.AddAttribute(277, "type", "button");
                builder.AddAttribute(278, "class", "btn btn-transparent");
                builder.AddAttribute(279, "data-bs-dismiss", "modal");
                builder.AddAttribute(280, "aria-label", "Close");
                // The close button toggles the popup state through RefreshComponent.
                builder.AddAttribute(281, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshComponent));
                builder.AddAttribute(282, CssScope);
                builder.AddMarkupContent(283, "<img src=\"images/close.png\" width=\"20\" alt=\"image\" b-y2m6rdlv2v>");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(284, "\r\n");
                builder.OpenElement(285, "div");
                builder.AddAttribute(286, "class", "modal-body");
                builder.AddAttribute(287, CssScope);
                // The heading differs by edition: free is offered the full feature set, elite the
                // pro upgrade.
                if (Globals.ProdCode == freeCode)
                {
                    builder.OpenElement(288, "p");
                    builder.AddAttribute(289, "class", "mb-0 fw-600");
                    builder.AddAttribute(290, CssScope);
                    builder.AddContent(291, Globals.Langu.Term("main.unlockPeldaRaFeatures"));
                    builder.CloseElement();
                }
                else if (Globals.ProdCode == eliteCode)
                {
                    builder.OpenElement(292, "p");
                    builder.AddAttribute(293, "class", "mb-0 fw-600");
                    builder.AddAttribute(294, CssScope);
                    builder.AddContent(295, Globals.Langu.Term("main.unlockPeldaRaPro"));
                    builder.CloseElement();
                }
                builder.OpenElement(296, "div");
                builder.AddAttribute(297, "class", "d-flex gap-2 align-items-center mt-3 mb-2");
                builder.AddAttribute(298, CssScope);
                builder.AddMarkupContent(299, "<img src=\"images/padlock.png\" width=\"45\" class=\"me-1\" alt=\"image\" b-y2m6rdlv2v>");
                // The padlock text follows the same free or elite split as the heading.
                if (Globals.ProdCode == freeCode)
                {
                    builder.OpenElement(300, "p");
                    builder.AddAttribute(301, "class", "mb-0");
                    builder.AddAttribute(302, CssScope);
                    builder.AddContent(303, Globals.Langu.Term("main.getAllThePeldaRaFeaturesByUpgrading"));
                    builder.CloseElement();
                }
                else if (Globals.ProdCode == eliteCode)
                {
                    builder.OpenElement(304, "p");
                    builder.AddAttribute(305, "class", "mb-0");
                    builder.AddAttribute(306, CssScope);
                    builder.AddContent(307, Globals.Langu.Term("main.upgradeToProVariantMsg"));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(308, "\r\n");
                builder.OpenElement(309, "div");
                builder.AddAttribute(310, "class", "modal-footer justify-content-start");
                builder.AddAttribute(311, CssScope);
                builder.OpenElement(312, "div");
                builder.AddAttribute(313, "class", "d-flex flex-wrap gap-2");
                builder.AddAttribute(314, CssScope);
                builder.OpenElement(315, "div");
                builder.AddAttribute(316, CssScope);
                builder.OpenElement(317, "label");
                builder.AddAttribute(318, "class", "d-block text-small");
                builder.AddAttribute(319, CssScope);
                builder.AddContent(320, Globals.Langu.Term("main.needLicense"));
                builder.CloseElement();
                // The purchase link also depends on the edition. Each link wraps a button that has
                // no handler of its own.
                if (Globals.ProdCode == freeCode)
                {
                    builder.OpenElement(321, "a");
                    builder.AddAttribute(322, "href", "https://videotool.example/");
                    builder.AddAttribute(323, CssScope);
                    builder.OpenElement(324, "button");
                    builder.AddAttribute(325, "class", "btn btn-custom");
                    builder.AddAttribute(326, CssScope);
                    builder.AddMarkupContent(327, "<img src=\"images/lock.png\" width=\"20\" alt=\"image\" b-y2m6rdlv2v> ");
                    builder.AddContent(328, Globals.Langu.Term("main.upgradePeldaRa"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (Globals.ProdCode == eliteCode)
                {
                    builder.OpenElement(329, "a");
                    builder.AddAttribute(330, "href", "https://videotool.example/pro");
                    builder.AddAttribute(331, CssScope);
                    builder.OpenElement(332, "button");
                    builder.AddAttribute(333, "class", "btn btn-custom");
                    builder.AddAttribute(334, CssScope);
                    builder.AddMarkupContent(335, "<img src=\"images/lock.png\" width=\"20\" alt=\"image\" b-y2m6rdlv2v> ");
                    builder.AddContent(336, Globals.Langu.Term("main.upgradePeldaRa"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(337, "\r\n");
                builder.OpenElement(338, "div");
                builder.AddAttribute(339, CssScope);
                builder.OpenElement(340, "label");
                builder.AddAttribute(341, "class", "d-block text-small");
                builder.AddAttribute(342, CssScope);
                builder.AddContent(343, Globals.Langu.Term("main.gotLicense"));
                builder.CloseElement();
                builder.AddMarkupContent(344, "\r\n");
                builder.OpenElement(345, "button");
                builder.AddAttribute(346, "class", "btn btn-custom");
                // The unlock button leads to the key entry screen through ActivatePeldaRa.
                builder.AddAttribute(347, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivatePeldaRa));
                builder.AddAttribute(348, CssScope);
                builder.AddMarkupContent(349, "<img src=\"images/crown.png\" width=\"20\" alt=\"image\" b-y2m6rdlv2v> ");
                builder.AddContent(350, Globals.Langu.Term("main.unlockFeatures"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Pending uploads dialog
            if (ShowPendingTask)
            {
                // Pending task prompt with an inline z-index of 9999999. No deletes the pending
                // tasks and Yes starts them.
                builder.OpenElement(351, "div");
                builder.AddAttribute(352, "class", "modal fade show");
                builder.AddAttribute(353, "id", "deleteModal");
                builder.AddAttribute(354, "tabindex", "-1");
                builder.AddAttribute(355, "aria-labelledby", "customModalLabel");
                builder.AddAttribute(356, "style", "display: block; z-index:9999999;");
                builder.AddAttribute(357, CssScope);
                builder.OpenElement(358, "div");
                builder.AddAttribute(359, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(360, CssScope);
                builder.OpenElement(361, "div");
                builder.AddAttribute(362, "class", "modal-content");
                builder.AddAttribute(363, CssScope);
                builder.OpenElement(364, "div");
                builder.AddAttribute(365, "class", "modal-header");
                builder.AddAttribute(366, CssScope);
                builder.OpenElement(367, "h5");
                builder.AddAttribute(368, "class", "modal-title");
                builder.AddAttribute(369, "id", "exampleModalLabel");
                builder.AddAttribute(370, CssScope);
                builder.AddContent(371, Globals.Langu.Term("main.uploadVideo"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(372, "\r\n");
                builder.OpenElement(373, "div");
                builder.AddAttribute(374, "class", "modal-body");
                builder.AddAttribute(375, CssScope);
                builder.OpenElement(376, "div");
                builder.AddAttribute(377, "class", "d-flex gap-2 align-items-center");
                builder.AddAttribute(378, CssScope);
                builder.AddMarkupContent(379, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(380, "p");
                builder.AddAttribute(381, "class", "mb-0");
                builder.AddAttribute(382, CssScope);
                builder.AddContent(383, Globals.Langu.Term("main.thereAreSomePendingVideosForUploading"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(384, "\r\n");
                builder.OpenElement(385, "div");
                builder.AddAttribute(386, "class", "modal-footer");
                builder.AddAttribute(387, CssScope);
                builder.OpenElement(388, "button");
                builder.AddAttribute(389, "type", "button");
                builder.AddAttribute(390, "class", "btn btn-secondary");
                builder.AddAttribute(391, "id", "close-modal");
                // No deletes every pending task and shows a success toast.
                builder.AddAttribute(392, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, No_Click));
                builder.AddAttribute(393, CssScope);
                builder.AddContent(394, Globals.Langu.Term("main.no"));
                builder.CloseElement();
                builder.AddMarkupContent(395, "\r\n");
                builder.OpenElement(396, "button");
                builder.AddAttribute(397, "type", "button");
                builder.AddAttribute(398, "class", "btn btn-danger");
                // Yes is styled as the danger button but starts the tasks rather than deleting
                // them.
                builder.AddAttribute(399, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Yes_Click));
                builder.AddAttribute(400, CssScope);
                builder.AddContent(401, Globals.Langu.Term("main.yes"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Connection error dialog
            if (!AppStateService.IsInternetConnected)
            {
                // Connection error dialog, drawn while AppStateService reports no connection.
                // Restart relaunches the executable at once, and OK asks the service to close the
                // popup.
                builder.OpenElement(402, "div");
                builder.AddAttribute(403, "class", "modal fade show");
                builder.AddAttribute(404, "id", "deleteModal");
                builder.AddAttribute(405, "tabindex", "-1");
                builder.AddAttribute(406, "aria-labelledby", "customModalLabel");
                builder.AddAttribute(407, "style", "display: block; z-index:9999999;");
                builder.AddAttribute(408, CssScope);
                builder.OpenElement(409, "div");
                builder.AddAttribute(410, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(411, CssScope);
                builder.OpenElement(412, "div");
                builder.AddAttribute(413, "class", "modal-content");
                builder.AddAttribute(414, CssScope);
                builder.OpenElement(415, "div");
                builder.AddAttribute(416, "class", "modal-header");
                builder.AddAttribute(417, CssScope);
                builder.OpenElement(418, "h5");
                builder.AddAttribute(419, "class", "modal-title");
                builder.AddAttribute(420, "id", "exampleModalLabel");
                builder.AddAttribute(421, CssScope);
                builder.AddContent(422, Globals.Langu.Term("main.connectionError"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(423, "\r\n");
                builder.OpenElement(424, "div");
                builder.AddAttribute(425, "class", "modal-body");
                builder.AddAttribute(426, CssScope);
                builder.OpenElement(427, "div");
                builder.AddAttribute(428, "class", "d-flex gap-2 align-items-center");
                builder.AddAttribute(429, CssScope);
                builder.AddMarkupContent(430, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(431, "p");
                builder.AddAttribute(432, "class", "mb-0");
                builder.AddAttribute(433, CssScope);
                builder.AddContent(434, Globals.Langu.Term("main.connectionErrorMsg"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(435, "\r\n");
                builder.OpenElement(436, "div");
                builder.AddAttribute(437, "class", "modal-footer");
                builder.AddAttribute(438, CssScope);
                builder.OpenElement(439, "button");
                builder.AddAttribute(440, "type", "button");
                builder.AddAttribute(441, "class", "btn btn-danger");
                // Restart starts a new process from the same executable and quits this one, with
                // no delay.
                builder.AddAttribute(442, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RestartApp_Click));
                builder.AddAttribute(443, CssScope);
                builder.AddContent(444, Globals.Langu.Term("main.restart"));
                builder.CloseElement();
                builder.AddMarkupContent(445, "\r\n");
                builder.OpenElement(446, "button");
                builder.AddAttribute(447, "type", "button");
                builder.AddAttribute(448, "class", "btn btn-secondary");
                builder.AddAttribute(449, "id", "close-modal");
                builder.AddAttribute(450, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OkInternet_Click));
                builder.AddAttribute(451, CssScope);
                builder.AddContent(452, Globals.Langu.Term("main.ok"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Update dialog
            if (IsUpdateAvailable)
            {
                // Update dialog, open while IsUpdateAvailable is true. PercentUpdate and
                // IsDownloadDone choose what its body and footer show.
                builder.OpenElement(453, "div");
                builder.AddAttribute(454, "class", "modal fade show");
                builder.AddAttribute(455, "id", "upateModal");
                builder.AddAttribute(456, "tabindex", "-1");
                builder.AddAttribute(457, "aria-labelledby", "updateModalLabel");
                builder.AddAttribute(458, "aria-modal", "true");
                builder.AddAttribute(459, "role", "dialog");
                builder.AddAttribute(460, "style", "display: block;");
                builder.AddAttribute(461, CssScope);
                builder.OpenElement(462, "div");
                builder.AddAttribute(463, "class", "modal-dialog modal-dialog-centered modal-dialog-scrollable");
                builder.AddAttribute(464, CssScope);
                builder.OpenElement(465, "div");
                builder.AddAttribute(466, "class", "modal-content");
                builder.AddAttribute(467, CssScope);
                builder.AddMarkupContent(468, "<div class=\"modal-header\" b-y2m6rdlv2v><img src=\"images/velrevan6.png\" width=\"150\" alt=\"logo\" b-y2m6rdlv2v></div>\r\n");
                builder.OpenElement(469, "div");
                builder.AddAttribute(470, "class", "modal-body");
                builder.AddAttribute(471, CssScope);
                builder.OpenElement(472, "div");
                builder.AddAttribute(473, "class", "fs-20 mb-4");
                builder.AddAttribute(474, CssScope);
                builder.AddContent(475, Globals.Langu.Term("main.updateAvailable"));
                builder.CloseElement();
                builder.AddMarkupContent(476, "\r\n");
                builder.OpenElement(477, "div");
                builder.AddAttribute(478, "class", "d-flex gap-3 align-items-center");
                builder.AddAttribute(479, CssScope);
                builder.AddMarkupContent(480, "<div b-y2m6rdlv2v><img src=\"images/update.png\" width=\"150\" alt=\"image\" b-y2m6rdlv2v></div>\r\n");
                builder.OpenElement(481, "div");
                builder.AddAttribute(482, CssScope);
                builder.OpenElement(483, "h6");
                builder.AddAttribute(484, "class", "fw-500");
                builder.AddAttribute(485, CssScope);
                builder.AddContent(486, Globals.Langu.Term("main.pleaseDownloadNewVersion"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(487, "\r\n");
                builder.OpenElement(488, "div");
                builder.AddAttribute(489, CssScope);
                builder.OpenElement(490, "div");
                builder.AddAttribute(491, "class", "mt-3 position-relative");
                builder.AddAttribute(492, CssScope);
                // The percentage and bar appear once any progress has been reported. Example: 42.6
                // shows as 43% through Math.Round, while the bar width uses the unrounded value.
                if (Globals.PercentUpdate > 0)
                {
                    builder.OpenElement(493, "div");
                    builder.AddAttribute(494, "class", "text-center pro-pre");
                    builder.AddAttribute(495, CssScope);
                    builder.AddContent(496, Math.Round(Globals.PercentUpdate));
                    builder.AddContent(497, "%");
                    builder.CloseElement();
                    builder.AddMarkupContent(498, "\r\n");
                    builder.OpenElement(499, "div");
                    builder.AddAttribute(500, "class", "pro-dow-con");
                    builder.AddAttribute(501, CssScope);
                    builder.OpenElement(502, "div");
                    builder.AddAttribute(503, "class", "pro-dow");
                    // The bar width follows the raw percentage, so it reaches full width at 100.
                    builder.AddAttribute(504, "style", "width: " + Globals.PercentUpdate.ToString() + "%;");
                    builder.AddAttribute(505, CssScope);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(506, "\r\n");
                builder.OpenElement(507, "div");
                builder.AddAttribute(508, "class", "modal-footer");
                builder.AddAttribute(509, CssScope);
                // Footer states: before any progress a Download button, during the download a
                // disabled Downloading button, and after IsDownloadDone an Install button. Remind
                // me later is always present.
                if (!IsDownloadDone)
                {
                    if (Globals.PercentUpdate > 0)
                    {
                        builder.OpenElement(510, "button");
                        builder.AddAttribute(511, "type", "button");
                        builder.AddAttribute(512, "class", "btn btn-custom");
                        // AddAttribute with only a name renders disabled as a present attribute,
                        // so the button cannot be clicked while downloading.
                        builder.AddAttribute(513, "disabled");
                        builder.AddAttribute(514, CssScope);
                        builder.AddContent(515, Globals.Langu.Term("main.downloading"));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(516, "button");
                        builder.AddAttribute(517, "type", "button");
                        builder.AddAttribute(518, "class", "btn btn-custom");
                        // Download runs Update, which acts only when the check returned
                        // "download".
                        builder.AddAttribute(519, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
                        builder.AddAttribute(520, CssScope);
                        builder.AddContent(521, Globals.Langu.Term("main.download"));
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenElement(522, "button");
                    builder.AddAttribute(523, "type", "button");
                    builder.AddAttribute(524, "class", "btn btn-custom");
                    // Install runs InstallUpdate, which hides this dialog after handing off to the
                    // updater.
                    builder.AddAttribute(525, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InstallUpdate));
                    builder.AddAttribute(526, CssScope);
                    builder.AddContent(527, Globals.Langu.Term("main.installUpdates"));
                    builder.CloseElement();
                }
                builder.OpenElement(528, "button");
                builder.AddAttribute(529, "type", "button");
                builder.AddAttribute(530, "class", "btn btn-secondary");
                builder.AddAttribute(531, "data-bs-dismiss", "modal");
                // Remind me later only hides the dialog until the next start.
                builder.AddAttribute(532, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemindLater));
                builder.AddAttribute(533, CssScope);
                builder.AddContent(534, Globals.Langu.Term("main.remindMeLater"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Older edition dialog
            if (IsOlderVersion)
            {
                // Older edition dialog, shown when CheckLicense found an active licence for a
                // product code outside the accepted four. Close quits the app, and the upgrade
                // button opens key entry through ActivateNewLicense.
                builder.OpenElement(535, "div");
                builder.AddAttribute(536, "class", "modal fade show");
                builder.AddAttribute(537, "id", "deleteModal");
                builder.AddAttribute(538, "tabindex", "-1");
                builder.AddAttribute(539, "aria-labelledby", "customModalLabel");
                builder.AddAttribute(540, "style", "display: block; z-index:9999999;");
                builder.AddAttribute(541, CssScope);
                builder.OpenElement(542, "div");
                builder.AddAttribute(543, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(544, CssScope);
                builder.OpenElement(545, "div");
                builder.AddAttribute(546, "class", "modal-content");
                builder.AddAttribute(547, CssScope);
                builder.OpenElement(548, "div");
                builder.AddAttribute(549, "class", "modal-header");
                builder.AddAttribute(550, CssScope);
                builder.OpenElement(551, "h5");
                builder.AddAttribute(552, "class", "modal-title");
                builder.AddAttribute(553, "id", "exampleModalLabel");
                builder.AddAttribute(554, CssScope);
                builder.AddContent(555, Globals.Langu.Term("main.licenseIssue"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(556, "\r\n");
                builder.OpenElement(557, "div");
                builder.AddAttribute(558, "class", "modal-body");
                builder.AddAttribute(559, CssScope);
                builder.OpenElement(560, "div");
                builder.AddAttribute(561, "class", "d-flex gap-2 align-items-center");
                builder.AddAttribute(562, CssScope);
                builder.AddMarkupContent(563, "<img src=\"images/exclamation.png\" width=\"50\" class=\"top-0\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(564, "p");
                builder.AddAttribute(565, "class", "mb-0");
                builder.AddAttribute(566, CssScope);
                builder.AddContent(567, Globals.Langu.Term("main.licenseIssue-msg"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(568, "\r\n");
                builder.OpenElement(569, "div");
                builder.AddAttribute(570, "class", "modal-footer");
                builder.AddAttribute(571, CssScope);
                builder.OpenElement(572, "button");
                builder.AddAttribute(573, "type", "button");
                builder.AddAttribute(574, "class", "btn btn-secondary");
                builder.AddAttribute(575, "id", "close-modal");
                builder.AddAttribute(576, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Microsoft.Maui.Controls.Application.Current.Quit()));
                builder.AddAttribute(577, CssScope);
                builder.AddContent(578, Globals.Langu.Term("main.closeApp"));
                builder.CloseElement();
                builder.AddMarkupContent(579, "\r\n");
                builder.OpenElement(580, "button");
                builder.AddAttribute(581, "type", "button");
                builder.AddAttribute(582, "class", "btn btn-custom");
                builder.AddAttribute(583, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateNewLicense));
                builder.AddAttribute(584, CssScope);
                builder.AddContent(585, Globals.Langu.Term("main.upgradePeldaRa"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Invalid older licence dialog
            if (IsOlderInvalidLicense)
            {
                // Invalid older licence dialog, shown when activation returned active for an
                // unaccepted product code. The user can quit or enter another key; both older
                // edition dialogs use ActivateNewLicense.
                builder.OpenElement(586, "div");
                builder.AddAttribute(587, "class", "modal fade show");
                builder.AddAttribute(588, "id", "deleteModal");
                builder.AddAttribute(589, "tabindex", "-1");
                builder.AddAttribute(590, "aria-labelledby", "customModalLabel");
                builder.AddAttribute(591, "style", "display: block; z-index:9999999;");
                builder.AddAttribute(592, CssScope);
                builder.OpenElement(593, "div");
                builder.AddAttribute(594, "class", "modal-dialog modal-dialog-centered");
                builder.AddAttribute(595, CssScope);
                builder.OpenElement(596, "div");
                builder.AddAttribute(597, "class", "modal-content");
                builder.AddAttribute(598, CssScope);
                builder.OpenElement(599, "div");
                builder.AddAttribute(600, "class", "modal-header");
                builder.AddAttribute(601, CssScope);
                builder.OpenElement(602, "h5");
                builder.AddAttribute(603, "class", "modal-title");
                builder.AddAttribute(604, "id", "exampleModalLabel");
                builder.AddAttribute(605, CssScope);
                builder.AddContent(606, Globals.Langu.Term("main.invalidLicense"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(607, "\r\n");
                builder.OpenElement(608, "div");
                builder.AddAttribute(609, "class", "modal-body");
                builder.AddAttribute(610, CssScope);
                builder.OpenElement(611, "div");
                builder.AddAttribute(612, "class", "d-flex gap-2 align-items-center");
                builder.AddAttribute(613, CssScope);
                builder.AddMarkupContent(614, "<img src=\"images/exclamation.png\" width=\"50\" class=\"top-0\" alt=\"image\" b-y2m6rdlv2v>\r\n");
                builder.OpenElement(615, "p");
                builder.AddAttribute(616, "class", "mb-0");
                builder.AddAttribute(617, CssScope);
                builder.AddContent(618, Globals.Langu.Term("main.invalidLicense-msg"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(619, "\r\n");
                builder.OpenElement(620, "div");
                builder.AddAttribute(621, "class", "modal-footer");
                builder.AddAttribute(622, CssScope);
                builder.OpenElement(623, "button");
                builder.AddAttribute(624, "type", "button");
                builder.AddAttribute(625, "class", "btn btn-secondary");
                builder.AddAttribute(626, "id", "close-modal");
                builder.AddAttribute(627, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Microsoft.Maui.Controls.Application.Current.Quit()));
                builder.AddAttribute(628, CssScope);
                builder.AddContent(629, Globals.Langu.Term("main.closeApp"));
                builder.CloseElement();
                builder.AddMarkupContent(630, "\r\n");
                builder.OpenElement(631, "button");
                builder.AddAttribute(632, "type", "button");
                builder.AddAttribute(633, "class", "btn btn-custom");
                builder.AddAttribute(634, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateNewLicense));
                builder.AddAttribute(635, CssScope);
                builder.AddContent(636, Globals.Langu.Term("main.re-enterLicense"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
