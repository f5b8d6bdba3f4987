/*
 * Holds app-wide state and helpers: one HTTP client that keeps cookies, service references filled
 * by Initialize, upload progress values, and user settings that read and write the platform
 * Preferences store on each access. Initialize must run with the built app's service provider
 * before the two service fields are read. The path helpers build and create a per-company,
 * per-version folder under the roaming application data directory, which holds the settings and
 * database files. IsFeatureAllowed uses a one-time UTC time fetch and a local free-use record to
 * cap each feature at USE_COUNT uses per UTC day.
 */
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using ElvaLix.Classes;
using ElvaLix.Services;

namespace ElvaLix
{
    public static class Globals
    {
        // HTTP CLIENTS
        public static HttpClient Client;
        /// <summary>
        /// Configured in the static constructor before Client wraps it, so every request through
        /// Client shares this one cookie container.
        /// </summary>
        public static HttpClientHandler _clientHandler = new HttpClientHandler();

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        public static InternetConnectivityService _internetConnectivityService;
        public static AppStateService _appStateService;

        // Constants
        public const int USE_COUNT = 1;

        // Company And Software data
        public static readonly string COMPANY_NAME = "Valtevia";

        public static string APP_NAME = "PeldaRa";

        /// <summary>
        /// The last folder of the app data path, so changing it moves settings, database and
        /// downloads to a new, empty directory.
        /// </summary>
        public static string APP_NAME_WITH_VERSION = "PeldaRa 6";

        public static readonly string DB_FILE = "peldara6.db";

        /// <summary>
        /// Evaluated during static initialization, so first touching Globals already creates the
        /// data folders through GetAppDataPath.
        /// </summary>
        public static string SettingsFile { get; set; } = Path.Combine(GetAppDataPath(), "settings.db");

        /// <summary>
        /// Cached UTC time from IsFeatureAllowed; null means not yet fetched, and once set it is
        /// reused for the rest of the process.
        /// </summary>
        public static DateTime? NowTime = null;

        public static String ErrorName;

        public static string APP_VERSION = "PeldaRa (v6.3)";
        public static string VERSION_STRING = "6.3";

        // Update related
        public static string APP_CAST_URL = "https://updates.example/appcasts/peldara6.json";
        public static bool IsHideProgressBarUpdate = true;
        public static double PercentUpdate = 0;

        // OpenAI Instance
        public static AIBrain aiBrain = new AIBrain();
        public static string ACTIVE_SIDEBAR_SECTION = "/home";

        public static bool IsBusy = false;
        public static bool IsError = false;

        //Upload
        public static System.Timers.Timer TimerStateChange = new System.Timers.Timer();
        public static double PercentDailyMotionUpload = 0;
        public static double PercentVimeoUpload = 0;
        public static double PercentYouTubeUpload = 0;

        public static bool ShowYoutubeUploadProgress = false;
        public static bool ShowDailyMotionUploadProgress = false;
        public static bool ShowVimeoUploadProgress = false;

        public static string ProdCode = String.Empty;
        public static string SaleCode = String.Empty;

        //Footer
        public static Langu.Langu Langu { get; set; }

        /// <summary>
        /// Runs once, before Globals is first used. With AllowAutoRedirect off, 3xx responses come
        /// back to the caller instead of being followed.
        /// </summary>
        static Globals()
        {
            _clientHandler.UseCookies = true;
            _clientHandler.CookieContainer = new System.Net.CookieContainer();
            _clientHandler.AllowAutoRedirect = false;
            Client = new HttpClient(_clientHandler);
        }

        /// <summary>
        /// Call once after the app is built; GetRequiredService throws if either service is not
        /// registered.
        /// </summary>
        public static void Initialize(IServiceProvider serviceProvider)
        {
            _internetConnectivityService = serviceProvider.GetRequiredService<InternetConnectivityService>();
            _appStateService = serviceProvider.GetRequiredService<AppStateService>();
        }

        public static VelrevanModels.SettingsManager Settings { get; set; }

        /// <summary>
        /// Each get and set goes straight to Preferences, so values persist across launches with no
        /// in-memory copy, and an unset key yields the default passed to Get.
        /// </summary>
        public static string UserEmail
        {
            get
            // https://learn.microsoft.com/en-us/dotnet/maui/platform-integration/storage/preferences
            {
                return Preferences.Get("UserEmail", string.Empty);
            }
            set
            {
                Preferences.Set("UserEmail", value);
            }
        }

