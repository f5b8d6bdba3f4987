// Stand-in for the YoutubeDLSharp library (not served by any registry here): runs the yt-dlp
// program at YoutubeDLPath with --dump-single-json and maps its JSON onto the members the
// program reads.
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using YoutubeDLSharp.Metadata;

namespace YoutubeDLSharp
{
    /// <summary>
    /// Runs the yt-dlp program named by YoutubeDLPath with --dump-single-json and the URL after
    /// "--", then reads its standard output into VideoData, whose JSON names pick the fields kept.
    /// At most maxNumberOfProcesses fetches run at once. Success is true only when the exit code is
    /// zero and the output parsed, and each non-empty standard error line becomes one entry of
    /// ErrorOutput.
    /// </summary>
    public class RunResult<T>
    {
        public RunResult(bool success, string[] errorOutput, T data) { Success = success; ErrorOutput = errorOutput; Data = data; }
        public bool Success { get; }
        public string[] ErrorOutput { get; }
        public T Data { get; }
    }

    public class YoutubeDL
    {
        readonly SemaphoreSlim _slots;

        public YoutubeDL(byte maxNumberOfProcesses = 4) => _slots = new SemaphoreSlim(maxNumberOfProcesses);

        public string YoutubeDLPath { get; set; } = "yt-dlp";

        public async Task<RunResult<VideoData>> RunVideoDataFetch(string url, CancellationToken ct = default)
        {
            await _slots.WaitAsync(ct);
            try
            {
                var info = new ProcessStartInfo(YoutubeDLPath) { RedirectStandardOutput = true, RedirectStandardError = true };
                info.ArgumentList.Add("--dump-single-json");
                info.ArgumentList.Add("--");
                info.ArgumentList.Add(url);
                using var process = Process.Start(info)!;
                var output = process.StandardOutput.ReadToEndAsync(ct);
                var error = await process.StandardError.ReadToEndAsync(ct);
                await process.WaitForExitAsync(ct);
                string json = await output;
                var data = process.ExitCode == 0 && json.Length > 0 ? JsonSerializer.Deserialize<VideoData>(json) : null;
                return new RunResult<VideoData>(data != null, error.Split('\n', StringSplitOptions.RemoveEmptyEntries), data);
            }
            finally { _slots.Release(); }
        }
    }
}

namespace YoutubeDLSharp.Options
{
    public class OptionSet
    {
        public bool AllFormats { get; set; }
        public bool AllSubs { get; set; }
        public bool ListFormats { get; set; }
        public bool SkipDownload { get; set; }
    }
}

namespace YoutubeDLSharp.Metadata
{
    public class ThumbnailData
    {
        [JsonPropertyName("url")] public string Url { get; set; }
    }

    public class VideoData
    {
        [JsonPropertyName("entries")] public VideoData[] Entries { get; set; }
        [JsonPropertyName("id")] public string ID { get; set; }
        [JsonPropertyName("title")] public string Title { get; set; }
        [JsonPropertyName("url")] public string Url { get; set; }
        [JsonPropertyName("webpage_url")] public string WebpageUrl { get; set; }
        [JsonPropertyName("display_id")] public string DisplayID { get; set; }
        [JsonPropertyName("view_count")] public long? ViewCount { get; set; }
        [JsonPropertyName("like_count")] public long? LikeCount { get; set; }
        [JsonPropertyName("dislike_count")] public long? DislikeCount { get; set; }
        [JsonPropertyName("comment_count")] public long? CommentCount { get; set; }
        [JsonPropertyName("channel_id")] public string ChannelID { get; set; }
        [JsonPropertyName("uploader")] public string Uploader { get; set; }
        [JsonPropertyName("thumbnails")] public ThumbnailData[] Thumbnails { get; set; }
        [JsonPropertyName("duration")] public float? Duration { get; set; }
        [JsonPropertyName("description")] public string Description { get; set; }
        [JsonPropertyName("categories")] public string[] Categories { get; set; }
        [JsonPropertyName("tags")] public string[] Tags { get; set; }
        [JsonPropertyName("upload_date")] public string UploadDateRaw { get; set; }

        [JsonIgnore]
        public DateTime? UploadDate => DateTime.TryParseExact(UploadDateRaw, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var d) ? d : null;
    }
}
