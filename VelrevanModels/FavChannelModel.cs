/*
 * Stores saved channels in a FavChannel table, and each row carries the GroupID of the group it
 * belongs to. Callers can check whether a channel id is already saved, count or list a group's
 * channels, or fetch one channel by row ID or by channel id. They can delete one row, one channel
 * from one group, or all rows of a group. The GetChannel lookups use First, so they throw
 * InvalidOperationException when no row matches.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class FavChannelModel
    {
        public class FavChannel
        {
            [PrimaryKey, AutoIncrement]
            public int ID { get; set; }
            public string? Title { get; set; }
            public string? ChannelURL { get; set; }
            public string? ChannelThumbnail { get; set; }
            public string? ChannelId { get; set; }
            /// <summary>
            /// Ties the row to a group by number only; nothing in this class checks that the group
            /// exists.
            /// </summary>
            public int GroupID { get; set; }
            public long ViewCount { get; set; }
            public int SubscriberCount { get; set; }
            public int VideoCount { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public FavChannelModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<FavChannel>();
        }

        public bool IsExisting(string channelId)
        {
            // Checks across all groups, so a channel saved in any group makes this true.
            string Query = $"SELECT COUNT(ChannelId) FROM FavChannel WHERE ChannelId = ? ";
            int count = DbConn.ExecuteScalar<int>(Query, channelId);
            return count > 0;

        }

        public int GetChannelCount(int groupID)
        {
            string Query = $"SELECT COUNT(ChannelId) FROM FavChannel WHERE GroupID = ?";
            int count = DbConn.ExecuteScalar<int>(Query, groupID);
            return count;

        }

        public int Add(FavChannel favChannel)
        {
            return DbConn.Insert(favChannel);
        }

        public FavChannel GetChannel(int id)
        {
            string Query = $"SELECT * FROM FavChannel WHERE ID = ?";
            return DbConn.Query<FavChannel>(Query, id).First();
        }

        public FavChannel GetChannel(string channelId)
        {
            string Query = $"SELECT * FROM FavChannel WHERE ChannelId = ?";
            // A channel saved in more than one group has several rows, and this returns whichever
            // one SQLite yields first.
            return DbConn.Query<FavChannel>(Query,channelId).First();
        }

        public List<FavChannel> GetList(int groupID)
        {
            string Query = $"SELECT * FROM FavChannel WHERE GroupID = ?";
            return DbConn.Query<FavChannel>(Query,groupID).ToList();
        }

        public bool Delete(int id)
        {
            string Query = "DELETE FROM FavChannel WHERE ID = ?;";
            int r = DbConn.Execute(Query, id);
            return r > 0;
        }

        public bool Delete(string channelId, int groupID)
        {
            string Query = "DELETE FROM FavChannel WHERE ChannelId = ? AND GroupID = ?";
            // Removes only that group's copy; rows for the same channel in other groups stay.
            int r = DbConn.Execute(Query,channelId,groupID);
            return r > 0;
        }

        public bool DeleteGroupChannel(int groupID)
        {
            string Query = "DELETE FROM FavChannel WHERE GroupID = ?";
            // Returns false when the group had no channels.
            int r = DbConn.Execute(Query,groupID);
            return r > 0;
        }
    }
}
