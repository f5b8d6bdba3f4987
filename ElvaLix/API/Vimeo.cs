/*
 * Talks to the Vimeo REST API through one HttpClient per instance: it builds the OAuth authorize
 * link, exchanges an authorization code for a token, reads the free upload quota and uploads a
 * local video. An upload runs as a fixed chain. UploadVideoAsync asks GetUploadTicketAsync for a
 * tus upload link, which also stores the new video id in _videoId, then PATCHes the file to that
 * link in chunks, then UploadMetaDataAsync sets the name and description and UpdateTagAsync sets
 * the tags. Client id, secret and token are static, so all instances share them, while the
 * Authorization and Accept headers are set as the client's defaults and carry over to every later
 * request. Most failures are reported through the Globals error fields and empty or null results
 * rather than exceptions.
 */
using Newtonsoft.Json;
using System.Net;
using static VelrevanModels.UploadVideoModel;

namespace ElvaLix.API
{
    /// <summary>
    /// This class provides OAuth and web services for the Vimeo (<see href="https://developer.vimeo.com/api/" />).
    /// </summary>
    public class Vimeo
    {
        UploadedVideo _upload;
        UploadRequest _url;

        #region Paths
        /// <summary>
        /// Authorizes an application.
        /// </summary>
        public const string Authorize = "/oauth/authorize";

        /// <summary>
        /// Tokenize an application.
        /// </summary>
        public const string AccessToken = "/oauth/access_token";

        /// <summary>
        /// Channels path.
        /// </summary>
        public const string Channels = "/channels";

        /// <summary>
        /// Channel path.
        /// </summary>
        public const string Channel = Channels + "/{channelId}";

        /// <summary>
        /// Channel videos path.
        /// </summary>
        public const string ChannelVideos = Channel + "/videos";

        /// <summary>
        /// Channel video path.
        /// </summary>
        public const string ChannelVideo = ChannelVideos + "/{clipId}";

        /// <summary>
        /// Channel users path.
        /// </summary>
        public const string ChannelUsers = Channel + "/users";

        /// <summary>
        /// Get upload ticket path.
        /// </summary>
        public const string UploadTicket = "/me" + Videos;

        /// <summary>
        /// Replace upload ticket path.
        /// </summary>
        public const string UploadTicketReplace = "/me" + Video;

        /// <summary>
        /// Get upload ticket status.
        /// </summary>
        public const string UploadTicketStatus = "/uploadtickets/{ticketId}";

        /// <summary>
        /// Upload list path.
        /// </summary>
        public const string Videos = "/videos";

        /// <summary>
        /// Video path.
        /// </summary>
        public const string Video = Videos + "/{clipId}";

        /// <summary>
        /// Video tags path.
        /// </summary>
        public const string VideoTags = Video + "/tags";

        /// <summary>
        /// Video tag path.
        /// </summary>
        public const string VideoTag = VideoTags + "/{tag}";

        /// <summary>
        /// Video related videos path.
        /// </summary>
        public const string VideoRelatedVideos = Video + "/related";

        /// <summary>
        /// Paths are built by concatenation, so this one is "/videos/{clipId}/files" and
        /// UploadTicket is "/me/videos". The braces are literal text and must be substituted before
        /// use. They are relative to DefaultHostName.
        /// </summary>
        public const string VideoReplaceFile = Video + "/files";
        #endregion

        #region Properties
        /// <summary>
        /// These three are static and shared by every Vimeo instance, so constructing any instance
        /// with a token or app credentials overwrites the value seen by all the others.
        /// </summary>
        protected static string Accesstoken { get; set; }
        protected static string ClientId { get; set; }
        protected static string ClientSecret { get; set; }
        public string RedirectUrl { get; set; }
        #endregion

        /// <summary>
        /// One client per instance. Its DefaultRequestHeaders are changed by the methods below, so
        /// whichever method ran last decides the Authorization header sent by the next request.
        /// UploadMetaDataAsync and UpdateTagAsync set no header of their own and rely on this.
        /// </summary>
        HttpClient _client = new HttpClient();
        /// <summary>
        /// Holds the id of the video created by the last successful GetUploadTicketAsync until
        /// UploadVideoAsync reads and clears it.
        /// </summary>
        private string _videoId = string.Empty;
        public const string DefaultHostName = "https://api.vimeo.com";

        /// <summary>
        /// Each key maps to the identical display name.
        /// </summary>
        public Dictionary<string, string> VIMEO_CATEGORIES = new Dictionary<string, string>
        {
            {"Animation", "Animation"}, {"Comedy", "Comedy"}, {"Fashion", "Fashion"},
            {"Music", "Music"}, {"Reporting & Journalism", "Reporting & Journalism"}, {"Travel", "Travel"},
            {"Arts & Design", "Arts & Design"}, {"Documentary", "Documentary"}, {"Food", "Food"},
            {"Narrative", "Narrative"}, {"Sports", "Sports"}, {"Cameras & Techniques", "Cameras & Techniques"},
            {"Experimental", "Experimental"}, {"Instructionals", "Instructionals"},
            {"Personal", "Personal"}, {"Talks", "Talks"}
        };

