/*
 * Fetches one video's tags from the YouTube Data API and returns them as strings, using the shared
 * _client and a key chosen by Globals.IsDefaultSettings. Failures produce an empty list instead of
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        public async Task<List<string>> GetVideoKeywords(string videoId)
        {
            // Default settings use the built-in key; otherwise the user's own key is sent.
            string apiKeyToUse = Globals.IsDefaultSettings ? APIKEY_YOUTUBE : Globals.UserApiKey;
            string url = $"{YouTuber.YT_BASE_URL}videos?part=snippet&id={videoId}&key={apiKeyToUse}";
            List<string> tags = new();

            try
            {
                var response = await _client.GetAsync(url);
                // A non-success status returns the still-empty list.
                if (!response.IsSuccessStatusCode)
                {
                    return tags;
                }

                var jsonString = await response.Content.ReadAsStringAsync();
                dynamic result = JObject.Parse(jsonString);

                if (result != null && result.items != null)
                {
                    foreach (var item in result.items)
                    {
                        // Items without a snippet or tags are skipped, so an untagged video or
                        // unknown id yields an empty list.
                        if (item != null && item.snippet != null && item.snippet.tags != null)
                        {
                            // Convert tags to strings
                            foreach (var tag in item.snippet.tags)
                            {
                                string tagText = tag.ToString();
                                tags.Add(tagText);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are swallowed above, so a failure midway returns the tags gathered before
            // it.
            return tags;
        }
    }
}
