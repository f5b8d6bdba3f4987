/*
 * Builds requests to the YouTube Data API for keyword video searches, optionally routed through a
 * proxy. The four-argument constructor picks one proxy line from a CRLF-separated list, and
 * CreateProxy parses it into a WebProxy that is recorded in ProxyServersList. GetVideosForKeyword
 * turns a keyword plus the instance's Region and Lang into query parameters and hands them to an
 * overload with the "search" endpoint. The static Analyzed* properties are shared by every
 * instance, so the most recent write wins.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using static ElvaLix.Classes.Functions;
using VelrevanModels;
using static VelrevanModels.ChannelPageModel;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        public YouTuber() { }
        /// <summary>
        /// Static, so one analyzed video's details are visible to all instances at once.
        /// </summary>
        public static string AnalyzedVideoUrl { get; set; }
        public static string AnalyzedVideoTitle { get; set; }
        public static string AnalyzedVideoDescription { get; set; }
        public static string AnalyzedThumbnail {get; set;}
        public static string AnalyzedLikes { get; set; }
        public static string AnalyzedComments { get; set; }
        public static string AnalyzedViews { get; set; }
        public static string AnalyzedViewsToLikes { get; set; }

        public string ProxyServers { get; set; }
        public bool UseProxy { get; set; }
        public string Lang { get; set; }
        public string Region { get; set; }
        
        public const string OAUTH_CLIENT_ID = "YOUR_OAUTH_CLIENT_ID";
        public const string OAUTH_REDIR_URI = "urn:ietf:wg:oauth:2.0:oob";
        public const string OAUTH_SCOPE = "https://www.googleapis.com/auth/youtube.force-ssl";
        public const string OAUTH_URL = "https://accounts.google.com/o/oauth2/auth";
        public const string YT_BASE_URL = "https://www.googleapis.com/youtube/v3/";
        public const string OAUTH_SHORT_TOKEN = "https://accounts.google.com/o/oauth2/token";
        public const string UPLOAD_REQUEST_URL = "https://www.googleapis.com/upload/youtube/v3/videos?uploadType=resumable&part=snippet,status";
        private const string YT_URL = "https://youtube.com";
        
        public const string OAUTH_CLIENT_SECRET = "YOUR_OAUTH_CLIENT_SECRET";
       
        private const string APIKEY_YOUTUBE = "YOUR_YOUTUBE_API_KEY";
        private HttpClient _client = Globals.Client;
        public static string RefresToken;
        private WebHeaderCollection _responseHeaders;
        public bool flag;
        /// <summary>
        /// The [id] token is a placeholder meant to be replaced by a video id.
        /// </summary>
        public const string tubeThumb = "https://i.ytimg.com/vi/[id]/hqdefault.jpg";
        public const string APPLICATION_NAME = "peldara";
        private const string GOOG_VID_KEYWORD_SRCH = "http://gdata.youtube.com/feeds/api/videos?q=";
        private const string YT_WATCH_URL = "http://www.youtube.com/watch?v=";
        public int _rank = 1;
        public List<Proxy> ProxyServersList { get; set; }
        private Random _random = new Random();

        private int _vidNums;


        /// <summary>
        /// proxies holds one proxy per CRLF-separated line; a single line is used directly, and
        /// several lines lead to a random pick.
        /// </summary>
        public YouTuber(bool useproxy, string proxies, string lang, string region)
        {
            UseProxy = useproxy;
            string finalproxy = "";
            var proxiesList = proxies.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (proxiesList.Count() == 1)
            {
                finalproxy = proxiesList[0];
            }
            else if (!string.IsNullOrEmpty(proxies))
            {
                var proxiesCount = proxiesList.Count();
                Random rnd = new Random();
                // Random.Next has an exclusive upper bound, so with three lines proxyNumber is 0,
                // 1 or 2.
                var proxyNumber = rnd.Next(0, proxiesCount);
                finalproxy = proxiesList[proxyNumber];
            }

            ProxyServers = finalproxy;
            Lang = lang;
            Region = region;
            // The proxy branches pick from this list.
            ProxyServersList = new List<Proxy>();
            // CreateProxy reads UseProxy and ProxyServers, so both must be set before this call.
            var webProxy = CreateProxy();
            if (webProxy != null)
            {
                var credentials = webProxy.Credentials as NetworkCredential;
                ProxyServersList.Add(new Proxy { Host = webProxy.Address.Host, Port = webProxy.Address.Port, Login = credentials?.UserName, Password = credentials?.Password });
            }
        }
        /// <summary>
        /// Skips proxy setup entirely, so ProxyServersList, Lang and Region keep their defaults and
        /// ProxyServersList stays null.
        /// </summary>
        public YouTuber(UploadVideoModel.UploadedVideo upload, Accounts Channel)
        {
            _upload = upload;
            _channel = Channel;
        }

        /// <summary>
        /// Returns null unless UseProxy is true and ProxyServers is non-empty; otherwise parses the
        /// form host[:port][(user|password)].
        /// </summary>
        private WebProxy CreateProxy()
        {
            if (UseProxy && !string.IsNullOrEmpty(ProxyServers))
            {
                var username = "";
                var password = "";
                
                if(ProxyServers.Contains("(") && ProxyServers.EndsWith(")"))
                {
                    var prox = ProxyServers.Substring(ProxyServers.IndexOf("(") + 1);
                    // Drops the trailing ")" that the EndsWith check guarantees.
                    prox = prox.Substring(0, prox.Length - 1);
                    var proxdeets = prox.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    username = proxdeets[0];
                    password = proxdeets[1];
                    // Rewrites the ProxyServers property itself, so a second call sees the address
                    // without credentials.
                    ProxyServers = ProxyServers.Substring(0, ProxyServers.IndexOf("("));
                }
                var proxyservers = ProxyServers.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                WebProxy webProxy = new WebProxy();
                // With no colon the whole string goes to the single-string WebProxy constructor;
                // otherwise the second part is parsed as the port number.
                if (proxyservers.Count() == 1)
                {
                    webProxy = new WebProxy(proxyservers[0]);
                }
                else
                {
                    webProxy = new WebProxy(proxyservers[0],
                                                Convert.ToInt32(proxyservers[1]));
                }
                // Credentials are attached only when a password is present, so a username with an
                // empty password is dropped.
                if (!string.IsNullOrEmpty(password))
                {
                    var credentials = new NetworkCredential(username, password);
                    webProxy.Credentials = credentials;
                }
                return webProxy;
            }
            return null;
        }

        /// <summary>
        /// qty is stored in _vidNums and also passed on, so both the field and the overload see the
        /// requested count.
        /// </summary>
        public async Task<List<VideoInfo>> GetVideosForKeyword(string keyword, int qty)
        {
            _vidNums = qty;
            var info = new List<VideoInfo>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("q", keyword);
            // regionCode and relevanceLanguage are added only when set, so an empty Region or Lang
            // leaves the search unfiltered on that axis.
            if (!string.IsNullOrEmpty(Region))
            {
                parameters.Add("regionCode", Region);
            }
            if (!string.IsNullOrEmpty(Lang))
            {
                parameters.Add("relevanceLanguage", Lang);
            }
            return await GetVideosForKeyword("search", parameters, qty);
        }
    }


}