        public static string APIKeyOpenAI
        {
            get
            {
                return Preferences.Get("APIKeyOpenAI", string.Empty);
            }
            set
            {
                Preferences.Set("APIKeyOpenAI", value);
            }
        }


        public static bool UseProxies
        {
            get
            {
                return Preferences.Get("UseProxies", false);
            }
            set
            {
                Preferences.Set("UseProxies", value);
            }
        }

        /// <summary>
        /// Lang, AppLanguage, Language and LanguageAI each use their own key, so setting one leaves
        /// the others unchanged.
        /// </summary>
        public static string Lang
        {
            get
            {
                return Preferences.Get("Lang", "en"); //default =en
            }
            set
            {
                Preferences.Set("Lang", value);
            }
        }

        public static string AppLanguage
        {
            get
            {
                return Preferences.Get("AppLanguage", "en"); //default =en
            }
            set
            {
                Preferences.Set("AppLanguage", value);
            }
        }

        public static string ProxyAddress
        {
            get
            {
                return Preferences.Get("ProxyAddress", string.Empty);
            }
            set
            {
                Preferences.Set("ProxyAddress", value);
            }
        }

        public static string Region
        {
            get
            {
                return Preferences.Get("Region", "us");
            }
            set
            {
                Preferences.Set("Region", value);
            }
        }

        /// <summary>
        /// Reads true until something stores false.
        /// </summary>
        public static bool IsDefaultSettings
        {
            get
            {
                return Preferences.Get("IsDefaultSettings", true);
            }
            set
            {
                Preferences.Set("IsDefaultSettings", value);
            }
        }

        public static string UserApiKey
        {
            get
            {
                return Preferences.Get("UserApiKey", string.Empty);
            }
            set
            {
                Preferences.Set("UserApiKey", value);
            }
        }

        public static string UserClientId
        {
            get
            {
                return Preferences.Get("UserClientId", string.Empty);
            }
            set
            {
                Preferences.Set("UserClientId", value);
            }
        }

        public static string UserClientSecret
        {
            get
            {
                return Preferences.Get("UserClientSecret", string.Empty);
            }
            set
            {
                Preferences.Set("UserClientSecret", value);
            }
        }

        public static string Language
        {
            get
            {
                return Preferences.Get("Language", "English"); //default =English
            }
            set
            {
                Preferences.Set("Language", value);
            }
        }

        public static string LanguageAI
        {
            get
            {
                return Preferences.Get("LanguageAI", "English"); //default =English
            }
            set
            {
                Preferences.Set("LanguageAI", value);
            }
        }

        public static bool IsUpgradedPopup = false;

        public static string TextToShowOnFooter = String.Empty;

        /// <summary>
        /// Only stores the text; nothing here raises a change notification, so the footer must read
        /// the field itself.
        /// </summary>
        public static void ShowTextOnFooter(string textToShow)
        {
            TextToShowOnFooter = textToShow;
        }

        /// <summary>
        /// Integer division truncating toward zero: Ratio(7, 2) is 3 and Ratio(-7, 2) is -3. A zero
        /// b returns a unchanged instead of throwing.
        /// </summary>
        public static int Ratio(int a, int b)
        {
            if (b != 0)
                return a / b;

            return a;
        }

        /// <summary>
        /// Uses the first threshold the value reaches and keeps up to two decimals: 1234567 gives
        /// 1.23M and 999 stays 999. Negative numbers get no suffix, and the current culture sets
        /// the decimal separator.
        /// </summary>
        public static string FormatNumber(double number)
        {
            if (number >= 1000000000) // Billion
                return (number / 1000000000).ToString("0.##") + "B";
            else if (number >= 1000000) // Million
                return (number / 1000000).ToString("0.##") + "M";
            else if (number >= 1000) // Thousand
                return (number / 1000).ToString("0.##") + "k";
            else
                return number.ToString("0.##");
        }

        /// <summary>
        /// Removes only the ASCII space; tabs and other whitespace stay.
        /// </summary>
        public static string RemoveSpaces(string input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            return input.Replace(" ", string.Empty);
        }

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return true;

