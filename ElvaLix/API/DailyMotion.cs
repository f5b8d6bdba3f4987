/*
 * Wraps the Dailymotion HTTP API: getting OAuth access tokens by password or refresh grant,
 * reading the signed-in user, and uploading, creating and publishing a video. An upload runs
 * through GetFileUploadResponse, which refreshes the token, asks GetFileUploadUrl for an upload
 * address, and streams the file there as multipart form data while writing progress to Globals. It
 * then hands the returned file url to CreateVideoObjectAsync and the new id to PublishVideoAsync.
 * Those two read RefreshedToken and _uploadvideo, which GetFileUploadResponse sets first. Every
 * request sets the Authorization header on the default headers of the one HttpClient, so it
 * carries over to later requests made through that client.
 */
using Flurl.Http;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using VelrevanModels;

namespace ElvaLix.API
{
    public partial class DailyMotion
    {
        /// <summary>
        /// Only the password grant in GetAccessTokenAsync sends UserName and Password; the
        /// constructor defaults both to empty strings.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// Both token methods overwrite Accesstoken, and GetUserAsync sends this property rather
        /// than its local copy.
        /// </summary>
        public string Accesstoken { get; set; }
        /// <summary>
        /// GetRefreshToken sends this value. GetAccessTokenAsync overwrites it with the refresh
        /// token returned by the password grant, but GetRefreshToken never updates it.
        /// </summary>
        public string RefreshToken { get; set; }
        /// <summary>
        /// GetFileUploadResponse sets this before PublishVideoAsync reads its Title, Tags and
        /// Description, so a direct call to PublishVideoAsync needs it set beforehand.
        /// </summary>
        public UploadVideoModel.UploadedVideo _uploadvideo;
        /// <summary>
        /// Authorization and Accept are changed on this client's default headers, so each change
        /// applies to every later request sent through the same instance.
        /// </summary>
        private HttpClient _client = Globals.Client;

        public const string Authorize = "/oauth/authorize";
        public const string AccessToken = "/oauth/token";
        public const string Channels = "/channels";
        public const string Upload = "/file/upload";

        public string response1 = "";
        /// <summary>
        /// Holds the token from GetRefreshToken; CreateVideoObjectAsync and PublishVideoAsync send
        /// it as the OAuth header.
        /// </summary>
        public string RefreshedToken = "";
        public static string response2 = "";

        /// <summary>
        /// Placeholder {0} takes the client id and {1} the redirect uri; the scopes asked for are
        /// read, write, manage_videos and delete.
        /// </summary>
        public const string OauthUrl =
             "https://api.dailymotion.com/oauth/authorize?response_type=code" +
             "&client_id={0}&scope=read+write+manage_videos+delete&redirect_uri={1}";

        public const string OauthTokenUrl = "https://api.dailymotion.com/oauth/token";
        public const string DefaultHostName = "https://api.dailymotion.com";

        /// <summary>
        /// The upload path needs only the client credentials and a refresh token; username and
        /// password matter only for GetAccessTokenAsync and GetUserAsync.
        /// </summary>
        public DailyMotion(string clientid, string clientsecret, string refreshtoken, string username = "", string password = "")
        {
            UserName = username;
            Password = password;
            RefreshToken = refreshtoken;
            ClientId = clientid;
            ClientSecret = clientsecret;
        }




        /// <summary>
        /// Requests a token with the password grant and the userinfo and manage_videos scopes. The
        /// client id and secret are checked before sending, but an empty UserName or Password is
        /// sent as it is. A non-success status makes EnsureSuccessStatusCode throw, and that error
        /// is wrapped and rethrown.
        /// </summary>
        public async Task<string> GetAccessTokenAsync()
        {
            if (string.IsNullOrEmpty(ClientSecret))
            {
                throw new Exception("ClientSecret is null or empty");
            }
            if (string.IsNullOrEmpty(ClientId))
            {
                throw new Exception("ClientId is null or empty");
            }
            var request = new FormUrlEncodedContent(new[]
            {
            new    KeyValuePair<string, string>("grant_type", "password"),
            new    KeyValuePair<string, string>("client_id", ClientId),
            new    KeyValuePair<string, string>("client_secret", ClientSecret),
            new    KeyValuePair<string, string>("username", UserName),
            new    KeyValuePair<string, string>("password", Password),
            new    KeyValuePair<string, string>("scope", "userinfo manage_videos")
        });

            try
            {
                var response = await _client.PostAsync(OauthTokenUrl, request);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                // The body is read as a dynamic JSON object that should carry access_token and
                // refresh_token.
                dynamic d = JsonConvert.DeserializeObject(content);
                if (d != null)
                {
                   Accesstoken = d.access_token.ToString();
                   RefreshToken = d.refresh_token;
                    return Accesstoken;
                }

            }
            catch (HttpRequestException ex)
            {
                // Handle the HTTP request exception
                throw new Exception("Error occurred while sending the request", ex);
            }
            catch (JsonReaderException ex)
            {
                // Handle the JSON parsing exception
                throw new Exception("Error occurred while deserializing the response", ex);
            }
            // Reached only when the body deserializes to null, for example when it is empty.
            return null;
        }

