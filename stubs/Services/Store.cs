// Stands in for: the outside servers' own storage. Holds the catalogue (data.json) and what
// clients sent: upload sessions, uploaded bytes (state folder, uploads/), new YouTube, Vimeo and
// DailyMotion videos, DailyMotion users. Kept in memory and in <state>/state.json.
using System.Security.Cryptography;
using System.Text.Json;

namespace Stubs;

public class YtSession
{
    public string ChannelId { get; set; } = "";
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public List<string> Tags { get; set; } = new();
    public string CategoryId { get; set; } = "22";
    public string Privacy { get; set; } = "public";
    public long Total { get; set; } = -1;
    public long Received { get; set; }
    public string? VideoId { get; set; }
}

public class VimeoVideo
{
    public string Id { get; set; } = "";
    public string UserId { get; set; } = "";
    public string Name { get; set; } = "Untitled";
    public string Description { get; set; } = "";
    public List<string> Tags { get; set; } = new();
    public long Size { get; set; }
    public long Offset { get; set; }
    public DateTime Created { get; set; }
}

public class DmVideo
{
    public string Id { get; set; } = "";
    public string Owner { get; set; } = "";
    public string File { get; set; } = "";
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public string Tags { get; set; } = "";
    public bool Published { get; set; }
    public DateTime Created { get; set; }
}

public class State
{
    public List<Video> Videos { get; set; } = new();
    public Dictionary<string, YtSession> Sessions { get; set; } = new();
    public Dictionary<string, VimeoVideo> Vimeo { get; set; } = new();
    public Dictionary<string, string> DmUsers { get; set; } = new();
    public Dictionary<string, string> DmFiles { get; set; } = new();
    public Dictionary<string, DmVideo> DmVideos { get; set; } = new();
}

public class Store
{
    public readonly Catalog Data;
    public readonly State State;
    public readonly string Dir;
    public readonly object Lock = new();
    readonly string _statePath;

    public Store(string dataFile, string dir)
    {
        Dir = dir;
        _statePath = Path.Combine(dir, "state.json");
        Data = Catalog.Load(dataFile, _statePath);
        State = File.Exists(_statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(_statePath), Catalog.Json)! : new State();
    }

    public void Save()
    {
        lock (Lock)
        {
            File.WriteAllText(_statePath + ".tmp", JsonSerializer.Serialize(State, Catalog.Json));
            File.Move(_statePath + ".tmp", _statePath, true);
        }
    }

    public Video[] Videos() { lock (Lock) return Data.Videos.ToArray(); }

    public Video? FindVideo(string id) { lock (Lock) return Data.Videos.FirstOrDefault(v => v.Id == id); }

    public void AddVideo(Video v)
    {
        lock (Lock) { Data.Videos.Add(v); State.Videos.Add(v); }
        Save();
    }

    /// <summary>The file holding the bytes uploaded under kind/id.</summary>
    public string UploadPath(string kind, string id)
    {
        var dir = Path.Combine(Dir, "uploads", kind);
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, id + ".bin");
    }

    const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";

    public static string RandomId(int length, string chars = IdChars) =>
        new string(Enumerable.Range(0, length).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());

    /// <summary>Tokens name their owner: prefix + owner id + "." + random part.</summary>
    public static string Token(string prefix, string owner) => prefix + owner + "." + RandomId(32, "abcdefghijklmnopqrstuvwxyz0123456789");

    public static string? TokenOwner(string? token, string prefix)
    {
        if (token == null || !token.StartsWith(prefix)) return null;
        var rest = token[prefix.Length..];
        int dot = rest.LastIndexOf('.');
        return dot > 0 ? rest[..dot] : null;
    }

    /// <summary>Typed as a route handler, so its IResult is written (a bare HttpContext lambda would bind as a RequestDelegate).</summary>
    public static Delegate Async(Func<HttpContext, Task<IResult>> handler) => handler;

    /// <summary>The token of an Authorization header with the given scheme(s), or null.</summary>
    public static string? AuthToken(HttpContext c, params string[] schemes)
    {
        var h = c.Request.Headers.Authorization.ToString();
        foreach (var s in schemes)
            if (h.StartsWith(s + " ", StringComparison.OrdinalIgnoreCase)) return h[(s.Length + 1)..].Trim();
        return null;
    }

    /// <summary>Appends the request body to file; on a byte count other than expected (when >= 0), the file is cut back.</summary>
    public static async Task<(long Count, bool Ok)> AppendBody(HttpContext c, string file, long expected)
    {
        await using var f = new FileStream(file, FileMode.Append, FileAccess.Write);
        long start = f.Position;
        await c.Request.Body.CopyToAsync(f);
        long count = f.Position - start;
        if (expected >= 0 && count != expected) { f.SetLength(start); return (count, false); }
        return (count, true);
    }
}
