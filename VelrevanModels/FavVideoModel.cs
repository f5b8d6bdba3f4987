/*
 * Stores saved videos and their metadata in a FavVideo table, grouped by GroupID. Callers can
 * check for a video id, count or list a group, fetch one video within a group, and search a
 * group's text fields. They can delete by row ID, by video within a group, or all rows of a group.
 * GetVideoInfo uses First, so it throws if the video is not in that group.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class FavVideoModel
    {
        public class FavVideo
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
            /// <summary>
            /// Stored as ticks because DBManager opens the connection with storeDateTimeAsTicks set
            /// to true.
            /// </summary>
            public DateTime PublishedDate { get; set; }
            public string? Thumbnail { get; set; }
            public string? VideoId { get; set; }
            public string? URL { get; set; }
            public int GroupID { get; set; }
            public string? Category { get; set; }
            public string? ChannelID { get; set; }
            public string? ChannelTitle { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public FavVideoModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<FavVideo>();
        }

        /// <summary>
        /// Checks all groups at once, while GetVideoInfo and Delete(videoid, groupid) work within a
        /// single group.
        /// </summary>
        public bool IsExisting(string videoid)
        {
            string Query = "SELECT COUNT(videoid) FROM favvideo WHERE videoid=?";
            int count = DbConn.ExecuteScalar<int>(Query, videoid);
            return count > 0;
        }

        public int GetVideoCount(int groupID)
        {
            string Query = $"SELECT COUNT(videoid) FROM favvideo WHERE GroupID={groupID}";
            // Counts only rows in the group whose videoid is not null.
            int count = DbConn.ExecuteScalar<int>(Query);
            return count;
        }

        public int Add(FavVideo favVideo)
        {
            return DbConn.Insert(favVideo);
        }

        public FavVideo GetVideoInfo(string vid, int groupid)
        {
            string Query = "SELECT * FROM favvideo WHERE videoid=? AND groupid=?;";
            // If the same video was saved twice in a group, the first row SQLite returns is used.
            return DbConn.Query<FavVideo>(Query, vid, groupid).First();
        }

        public List<FavVideo> GetList(int groupid)
        {
            string Query = $"SELECT * FROM favvideo WHERE groupid={groupid}";
            return DbConn.Query<FavVideo>(Query).ToList();
        }

        public bool Delete(int id)
        {
            string Query = $"DELETE FROM favvideo WHERE id = {id};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }

        public bool DeleteGroupVideo(int groupid)
        {
            string Query = $"DELETE FROM favvideo WHERE groupid={groupid};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }

        public bool Delete(string videoid, int groupid)
        {
            string Query = "DELETE FROM favvideo WHERE videoid=? AND groupid=?;";
            // Removes every row for that video in the group, duplicates included; other groups
            // keep theirs.
            int r = DbConn.Execute(Query, videoid, groupid);
            return r > 0;
        }

        public List<FavVideo> Search(string txt, int groupid)
        {
            // The same pattern is bound four times, once for each ?, because positional arguments
            // are used in order. For example, txt 'dog' checks title, description, keywords and
            // hashtags for 'dog' anywhere in the text.
            string pattern = "%" + txt + "%";
            string Query = $"SELECT * FROM favvideo WHERE groupid={groupid} " +
                $"AND (title LIKE ? OR description LIKE ? " +
                $"OR keywords LIKE ? OR hashtags LIKE ?) COLLATE NOCASE";
            return DbConn.Query<FavVideo>(Query, pattern, pattern, pattern, pattern).ToList();
        }
    }
}
