/*
 * Fetches a further page of a YouTube Data API keyword search, picked by the token passed in, and
 * turns its items into VideoInfo objects. Ranks carry on from the shared _rank field, and the list
 * is capped by the _vidNums field as well as by qty. The kept videos are then passed to
 * GetVideosStats. A failed HTTP status gives an empty list, and an exception is logged while
 * whatever was gathered so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        public async Task<List<VideoInfo>> GetVideosForKeywordNextPage(string resource, Dictionary<string, string> parameters, int qty, string nextPageToken)
        {
            List<VideoInfo> _videos = new List<VideoInfo>();
            // The built-in key is used under default settings, otherwise the user's own key.
            var yApiKey = Globals.IsDefaultSettings ? APIKEY_YOUTUBE : Globals.UserApiKey;
            var restUrl = $"{YouTuber.YT_BASE_URL}{resource}?part=snippet&maxResults={qty}&pageToken={nextPageToken}&key={yApiKey}";
            foreach (var param in parameters)
            {
                // Parameter keys are appended as given; values are URL-encoded, as on the first
                // page.
                restUrl += "&" + param.Key + "=" + Uri.EscapeDataString(param.Value);
            }
            try
            {
                var response = await this._client.GetAsync(restUrl);
                if (!response.IsSuccessStatusCode)
                {
                    return _videos;
                }
                var jsonStr = await response.Content.ReadAsStringAsync();
                dynamic results = JObject.Parse(jsonStr);
                if (results != null && results.items != null)
                {
                    foreach (var item in results.items)
                    {
                        VideoInfo video = new VideoInfo();
                        video.VideoID = item.id.videoId;
                        video.Published = Convert.ToDateTime(item.snippet.publishedAt);
                        video.Title = item.snippet.title;
                        // With _rank at 20, this page's items get 20, 21, 22 and so on; an item
                        // with no id still uses up a rank.
                        video.Rank = _rank;
                        video.Thumbnail = tubeThumb.Replace("[id]", video.VideoID);
                        video.URL = YT_WATCH_URL + video.VideoID;

                        if (!string.IsNullOrEmpty(video.VideoID))
                            _videos.Add(video);
                        // The cap is checked before _rank++, so after a break _rank stays at the
                        // last rank given out.
                        if (_videos.Count >= _vidNums)
                            break;
                        _rank++;
                    }
                    // Stats are looked up once for all kept videos, after the loop.
                    await this.GetVideosStats(_videos);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Get video for keyword next page error: " + ex.Message);
            }
            return _videos;
        }
    }
}
