// Stands in for: service.example, the AI text service behind AIBrain (POST api/<area>/<action>
// with {model, prompt, email}, answering {"Response": "..."}). No model: the answer is built from
// the prompt's words and the videos of the data that match them. Tags and hashtags come back
// comma separated, titles one per numbered line, descriptions as text, as the callers split them.
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Stubs;

static class AI
{
    public static void Map(WebApplication app, Store s) =>
        app.MapPost("/api/{area}/{action}", (HttpContext c, string area, string action) => Answer(c, s, area + "/" + action)).RequireHost("service.example");

    static async Task<IResult> Answer(HttpContext c, Store s, string endpoint)
    {
        string prompt, email;
        try
        {
            var body = JsonDocument.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()).RootElement;
            prompt = body.TryGetProperty("prompt", out var p) ? p.GetString() ?? "" : "";
            email = body.TryGetProperty("email", out var e) ? e.GetString() ?? "" : "";
        }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException)
        {
            return Results.Json(new { error = "The body must be JSON: {model, prompt, email}." }, statusCode: 400);
        }
        if (email.Trim() == "") return Results.Json(new { error = "Unauthorized: no email." }, statusCode: 401);
        if (prompt.Trim() == "") return Results.Json(new { error = "The prompt is empty." }, statusCode: 400);
        var matches = Catalog.Search(prompt, s.Videos()).Take(6).Select(x => x.Video).ToList();
        string? response = endpoint switch
        {
            "tags/for-tag" or "tags/for-description" => string.Join(", ", Tags(prompt, matches)),
            "hashtags/for-hashtag" or "hashtags/for-description" =>
                string.Join(", ", Suggest.HashtagsFor(s, prompt.Replace("#", " "), 16).Where(h => h != "#" + prompt.TrimStart('#').ToLowerInvariant()).Take(15)),
            "title/write-more-titles" => string.Join("\n", Titles(prompt, matches).Select((t, i) => $"{i + 1}. {t}")),
            "description/write-description" => Describe(s, prompt, matches),
            "description/rewrite" => Rewrite(s, prompt, matches),
            _ => null,
        };
        return response == null ? Results.Json(new { error = "Unknown endpoint api/" + endpoint }, statusCode: 404) : Results.Json(new { Response = response });
    }

    /// <summary>Tags of the matching videos that share a word with the prompt first, then the rest; the prompt's own words when nothing matches.</summary>
    static List<string> Tags(string prompt, List<Video> matches)
    {
        var keys = Catalog.Keywords(prompt);
        var own = string.Join(' ', Catalog.Words(prompt));
        var tags = matches.SelectMany(v => v.Tags).Select(t => t.ToLowerInvariant()).Distinct().Where(t => t != own)
            .OrderBy(t => Catalog.Words(t).Any(keys.Contains) ? 0 : 1).Take(15).ToList();
        return tags.Count > 0 ? tags : keys.Take(15).ToList();
    }

    static string Sentence(string text) =>
        Regex.Split(Regex.Replace(text, @"#\w+", ""), @"(?<=[.!?])\s+|\n").Select(x => x.Trim()).FirstOrDefault(x => x.Length > 0) ?? "";

    /// <summary>The prompt's subject (first sentence, at most 60 characters) and, after it, the hook of each matching title.</summary>
    static List<string> Titles(string prompt, List<Video> matches)
    {
        var words = Sentence(prompt).TrimEnd('.', '!', '?').Replace(":", "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var subject = "";
        foreach (var w in words)
        {
            if ((subject + " " + w).Length > 60) break;
            subject = (subject + " " + char.ToUpperInvariant(w[0]) + w[1..]).Trim();
        }
        var titles = new List<string> { subject };
        foreach (var v in matches)
        {
            var parts = v.Title.Split(['|', ':', '('], 2);
            var hook = (parts.Length > 1 ? parts[1] : parts[0]).Trim().TrimEnd(')');
            titles.Add($"{subject} | {hook}");
        }
        return titles.Select(t => t.Replace("- ", " ").Replace(":", " |")).Distinct().Take(5).ToList();
    }

    static string Describe(Store s, string topic, List<Video> matches)
    {
        var lines = new List<string> { $"{char.ToUpperInvariant(topic.Trim()[0])}{topic.Trim()[1..].TrimEnd('.')}: everything you need to know in one video." };
        lines.AddRange(matches.Take(2).Select(v => Sentence(v.Description)));
        lines.Add("Watch to the end, and tell us in the comments what you want to see next.");
        return string.Join(" ", lines) + "\n\n" + string.Join(" ", Suggest.HashtagsFor(s, topic, 5));
    }

    /// <summary>The text's sentences, its opening moved to the end, one sentence of the best match added, hashtags kept and completed.</summary>
    static string Rewrite(Store s, string text, List<Video> matches)
    {
        var sentences = Regex.Split(Regex.Replace(text, @"#\w+", ""), @"(?<=[.!?])\s+|\n").Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        if (sentences.Count > 1) { sentences.Add(sentences[0]); sentences.RemoveAt(0); }
        if (matches.Count > 0 && Sentence(matches[0].Description) is { Length: > 0 } extra && !sentences.Contains(extra)) sentences.Insert(0, extra);
        var tags = Catalog.Hashtags(text).Concat(Suggest.HashtagsFor(s, text, 5)).Distinct();
        return string.Join(" ", sentences) + "\n\n" + string.Join(" ", tags);
    }
}