        #region Methods
        /// <summary>
        /// Sets only the shared static token. ClientId and ClientSecret keep whatever an earlier
        /// instance set.
        /// </summary>
        public Vimeo(string accesstoken)
        {
            Accesstoken = accesstoken;
        }
        /// <summary>
        /// Sets the shared static app credentials. The token keeps any value set earlier by another
        /// instance.
        /// </summary>
        public Vimeo(string appid, string appsecret, string redirecturl)
        {
            ClientId = appid;
            ClientSecret = appsecret;
            RedirectUrl = redirecturl;
        }
        public class UploadRequest
        {
            public string SecureUri;
            public string CompleteUri;
        }
        /// <summary>
        /// Builds the authorize link for the user to open. The scopes are joined with spaces as
        /// "public private purchased create edit delete interact upload", and WebUtility.UrlEncode
        /// turns each space into "+". A fresh GUID is used as the state on every call.
        /// </summary>
        public string RequestUrl()
        {
            return String.Format(
                "https://api.vimeo.com/oauth/authorize?response_type=code&client_id={0}&redirect_uri={1}&scope={2}&state={3}",
                WebUtility.UrlEncode(ClientId),
                WebUtility.UrlEncode(RedirectUrl),
                WebUtility.UrlEncode(Scopes.Public + " " + Scopes.Private + " " + "purchased" + " " + Scopes.Create + " " + Scopes.Edit + " " + Scopes.Delete + " " + Scopes.Interact + " " + Scopes.Upload),
                WebUtility.UrlEncode(Guid.NewGuid().ToString())
                );
        }

        internal class Scopes
        {
            public const string Private = "private";
            public const string Public = "public";
            public const string Create = "create";
            public const string Edit = "edit";
            public const string Delete = "delete";
            public const string Interact = "interact";
            public const string Upload = "upload";
        }
        /// <summary>
        /// Exchanges the code from the authorize redirect for a token. It requires ClientId and
        /// ClientSecret, which only the three-argument constructor sets. On a non-success status it
        /// throws with the response body as the message. On success it returns the untyped Json.NET
        /// object, which the caller must read the token from.
        /// </summary>
        public async Task<object> GetAccessTokenAsync(string code)
        {
            if (String.IsNullOrEmpty(code))
            {
                throw new ArgumentException("Code cannot be null or empty", "code");
            }

            if (String.IsNullOrEmpty(ClientSecret))
            {
                throw new ArgumentException("ClientSecret cannot be null or empty", "ClientSecret");
            }

            if (String.IsNullOrEmpty(ClientId))
            {
                throw new ArgumentException("ClientId cannot be null or empty", "ClientId");
            }

            var parameters = new Dictionary<string, string>
            {
                {"grant_type", "authorization_code"},
                {"redirect_uri", RedirectUrl},
                {"code", code},
                {"scope", Scopes.Public + " " + Scopes.Private + " " + "purchased" + " " + Scopes.Create + " " + Scopes.Edit + " " + Scopes.Delete + " " + Scopes.Interact + " " + Scopes.Upload}
            };

            var byteArray = System.Text.Encoding.UTF8.GetBytes(ClientId + ":" + ClientSecret);
            // The Basic header is built from "ClientId:ClientSecret". It is set on this instance's
            // own client, so it stays on its later requests until another method replaces it.
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            var response = await _client.PostAsync("https://api.vimeo.com/oauth/access_token", new FormUrlEncodedContent(parameters));

            if (!response.IsSuccessStatusCode)
            {
                string errorMessage = await response.Content.ReadAsStringAsync();
                throw new Exception(errorMessage);
            }
            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject(json);
        }

        /// <summary>
        /// Returns upload_quota.space.free from /me as text. It returns the exception message on a
        /// failure, or an empty string on a non-success status or null body, so a caller can only
        /// tell an error from a quota by checking Globals.IsError. Only the HttpRequestException
        /// path also clears Globals.IsBusy.
        /// </summary>
        public async Task<string> GetUserQuotaAsync()
        {
            if (String.IsNullOrEmpty(Accesstoken))
            {
                throw new ArgumentException("Accesstoken cannot be null or empty", "Accesstoken");
            }
            // Bearer replaces whatever Authorization this client held before, including the
            // Basic header from the token exchange.
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Accesstoken);
            _client.DefaultRequestHeaders.Add("Accept", "application/vnd.vimeo.*+json;version=3.4");

