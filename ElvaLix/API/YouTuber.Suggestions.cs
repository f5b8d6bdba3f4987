/*
 * Gathers keyword and hashtag suggestions for a search term and pulls video and channel IDs out of
 * YouTube URLs, alongside static state shared by every YouTuber instance. GetSuggestedTags awaits
 * the Google, YouTube and Bing fetchers one after another, each of which downloads a response and
 * cuts suggestion strings out of it by plain string searching, then merges the three lists.
 * GetSuggestedHashTags posts the term to a hashtag generator through GetHashTagPage, with a random
 * proxy when UseProxy is set, and splits the returned HTML block on spaces. A failed hashtag
 * request comes back as null and ends as an empty list rather than an exception.
 */
using Flurl;
using HtmlAgilityPack;
using Newtonsoft.Json;
using VelrevanModels;
using System.Linq;
using System.Net.Http.Json;
using static ElvaLix.Classes.Functions;
using static System.Net.Mime.MediaTypeNames;
using static ElvaLix.API.YouTuber;

namespace ElvaLix.API
{
    public partial class YouTuber
    {

        #region GLOBAL VARIABLES

        /// <summary>
        /// These fields are static, so one copy is shared by every YouTuber instance and by the
        /// other parts of this partial class.
        /// </summary>
        public static string videoId = string.Empty;
        public static VelrevanModels.UploadVideoModel.UploadedVideo _upload = new VelrevanModels.UploadVideoModel.UploadedVideo();
        public static VelrevanModels.ChannelPageModel.Accounts _channel = new VelrevanModels.ChannelPageModel.Accounts();

        public static List<string> AnalyzedHashtags { get; set; } = new List<string>();
        public static List<string> AnalyzedKeywords { get; set; } = new List<string>();
        public static List<VideoInfo> CurrentSearchedList { get; set; } = new List<VideoInfo>();
        public static string CurrentSearchedKeyword { get; set; } = string.Empty;
        public static string CurrentSearchedVdoCount { get; set; } = string.Empty;

        public static List<string> FoundTags { get; set; } = new List<string>();           //CACHED ALL TAGS
        public static List<string> FoundVdoTags { get; set; } = new List<string>();        //CACHED ALL VIDEO TAGS
        public static List<string> FoundHashtag { get; set; } = new List<string>();        //CACHED ALL HASHTAGS
        public static List<string> FoundVdoHashtag { get; set; } = new List<string>();     //CACHED ALL VIDEO HASHTAGS

        /// <summary>
        /// Keys are category ids held as strings, so lookups must use the string form, such as "20"
        /// and not 20; the name "Comedy" appears under both "23" and "34", so a lookup by name does
        /// not give one id.
        /// </summary>
        public static Dictionary<string, string> YT_CATEGORIES = new Dictionary<string, string>()
        {
            {"1", "Film & Animation"},
            {"2", "Cars & Vehicles"},
            {"10", "Music"},
            {"15", "Pets & Animals"},
            {"17", "Sports"},
            {"18", "Short Movies"},
            {"19", "Travel & Events"},
            {"20", "Gaming"},
            {"21", "Videoblogging"},
            {"22", "People & Blogs"},
            {"23", "Comedy"},
            {"24", "Entertainment"},
            {"25", "News & Politics"},
            {"26", "How-to & Style"},
            {"27", "Education"},
            {"28", "Science & Technology"},
            {"29", "Non-profits & Activism"},
            {"30", "Movies"},
            {"31", "Anime/Animation"},
            {"32", "Action/Adventure"},
            {"33", "Classics"},
            {"34", "Comedy"},
            {"35", "Documentary"},
            {"36", "Drama"},
            {"37", "Family"},
            {"38", "Foreign"},
            {"39", "Horror"},
            {"40", "Sci-Fi/Fantasy"},
            {"41", "Thriller"},
            {"42", "Shorts"},
            {"43", "Shows"},
            {"44", "Trailers"}
        };

        #endregion

        #region INTERNAL CLASSES
        /// <summary>
        /// Holds the data kept for one video; Length is nullable, so readers must allow for a
        /// missing value.
        /// </summary>
        public class VideoInfo
        {
            public string Title { get; set; }
            public string URL { get; set; }
            public long ViewCount { get; set; }
            public long CommentCount { get; set; }
            public double Rank { get; set; }
            public DateTime Published { get; set; }
            public List<string> Keywords { get; set; }
            public string Category { get; set; }
            public string Description { get; set; }

            public long NumLikes { get; set; }
            public long NumDislikes { get; set; }
            public string VideoID { get; set; }
            public string ChannelID { get; set; }
            public string ChannelTitle { get; set; }
            public string Thumbnail { get; set; }
            public string SearchPhrase { get; set; }
            public float? Length { get; set; }
        }

        #endregion

