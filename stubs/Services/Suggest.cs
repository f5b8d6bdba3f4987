// Stands in for: suggestqueries.google.com (Google's firefox-client and YouTube's autocomplete),
// db4.api.bing.com (Bing autosuggest) and all-hashtag.com (its hashtag generator). Suggestions
// are phrases of the data (tags, title parts, hashtags) that start with or contain the query.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Stubs;

static class Suggest
{
    static readonly JsonSerializerOptions Relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Map(WebApplication app, Store s)
    {
        app.MapGet("/complete/search", (HttpContext c) => Google(c, s)).RequireHost("suggestqueries.google.com");
        app.MapGet("/qsonhs.aspx", (HttpContext c) => Bing(c, s)).RequireHost("db4.api.bing.com");
        app.MapPost("/library/contents/ajax_generator.php", Store.Async(c => AllHashtag(c, s))).RequireHost("all-hashtag.com");
    }

    /// <summary>Phrases from the data that start with the query, then contain it, then hold all its words.</summary>
    public static List<string> Phrases(Store s, string? query, int max)
    {
        var q = string.Join(' ', (query ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries));
        if (q == "") return [];
        var candidates = new List<string>();
        foreach (var v in s.Videos())
        {
            candidates.AddRange(v.Tags.Select(t => t.ToLowerInvariant()));
            candidates.AddRange(Regex.Split(v.Title, @"[|:(),?!]").Select(p => Regex.Replace(p.ToLowerInvariant(), @"[^\p{L}\p{N}' -]", "").Trim()).Where(p => p.Length > 2));
            candidates.AddRange(Catalog.Hashtags(v.Description).Select(h => h[1..]));
        }
        var keys = Catalog.Keywords(q);
        return candidates.Distinct()
            .Select(p => (p, rank: p.StartsWith(q) ? 0 : p.Contains(q) ? 1 : keys.All(Catalog.Words(p).Contains) ? 2 : 3))
            .Where(x => x.rank < 3).OrderBy(x => x.rank).ThenBy(x => x.p.Length).Select(x => x.p).Take(max).ToList();
    }

    /// <summary>Hashtags related to a text: its own (when short), then those of the matching videos' descriptions and tags.</summary>
    public static List<string> HashtagsFor(Store s, string text, int max)
    {
        static string Tag(string t) => "#" + Regex.Replace(t.ToLowerInvariant(), @"[^\p{L}\p{N}]", "");
        var found = Catalog.Search(text, s.Videos()).Take(8).Select(x => x.Video).ToList();
        var list = new List<string>();
        if (Catalog.Words(text).Count is > 0 and <= 3) list.Add(Tag(text));
        list.AddRange(found.SelectMany(v => Catalog.Hashtags(v.Description)));
        list.AddRange(found.SelectMany(v => v.Tags).Select(Tag));
        return list.Where(t => t.Length > 1).Distinct().Take(max).ToList();
    }

    static IResult Google(HttpContext c, Store s)
    {
        // Only q and client are read here, and hl and gl are ignored, though Google's service uses
        // them to choose the suggestions' language.
        var q = c.Request.Query["q"].ToString();
        var list = Phrases(s, q, 10);
        if (c.Request.Query["client"] != "youtube") return Results.Json(new object[] { q, list });
        var k = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(q)))[..16].ToLowerInvariant();
        var items = string.Join(",", list.Select(p => $"[{JsonSerializer.Serialize(p, Relaxed)},0,[512]]"));
        return Results.Text($"window.google.ac.h([{JsonSerializer.Serialize(q, Relaxed)},[{items}],{{\"k\":1,\"q\":\"{k}\"}}])", "text/javascript; charset=utf-8");
    }

    static IResult Bing(HttpContext c, Store s)
    {
        var q = c.Request.Query["q"].ToString();
        var list = Phrases(s, q, 8);
        return Results.Json(new
        {
            AS = new
            {
                Query = q,
                FullResults = list.Count > 0 ? 1 : 0,
                Results = list.Count > 0 ? new[] { new { Type = "AS", Suggests = list.Select(p => new { Txt = p, Type = "AS", Sk = "", HCS = 0 }) } } : null,
            },
        });
    }

    static async Task<IResult> AllHashtag(HttpContext c, Store s)
    {
        var keyword = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync())["keyword"].ToString().Trim() : "";
        if (keyword == "") return Results.Content("<div class=\"alert\">Please enter a keyword.</div>", "text/html");
        var tags = HashtagsFor(s, keyword, 30);
        var k = WebUtility.HtmlEncode(keyword);
        return Results.Content(
            $"<div class=\"hashtags-result\"><h3>Best hashtags for {k}</h3><div id=\"copy-hashtags\" class=\"copy-hashtags\">{string.Join(' ', tags.Take(10))}</div>" +
            $"<h3>Similar hashtags for {k}</h3><div id=\"copy-hashtags-similar\" class=\"copy-hashtags\">{string.Join(' ', tags)}</div></div>", "text/html");
    }
}
