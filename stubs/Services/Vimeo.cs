// Stands in for: api.vimeo.com (OAuth authorize and access_token, /me with its upload quota,
// tus uploads through /me/videos and the upload link, video metadata and tags).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Stubs;

static class Vimeo
{
    const string Prefix = "vimeo.";
    const long QuotaBytes = 500L * 1024 * 1024;
    record Code(string ClientId, string Redirect, string UserId);
    static readonly ConcurrentDictionary<string, Code> Codes = new();

    public static void Map(WebApplication app, Store s)
    {
        var g = app.MapGroup("").RequireHost("api.vimeo.com");
        g.MapGet("/oauth/authorize", Authorize);
        g.MapPost("/oauth/access_token", Store.Async(AccessToken));
        g.MapGet("/me", (HttpContext c) => Me(c, s));
        g.MapPost("/me/videos", Store.Async(c => Create(c, s)));
        g.MapMethods("/tus/{id}", ["PATCH"], (HttpContext c, string id) => Patch(c, s, id));
        g.MapGet("/videos/{id}", (HttpContext c, string id) => Edit(c, s, id, null));
        g.MapMethods("/videos/{id}", ["PATCH"], (HttpContext c, string id) => Edit(c, s, id, "meta"));
        g.MapPut("/videos/{id}/tags/{tags}", (HttpContext c, string id, string tags) => Edit(c, s, id, tags));
    }

    static IResult Error(int code, string error, int errorCode) =>
        Results.Json(new { error, link = (string?)null, developer_message = error, error_code = errorCode }, statusCode: code);

    static string UserName(string id) => "Vimeo user " + id;