        public bool IsValidURL(string url)
        {
            Uri uriResult;
            return Uri.TryCreate(url, UriKind.Absolute, out uriResult);
        }
        public string GetVideoIDFromURL(string url)
        {
            Uri myUri = new Uri(url);
            string host = myUri.Host;

            if (host == "youtu.be" || url.Contains("shorts"))
            {
                // it is youtu.be/{ID}
                return (myUri.Segments[myUri.Segments.Count() - 1]);
            }
            
            // Is a youtube video url
            var uri = new Url(url);
            return uri.QueryParams.GetAll("v").First().ToString();
        }
        public async Task<string> GetChannelIDFromURL(string ytUrl, Proxy proxy = null)
        {
            // Load default configuration
            var html = await GetWebPageData(ytUrl, proxy);
            var configAngle = AngleSharp.Configuration.Default;
            var context = AngleSharp.BrowsingContext.New(configAngle);
            var doc = await AngleSharp.BrowsingContextExtensions.OpenAsync(context, req => req.Content(html));
            var canonicalLink = doc.QuerySelector("link[rel=canonical]");
            var urlChannel = new Uri(canonicalLink.GetAttribute("href"));
            return (urlChannel.Segments[urlChannel.Segments.Count() - 1]);

        }
        /// <summary>
        /// One request to the Data API "channels" resource asks for both the snippet and statistics
        /// parts of the given id.
        /// </summary>
        public async Task<dynamic> GetChannelDetails(string channelid)
        {
            var parms = new Dictionary<string, string>
            {
                { "part", "snippet,statistics"},
                { "id", channelid },
                {"key",   APIKEY_YOUTUBE }
            };
            return await GetYTApiResult("channels", parms);
        }

        #region "SUGGESTIONS FUNCTIONS"
        public async Task<List<string>> GetSuggestedHashTags(string hashtag)
        {
            string result = "";
            List<string> htags = new List<string>();
            // Next(Count) yields an index from 0 to Count-1; with an empty proxy list it yields 0
            // and the indexer throws.
            if (UseProxy)
            {
                int proxyIndex = _random.Next(ProxyServersList.Count);
                result = await GetHashTagPage(hashtag, ProxyServersList[proxyIndex]);
            }
            else
            {
                result = await GetHashTagPage(hashtag);
            }
            
            if (result != null)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(result);
                var htmlBody = doc.DocumentNode.SelectSingleNode(@"//div[@id='copy-hashtags-similar']");
                if (htmlBody != null)
                {
                    string str = htmlBody.InnerHtml.Replace("\n", "").Trim();
                    // Splitting on a single space turns "#a #b" into ["#a", "#b"], but two spaces
                    // in a row leave an empty entry.
                    htags = str.Split(' ').ToList();
                }
            }
            return htags;
        }
        public async Task<List<string>> GetSuggestedTags(string keyword)
        {
            List<string> suggestions = new List<string>();
            List<string> youtubeSuggestions = new List<string>();
            List<string> bingSuggestions = new List<string>();

            // The three sources are awaited in turn, so the total time is the sum of all three
            // requests.
            suggestions = await GetSuggestedGoogle(keyword);
            youtubeSuggestions = await GetSuggestedYoutube(keyword);
            bingSuggestions = await GetSuggestedBing(keyword);

            suggestions.AddRange(youtubeSuggestions);
            suggestions.AddRange(bingSuggestions);
            // Distinct uses the default case-sensitive string comparison, so "Cat" and "cat" both
            // stay.
            return suggestions.Distinct().ToList();
        }
        public async Task<string> GetHashTagPage(string keyword, Proxy proxy = null)
        {
            const string URL = "https://all-hashtag.com/library/contents/ajax_generator.php";
            const string userAgent = "Mozilla/5.0 (iPhone; CPU iPhone OS 10_3 like Mac OS X) AppleWebKit/602.1.50 (KHTML, like Gecko) CriOS/56.0.2924.75 Mobile/14E5239e Safari/602.1";
            var formContent = new FormUrlEncodedContent(new[]
                 {
                    new KeyValuePair<string, string>("keyword", keyword),
                    new KeyValuePair<string, string>("filter", "genre")
                });
            // The handler is disposed by its own using; the client is built with disposeHandler
            // false so its disposal leaves the handler alone.
            using var handler = new HttpClientHandler();
            if (proxy != null)
            {
                handler.UseProxy = true;
                handler.Proxy = proxy.GetProxy();
            }
            try
            {
                // The mobile browser user agent is sent with the form post to the hashtag
                // generator, on this request only.
                using var request = new HttpRequestMessage(HttpMethod.Post, URL) { Content = formContent };
                request.Headers.Add("User-Agent",  userAgent);
                // This client is created on every call but only sends when a proxy is given;
                // otherwise the shared _client is used.
                using var proxyClient = new HttpClient(handler, false);
                // Both a non-success status and any exception return null, which callers treat as
                // no hashtags.
                var res = await (proxy != null ? proxyClient : _client).SendAsync(request);
                if (!res.IsSuccessStatusCode)
                {
                    return null;
                }
                return await res.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in GetHashTagPage: " + e.Message);
                return null;
            }
        }

