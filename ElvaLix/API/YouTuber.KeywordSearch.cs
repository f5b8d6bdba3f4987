/*
 * Runs one YouTube search request for videos and turns each returned item into a VideoInfo. It
 * asks for at most 50 results per page, and hands any remainder plus the page token to
 * GetVideosForKeywordNextPage, whose results are appended. The shared _rank field numbers items
 * across calls. A non-success status returns an empty list, and an exception shows an alert and
 * returns whatever was collected.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        public async Task<List<VideoInfo>> GetVideosForKeyword(string resource, Dictionary<string, string> parameters, int qty)
        {
            
            int pageQty = 0;
            int nextpageqty = 0;
            // Splits the request across pages: qty 120 gives pageQty 50 now and nextpageqty 70
            // later, while qty 30 gives pageQty 30 and nextpageqty 0.
            if (qty > 50)
            {
                pageQty = 50;
                nextpageqty = qty - 50;
            }
            else
            {
                pageQty = qty;
            }

            List<VideoInfo> _videos = new List<VideoInfo>();
            string sNextPageToken = null;
            // The built-in key is used under default settings and the user's own key otherwise.
            var key = Globals.IsDefaultSettings ? APIKEY_YOUTUBE : Globals.UserApiKey;
            string uri = $"{YT_BASE_URL}{resource}?part=snippet&maxResults={pageQty}&type=video&key={key}";

            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                // Keys are appended as given; values are URL-encoded, so a keyword may hold "#" or "&".
                uri += "&" + parameter.Key + "=" + Uri.EscapeDataString(parameter.Value);
            }

            try
            {
                HttpResponseMessage response = await _client.GetAsync(uri);

                if (!response.IsSuccessStatusCode)
                {
                    return _videos;
                }

                string responseBody = await response.Content.ReadAsStringAsync();
                // Parsed as dynamic so items, id.videoId and nextPageToken can be read by name; a
                // missing property reads as null.
                dynamic responseObject = JObject.Parse(responseBody);
                
                if (responseObject != null && responseObject.items != null)
                {
                    foreach (var item in responseObject.items)
                    {
                        VideoInfo videoInfo = new VideoInfo();

                        videoInfo.VideoID = item.id.videoId;
                        videoInfo.Published = Convert.ToDateTime(item.snippet.publishedAt);
                        videoInfo.Title = item.snippet.title;

                        videoInfo.Rank = _rank;
                        videoInfo.Thumbnail = tubeThumb.Replace("[id]", videoInfo.VideoID);
                        videoInfo.URL = YT_WATCH_URL + videoInfo.VideoID;

                        // Items with no videoId are dropped, but they still receive a rank and
                        // advance _rank.
                        if (!string.IsNullOrEmpty(videoInfo.VideoID))
                        {
                            _videos.Add(videoInfo);
                        }

                        // Stops once qty videos are kept.
                        if (_videos.Count >= qty)
                        {
                            break;
                        }

                        _rank++;
                    }

                    // Receives only this page's list, before later pages are appended.
                    await GetVideosStats(_videos);

                    if (nextpageqty > 0 && responseObject.nextPageToken != null)
                    {
                        sNextPageToken = responseObject.nextPageToken.ToString();
                        List<VideoInfo> results = await GetVideosForKeywordNextPage(resource, parameters, nextpageqty, sNextPageToken);
                        _videos.AddRange(results);
                    }
                }
            }
            catch (Exception)
            {
                Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Internet Connection Lost", "No access to Internet Connection.", "OK");
            }
            return _videos;
        }
    }
}