            try
            {
                var response = await _client.GetAsync("https://api.vimeo.com/me");

                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    dynamic results = JsonConvert.DeserializeObject(json);
                    if (results != null)
                        return results.upload_quota.space.free.ToString();
                }
            }
            catch (HttpRequestException ex)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex.Message;
                Globals.IsBusy = false;
                return ex.Message;
            }
            catch (Exception ex1)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex1.Message;
                return ex1.Message;
            }

            return string.Empty;
        }
        /// <summary>
        /// Creates the video entry and returns the tus upload link, or null on a non-success status
        /// or HttpRequestException. Other exceptions propagate.
        /// </summary>
        public async Task<string> GetUploadTicketAsync(long fileSize)
        {
            if (String.IsNullOrEmpty(Accesstoken))
            {
                throw new ArgumentException("Accesstoken cannot be null or empty", "Accesstoken");
            }
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Accesstoken);
            _client.DefaultRequestHeaders.Add("Accept", "application/vnd.vimeo.*+json;version=3.4");

            // Serializes to {"upload":{"approach":"tus","size":fileSize}}.
            var options = new JsonRequestResourceList<string, long>(new JsonRequestResource<string, long>("tus", fileSize));
            var json = JsonConvert.SerializeObject(options);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            try
            {
                var response = await _client.PostAsync("https://api.vimeo.com/me/videos", content);

                if (response.IsSuccessStatusCode)
                {
                    var json1 = await response.Content.ReadAsStringAsync();
                    dynamic results = JsonConvert.DeserializeObject(json1);

                    if (results != null)
                    {
                        string uri = results.uri;
                        // The uri has the form "/videos/<id>". Splitting "/videos/12345" on '/'
                        // gives "", "videos", "12345", so index 2 is the id. This stored id is
                        // what UploadVideoAsync later reads.
                        _videoId = uri.Split('/')[2];

                        string uploadLink = results.upload.upload_link;
                        return uploadLink;
                    }

                }
                else
                {
                    var json2 = await response.Content.ReadAsStringAsync();
                    var error = JsonConvert.DeserializeObject(json2);
                }
            }
            catch (HttpRequestException ex)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Runs the whole upload. It returns the new video id only when both the file and the
        /// metadata were sent, and an empty string otherwise. FileInfo.Length and
        /// GetUploadTicketAsync are called before the try, so a missing file surfaces to the caller
        /// as an exception.
        /// </summary>
        public async Task<string> UploadVideoAsync(UploadedVideo upload)
        {
            if (String.IsNullOrEmpty(Accesstoken))
            {
                throw new ArgumentException("Accesstoken cannot be null or empty", "Accesstoken");
            }

            var fileInfo = new FileInfo(upload.FilePath);
            long fileSize = fileInfo.Length;
            string uploadLink = await GetUploadTicketAsync(fileSize);

            try
            {
                if (uploadLink == null)
                    throw new Exception("Upload link is null");

                // Each pass reads at most this many bytes from the file and sends them as one tus
                // PATCH.
                int chunkSize = 131072; // 128 KB
                using (var fileStream = new FileStream(upload.FilePath, FileMode.Open, FileAccess.Read))
                {
                    long totalSize = fileStream.Length;
                    long bytesRead = 0;

                    // Using <= adds one final pass when bytesRead equals totalSize. That pass
                    // sends an empty chunk at the end offset and breaks on success. For a
                    // 300000-byte file the offsets sent are 0, 131072, 262144 (37856 bytes) and
                    // 300000 (empty). An empty file gets a single empty chunk at offset 0.
                    while (bytesRead <= totalSize)
                    {
                        var buffer = new byte[chunkSize];
                        int bytesToRead = (int)Math.Min(chunkSize, totalSize - bytesRead);
                        int bytesReadThisTime = fileStream.Read(buffer, 0, bytesToRead);

                        var content = new ByteArrayContent(buffer, 0, bytesReadThisTime);
                        content.Headers.Add("Content-Type", "application/offset+octet-stream");
                        content.Headers.Add("Tus-Resumable", "1.0.0");
                        // The server appends the body at this offset, so it must equal the bytes
                        // already accepted. That is why bytesRead only advances after a successful
                        // response.
                        content.Headers.Add("Upload-Offset", bytesRead.ToString());

                        var response = await _client.PatchAsync(uploadLink, content);
                        // Progress is computed from bytes sent before this chunk. For the
                        // 300000-byte example it reads 0, about 43.69, about 87.38 and finally
                        // 100.
                        Globals.PercentVimeoUpload = ((double)bytesRead / totalSize) * 100;
                        if (response.IsSuccessStatusCode)
                        {
                            if (bytesRead == totalSize)
                            {
                                var json = await response.Content.ReadAsStringAsync();
                                var results = JsonConvert.DeserializeObject(json);
                                break;
                            }
                        }
                        else
                        {
                            throw new Exception($"Chunk upload failed: {response.StatusCode}");
                        }

                        bytesRead += bytesReadThisTime;
                    }
                }

                // The id is read and cleared together so that a later upload cannot reuse it.
                var videoId = _videoId;
                _videoId = string.Empty;
                var isUploadMetaData = await UploadMetaDataAsync(upload, videoId);
                if (isUploadMetaData)
                    return videoId;
                return string.Empty;
            }
            catch (Exception ex)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Truncates the title to 128 characters and the description to 5000, then PATCHes them as
        /// form fields. It returns true once the response body parses, whatever UpdateTagAsync
        /// reports. A non-success status raises HttpRequestException through
        /// EnsureSuccessStatusCode, which is caught and gives false. A null Title or Description
        /// throws before the try.
        /// </summary>
        public async Task<bool> UploadMetaDataAsync(UploadedVideo upload, string videoId)
        {
            var isUploadMetaData = false;
            // Construct the API URL for updating metadata
            string api_url = string.Format("https://api.vimeo.com/videos/{0}", videoId);

            // Construct the request body with the new metadata
            var metadata = new Dictionary<string, string>();
            if (upload.Title.Length < 128)
                metadata["name"] = upload.Title;
            else
                metadata["name"] = upload.Title.Substring(0, 128);
            if (upload.Description.Length < 5000)
                metadata["description"] = upload.Description;
            else
                metadata["description"] = upload.Description.Substring(0, 5000);

            try
            {
                FormUrlEncodedContent formData = new FormUrlEncodedContent(metadata);
                var response = await _client.PatchAsync(api_url, formData);
                response.EnsureSuccessStatusCode();
                var json2 = await response.Content.ReadAsStringAsync();
                dynamic values = JsonConvert.DeserializeObject(json2);
                if (values != null)
                {
                    // Tags is a single comma-separated string. Splitting "a, b" gives "a" and "
                    // b", and UpdateTagAsync trims them.
                    await UpdateTagAsync(upload.Tags.Split(',').ToList(), videoId);
                    return true;
                }

            }
            catch (HttpRequestException ex)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex.Message;
                Globals.IsBusy = false;
            }
            return isUploadMetaData;
        }

        /// <summary>
        /// Sends every tag in one PUT to /videos/{id}/tags/{list} with no body. It returns false
        /// when no non-blank tag remains, or when the request fails with HttpRequestException.
        /// </summary>
        public async Task<bool> UpdateTagAsync(List<string> tags, string videoId)
        {
            var isTagChanged = false;
            string tagstr = "";
            // Duplicates are removed before trimming and only the first 8 distinct entries are
            // considered, so dropping blank entries can leave fewer than 8. Each tag is escaped,
            // since it becomes part of the URL path.
            foreach (string tag in tags.Distinct().Take(8))
            {
                if (tag.Trim().Length > 0)
                    tagstr += Uri.EscapeDataString(tag.Trim()) + ",";
            }

            // Example: " x", "a b", " x", " " keep three distinct entries and build "x,a%20b,",
            // and the trailing comma is removed below to give "x,a%20b".
            if (tagstr.Length == 0)
                return isTagChanged;

            string api_url = string.Format("https://api.vimeo.com/videos/{0}/tags/{1}",
                videoId, tagstr.Substring(0, tagstr.Length - 1));

            try
            {
                var response = await _client.PutAsync(api_url, null);
                response.EnsureSuccessStatusCode();
                var json2 = await response.Content.ReadAsStringAsync();
                dynamic values = JsonConvert.DeserializeObject(json2);
                if (values != null)
                {
                    return true;

                }
            }
            catch (HttpRequestException ex)
            {
                Globals.IsError = true;
                Globals.ErrorName = ex.Message;
                Globals.IsBusy = false;
            }
            return isTagChanged;
        }
        #endregion
    }

    /// <summary>
    /// Body of an upload ticket request: {"upload":{"approach":..,"size":..}}.
    /// </summary>
    public class JsonRequestResourceList<TApproach, TSize>
    {
        public JsonRequestResourceList(JsonRequestResource<TApproach, TSize> upload) => this.upload = upload;

        /// <summary>
        /// The lowercase property name becomes the JSON key "upload" as written.
        /// </summary>
        public JsonRequestResource<TApproach, TSize> upload { get; set; }
    }

    /// <summary>
    /// The generic type parameters decide the JSON value types. The ticket request uses string and
    /// long, giving {"approach":"tus","size":N}.
    /// </summary>
    public class JsonRequestResource<TApproach, TSize>
    {
        public JsonRequestResource(TApproach approach, TSize size)
        {
            this.approach = approach;
            this.size = size;
        }

        public TApproach approach { get; set; }
        public TSize size { get; set; }
    }
}