        public async Task<List<string>> GetSuggestedGoogle(string keyword)
        {
            //GET SUGGESTED FROM GOOGLE
            const string URLGOO = @"http://suggestqueries.google.com/complete/search?output=firefox&client=firefox&hl=en-US&q=";
            string url = URLGOO + Globals.URLEncode(keyword);
            string DataPage;
            if (UseProxy)
            {
                DataPage = await GetWebPageData(url);
            }
            else
            {
                DataPage = await GetWebPageData(url);
            }
            
            // Worked trace: ["cat",["cat food","cats"]] becomes "cat food","cats" after the two
            // cuts, then cat food,cats without quotes, then ["cat food", "cats"]; a suggestion
            // that itself holds a comma is split into two entries.
            string text = System.Text.RegularExpressions.Regex.Unescape(DataPage);
            // Keep only the suggestion array: what follows the first ",[" up to its closing "]".
            // The subtype numbers after it are left out, so digits in a suggestion stay.
            text = text.Substring(text.IndexOf(",[") + 2);
            // With no "]" left, IndexOf returns -1 and Substring throws.
            text = text.Substring(0, text.IndexOf("]"));
            text = text.Replace("\"", "").Replace("\\u043", "");
            // RemoveEmptyEntries keeps blanks, such as an empty array, out of the result.
            return text.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        public async Task<List<string>> GetSuggestedYoutube(string keyword)
        {
            //GET SUGGESTED FROM YOUTUBE
            const string URLYT = @"http://suggestqueries.google.com/complete/search?client=youtube&ds=yt&q=";
            string url = URLYT + Globals.URLEncode(keyword);
            string DataPage;
            if (UseProxy)
            {
                int proxyIndex = _random.Next(ProxyServersList.Count);
                DataPage = await GetWebPageData(url, ProxyServersList[proxyIndex]);
            }
            else
            {
                DataPage = await GetWebPageData(url);
            }
            string text = System.Text.RegularExpressions.Regex.Unescape(DataPage);
            string[] quotedContent = GetQuotedContentAsArray(text);
            List<string> suggestions = new List<string>();
            foreach (string quoted in quotedContent)
            {
                text = quoted;
                if (quoted.Contains(@"\u0E"))
                {
                    text = quoted.Substring(0, quoted.IndexOf(@"\u0E") - 1);
                }
                suggestions.Add(text.Replace(",0]", "").Replace("\"", "").Replace("[", "").Replace(",0", "").Replace(",", "").Replace("455]", ""));
            }
            return suggestions;
        }
        public string[] GetQuotedContentAsArray(string text)
        {
            // Objects of the exact form {"k":1,"q":"..."} are removed first so their strings are
            // not returned as suggestions.
            string strippedText = System.Text.RegularExpressions.Regex.Replace(text, @"\{\""k\"":1,\""q\"":\""[^\""]+\""\}", "");
            // The pattern takes every double-quoted run without quotes inside, so ["cat",[["cat
            // food",0]],{"k":1,"q":"x"}] yields ["cat", "cat food"]; a string holding an escaped
            // quote is split at it.
            var matches = System.Text.RegularExpressions.Regex.Matches(strippedText, "\"([^\"]*)\"");
            string[] output = new string[matches.Count];
            for (int i = 0; i < matches.Count; i++)
            {
                output[i] = matches[i].Groups[1].Value;
            }
            return output;
        }
        public async Task<List<string>> GetSuggestedBing(string keyword)
        {
            //GET SUGGESTED FROM BING
            const string URLBNG = @"https://db4.api.bing.com/qsonhs.aspx?q=";
            string url = URLBNG + Globals.URLEncode(keyword);
            string DataPage;
            if (UseProxy)
            {
                int proxyIndex = _random.Next(ProxyServersList.Count);
                DataPage = await GetWebPageData(url, ProxyServersList[proxyIndex]);
            }
            else
            {
                DataPage = await GetWebPageData(url);
            }
            var suggestions = new List<string>();
            bool more = true;
            int idxBase = 0;

            do
            {
                // Each pass finds the next "Txt": key from idxBase; the loop ends when none is
                // left.
                idxBase = DataPage.IndexOf((@"""Txt"":"), idxBase);
                if (idxBase >= 0)
                {
                    // From "Txt":"cat food","Type" the :" after the key moves idxBase to the c of
                    // cat, and the next "," ends the value, giving "cat food".
                    idxBase = DataPage.IndexOf((@":"""), idxBase) + 2;
                    // A value not followed by "," runs on to the next such pair later in the text,
                    // and with none left idxEND is -1 and Substring throws.
                    int idxEND = DataPage.IndexOf((@""","), idxBase);
                    var toInsert = DataPage.Substring(idxBase, idxEND - idxBase);
                    suggestions.Add(toInsert);
                    // Skipping three characters past idxEND steps over the closing "," and the
                    // next character, so the next search starts after this value.
                    idxBase = idxEND + 3;
                }
                else
                {
                    more = false;
                }
            } while (more);
            return suggestions;
        }
        #endregion

        #region "HASHTAGS AND TICKTOK FUNCTIONS"
        /// <summary>
        /// Video hashtags are found by GetHashTagsFromText on the description as it is passed in.
        /// </summary>
        public List<string> GetVideoHashTags(string videodescription)
        {
            return GetHashTagsFromText(videodescription);
        }
        #endregion
    }

}
