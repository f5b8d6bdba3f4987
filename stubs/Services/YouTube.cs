// Stands in for: www.googleapis.com (YouTube Data API v3 search, videos, channels and the
// resumable upload), accounts.google.com (OAuth sign-in page and token endpoint) and
// www.youtube.com (channel pages with their canonical link).
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Stubs;

static class YouTube
{
    const string Access = "ya29.", Refresh = "1//";
    record Code(string ChannelId, string ClientId, string Redirect, string? Challenge, string Method, string Scope);
    static readonly ConcurrentDictionary<string, Code> Codes = new();

    public static void Map(WebApplication app, Store s)
    {
        var api = app.MapGroup("").RequireHost("www.googleapis.com");
        api.MapGet("/youtube/v3/search", (HttpContext c) => Search(c, s));
        api.MapGet("/youtube/v3/videos", (HttpContext c) => Videos(c, s));
        api.MapGet("/youtube/v3/channels", (HttpContext c) => Channels(c, s));
        api.MapPost("/upload/youtube/v3/videos", Store.Async(c => StartUpload(c, s)));
        api.MapPut("/upload/youtube/v3/videos", Store.Async(c => PutUpload(c, s)));

        var acc = app.MapGroup("").RequireHost("accounts.google.com");
        acc.MapGet("/o/oauth2/auth", (HttpContext c) => Consent(c, s));
        acc.MapPost("/o/oauth2/token", Store.Async(c => TokenEndpoint(c, s)));

        app.MapGet("/{**path}", (HttpContext c, string path) => ChannelPage(s, path)).RequireHost("www.youtube.com", "youtube.com");
    }

    // ---- errors, shaped as the Data API's ----
    public static IResult Error(int code, string message, string reason, string status) =>
        Results.Json(new { error = new { code, message, errors = new[] { new { message, domain = "global", reason } }, status } }, statusCode: code);

    static IResult BadParam(string message, string reason = "invalidParameter") => Error(400, message, reason, "INVALID_ARGUMENT");

    /// <summary>An API key or a valid access token; the channel a token belongs to.</summary>
    static IResult? Authorize(HttpContext c, Store s, bool userNeeded, out string? channel)
    {
        channel = null;
        var token = (string?)c.Request.Query["access_token"] ?? Store.AuthToken(c, "Bearer");
        if (!string.IsNullOrEmpty(token))
        {
            channel = ChannelOfToken(s, token, Access);
            return channel == null ? Error(401, "Invalid Credentials", "authError", "UNAUTHENTICATED") : null;
        }
        if (userNeeded)
            return Error(401, "Request is missing required authentication credential. Expected OAuth 2 access token, login cookie or other valid authentication credential.", "required", "UNAUTHENTICATED");
        // Only the presence of a key is checked, never its value. The real API rejects an unknown
        // key with a 400 keyInvalid error.
        if (string.IsNullOrEmpty(c.Request.Query["key"]))
            return Error(403, "The request is missing a valid API key.", "forbidden", "PERMISSION_DENIED");
        return null;
    }

    static string? ChannelOfToken(Store s, string? token, string prefix)
    {
        var id = Store.TokenOwner(token, prefix);
        return s.Data.ChannelOf(id) != null ? id : null;
    }

