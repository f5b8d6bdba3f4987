using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json;
using YoutubeDLSharp;
using YoutubeDLSharp.Options;
using YoutubeDLSharp.Metadata;
using static ElvaLix.API.YouTuber;

namespace ElvaLix.API
{
    /// <summary>
    /// Handles getting video information from YouTube
    /// </summary>
    public class YouTubeDLP
    {
        YoutubeDL _ytDl;

		/// <summary>
		/// Constructor
		/// </summary>
		public YouTubeDLP()
		{
			// The helper executable is expected under the roaming app-data folder, in a subfolder
			// for the company and the versioned app name.
			String ytDlpExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "yt-dlp.exe");
			// The 4 passed here is the number of helper processes that may run at the same time.
			_ytDl = new YoutubeDL(4);
            _ytDl.YoutubeDLPath = ytDlpExe;
        }

        /// <summary>
        /// Gets the videos from keyword search
        /// </summary>
        /// <param name="keyword">keyword to search</param>
        /// <returns>Videos</returns>
        public async Task<List<VideoInfo>> GetVideosForKeyword(string keyword, int maxResults)
        {
			List<VideoInfo> videos = new List<VideoInfo>();
            // Embedded double quotes are removed so the keyword cannot end the quoted search term
            // early. With maxResults 10 and keyword cats, the query becomes ytsearch10:"cats". A
            // null keyword gives ytsearch10:"".
            String searchString = "ytsearch" + maxResults + ":\"" + keyword?.Replace("\"", "") + "\"";
			RunResult<VideoData> result = await _ytDl.RunVideoDataFetch(searchString);
			// A search with no entries, or a fetch that brought no data, returns an empty list, not null.
			if (result.Data?.Entries != null)
            {
                foreach (VideoData videoData in result.Data.Entries)
                {
                    VideoInfo info = new VideoInfo();
                    info.URL = videoData.Url;
                    info.Title = System.Web.HttpUtility.HtmlDecode(videoData.Title);
                    // An entry without a view count, such as a live stream, counts 0 views.
                    info.ViewCount = videoData.ViewCount ?? 0;
                    info.ChannelID = videoData.ChannelID;
                    info.ChannelTitle = videoData.Uploader;
                    // Takes the last entry of the thumbnail list, so the order of that list
                    // decides which image is kept.
                    info.Thumbnail = videoData.Thumbnails[videoData.Thumbnails.Count() - 1].Url;
                    info.VideoID = videoData.ID;
					info.Length = videoData.Duration;

                    videos.Add(info);
                }
            }
            return videos;
		}

		/// <summary>
		/// Gets the video information for a url
		/// </summary>
		/// <param name="url">video url</param>
		/// <returns>video information</returns>
		public async Task<VideoData?> GetVideoInfo(String url)
		{
			OptionSet options = new OptionSet();
			options.AllFormats = false; 
			options.AllSubs = false;
			options.ListFormats = false;
			options.SkipDownload = true;
			RunResult<VideoData> result = await _ytDl.RunVideoDataFetch(url);
			return result.Data;
		}
    }
}
