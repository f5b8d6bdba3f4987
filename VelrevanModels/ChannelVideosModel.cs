/*
 * Keeps per-channel video records in a ChannelVideo table on a shared connection, and each record
 * has a DataFetched flag. Rows are inserted as copies and read back per channel, or singly while
 * their flag is false. They are written back through Update and deleted by video id, by
 * FavChannelID, or by channel plus FavChannelID. Get and GetOnePendingVideo use First, so they
 * throw when nothing matches.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class ChannelVideosModel
    {
        public class ChannelVideo
        {
            [SQLite.PrimaryKey, SQLite.AutoIncrement]
            public int ID { get; set; }
            public string? Title { get; set; }
            public string? Description { get; set; }
            public string? Keywords { get; set; }
            public string? HashTags { get; set; }
            public long ViewCount { get; set; }
            public long LikeCount { get; set; }
            public long DislikeCount { get; set; }
            public long CommentCount { get; set; }
            public DateTime PublishedDate { get; set; }
            public string? Thumbnail { get; set; }
            public string? URL { get; set; }
            public string? ChannelID { get; set; }
            public string? Category { get; set; }
            public string? VideoId { get; set; }
            public int FavChannelID { get; set; }
            /// <summary>
            /// A row is returned by GetListOfUnfetched and GetOnePendingVideo only while this is
            /// false.
            /// </summary>
            public bool DataFetched { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;
        public ChannelVideosModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;
            DbConn = dbConn;
            dbConn.CreateTable<ChannelVideo>();
        }

        public bool IsVideoExisting(string videoid)
        {
            // Counts across all channels, so a video id stored under any channel makes this true.
            string Query = "SELECT COUNT(ID) FROM ChannelVideo WHERE videoid=?";
            int count = DbConn.ExecuteScalar<int>(Query, videoid);
            return count > 0;
        }

        public int Add(ChannelVideo channelVideo)
        {
            // The copy leaves out ID, so the new row always gets a fresh auto-increment key. The
            // generated ID goes onto this copy, and channelVideo.ID is left unchanged.
            ChannelVideo c = new ChannelVideo
            {
                Title = channelVideo.Title, Description = channelVideo.Description, Keywords = channelVideo.Keywords,
                HashTags = channelVideo.HashTags, ViewCount = channelVideo.ViewCount, LikeCount = channelVideo.LikeCount,
                DislikeCount = channelVideo.DislikeCount, CommentCount = channelVideo.CommentCount,
                PublishedDate = channelVideo.PublishedDate, Thumbnail = channelVideo.Thumbnail, URL = channelVideo.URL,
                ChannelID = channelVideo.ChannelID, Category = channelVideo.Category, VideoId = channelVideo.VideoId,
                FavChannelID = channelVideo.FavChannelID, DataFetched = channelVideo.DataFetched
            };
            // Returns the number of rows inserted, not the new ID.
            return DbConn.Insert(c);
        }

        public List<ChannelVideo> GetListOfUnfetched(string channelid)
        {
            string Query = "SELECT * FROM ChannelVideo WHERE channelid=? AND datafetched=False";
            return DbConn.Query<ChannelVideo>(Query, channelid).ToList();
        }

        public List<ChannelVideo> GetList(string channelid)
        {
            string Query = "SELECT * FROM ChannelVideo WHERE channelid=?";
            return DbConn.Query<ChannelVideo>(Query, channelid).ToList();
        }

        public ChannelVideo Get(string channelid, string videoid)
        {
            string Query = "SELECT * FROM ChannelVideo WHERE videoid = ? AND channelid=?";
            // Arguments are bound in order: videoid fills the first ? and channelid the second.
            // First throws if no row matches.
            return DbConn.Query<ChannelVideo>(Query, videoid, channelid).First();
        }

        public ChannelVideo GetOnePendingVideo()
        {
            // LIMIT 0,1 takes one row starting at offset 0. There is no ORDER BY, so SQLite
            // decides which pending row comes back, and First throws when none remain.
            string Query = "SELECT * FROM ChannelVideo WHERE datafetched = false LIMIT 0,1";
            return DbConn.Query<ChannelVideo>(Query).First();
        }

        public bool Delete(string videoid)
        {
            string Query = "DELETE FROM ChannelVideo WHERE videoid = ?;";
            int r = DbConn.Execute(Query, videoid);
            return r > 0;
        }

        public bool DeleteGroupVideos(int groupID)
        {
            // The group id is written into the SQL text as a number instead of being bound as a
            // parameter.
            string Query = $"DELETE FROM ChannelVideo WHERE FavChannelID = {groupID};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }

        public bool DeleteChannelVideos(string channelid, int groupId)
        {
            string Query = "DELETE FROM ChannelVideo WHERE channelid = ? AND favchannelid=?;";
            int r = DbConn.Execute(Query, channelid, groupId);
            return r > 0;
        }

        public bool Update(ChannelVideo chvideo)
        {
            // Update matches on the primary key, so chvideo must carry the ID of a stored row. If
            // it does not, nothing changes and false is returned.
            return DbConn.Update(chvideo) > 0;
        }

    }
}
