// Stands in for: api.dailymotion.com (oauth/token with the password and refresh_token grants,
// user/me, file/upload and the upload URL it hands out, creating and publishing videos).
using System.Security.Cryptography;
using System.Text;

namespace Stubs;

static class DailyMotion
{
    const string AccessPrefix = "dma.", RefreshPrefix = "dmr.";

    public static void Map(WebApplication app, Store s)
    {
        var g = app.MapGroup("").RequireHost("api.dailymotion.com");
        g.MapPost("/oauth/token", Store.Async(c => Token(c, s)));
        g.MapGet("/user/{id}", (HttpContext c, string id) => UserInfo(c, s, id));
        g.MapGet("/file/upload", (HttpContext c) => UploadUrl(c, s));
        g.MapPost("/upload", Store.Async(c => Upload(c, s)));
        g.MapPost("/user/{id}/videos", (HttpContext c, string id) => CreateVideo(c, s, id));
        g.MapPost("/video/{id}", (HttpContext c, string id) => EditVideo(c, s, id));
    }

    static IResult Error(int code, string message, string type) => Results.Json(new { error = new { code, message, type } }, statusCode: code);

    static IResult OAuthError(string error, string description) => Results.Json(new { error, error_description = description }, statusCode: 400);

    static async Task<IResult> Token(HttpContext c, Store s)
    {
        if (!c.Request.HasFormContentType) return OAuthError("invalid_request", "Missing grant_type parameter.");
        var f = await c.Request.ReadFormAsync();
        // Any non-empty client_id and client_secret are accepted in this stub, unlike Dailymotion,
        // which rejects an API key or secret it does not know.
        if (string.IsNullOrEmpty(f["client_id"])) return OAuthError("invalid_request", "Missing client_id parameter.");
        if (string.IsNullOrEmpty(f["client_secret"])) return OAuthError("invalid_client", "Invalid client_id or client_secret.");
        string? uid;
        switch (f["grant_type"].ToString())
        {
            case "password":
                var name = f["username"].ToString();
                // Any non-empty username and password sign in here, unlike Dailymotion, which
                // checks the password. Names that differ only in case get the same user id,
                // because the id is taken from a hash of the lower-cased name.
                if (name == "" || string.IsNullOrEmpty(f["password"])) return OAuthError("invalid_grant", "Invalid username or password.");
                uid = "x" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(name.ToLowerInvariant())))[..6].ToLowerInvariant();
                lock (s.Lock) s.State.DmUsers[uid] = name;
                s.Save();
                break;
            case "refresh_token":
                uid = Store.TokenOwner(f["refresh_token"], RefreshPrefix);
                if (Name(s, uid) == null) return OAuthError("invalid_grant", "Invalid refresh token.");
                break;
            default:
                return OAuthError("unsupported_grant_type", "Unsupported grant_type: " + f["grant_type"]);
        }
        return Results.Json(new
        {
            access_token = Store.Token(AccessPrefix, uid!), token_type = "Bearer", expires_in = 36000,
            refresh_token = Store.Token(RefreshPrefix, uid!), scope = f["scope"].ToString(), uid,
        });
    }

    static string? Name(Store s, string? uid) { lock (s.Lock) return uid == null ? null : s.State.DmUsers.GetValueOrDefault(uid); }

    /// <summary>The user an access token (OAuth or Bearer header, or access_token) belongs to.</summary>
    static string? Caller(HttpContext c, Store s)
    {
        var uid = Store.TokenOwner(Store.AuthToken(c, "OAuth", "Bearer") ?? c.Request.Query["access_token"], AccessPrefix);
        return Name(s, uid) != null ? uid : null;
    }

    static IResult Unauthorized() => Error(401, "Invalid or missing access token.", "invalid_token");

    /// <summary>Only the fields asked for (fields=a,b), as the Graph API does; id when none is asked.</summary>
    static IResult Fields(HttpContext c, Dictionary<string, object?> all, params string[] defaults)
    {
        var asked = c.Request.Query["fields"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (asked.Length == 0) asked = defaults;
        if (asked.FirstOrDefault(f => !all.ContainsKey(f)) is { } unknown) return Error(400, "Unknown field: " + unknown, "invalid_parameter");
        return Results.Json(asked.ToDictionary(f => f, f => all[f]));
    }

    static IResult UserInfo(HttpContext c, Store s, string id)
    {
        if (Caller(c, s) is not { } me) return Unauthorized();
        var uid = id == "me" ? me : id;
        if (Name(s, uid) is not { } name) return Error(404, "Object not found", "not_found");
        int videos; lock (s.Lock) videos = s.State.DmVideos.Values.Count(v => v.Owner == uid);
        return Fields(c, new()
        {
            ["id"] = uid, ["username"] = name, ["screenname"] = name, ["url"] = "https://www.dailymotion.com/" + name,
            ["description"] = "", ["videos_total"] = videos,
        }, "id", "screenname");
    }

    static IResult UploadUrl(HttpContext c, Store s)
    {
        if (Caller(c, s) == null) return Unauthorized();
        var uuid = Guid.NewGuid().ToString("N");
        lock (s.Lock) s.State.DmFiles[uuid] = "";
        s.Save();
        return Results.Json(new { upload_url = $"https://{c.Request.Host}/upload?uuid={uuid}&seal={Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()}" });
    }

    static async Task<IResult> Upload(HttpContext c, Store s)
    {
        var uuid = c.Request.Query["uuid"].ToString();
        bool known; lock (s.Lock) known = s.State.DmFiles.ContainsKey(uuid);
        if (!known) return Results.Json(new { error = "Invalid upload URL: ask file/upload for one." }, statusCode: 400);
        var file = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files["file"] : null;
        if (file == null) return Results.Json(new { error = "The upload needs a multipart field named file." }, statusCode: 400);
        var path = s.UploadPath("dailymotion", uuid);
        await using (var f = File.Create(path)) await file.CopyToAsync(f);
        lock (s.Lock) s.State.DmFiles[uuid] = file.FileName;
        s.Save();
        await using var read = File.OpenRead(path);
        return Results.Json(new
        {
            name = Path.GetFileNameWithoutExtension(file.FileName), size = file.Length.ToString(),
            hash = Convert.ToHexString(await SHA1.HashDataAsync(read)).ToLowerInvariant(),
            url = $"https://{c.Request.Host}/files/{uuid}",
        });
    }

    static object Summary(DmVideo v) => new { id = v.Id, title = v.Title, channel = "news", owner = v.Owner };

    static async Task<IResult> CreateVideo(HttpContext c, Store s, string id)
    {
        if (Caller(c, s) is not { } me) return Unauthorized();
        if (id != "me" && id != me) return Error(403, "You are not allowed to create videos for this user.", "access_forbidden");
        var url = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync())["url"].ToString() : "";
        var uuid = url.Split('/').Last();
        string? name; lock (s.Lock) name = s.State.DmFiles.GetValueOrDefault(uuid);
        if (!url.Contains("/files/") || string.IsNullOrEmpty(name)) return Error(400, "url: no uploaded file at " + url, "invalid_parameter");
        var v = new DmVideo { Id = "x" + Store.RandomId(6, "abcdefghijklmnopqrstuvwxyz0123456789"), Owner = me, File = uuid, Title = Path.GetFileNameWithoutExtension(name), Created = DateTime.UtcNow };
        lock (s.Lock) s.State.DmVideos[v.Id] = v;
        s.Save();
        return Results.Json(Summary(v));
    }

    static DmVideo? Find(Store s, string id) { lock (s.Lock) return s.State.DmVideos.GetValueOrDefault(id); }

    static async Task<IResult> EditVideo(HttpContext c, Store s, string id)
    {
        if (Caller(c, s) is not { } me) return Unauthorized();
        if (Find(s, id) is not { } v) return Error(404, "Object not found", "not_found");
        if (v.Owner != me) return Error(403, "You are not allowed to edit this video.", "access_forbidden");
        var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
        if (f != null)
        {
            if (f.ContainsKey("title")) v.Title = f["title"].ToString();
            if (f.ContainsKey("description")) v.Description = f["description"].ToString();
            if (f.ContainsKey("tags")) v.Tags = f["tags"].ToString();
            if (f.ContainsKey("published")) v.Published = f["published"] == "true";
        }
        s.Save();
        return Results.Json(Summary(v));
    }
}
