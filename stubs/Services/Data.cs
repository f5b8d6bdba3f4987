// Stands in for: YouTube's own catalogue (channels and videos) behind every stand-in answer.
// Loads stubs/Services/data.json and the videos uploaded so far (state folder, state.json), and
// ranks videos for a query. Shared by stubs/Services and stubs/YtDlp (linked there).
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Stubs;

public class Channel
{
    public string Id { get; set; } = "";
    public string Title { get; set; } = "";
    public string Handle { get; set; } = "";
    public string CustomUrl { get; set; } = "";
    public string Description { get; set; } = "";
    public string Thumbnail { get; set; } = "";
    public string Country { get; set; } = "";
    public DateTime PublishedAt { get; set; }
    public long Subscribers { get; set; }
    public long Views { get; set; }
    public long Videos { get; set; }
}

public class Video
{
    public string Id { get; set; } = "";
    public string ChannelId { get; set; } = "";
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public List<string> Tags { get; set; } = new();
    public string CategoryId { get; set; } = "22";
    public DateTime PublishedAt { get; set; }
    public int Duration { get; set; }
    public long Views { get; set; }
    public long Likes { get; set; }
    public long Dislikes { get; set; }
    public long Comments { get; set; }
    public string Thumbnail { get; set; } = "";
    public string Privacy { get; set; } = "public";
}

public class UpdateInfo
{
    public string Name { get; set; } = "";
    public string Version { get; set; } = "";
}

public class Catalog
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { WriteIndented = true };

    public List<Channel> Channels { get; set; } = new();
    public List<Video> Videos { get; set; } = new();
    public Dictionary<string, string> Categories { get; set; } = new();
    public UpdateInfo Update { get; set; } = new();

    /// <summary>The data file plus the videos a stand-in stored in stateFile ("videos").</summary>
    public static Catalog Load(string dataFile, string? stateFile)
    {
        var c = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(dataFile), Json)!;
        if (stateFile != null && File.Exists(stateFile))
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(stateFile));
            if (doc.RootElement.TryGetProperty("videos", out var v))
                c.Videos.AddRange(v.Deserialize<List<Video>>(Json)!);
        }
        return c;
    }

    public Channel? ChannelOf(string? id) => Channels.FirstOrDefault(c => c.Id == id);

    public string Category(string id) => Categories.TryGetValue(id, out var n) ? n : "People & Blogs";

    static readonly HashSet<string> Stop = new(("a an and are at be but by can for from how i in into is it its my of on or our " +
        "that the their them then these they this those to was we what will with you your video videos").Split(' '));

    /// <summary>Lower-case words of a text, a plural "s" dropped ("recipes" -> "recipe").</summary>
    public static List<string> Words(string? text)
    {
        var list = new List<string>();
        foreach (Match m in Regex.Matches((text ?? "").ToLowerInvariant(), @"[\p{L}\p{N}]+"))
        {
            var w = m.Value;
            if (w.Length > 3 && w.EndsWith('s') && !w.EndsWith("ss")) w = w[..^1];
            list.Add(w);
        }
        return list;
    }

    /// <summary>The words that carry meaning (no "the", "and", ...); all words if none is left.</summary>
    public static List<string> Keywords(string? text)
    {
        var w = Words(text);
        var k = w.Where(x => !Stop.Contains(x)).Distinct().ToList();
        return k.Count > 0 ? k : w.Distinct().ToList();
    }

    public static List<string> Hashtags(string? text) =>
        Regex.Matches(text ?? "", @"#\w+").Select(m => m.Value.ToLowerInvariant()).Distinct().ToList();

    /// <summary>
    /// Videos whose title, tags or description hold the query's words, best first: a word in the
    /// title counts 3, in a tag 2, in the description 1, the whole phrase in title or a tag 3 more;
    /// ties go to the more viewed video.
    /// </summary>
    public static List<(Video Video, int Score)> Search(string? query, IEnumerable<Video> videos)
    {
        var q = Keywords(query);
        var phrase = string.Join(' ', Words(query));
        var found = new List<(Video, int)>();
        if (q.Count == 0) return found;
        foreach (var v in videos)
        {
            var title = Words(v.Title);
            var tags = v.Tags.SelectMany(Words).ToHashSet();
            var desc = Words(v.Description).ToHashSet();
            int score = 0;
            foreach (var w in q)
                score += (title.Contains(w) ? 3 : 0) + (tags.Contains(w) ? 2 : 0) + (desc.Contains(w) ? 1 : 0);
            if (score > 0 && phrase.Contains(' ') &&
                (string.Join(' ', title).Contains(phrase) || v.Tags.Any(t => string.Join(' ', Words(t)) == phrase)))
                score += 3;
            if (score > 0) found.Add((v, score));
        }
        return found.OrderByDescending(x => x.Item2).ThenByDescending(x => x.Item1.Views).ToList();
    }
}