    static HashSet<string>? Parts(HttpContext c) =>
        string.IsNullOrWhiteSpace(c.Request.Query["part"]) ? null
        : c.Request.Query["part"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();

    static string PageToken(int offset) => Convert.ToBase64String(Encoding.ASCII.GetBytes("offset:" + offset)).TrimEnd('=');

    static int? Offset(string token)
    {
        try
        {
            var t = Encoding.ASCII.GetString(Convert.FromBase64String(token.PadRight((token.Length + 3) / 4 * 4, '=')));
            return t.StartsWith("offset:") && int.TryParse(t[7..], out var n) && n >= 0 ? n : null;
        }
        catch (FormatException) { return null; }
    }

    static object Thumbs(Video v) => new
    {
        @default = new { url = v.Thumbnail.Replace("hqdefault", "default"), width = 120, height = 90 },
        medium = new { url = v.Thumbnail.Replace("hqdefault", "mqdefault"), width = 320, height = 180 },
        high = new { url = v.Thumbnail, width = 480, height = 360 },
    };

    // ---- search ----
    static IResult Search(HttpContext c, Store s)
    {
        if (Authorize(c, s, false, out _) is { } denied) return denied;
        var parts = Parts(c);
        if (parts == null) return BadParam("Required parameter: part", "required");
        var q = c.Request.Query;
        int max = 5, offset = 0;
        if (q.ContainsKey("maxResults") && (!int.TryParse(q["maxResults"], out max) || max < 0 || max > 50))
            return BadParam($"Invalid value '{q["maxResults"]}'. Values must be within the range: [0, 50]", "invalidValue");
        if (!string.IsNullOrEmpty(q["pageToken"]))
        {
            if (Offset(q["pageToken"]!) is not int o) return BadParam("The request specifies an invalid page token.", "invalidPageToken");
            offset = o;
        }

        var all = s.Videos();
        var query = q["q"].ToString().Replace("\"", " ");
        IEnumerable<Video> found = string.IsNullOrWhiteSpace(query) ? all.OrderByDescending(v => v.Views) : Catalog.Search(query, all).Select(x => x.Video);
        if (!string.IsNullOrEmpty(q["channelId"])) found = found.Where(v => v.ChannelId == q["channelId"]);
        // Only videos are returned. A type list that does not name video gives no items, whereas
        // the real search also returns channels and playlists when type is absent or names them.
        if (!string.IsNullOrEmpty(q["type"]) && !q["type"].ToString().Split(',').Contains("video")) found = [];
        found = q["order"].ToString() switch
        {
            "date" => found.OrderByDescending(v => v.PublishedAt),
            "viewCount" => found.OrderByDescending(v => v.Views),
            _ => found,
        };
        var list = found.ToList();
        var page = list.Skip(offset).Take(max).ToList();
        return Results.Json(new
        {
            kind = "youtube#searchListResponse",
            nextPageToken = offset + max < list.Count && max > 0 ? PageToken(offset + max) : null,
            regionCode = string.IsNullOrEmpty(q["regionCode"]) ? "US" : q["regionCode"].ToString().ToUpperInvariant(),
            pageInfo = new { totalResults = list.Count, resultsPerPage = max },
            items = page.Select(v => new
            {
                kind = "youtube#searchResult",
                id = new { kind = "youtube#video", videoId = v.Id },
                snippet = parts.Contains("snippet") ? new
                {
                    publishedAt = v.PublishedAt,
                    channelId = v.ChannelId,
                    title = v.Title,
                    description = v.Description.Length > 160 ? v.Description[..157] + "..." : v.Description,
                    thumbnails = Thumbs(v),
                    channelTitle = s.Data.ChannelOf(v.ChannelId)?.Title,
                    liveBroadcastContent = "none",
                    publishTime = v.PublishedAt,
                } : null,
            }),
        });
    }

    // ---- videos ----
    static object VideoResource(Store s, Video v, HashSet<string> parts) => new
    {
        kind = "youtube#video",
        id = v.Id,
        snippet = parts.Contains("snippet") ? new
        {
            publishedAt = v.PublishedAt,
            channelId = v.ChannelId,
            title = v.Title,
            description = v.Description,
            thumbnails = Thumbs(v),
            channelTitle = s.Data.ChannelOf(v.ChannelId)?.Title,
            tags = v.Tags.Count > 0 ? v.Tags : null,
            categoryId = v.CategoryId,
            liveBroadcastContent = "none",
            localized = new { title = v.Title, description = v.Description },
        } : null,
        status = parts.Contains("status") ? new { uploadStatus = "processed", privacyStatus = v.Privacy, embeddable = true, publicStatsViewable = true } : null,
        statistics = parts.Contains("statistics") ? new
        {
            viewCount = v.Views.ToString(), likeCount = v.Likes.ToString(), dislikeCount = v.Dislikes.ToString(),
            favoriteCount = "0", commentCount = v.Comments.ToString(),
        } : null,
    };

    static IResult Videos(HttpContext c, Store s)
    {
        if (Authorize(c, s, false, out _) is { } denied) return denied;
        var parts = Parts(c);
        if (parts == null) return BadParam("Required parameter: part", "required");
        var ids = c.Request.Query["id"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (ids.Length == 0) return BadParam("No filter selected. Expected one of: myRating, chart, id", "missingRequiredParameter");
        if (ids.Length > 50) return BadParam("The request specifies more than 50 video IDs.", "invalidValue");
        var items = ids.Select(s.FindVideo).Where(v => v != null).Select(v => VideoResource(s, v!, parts)).ToList();
        return Results.Json(new { kind = "youtube#videoListResponse", items, pageInfo = new { totalResults = items.Count, resultsPerPage = items.Count } });
    }

    // ---- channels ----
    static IResult Channels(HttpContext c, Store s)
    {
        bool mine = c.Request.Query["mine"] == "true";
        if (Authorize(c, s, mine, out var own) is { } denied) return denied;
        var parts = Parts(c);
        if (parts == null) return BadParam("Required parameter: part", "required");
        var ids = mine ? [own!] : c.Request.Query["id"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (ids.Length == 0) return BadParam("No filter selected. Expected one of: id, mine, forHandle, forUsername, managedByMe, categoryId", "missingRequiredParameter");
        int Uploaded(string id) { lock (s.Lock) return s.State.Videos.Count(v => v.ChannelId == id); }
        var items = ids.Select(s.Data.ChannelOf).Where(ch => ch != null).Select(ch => new
        {
            kind = "youtube#channel",
            id = ch!.Id,
            snippet = parts.Contains("snippet") ? new
            {
                title = ch.Title,
                description = ch.Description,
                customUrl = ch.Handle,
                publishedAt = ch.PublishedAt,
                thumbnails = new
                {
                    @default = new { url = ch.Thumbnail + "=s88-c-k-c0x00ffffff-no-rj", width = 88, height = 88 },
                    medium = new { url = ch.Thumbnail + "=s240-c-k-c0x00ffffff-no-rj", width = 240, height = 240 },
                    high = new { url = ch.Thumbnail + "=s800-c-k-c0x00ffffff-no-rj", width = 800, height = 800 },
                },
                country = ch.Country,
            } : null,
            statistics = parts.Contains("statistics") ? new
            {
                viewCount = ch.Views.ToString(),
                subscriberCount = ch.Subscribers.ToString(),
                hiddenSubscriberCount = false,
                // The data file's count covers the older uploads; videos uploaded here add to it.
                videoCount = (ch.Videos + Uploaded(ch.Id)).ToString(),
            } : null,
        }).ToList();
        return Results.Json(new { kind = "youtube#channelListResponse", pageInfo = new { totalResults = items.Count, resultsPerPage = 5 }, items });
    }

    // ---- resumable upload ----
    static async Task<IResult> StartUpload(HttpContext c, Store s)
    {
        if (Authorize(c, s, true, out var channel) is { } denied) return denied;
        if (c.Request.Query["uploadType"] != "resumable")
            return BadParam("Only uploadType=resumable is answered by this stand-in.", "invalidValue");
        var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
        var session = new YtSession { ChannelId = channel! };
        if (!string.IsNullOrWhiteSpace(body))
        {
            JsonElement meta;
            try { meta = JsonDocument.Parse(body).RootElement; }
            catch (JsonException) { return BadParam("The request metadata is not valid JSON.", "parseError"); }
            if (meta.TryGetProperty("snippet", out var sn))
            {
                session.Title = sn.TryGetProperty("title", out var t) ? t.GetString() ?? "" : "";
                session.Description = sn.TryGetProperty("description", out var d) ? d.GetString() ?? "" : "";
                if (sn.TryGetProperty("tags", out var tags) && tags.ValueKind == JsonValueKind.Array)
                    session.Tags = tags.EnumerateArray().Select(x => x.GetString() ?? "").Where(x => x.Length > 0).ToList();
                if (sn.TryGetProperty("categoryId", out var cat)) session.CategoryId = cat.GetString() ?? "22";
            }
            if (meta.TryGetProperty("status", out var st) && st.TryGetProperty("privacyStatus", out var p)) session.Privacy = p.GetString() ?? "public";
        }
        if (string.IsNullOrWhiteSpace(session.Title))
            return BadParam("The request metadata does not specify a valid video title.", "invalidTitle");
        if (long.TryParse(c.Request.Headers["X-Upload-Content-Length"], out var total)) session.Total = total;
        var id = Store.RandomId(40, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_-");
        lock (s.Lock) s.State.Sessions[id] = session;
        File.WriteAllBytes(s.UploadPath("youtube", id), []);
        s.Save();
        c.Response.Headers.Location = $"https://{c.Request.Host}{c.Request.Path}?uploadType=resumable&part={Uri.EscapeDataString(c.Request.Query["part"].ToString())}&upload_id={id}";
        return Results.Ok();
    }

    static async Task<IResult> PutUpload(HttpContext c, Store s)
    {
        var id = c.Request.Query["upload_id"].ToString();
        YtSession? session;
        lock (s.Lock) s.State.Sessions.TryGetValue(id, out session);
        if (session == null) return Error(404, "The upload session does not exist or has expired.", "notFound", "NOT_FOUND");
        if (session.VideoId != null) return Results.Json(VideoResource(s, s.FindVideo(session.VideoId)!, ["snippet", "status"]));

        var file = s.UploadPath("youtube", id);
        var range = c.Request.Headers.ContentRange.ToString();
        var m = Regex.Match(range, @"^bytes (?:(\d+)-(\d+)|\*)/(\d+|\*)$");
        if (range.Length > 0 && !m.Success) return BadParam($"Invalid Content-Range header: '{range}'.", "badContent");
        if (m.Success && m.Groups[3].Value != "*")
        {
            long declared = long.Parse(m.Groups[3].Value);
            if (session.Total >= 0 && declared != session.Total)
                return BadParam($"Content-Range total {declared} differs from the {session.Total} bytes announced for this upload.", "badContent");
            session.Total = declared;
        }
        if (m.Success && !m.Groups[1].Success)
        {
            // "bytes */total": a status query.
            if (session.Total >= 0 && session.Received == session.Total) return await Finish(s, id, session);
            return Incomplete(c, session);
        }
        if (m.Success)
        {
            long first = long.Parse(m.Groups[1].Value), last = long.Parse(m.Groups[2].Value);
            if (first != session.Received)
                return BadParam($"Content-Range starts at byte {first} but {session.Received} bytes have been received.", "badContent");
            if (last < first || (session.Total >= 0 && last >= session.Total))
                return BadParam($"Content-Range '{range}' is outside the upload's {session.Total} bytes.", "badContent");
            var (count, ok) = await Store.AppendBody(c, file, last - first + 1);
            if (!ok) return BadParam($"Content-Range announces {last - first + 1} bytes but the body has {count}.", "badContent");
            session.Received += count;
        }
        else
        {
            // No Content-Range: the body is the whole file.
            if (session.Received != 0)
                return BadParam($"A request without Content-Range must carry the whole file, but {session.Received} bytes were already received.", "badContent");
            var (count, ok) = await Store.AppendBody(c, file, session.Total);
            if (!ok) return BadParam($"The request body has {count} bytes but the upload announced {session.Total}. Send the file's bytes, with Content-Range for a part.", "badContent");
            session.Received = count;
            session.Total = count;
        }
        s.Save();
        return session.Total >= 0 && session.Received == session.Total ? await Finish(s, id, session) : Incomplete(c, session);
    }

    static IResult Incomplete(HttpContext c, YtSession session)
    {
        if (session.Received > 0) c.Response.Headers["Range"] = $"bytes=0-{session.Received - 1}";
        return Results.StatusCode(308);
    }

    static Task<IResult> Finish(Store s, string sessionId, YtSession session)
    {
        var v = new Video
        {
            Id = Store.RandomId(11),
            ChannelId = session.ChannelId,
            Title = session.Title,
            Description = session.Description,
            Tags = session.Tags,
            CategoryId = session.CategoryId,
            Privacy = session.Privacy,
            PublishedAt = DateTime.UtcNow.AddTicks(-(DateTime.UtcNow.Ticks % TimeSpan.TicksPerSecond)),
        };
        v.Thumbnail = $"https://i.ytimg.com/vi/{v.Id}/hqdefault.jpg";
        File.Move(s.UploadPath("youtube", sessionId), s.UploadPath("youtube", v.Id));
        session.VideoId = v.Id;
        s.AddVideo(v);
        // The status part reports uploadStatus as processed at once. The real API answers a fresh
        // upload with uploaded while the video is still being processed.
        return Task.FromResult(Results.Json(VideoResource(s, v, ["snippet", "status"])));
    }

    // ---- accounts.google.com ----
    static IResult Consent(HttpContext c, Store s)
    {
        var q = c.Request.Query;
        string clientId = q["client_id"].ToString(), redirect = q["redirect_uri"].ToString();
        string? missing = clientId == "" ? "client_id" : redirect == "" ? "redirect_uri" : q["response_type"] != "code" ? "response_type=code" : null;
        if (missing != null)
            return Results.Content(Page("Error 400: invalid_request", $"<h1>Access blocked: authorisation error</h1><p>Error 400: invalid_request. Missing required parameter: {missing}</p>"), "text/html", statusCode: 400);
        var hint = q["login_hint"].ToString();
        // The user is signed in without any prompt. login_hint picks the channel by id or handle
        // (with or without the @), and any other hint, or none, gives the first channel. The real
        // page asks the user to choose an account and consent.
        var ch = s.Data.Channels.FirstOrDefault(x => hint != "" && (x.Id == hint || x.Handle.Equals(hint, StringComparison.OrdinalIgnoreCase) || x.Handle[1..].Equals(hint, StringComparison.OrdinalIgnoreCase)))
                 ?? s.Data.Channels[0];
        var code = "4/0A" + Store.RandomId(60);
        // The code is shown on the page instead of being sent to redirect_uri, which the real
        // endpoint redirects to with the code for loopback and web clients. Here redirect_uri is
        // only kept, so the token request can compare it.
        Codes[code] = new Code(ch.Id, clientId, redirect, q["code_challenge"].ToString() is { Length: > 0 } cc ? cc : null,
            q["code_challenge_method"].ToString() is { Length: > 0 } cm ? cm : "plain", q["scope"].ToString());
        // The out-of-band flow: the page shows the code for the user to paste into the app.
        return Results.Content(Page("Success code=" + code,
            $"<h1>Sign in with Google</h1><p>Signed in as <b>{WebUtility.HtmlEncode(ch.Title)}</b> ({WebUtility.HtmlEncode(ch.Handle)}) for client {WebUtility.HtmlEncode(clientId)}.</p>" +
            $"<p>Please copy this code, switch to your application and paste it there:</p><textarea id=\"code\" readonly cols=\"80\">{code}</textarea>"), "text/html");
    }

    static string Page(string title, string body) =>
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body>{body}</body></html>";

    static IResult OAuthError(string error, string description, int code = 400) => Results.Json(new { error, error_description = description }, statusCode: code);

    static async Task<IResult> TokenEndpoint(HttpContext c, Store s)
    {
        if (!c.Request.HasFormContentType) return OAuthError("invalid_request", "Required parameter is missing: grant_type");
        var f = await c.Request.ReadFormAsync();
        if (string.IsNullOrEmpty(f["client_id"])) return OAuthError("invalid_request", "Could not determine client ID from request.");
        // Only the presence of client_secret is checked and its value is never compared. The real
        // endpoint rejects a wrong secret with invalid_client.
        if (string.IsNullOrEmpty(f["client_secret"])) return OAuthError("invalid_request", "client_secret is missing.");
        switch (f["grant_type"].ToString())
        {
            case "authorization_code":
                // Codes are single use, as on the real endpoint, but here they have no expiry and
                // stay in memory until redeemed.
                if (!Codes.TryRemove(f["code"].ToString(), out var code)) return OAuthError("invalid_grant", "Malformed auth code.");
                if (code.ClientId != f["client_id"]) return OAuthError("invalid_grant", "The code was issued to another client.");
                if (code.Redirect != f["redirect_uri"]) return OAuthError("redirect_uri_mismatch", "Bad Request");
                if (code.Challenge != null)
                {
                    var verifier = f["code_verifier"].ToString();
                    if (verifier == "") return OAuthError("invalid_grant", "Missing code verifier.");
                    var expected = code.Method == "S256"
                        ? Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_')
                        : verifier;
                    if (expected != code.Challenge) return OAuthError("invalid_grant", "Invalid code verifier.");
                }
                return Results.Json(new
                {
                    access_token = Store.Token(Access, code.ChannelId), expires_in = 3599,
                    refresh_token = Store.Token(Refresh, code.ChannelId), scope = code.Scope, token_type = "Bearer",
                });
            case "refresh_token":
                var channel = ChannelOfToken(s, f["refresh_token"], Refresh);
                if (channel == null) return OAuthError("invalid_grant", "Token has been expired or revoked.");
                // The scope returned is a fixed value rather than the scope the refresh token was
                // granted with, which the real endpoint returns.
                return Results.Json(new { access_token = Store.Token(Access, channel), expires_in = 3599, scope = "https://www.googleapis.com/auth/youtube.force-ssl", token_type = "Bearer" });
            default:
                return OAuthError("unsupported_grant_type", "Invalid grant_type: " + f["grant_type"]);
        }
    }

    // ---- www.youtube.com ----
    static IResult ChannelPage(Store s, string path)
    {
        var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        Channel? ch = seg.Length == 0 ? null
            : seg[0] == "channel" && seg.Length > 1 ? s.Data.ChannelOf(seg[1])
            : seg[0] is "c" or "user" && seg.Length > 1 ? s.Data.Channels.FirstOrDefault(x => x.CustomUrl.Equals(seg[1], StringComparison.OrdinalIgnoreCase))
            : seg[0].StartsWith('@') ? s.Data.Channels.FirstOrDefault(x => x.Handle.Equals(Uri.UnescapeDataString(seg[0]), StringComparison.OrdinalIgnoreCase))
            : null;
        if (ch == null) return Results.Content(Page("404 Not Found", "<h1>This page isn't available.</h1>"), "text/html", statusCode: 404);
        var url = "https://www.youtube.com/channel/" + ch.Id;
        var t = WebUtility.HtmlEncode(ch.Title);
        return Results.Content(
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{t} - YouTube</title><link rel=\"canonical\" href=\"{url}\">" +
            $"<meta property=\"og:title\" content=\"{t}\"><meta property=\"og:url\" content=\"{url}\"><meta property=\"og:image\" content=\"{ch.Thumbnail}=s900-c-k-c0x00ffffff-no-rj\">" +
            $"</head><body><h1>{t}</h1><p>{WebUtility.HtmlEncode(ch.Handle)} &middot; {ch.Subscribers} subscribers &middot; {ch.Videos} videos</p>" +
            $"<p>{WebUtility.HtmlEncode(ch.Description)}</p></body></html>", "text/html");
    }
}