            try
            {
                string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
                var regex = new Regex(pattern, RegexOptions.IgnoreCase);
                return regex.IsMatch(email);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// HttpUtility.UrlEncode writes spaces as plus signs, not %20.
        /// </summary>
        public static string URLEncode(this string str)
        {
            return System.Web.HttpUtility.UrlEncode(str);
        }

        public static bool IsNullOrEmpty(StringBuilder sb)
        {
            return sb == null || sb.Length == 0;
        }

        public enum SOFTWARE_VARIANT
        {
            TRJ6ELITE,
            TRJ6PRO,
            TRJFREE
        }

        /// <summary>
        /// Creates the folders on each call, so the returned directory exists unless creation
        /// threw.
        /// </summary>
        public static string GetAppDataPath()
        {
            CreateAppDataPath(); // No need to call Initialize separately since we create the paths here
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Globals.COMPANY_NAME,
                Globals.APP_NAME_WITH_VERSION
            );
        }

        /// <summary>
        /// Creates the company folder, then the versioned folder inside it, and leaves existing
        /// folders untouched.
        /// </summary>
        private static void CreateAppDataPath()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Create the company directory if it doesn't exist
            if (!Directory.Exists(Path.Combine(appDataPath, Globals.COMPANY_NAME)))
            {
                Directory.CreateDirectory(Path.Combine(appDataPath, Globals.COMPANY_NAME));
            }

            // Create the application-specific directory within the company directory if it doesn't exist
            if (!Directory.Exists(Path.Combine(appDataPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION)))
            {
                Directory.CreateDirectory(Path.Combine(appDataPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION));
            }
        }

        /// <summary>
        /// When the database file is missing, this only ensures its parent folder exists; it never
        /// creates the file.
        /// </summary>
        private static string GetDbPath()
        {
            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Globals.COMPANY_NAME,
                Globals.APP_NAME_WITH_VERSION,
                Globals.DB_FILE
            ) ?? "";

            if (!System.IO.File.Exists(dbPath))
            {
                // Get the directory part of the path using Path.GetDirectoryName
                string? directory = System.IO.Path.GetDirectoryName(dbPath);

                // Check if the directory exists, and if not, create it
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            return dbPath;
        }

        /// <summary>
        /// Same folder as GetAppDataPath.
        /// </summary>
        public static string GetAppDownloadPath()
        {
            CreateAppDataPath();
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            return Path.Combine(
                appDataPath,
                Globals.COMPANY_NAME,
                Globals.APP_NAME_WITH_VERSION
            );
        }

        /// <summary>
        /// No record for the feature: one is added with count USE_COUNT and the call is allowed.
        /// Same UTC date: allowed only while the count is below USE_COUNT, and the count then goes
        /// up by one. Any other date: the count resets and this use becomes the first of the new
        /// day. With USE_COUNT 1, the first call of a day returns true and the second returns
        /// false.
        /// </summary>
        public static async Task<bool> IsFeatureAllowed(string feature)
        {

            if (!NowTime.HasValue)
            {
                // A failed request, bad JSON or a missing dateTime key throws out of this method,
                // and NowTime stays null.
                var response1 = await Client.GetAsync("https://timeapi.io/api/Time/current/zone?timeZone=utc");
                var c1 = await response1.Content.ReadAsStringAsync();
                var json1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(c1);

                // Only the date part matters for the daily comparison below.
                NowTime = DateTime.Parse(json1["dateTime"]);
            }

            string dbPath = GetDbPath();
            var dbManager = new VelrevanModels.FreeUseManager(dbPath);
            var freeUse = dbManager.GetFreeUse(feature);

            if (freeUse == null)
            {
                freeUse = new VelrevanModels.FreeUseManager.FreeUse
                {
                    DateUsed = NowTime.Value,
                    Feature = feature,
                    UseCount = USE_COUNT
                };

                dbManager.Add(freeUse);
                return true;
            }

            // Compares calendar dates only, so uses at 23:59 and at 00:01 the next UTC day fall on
            // different days.
            if (freeUse.DateUsed.Date == NowTime.Value.Date)
            {
                if (freeUse.UseCount < Globals.USE_COUNT)
                {
                    freeUse.UseCount += 1;
                    freeUse.DateUsed = NowTime.Value;
                    dbManager.Update(freeUse);
                    return true;
                }
            }
            else
            {
                // The reset makes the check below pass, so the first use of a new day is stored
                // with count 1.
                freeUse.UseCount = 0;

                if (freeUse.UseCount < Globals.USE_COUNT)
                {
                    freeUse.UseCount += 1;
                    freeUse.DateUsed = NowTime.Value;
                    dbManager.Update(freeUse);
                    return true;
                }

            }

            // Reached once today's count has reached USE_COUNT.
            return false;
        }
    }
}