        /// <summary>
        /// Uses the OAuth refresh_token grant with the stored refresh token and the client
        /// credentials. It stores and returns the new access token.
        /// </summary>
        public async Task<string> GetRefreshToken()
        {
            // Unlike the password grant, this method does not check the credentials first, and it
            // does not catch errors, so a failed status throws HttpRequestException straight to
            // the caller.
            var request = new FormUrlEncodedContent(new[]
            {
            new    KeyValuePair<string, string>("grant_type", "refresh_token"),
            new    KeyValuePair<string, string>("client_id", ClientId),
            new    KeyValuePair<string, string>("client_secret", ClientSecret),
            new    KeyValuePair<string, string>("refresh_token", RefreshToken)
        });
            var response = await _client.PostAsync(OauthTokenUrl, request);
            response.EnsureSuccessStatusCode();
            dynamic d = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
            Accesstoken = d.access_token.ToString();
            return Accesstoken;
        }

        /// <summary>
        /// Always runs the password grant first, so it needs UserName and Password. It returns the
        /// deserialized JSON with description, id, url and username. It returns null when no token
        /// comes back or when an error other than an HTTP or JSON one is written to the console.
        /// </summary>
        public async Task<object> GetUserAsync()
        {

            var accesstoken = await GetAccessTokenAsync();
            if (!string.IsNullOrEmpty(accesstoken))
            {
                _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("OAuth", Accesstoken);
                try
                {
                    var response = await _client.GetAsync("https://api.dailymotion.com/user/me?fields=description,id,url,username");
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStringAsync();
                    var d = JsonConvert.DeserializeObject(content);
                    return d;
                }
                catch (HttpRequestException ex)
                {
                    // Handle the HTTP request exception
                    throw new Exception("Error occurred while sending the request", ex);
                }
                catch (JsonReaderException ex)
                {
                    // Handle the JSON parsing exception
                    throw new Exception("Error occurred while deserializing the response", ex);
                }
                catch (Exception ex)
                {
                    // Errors that are not HTTP or JSON errors are written to the console and not
                    // rethrown, so control falls through to return null.
                    Console.Write("Get User " + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the published video id, or an empty string if the upload or any later step is
        /// refused. Errors from the refresh grant or from opening the file reach the caller.
        /// </summary>
        public async Task<string> GetFileUploadResponse(string fileToUpload, UploadVideoModel.UploadedVideo uploadedVideo)
        {
            // Stored in a field rather than a local because CreateVideoObjectAsync and
            // PublishVideoAsync read it.
            RefreshedToken = await GetRefreshToken();

            _uploadvideo = uploadedVideo;

            {
                var uploadUrl = await GetFileUploadUrl(RefreshedToken);
                // A refused upload-address request gives no address, so nothing can be sent.
                if (uploadUrl == null)
                    return string.Empty;
                {
                    // GetFileUploadUrl has already set this same token on the header; setting it
                    // again keeps the upload request independent of that call.
                    _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("OAuth", RefreshedToken);

                    // FileMode.Open throws if the path does not exist.
                    using var fileStream = new FileStream(fileToUpload, FileMode.Open);
                    {
                        
                        long fileSize = fileStream.Length;
                        long totalBytesSent = 0;

                        // StreamContent reads the file in chunks of this many bytes while the post
                        // is in progress.
                        int bufferSize = 4096;
                        byte[] buffer = new byte[bufferSize];

                        // Create the multipart form data content
                        using var content = new MultipartFormDataContent();

                        // Add the file content to the multipart form
                        using var fileContent = new StreamContent(fileStream, bufferSize);
                        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
   
                        content.Add(fileContent, "file", Path.GetFileName(fileToUpload));
    
                        // Send the multipart form data
                        var responseTask = _client.PostAsync(uploadUrl, content);
                        // Every 100 ms, progress is taken from how far the file stream has been
                        // read, not from bytes the server has acknowledged. For example, 262,144
                        // of 1,048,576 bytes read gives 25. An empty file divides 0 by 0 and gives
                        // NaN.
                        while (!responseTask.IsCompleted)
                        {
                            // Update the progress bar
                            await Task.Delay(100);
                            totalBytesSent = fileStream.Position;
                            Globals.PercentDailyMotionUpload = Math.Round((double)(totalBytesSent * 100) / fileSize, 2);

                        }
                        // Awaiting the finished task returns the response, or rethrows any
                        // exception the post raised.
                        var response = await responseTask;

                        // Check if the initial request was successful
                        if (response.IsSuccessStatusCode)
                        {
                            // Return the file upload response
                            var s = await response.Content.ReadAsStringAsync();
                            dynamic d = JsonConvert.DeserializeObject(s);
                            // The upload reply's url field is passed on, and the video is created
                            // under the user id held in DailyMotionId.
                            string createdVideoId = await CreateVideoObjectAsync(_uploadvideo.DailyMotionId, d.url.ToString());

                            // Publishing depends on the id returned by CreateVideoObjectAsync. If
                            // creation failed, that id is an empty string and nothing is published.
                            if (string.IsNullOrEmpty(createdVideoId))
                                return string.Empty;
                            return await PublishVideoAsync(createdVideoId);
                        }
                        else
                        {
                            // Handle the error if the request was not successful
                            return string.Empty;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Posts the uploaded file url as a form field to the given user's videos collection and
        /// returns the new video id. A refused status, or an error written to the console, gives an
        /// empty string; HTTP and JSON errors are wrapped and rethrown. channelId is joined into
        /// the path without escaping.
        /// </summary>
        public async Task<string> CreateVideoObjectAsync(string channelId, string videoUrl)
        {
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("OAuth", RefreshedToken);

            var apiUrl = "https://api.dailymotion.com/user/" + channelId + "/videos";

            // Create the request body with the video URL
            var requestBody = new StringContent("url=" + Uri.EscapeDataString(videoUrl), Encoding.UTF8, "application/x-www-form-urlencoded");

            try
            {
                var response = await _client.PostAsync(apiUrl, requestBody);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    dynamic d = JsonConvert.DeserializeObject(content);
                    return d.id;
                }
            }
            catch (HttpRequestException ex)
            {
                // Handle the HTTP request exception
                throw new Exception("Error occurred while sending the request", ex);
            }
            catch (JsonReaderException ex)
            {
                // Handle the JSON parsing exception
                throw new Exception("Error occurred while deserializing the response", ex);
            }
            catch (Exception ex)
            {
                Console.Write("Create Video Object " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Publishes the video and sets its title, tags and description, cut to 255, 250 and 2500
        /// characters. For example, a 300-character title is sent as its first 255 characters.
        /// These fields are read before the try, so a null Title, Tags or Description throws to the
        /// caller. Every video is marked is_created_for_kids true.
        /// </summary>
        public async Task<string> PublishVideoAsync(string newVideoId)
        {
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("OAuth", RefreshedToken);

            var apiUrl = "https://api.dailymotion.com/video/" + newVideoId;

            var tags = _uploadvideo.Tags;
            var request = new FormUrlEncodedContent(new[]
            {
            new    KeyValuePair<string, string>("published", "true"),
            new    KeyValuePair<string, string>("title",   _uploadvideo.Title.Length > 255 ? _uploadvideo.Title.Substring(0, 255) : _uploadvideo.Title),
            new    KeyValuePair<string, string>("tags",   tags.Length > 250 ? tags.Substring(0, 250) : tags),
            new    KeyValuePair<string, string>("description",   _uploadvideo.Description.Length > 2500 ? _uploadvideo.Description.Substring(0, 2500) : _uploadvideo.Description),
            new    KeyValuePair<string, string>("is_created_for_kids", "true")
        });

            try
            {
                var response = await _client.PostAsync(apiUrl, request);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    dynamic d = JsonConvert.DeserializeObject(content);
                    // The id from the response is converted from the dynamic value to the string
                    // result.
                    return d.id;
                }
            }
            catch (HttpRequestException ex)
            {
                // Handle the HTTP request exception
                throw new Exception("Error occurred while sending the request", ex);
            }
            catch (JsonReaderException ex)
            {
                // Handle the JSON parsing exception
                throw new Exception("Error occurred while deserializing the response", ex);
            }
            catch (Exception ex)
            {
                Console.Write("Publish Video Object " + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Clears any Accept headers, authorizes with the given token, and asks for a one-off
        /// upload address. It returns upload_url from the reply, or null when no address is
        /// obtained.
        /// </summary>
        public async Task<string> GetFileUploadUrl(string accesstoken)
        {
            try
            {
                _client.DefaultRequestHeaders.Accept.Clear();

                _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("OAuth", accesstoken);

                {
                    var response = await _client.GetAsync("https://api.dailymotion.com/file/upload");
                    
                    // A non-success status falls through to return null, and GetFileUploadResponse
                    // then stops with an empty id.
                    if (response.IsSuccessStatusCode==true)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        dynamic d = JsonConvert.DeserializeObject(content);
                        string res = d.upload_url.ToString();
                        return res;
                    }
                }
            }
            catch (WebException ex)
            {

                // With no response only the exception message is recorded. With a response, its
                // body becomes the error name, and only that branch clears Globals.IsBusy.
                if (ex.Response == null)
                {
                    Globals.IsError = true;
                    Globals.ErrorName = ex.Message;
                }
                else
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    {
                        var responseReader = new StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8);
                        var respBody = responseReader.ReadToEnd();
                        Globals.IsError = true;
                        Globals.ErrorName = respBody;

                        Globals.IsBusy = false;

                    }
                }
            }

            return null;
        }
    }
}
