/*
 * Fills in the description, view, like, dislike and comment counts, and the channel details for a
 * list of videos, using one YouTube Data API request that covers all of their IDs. Each item in
 * the response is matched back to its list entry by video ID. The list passed in is updated in
 * place and is also the return value. A failed status or an exception therefore hands the videos
 * back as they were, or partly updated if the error came mid-loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Flurl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        public async Task<List<VideoInfo>> GetVideosStats(List<VideoInfo> videos)
        {
            // A null or empty input returns a new empty list instead of the argument, and no
            // request is made.
            if (videos == null || videos.Count == 0)
            {
                return new List<VideoInfo>();
            }
 
            // IDs are comma-joined, e.g. "a1,b2", and maxResults equals the list count so that one
            // page can hold every requested video.
            string videoIDs = string.Join(",", videos.Select(y => y.VideoID));
            // The built-in key is used under default settings, otherwise the user's own key.
            string apiKey = Globals.IsDefaultSettings ? APIKEY_YOUTUBE : Globals.UserApiKey;
            var url = $"{YT_BASE_URL}videos?part=snippet,statistics&maxResults={videos.Count}&id={videoIDs}&key={apiKey}";

            try
            {
                var response = await _client.GetAsync(url);

                if (!response.IsSuccessStatusCode)
                {
                    // On a non-success status the videos come back without any of the fields below
                    // being set.
                    return videos;
                }

                var json = await response.Content.ReadAsStringAsync();
                // Parsed as dynamic, so a missing JSON property reads as null rather than
                // throwing, which the null checks below rely on.
                dynamic responseObject = Newtonsoft.Json.Linq.JObject.Parse(json);

                if (responseObject != null && responseObject.items != null)
                {
                    foreach (var item in responseObject.items)
                    {
                        string vid = item.id;
                        // FindIndex yields -1 for an ID that is not in the list; indexing with it
                        // throws, and the catch below handles that.
                        int index = videos.FindIndex(x => x.VideoID == vid);

                        // get description
                        dynamic desc = item.snippet.description;

                        if (desc != null && (desc != ""))
                        {
                            videos[index].Description = item.snippet.description;
                            // SearchPhrase is the title in its original case, a space, then the
                            // lowercased description, e.g. "Cats" and "Funny Clip" give "Cats
                            // funny clip".
                            videos[index].SearchPhrase = (!string.IsNullOrEmpty(videos[index].Title) ? videos[index].Title : "") + " " +
                                videos[index].Description.ToLower();
                        }
                        else
                        {
                            // The placeholder also feeds the search phrase, e.g. "Cats no
                            // description found."
                            videos[index].Description = "No description found.";
                            videos[index].SearchPhrase = (!string.IsNullOrEmpty(videos[index].Title) ? videos[index].Title : "") + " " +
                                videos[index].Description.ToLower();
                        }

                        // get view count
                        dynamic stats = item.statistics;
                        if (stats != null && (stats.viewCount != null))
                        {
                            // Each count is cast to long; a missing count is stored as 0 rather
                            // than left unchanged.
                            videos[index].ViewCount = (long)item.statistics.viewCount;
                        }
                        else
                        {
                            videos[index].ViewCount = 0;
                        }

                        // get like count
                        stats = item.statistics;
                        if (stats != null && (stats.likeCount != null))
                        {
                            videos[index].NumLikes = (long)item.statistics.likeCount;
                        }
                        else
                        {
                            videos[index].NumLikes = 0;
                        }

                        // get dislike count
                        stats = item.statistics;
                        if (stats != null && (stats.dislikeCount != null))
                        {
                            videos[index].NumDislikes = (long)item.statistics.dislikeCount;
                        }
                        else
                        {
                            videos[index].NumDislikes = 0;
                        }

                        // get comment count
                        stats = item.statistics;
                        if (stats != null && (stats.commentCount != null))
                        {
                            videos[index].CommentCount = (long)item.statistics.commentCount;
                        }
                        else
                        {
                            videos[index].CommentCount = 0;
                        }
                        // get channel ID
                        videos[index].ChannelID = item.snippet.channelId;
                        // get channel name
                        videos[index].ChannelTitle = item.snippet.channelTitle;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, and execution falls through to return the list.
                Console.WriteLine("Get video stats error: " + ex.Message);
            }

            return videos;
        }
    }
}