    static IResult Authorize(HttpContext c)
    {
        var q = c.Request.Query;
        string client = q["client_id"].ToString(), redirect = q["redirect_uri"].ToString();
        if (client == "" || redirect == "" || q["response_type"] != "code")
            return Error(400, "The authorization request needs client_id, redirect_uri and response_type=code.", 2204);
        // The account signing in: one Vimeo user per app (client id).
        var user = (BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(client))) % 900000000 + 100000000).ToString();
        var code = Store.RandomId(40, "0123456789abcdef");
        Codes[code] = new Code(client, redirect, user);
        var sep = redirect.Contains('?') ? "&" : "?";
        return Results.Redirect($"{redirect}{sep}code={code}&state={Uri.EscapeDataString(q["state"].ToString())}");
    }

    static async Task<IResult> AccessToken(HttpContext c)
    {
        var basic = Store.AuthToken(c, "Basic");
        string[] pair;
        try { pair = basic == null ? [] : Encoding.UTF8.GetString(Convert.FromBase64String(basic)).Split(':', 2); }
        catch (FormatException) { pair = []; }
        if (pair.Length != 2 || pair[0] == "" || pair[1] == "")
            return Error(401, "You must provide a valid client id and secret (HTTP Basic authentication).", 8000);
        var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
        if (f == null || f["grant_type"].ToString() != "authorization_code") return Error(400, "Invalid grant_type: use authorization_code.", 2204);
        if (!Codes.TryRemove(f["code"].ToString(), out var code) || code.ClientId != pair[0])
            return Error(400, "Invalid authorization code.", 8003);
        if (code.Redirect != f["redirect_uri"]) return Error(400, "The redirect_uri does not match the authorization request.", 8003);
        return Results.Json(new
        {
            access_token = Store.Token(Prefix, code.UserId), token_type = "bearer", scope = f["scope"].ToString(),
            app = new { name = "app " + code.ClientId, uri = "/apps/" + code.ClientId },
            user = new { uri = "/users/" + code.UserId, name = UserName(code.UserId), link = "https://vimeo.com/user" + code.UserId },
        });
    }

    static string? User(HttpContext c) => Store.TokenOwner(Store.AuthToken(c, "Bearer"), Prefix);

    static IResult Unauthorized() => Error(401, "You must provide a valid authenticated access token.", 8003);

    static long Used(Store s, string user) { lock (s.Lock) return s.State.Vimeo.Values.Where(v => v.UserId == user).Sum(v => v.Size); }

    static IResult Me(HttpContext c, Store s)
    {
        if (User(c) is not { } user) return Unauthorized();
        long used = Used(s, user);
        var space = new { free = QuotaBytes - used, max = QuotaBytes, used, showing = "periodic", unit = "video" };
        return Results.Json(new
        {
            uri = "/users/" + user, name = UserName(user), link = "https://vimeo.com/user" + user,
            upload_quota = new { space, periodic = space },
        });
    }

    static async Task<IResult> Create(HttpContext c, Store s)
    {
        if (User(c) is not { } user) return Unauthorized();
        JsonElement upload;
        try
        {
            var body = JsonDocument.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()).RootElement;
            if (!body.TryGetProperty("upload", out upload)) return Error(400, "The request needs an upload object: {\"upload\":{\"approach\":\"tus\",\"size\":N}}.", 2204);
        }
        catch (JsonException) { return Error(400, "The request body is not valid JSON.", 2204); }
        if (!upload.TryGetProperty("approach", out var a) || a.GetString() != "tus") return Error(400, "Only the tus upload approach is answered here.", 2204);
        if (!upload.TryGetProperty("size", out var sz) || !sz.TryGetInt64(out var size) || size < 0) return Error(400, "upload.size must be the file size in bytes.", 2204);
        if (size > QuotaBytes - Used(s, user)) return Error(403, "The user does not have enough free space for this upload.", 4102);
        var v = new VimeoVideo { Id = Store.RandomId(9, "0123456789"), UserId = user, Size = size, Created = DateTime.UtcNow };
        lock (s.Lock) s.State.Vimeo[v.Id] = v;
        File.WriteAllBytes(s.UploadPath("vimeo", v.Id), []);
        s.Save();
        return Results.Json(VideoJson(v, $"https://{c.Request.Host}/tus/{v.Id}"));
    }

    static VimeoVideo? Find(Store s, string id) { lock (s.Lock) return s.State.Vimeo.GetValueOrDefault(id); }

    static async Task<IResult> Patch(HttpContext c, Store s, string id)
    {
        if (Find(s, id) is not { } v) return Results.NotFound();
        c.Response.Headers["Tus-Resumable"] = "1.0.0";
        if (c.Request.Headers["Tus-Resumable"] != "1.0.0") return Results.StatusCode(412);
        if (c.Request.ContentType != "application/offset+octet-stream") return Results.StatusCode(415);
        if (!long.TryParse(c.Request.Headers["Upload-Offset"], out var offset)) return Results.BadRequest();
        if (offset != v.Offset) return Results.Conflict();
        var (count, _) = await Store.AppendBody(c, s.UploadPath("vimeo", id), -1);
        if (v.Offset + count > v.Size)
        {
            await using (var f = new FileStream(s.UploadPath("vimeo", id), FileMode.Open)) f.SetLength(v.Offset);
            return Results.StatusCode(413);
        }
        v.Offset += count;
        s.Save();
        c.Response.Headers["Upload-Offset"] = v.Offset.ToString();
        return Results.NoContent();
    }

    /// <summary>GET (change null), PATCH name/description (change "meta"), PUT tags (change = "a,b").</summary>
    static async Task<IResult> Edit(HttpContext c, Store s, string id, string? change)
    {
        if (User(c) is not { } user) return Unauthorized();
        if (Find(s, id) is not { } v) return Error(404, "The requested video couldn't be found.", 5000);
        if (change != null && v.UserId != user) return Error(403, "You don't have permission to edit this video.", 3200);
        if (change == "meta")
        {
            Dictionary<string, string?> fields;
            if (c.Request.HasFormContentType) fields = (await c.Request.ReadFormAsync()).ToDictionary(x => x.Key, x => (string?)x.Value.ToString());
            else
            {
                try { fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(await new StreamReader(c.Request.Body).ReadToEndAsync())!.ToDictionary(x => x.Key, x => (string?)x.Value.ToString()); }
                catch (JsonException) { return Error(400, "The request body is not valid JSON or form data.", 2204); }
            }
            if (fields.TryGetValue("name", out var name) && name != null) v.Name = name;
            if (fields.TryGetValue("description", out var d) && d != null) v.Description = d;
        }
        else if (change != null)
            foreach (var t in change.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                if (!v.Tags.Contains(t)) v.Tags.Add(t);
        if (change != null) s.Save();
        return Results.Json(VideoJson(v, null));
    }

    static object VideoJson(VimeoVideo v, string? uploadLink) => new
    {
        uri = "/videos/" + v.Id,
        name = v.Name,
        description = v.Description,
        link = "https://vimeo.com/" + v.Id,
        created_time = v.Created,
        status = v.Offset == v.Size ? "available" : "uploading",
        tags = v.Tags.Select(t => new { uri = "/tags/" + Uri.EscapeDataString(t.ToLowerInvariant()), name = t, tag = t, canonical = t.ToLowerInvariant() }),
        user = new { uri = "/users/" + v.UserId, name = UserName(v.UserId) },
        upload = new { status = v.Offset == v.Size ? "complete" : "in_progress", approach = "tus", size = v.Size, upload_link = uploadLink },
    };
}
