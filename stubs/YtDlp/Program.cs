// Stands in for: the yt-dlp program. YoutubeDLSharp runs it as
//   yt-dlp --dump-single-json [--] (ytsearchN:"words" | video URL)
// and it prints yt-dlp's JSON: a playlist of entries for a search, one video for a URL. Its data
// is the YouTube stand-in's: data.json (STUBS_DATA, or the copy beside this dll) plus the videos
// uploaded to the Services stand-in (STUBS_STATE/state.json, default $TMPDIR/elvalix-services).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Stubs;

// Reads one target: the argument after "--", or else the last one that does not start with '-',
// unlike yt-dlp, which takes several URLs. A ytsearchN: target prints a playlist of up to N
// matches. A URL or a bare 11-character id prints that one video. An unsupported or unknown target
// exits with code 1.
int dash = Array.IndexOf(args, "--");
var target = dash >= 0 ? args.ElementAtOrDefault(dash + 1) : args.LastOrDefault(a => !a.StartsWith('-'));
if (string.IsNullOrWhiteSpace(target))
{
    Console.Error.WriteLine("Usage: yt-dlp [OPTIONS] URL [URL...]\n\nyt-dlp: error: You must provide at least one URL.");
    return 2;
}

var data = Catalog.Load(Environment.GetEnvironmentVariable("STUBS_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
    Path.Combine(Environment.GetEnvironmentVariable("STUBS_STATE") ?? Path.Combine(Path.GetTempPath(), "elvalix-services"), "state.json"));
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

object Entry(Video v)
{
    var ch = data.ChannelOf(v.ChannelId);
    var url = "https://www.youtube.com/watch?v=" + v.Id;
    return new
    {
        _type = "video", id = v.Id, title = v.Title, fulltitle = v.Title, url, webpage_url = url, original_url = url, display_id = v.Id,
        description = v.Description, duration = v.Duration, duration_string = TimeSpan.FromSeconds(v.Duration).ToString(v.Duration >= 3600 ? @"h\:mm\:ss" : @"m\:ss"),
        view_count = v.Views, like_count = v.Likes, dislike_count = v.Dislikes, comment_count = v.Comments,
        channel = ch?.Title, channel_id = v.ChannelId, channel_url = "https://www.youtube.com/channel/" + v.ChannelId, channel_follower_count = ch?.Subscribers,
        uploader = ch?.Title, uploader_id = ch?.Handle, uploader_url = "https://www.youtube.com/" + ch?.Handle,
        upload_date = v.PublishedAt.ToString("yyyyMMdd"), timestamp = new DateTimeOffset(v.PublishedAt).ToUnixTimeSeconds(),
        availability = v.Privacy, live_status = "not_live", categories = new[] { data.Category(v.CategoryId) }, tags = v.Tags,
        thumbnails = new[] { "default", "mqdefault", "hqdefault" }.Select((size, i) => new { id = i.ToString(), url = v.Thumbnail.Replace("hqdefault", size), preference = i - 3 }),
        thumbnail = v.Thumbnail, extractor = "youtube", extractor_key = "Youtube", webpage_url_domain = "youtube.com",
    };
}

var search = Regex.Match(target, @"^ytsearch(\d*|all):(.*)$", RegexOptions.Singleline);
if (search.Success)
{
    int n = search.Groups[1].Value switch { "" => 1, "all" => int.MaxValue, var d => int.Parse(d) };
    var query = search.Groups[2].Value.Trim().Trim('"');
    var entries = Catalog.Search(query, data.Videos).Take(n).Select(x => Entry(x.Video)).ToList();
    Console.WriteLine(JsonSerializer.Serialize(new
    {
        _type = "playlist", id = query, title = query, entries, webpage_url = target, original_url = target,
        extractor = "youtube:search", extractor_key = "YoutubeSearch", playlist_count = entries.Count,
    }, json));
    return 0;
}

var id = Regex.Match(target, @"(?:youtu\.be/|/shorts/|/embed/|[?&]v=)([A-Za-z0-9_-]{11})") is { Success: true } m ? m.Groups[1].Value
    : Regex.IsMatch(target, @"^[A-Za-z0-9_-]{11}$") ? target : null;
if (id == null) { Console.Error.WriteLine($"ERROR: Unsupported URL: {target}"); return 1; }
var video = data.Videos.FirstOrDefault(v => v.Id == id);
if (video == null) { Console.Error.WriteLine($"ERROR: [youtube] {id}: Video unavailable"); return 1; }
Console.WriteLine(JsonSerializer.Serialize(Entry(video), json));
return 0;
