/*
 * Talks to the YouTube API and an OAuth 2 token endpoint for the partial YouTuber class. It swaps
 * an authorization code or a refresh token for an access token, runs keyed GET queries for channel
 * searches and video details, and uploads a video file in a resumable session sent in chunks.
 * GetShortAccessToken stores the refresh token in RefresToken; UploadVideo then overwrites
 * RefresToken with a newly refreshed access token and sends it as the Bearer credential on every
 * upload request. Upload progress, errors and busy flags go to Globals, and the final video id
 * goes to videoId. It also scores how hard it is to rank for a keyword from a video's views, likes
 * and comments, and pulls hashtags out of text.
 */
using Flurl;
using Flurl.Http;

using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelrevanModels;
using static System.Collections.Specialized.BitVector32;
using static System.Net.Mime.MediaTypeNames;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace ElvaLix.API
{
    public partial class YouTuber
    {
        #region Youtube auth and api
        /// <summary>
        /// Gets the top and the last ranking difficulty scores of the videos
        /// found for the received keyword
        /// </summary>
        /// <param name="videos"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Dictionary<string, int> GetRankingDifficulty(List<VideoInfo> videos, string keyword)
        {
            // Each video's score comes from CalcRankingDifficulty, which already clamps it to
            // 0..100, so every entry here is in that range.
            List<int> scores = new List<int>();
            foreach (var vi in videos)
            {
                int result = Convert.ToInt32(CalcRankingDifficulty(vi, keyword));
                scores.Add(result);
            }

            int top = 0;
            int last = 0;

            // With an empty video list both values stay 0.
            if (scores.Any())
            {
                last = scores[scores.Count - 1];
            }


            // top is the highest score in the list, and last is the score of the final video in
            // list order. For example, scores [40, 90, 25] give top 90 and last 25.
            foreach (var number in scores)
            {
                if (number > top)
                {
                    top = number;
                }
            }

            if (last > top)
            {
                //set alternative
                (top, last) = (last, top);
            }

            // Callers read the two values by the keys "topscore" and "lastscore".
            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict.Add("topscore", top);
            dict.Add("lastscore", last);

            return dict;
        }

        /// <summary>
        /// Calc the ranking difficulty of a video from YT
        /// </summary>
        /// <param name="video"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public long CalcRankingDifficulty(VideoInfo video, string keyword)
        {
            // Views, likes and comments are each scaled down by their own integer divisor, so any
            // remainder is dropped. For example, 70000 views give 100, 600 likes give 100 and 40
            // comments give 10.
            long score = video.ViewCount / 700;
            long likeScore = video.NumLikes / 6;
            long commentScore = video.CommentCount / 4;

            // The keyword match ignores case. A title without the keyword halves the view and like
            // parts, but the comment part is not halved.
            if (!video.Title.ToLower().Contains(keyword.ToLower()))
            {
                score = score / 2;
                likeScore = likeScore / 2;
            }

            if (video.Description != null)
            {
                if (video.Description.ToLower().Contains(keyword.ToLower()))
                {
                    // Each part gets a 20% bonus, so a part of 150 becomes 180.
                    score = score + ((score * 20) / 100);
                    likeScore = likeScore + ((likeScore * 20) / 100);
                    commentScore = commentScore + ((commentScore * 20) / 100);
                }
            }

            // The weighted sum is cast to int before it is divided by 3. With the example above,
            // with the keyword in the title but not in the description, (100 + 120.0 + 13.0) gives
            // 233, and 233 / 3 gives 77. The result is then clamped to 0..100.
            score = (int)(score + (likeScore * 1.2) + (commentScore * 1.3)) / 3;
            if (score <= 0)
            {
                score = 0;
            }

            if (score > 100)
            {
                score = 100;
            }

            return score;
        }

        public async Task<JObject> GetYoutubeRequest(string endpoint, Dictionary<string, string> param)
        {
            // Keys and values are appended to the URL exactly as given, joined by '&', and the
            // trailing '&' is trimmed off. Without parameters the bare endpoint URL is requested.
            string reqUrl = YT_BASE_URL + endpoint;
            if (param != null && param.Count > 0)
            {
                reqUrl += "?";
                foreach (var p in param)
                {
                    reqUrl += p.Key + "=" + p.Value + "&";
                }

                reqUrl = reqUrl.TrimEnd('&');
            }

            try
            {
                using var response = await _client.GetAsync(reqUrl);
                // A non-success status and any exception both come back as null, so callers must
                // check for null before reading the JObject.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var responseBody = await response.Content.ReadAsStringAsync();

                return JObject.Parse(responseBody);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetYoutubeRequest: " + ex.Message);
                return null;
            }
        }

        public async Task<string> GetShortAccessToken(string success_code, string code_verifier, string redirect_uri)
        {
            // The built-in client id and secret are used in default settings; otherwise the user's
            // own credentials from Globals are used.
            string clientId = Globals.IsDefaultSettings ? OAUTH_CLIENT_ID : Globals.UserClientId;
            string cliSecret = Globals.IsDefaultSettings ? OAUTH_CLIENT_SECRET : Globals.UserClientSecret;

            try
            {
                // This is an OAuth 2 authorization-code exchange with a PKCE code_verifier. The
                // redirect_uri must match the one used when the code was obtained.
                using var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("code", success_code),
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("client_secret", cliSecret),
                    new KeyValuePair<string, string>("redirect_uri", redirect_uri),
                    new KeyValuePair<string, string>("grant_type", "authorization_code"),
                    new KeyValuePair<string, string>("code_verifier", code_verifier)
                });

                using var response = await _client.PostAsync(OAUTH_SHORT_TOKEN, content);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var responseBody = await response.Content.ReadAsStringAsync();

                // Only the access token is returned. The refresh token from the same response is
                // kept in RefresToken as a side effect.
                dynamic jsonAccess = JObject.Parse(responseBody);
                string access_token = jsonAccess.access_token;

                dynamic refreshToken = jsonAccess.refresh_token;

                RefresToken = refreshToken;

                return access_token;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetShortAccessToken: " + ex.Message);
                return null;
            }

        }
        #endregion

        /// <summary>
        /// The credentials are chosen by comparing the channel's AppId with the built-in client id,
        /// not by Globals.IsDefaultSettings. A non-success response returns an empty string, while
        /// exceptions are not caught here and pass to the caller.
        /// </summary>
        private async Task<string> RefreshAccessToken(string refreshToken)
        {
            var values = new Dictionary<string, string>
        {
            {"client_id", _channel.AppId == OAUTH_CLIENT_ID ? OAUTH_CLIENT_ID : Globals.UserClientId },
            {"client_secret", _channel.AppId == OAUTH_CLIENT_ID ? OAUTH_CLIENT_SECRET : Globals.UserClientSecret },
            {"refresh_token", refreshToken},
            {"grant_type", "refresh_token"}
        };

            var content = new FormUrlEncodedContent(values);

            var response = await _client.PostAsync(OAUTH_SHORT_TOKEN, content);

            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                dynamic data = JsonConvert.DeserializeObject(responseBody);
                return data.access_token;
            }

            return string.Empty;
        }

        public static string URLEncode(string str)
        {
            return System.Web.HttpUtility.UrlEncode(str);
        }

        /// <summary>
        /// The upload has two phases. A POST sends the JSON metadata and the total file size, and
        /// the session URI comes back in the Location header. PUT requests then send the file in
        /// 256 KB chunks to that URI. The method returns the new video id, a reason phrase,
        /// "NoLocationHeader" or an exception message.
        /// </summary>
        public async Task<string> UploadVideo(string privacy)
        {
            string sresponse = string.Empty;

            // This call runs before the try block, so a failure during the token refresh escapes
            // this method and Globals is not updated.
            var newToken = await RefreshAccessToken(_upload.YoutubeAccessToken);
            RefresToken = newToken;

            var keywords = new List<string>();

            // Tags are split on commas and trimmed; an entry longer than 25 characters, or one that
            // is only whitespace, is dropped.
            foreach (var hash in _upload.Tags.Split(',').ToList())
            {
                if (hash.Trim().Length <= 25 && !string.IsNullOrWhiteSpace(hash))
                {
                    keywords.Add(hash.Trim());
                }
            }

            // The title is cut to 90 characters. A description longer than 5000 characters is cut
            // to 4990. The joined tag string is cut to 450 characters and split again, so the last
            // tag may be shortened.
            var videoData = new
            {
                snippet = new
                {
                    title = _upload.Title.Length > 90 ? _upload.Title.Substring(0, 90) : _upload.Title,
                    description = _upload.Description.Length > 5000 ? _upload.Description.Substring(0, 4990) : _upload.Description,
                    tags = string.Join(",", keywords).Length > 450 ? string.Join(",", keywords).Substring(0, 450).Split(',') : string.Join(",", keywords).Split(','),
                },
                status = new
                {
                    privacyStatus = privacy
                }
            };

            string jsonMetadata = Newtonsoft.Json.JsonConvert.SerializeObject(videoData);

            // Give the path of the video file that you want to upload
            string videoFilePath = _upload.FilePath;

            try
            {
                // The stream position moves forward with each ReadExactly, so the chunks are read
                // in order from the start of the file.
                using (var fileStream = new FileStream(videoFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, UPLOAD_REQUEST_URL);
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", RefresToken);
                    // The total file size is announced up front, and each chunk's Content-Range
                    // later uses that same total.
                    request.Headers.Add("X-Upload-Content-Length", fileStream.Length.ToString());
                    request.Headers.Add("X-Upload-Content-Type", "video/*");
                    var requestBody = new StringContent(jsonMetadata, Encoding.UTF8, "application/json");
                    request.Content = requestBody;
                    var response = await _client.SendAsync(request);

                    Uri? locationHeader = response.Headers.Location;

                    // Without a Location header there is no session to PUT chunks to. The error
                    // body's message and error fields are copied into Globals.ErrorName.
                    if (locationHeader == null)
                    {
                        var responseBody = await response.Content.ReadAsStringAsync();
                        dynamic dataresponse = Newtonsoft.Json.JsonConvert.DeserializeObject(responseBody);
                        Globals.IsError = true;
                        Globals.ErrorName = dataresponse.message + " " + dataresponse.error;

                        return "NoLocationHeader";
                    }

                    // Send video in chunks
                    int chunkSize = 256 * 1024; // 256 KB

                    sresponse = string.Empty;

                    if (chunkSize > 0)
                    {
                        long totalContentLength = fileStream.Length;
                        long firstByte = 0;

                        // For example, a 614400-byte file gives ceil(614400 / 262144) = 3 chunks.
                        long totalChunks = (int)Math.Ceiling((double)totalContentLength / chunkSize);

                        for (int i = 0; i < totalChunks; i++)
                        {
                            // The last chunk ends at the file's end. For example, with a 600 KB
                            // file the third chunk runs from byte 524288 up to byte 614399.
                            long chunkEnd = Math.Min(firstByte + chunkSize, totalContentLength);
                            long length = chunkEnd - firstByte;

                            // The chunk's file bytes go in the body, and Content-Range describes
                            // their place in the file.
                            using var chunkRequest = new HttpRequestMessage(HttpMethod.Put, locationHeader.AbsoluteUri);
                            chunkRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", RefresToken);

                            byte[] chunk = new byte[length];
                            // ReadExactly throws EndOfStreamException if the file holds fewer
                            // bytes than requested. The catch block below turns that into an error
                            // result.
                            fileStream.ReadExactly(chunk);
                            chunkRequest.Content = new ByteArrayContent(chunk);
                            chunkRequest.Headers.Add("X-Upload-Content-Type", "video/*");
                            // The range end is inclusive, hence chunkEnd - 1. For example, the
                            // first chunk of the 614400-byte file is sent as bytes
                            // 0-262143/614400.
                            chunkRequest.Content.Headers.ContentRange = new ContentRangeHeaderValue(firstByte, chunkEnd - 1, totalContentLength);


                            using var chunkResponse = await _client.SendAsync(chunkRequest);

                            firstByte += length;

                            // After the first chunk of that file, the progress is 262144 / 614400
                            // * 100, about 42.7 percent.
                            Globals.PercentYouTubeUpload = ((double)firstByte / fileStream.Length) * 100;

                            // A success response carries the created video's id, which is stored
                            // both as the return value and in videoId.
                            if (chunkResponse.IsSuccessStatusCode)
                            {
                                var responseBody = await chunkResponse.Content.ReadAsStringAsync();
                                dynamic objResponseBody = Newtonsoft.Json.JsonConvert.DeserializeObject(responseBody);

                                sresponse = objResponseBody.id;
                                videoId = sresponse;
                            }
                            else
                            {
                                // A non-success response with an empty body only records its
                                // reason phrase, and the loop goes on to the next chunk. A
                                // non-success response with a body throws and ends the upload.
                                var responseBodyChunk = await chunkResponse.Content.ReadAsStringAsync();
                                if (string.IsNullOrEmpty(responseBodyChunk))
                                {
                                    sresponse = chunkResponse.ReasonPhrase;
                                }
                                else
                                {
                                    throw new Exception($"\"Upload failed with status code {chunkResponse.StatusCode}\"");
                                }
                            }
                        }
                    }

                    return sresponse;
                }
            }
            catch (Exception ex)
            {
                // Any exception marks the global error state, clears the busy flag and returns the
                // message text instead of a video id.
                Globals.IsError = true;
                Globals.IsBusy = false;
                Globals.ErrorName = ex.Message;
                return ex.Message;
            }
            finally
            {
                // The progress display is turned off on every exit from the try block, whether it
                // succeeds, fails or returns early.
                Globals.ShowYoutubeUploadProgress = false;
            }
        }

        /// <summary>
        /// Reads from the stream's current position in 256 KB buffers until Read returns 0, and
        /// returns every byte read as one array.
        /// </summary>
        private byte[] ConvertToByteArray(Stream stream)
        {
            var buffer = new byte[256 * 1024];
            using (var memoryStream = new MemoryStream())
            {
                int bytesRead;
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, bytesRead);
                }
                return memoryStream.ToArray();
            }
        }

        #region Keywords
        public static List<string> GetHashTagsFromText(string text)
        {
            var hashtags = new List<string>();
            // The lookbehind keeps the '#' out of each match, so it is added back below. For
            // example, "Hi #cats and #dog_life!" gives ["#cats", "#dog_life"].
            var hashtagRegex = new Regex(@"(?<=#)\w+");
            var matches = hashtagRegex.Matches(text);

            foreach (Match match in matches)
            {
                hashtags.Add("#" + match.Value);
            }

            return hashtags;
        }
        #endregion

        public async Task<dynamic> GetVideosForChannels(string channelID, string pageToken, int pagesize)
        {
            string apiKey = "";

            // The user's API key is used unless default settings are active, in which case the
            // built-in key is used.
            if (!Globals.IsDefaultSettings)
            {
                apiKey = Globals.UserApiKey;
            }
            else
            {
                apiKey = APIKEY_YOUTUBE;
            }

            // This is a search for the channel's videos, newest first, with at most pagesize
            // results per page.
            var parameters = new Dictionary<string, string>
            {
                { "part", "snippet" },
                { "channelId", channelID },
                { "maxResults", pagesize.ToString() },// maxResult
                { "order", "date" },
                { "type", "video" },
                { "key", apiKey }
            };

            // A pageToken is added only when one is given, so a null or empty token requests the
            // first page.
            if (!string.IsNullOrEmpty(pageToken))
            {
                parameters.Add("pageToken", pageToken);
            }

            var response = await GetYTApiResult("search", parameters);
            return response;
        }

        public async Task<object> GetYTApiResult(string endpoint, Dictionary<string, string> parameters)
        {
            var url = new Url(YT_BASE_URL);

            // The endpoint is appended as a path segment without full encoding, and parameters
            // with null values are dropped from the query. An error status makes GetStringAsync
            // throw rather than return.
            var response = await url.AppendPathSegment(endpoint, false)
                .SetQueryParams(parameters, Flurl.NullValueHandling.Remove)
                .GetStringAsync();


            dynamic data = JsonConvert.DeserializeObject(response);

            // A response with an empty items array comes back as null, the same as no data, so
            // callers cannot tell "no results" apart from a null parse.
            if (data != null && data.items.Count >= 1)
            {
                return data;
            }

            return null;
        }

        public async Task<dynamic> GetVideoDetails(string videoid)
        {
            // This asks for both the snippet and the statistics parts of one video. The key is
            // chosen the same way as in GetVideosForChannels.
            var parameters = new Dictionary<string, string>
                {
                    { "part", "snippet, statistics" },
                    { "id", videoid },
                    { "key", Globals.IsDefaultSettings ? APIKEY_YOUTUBE : Globals.UserApiKey }
            };

            var response = await GetYTApiResult("videos", parameters);

            return response;
        }
    }
}
