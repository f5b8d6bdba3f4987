/*
 * Imports a channel's uploads into the local video store by paging through the channel's video
 * listing, fetching details for each listed video and saving one record per detail item. Paging
 * follows the next-page token returned with each listing, and each listed video costs one extra
 * details request. A page stops being processed at the first video whose id is empty or already
 * stored, but later pages are still requested while a token remains. Any exception ends the whole
 * import silently, and records already added stay stored.
 */
using Flurl;
namespace ElvaLix.Views.Pages
{
    public partial class FavoriteChannels
    {
        async Task AddChannelVideosToDB(VelrevanModels.FavChannelModel.FavChannel channel)
        {
            try
            {
                API.YouTuber ytuber = new API.YouTuber();
                string pagetoken = "";
                int pagesize = 50;
                // This first request only decides whether the loop runs at all; since pagetoken is
                // still empty, the loop's first pass asks for the same first page again.
                var res = await ytuber.GetVideosForChannels(channel.ChannelId,pagetoken,pagesize);
                if (res != null)
                {
                    do
                    {
                        res = await ytuber.GetVideosForChannels(channel.ChannelId,pagetoken,pagesize);
                        if (res != null)
                        {
                            // An absent next token becomes "", which ends the do-while after this
                            // page. A page that comes back null ends it too.
                            pagetoken = res.nextPageToken ?? "";

                            foreach (var item in res.items)
                            {
                                // Listing entries of any other kind are skipped without a details
                                // request.
                                if (item.id.kind == "youtube#video")
                                {
                                    string vid = item.id.videoId;
                                    // The break leaves only this page's foreach, so if a token was
                                    // returned the next page is still fetched and checked from its
                                    // first entry.
                                    if (string.IsNullOrEmpty(vid) || Db.ChannelVideosMgr.IsVideoExisting(vid))
                                    {
                                        break;
                                    }
                                    // A null details response skips this video, and the loop goes
                                    // on to the next listing entry.
                                    var videoinfo = await ytuber.GetVideoDetails(vid);
                                    if (videoinfo != null)
                                    {
                                        foreach (var data in videoinfo.items)
                                        {
                                            string title = data.snippet.title;
                                            // An unparsable publishedAt throws here, and the outer
                                            // catch then ends the import with no error shown.
                                            DateTime date = Convert.ToDateTime(data.snippet.publishedAt);
                                            string desc = data.snippet.description;
                                            string thmb = data.snippet.thumbnails.medium.url;
                                            // Each record starts with DataFetched false, and
                                            // FavChannelID takes the channel's GroupID rather than
                                            // its ChannelId.
                                            VelrevanModels.ChannelVideosModel.ChannelVideo video = new VelrevanModels.ChannelVideosModel.ChannelVideo()
                                            {
                                                VideoId = data.id,
                                                URL = $"https://www.youtube.com/watch?v={data.id}",
                                                Title = title,
                                                PublishedDate = date,
                                                Description = desc,
                                                Thumbnail = thmb,
                                                ChannelID = channel.ChannelId,
                                                FavChannelID = channel.GroupID,
                                                ViewCount = data.statistics.viewCount,
                                                LikeCount = data.statistics.likeCount,
                                                CommentCount = data.statistics.commentCount,
                                                DataFetched = false
                                            };
                                            List<string> tags = new List<string>();
                                            if (data.snippet.tags != null)
                                            {
                                                foreach (var tag in data.snippet.tags)
                                                {
                                                    tags.Add((string)tag);
                                                }
                                            }
                                            // Tags are stored as one comma-joined string, so tags
                                            // "a" and "b" give "a,b", and a video without tags
                                            // gets an empty string.
                                            video.Keywords = string.Join(",", tags);

                                            List<string> hashtag = new List<string>();
                                            // Hashtags are only extracted when the description
                                            // holds a '#', and they are stored comma-joined in the
                                            // same way as keywords.
                                            if (desc.Contains('#'))
                                            {
                                                List<string> hashtags = API.YouTuber.GetHashTagsFromText(desc);
                                                foreach (string tag in hashtags)
                                                {
                                                    hashtag.Add(tag);
                                                }
                                            }
                                            video.HashTags = string.Join(",", hashtag);
                                            // The id is checked again because the record uses the
                                            // details response's id, not the listing's, so this
                                            // keeps one record per id in the store.
                                            if(Db.ChannelVideosMgr.IsVideoExisting(video.VideoId) == false)
                                            {
                                                Db.ChannelVideosMgr.Add(video);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } while (res != null && !string.IsNullOrEmpty(pagetoken));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
