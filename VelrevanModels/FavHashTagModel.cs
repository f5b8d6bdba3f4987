/*
 * Keeps saved hashtags in a FavHashTag table, each tied to a GroupID. Offers duplicate checks,
 * substring search, counts, listing and deletes, all per group. SQLite matches identifiers without
 * regard to case, so the lowercase table and column names in this SQL still reach the table.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class FavHashTagModel
    {
        public class FavHashTag
        {
            [SQLite.PrimaryKey, SQLite.AutoIncrement]
            public int ID { get; set; }
            public string? HashTag { get; set; }
            public int GroupID { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public FavHashTagModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<FavHashTag>();
        }

        /// <summary>
        /// Unlike FavChannelModel.IsExisting, this check is per group, so one hashtag can be saved
        /// in several groups.
        /// </summary>
        public bool IsExisting(string favhashtag, int groupid)
        {
            string Query = "SELECT COUNT(hashtag) FROM favhashtag WHERE hashtag=? AND groupid=?";
            int count = DbConn.ExecuteScalar<int>(Query, favhashtag, groupid);
            return count > 0;
        }

        public int Add(FavHashTag favHashTag)
        {
            return DbConn.Insert(favHashTag);
        }

        public List<FavHashTag> Search(string txt, int groupid)
        {
            string Query = $"SELECT * FROM favhashtag WHERE groupid={groupid} " +
    $"AND (hashtag LIKE ?) COLLATE NOCASE";
            // The text is wrapped as %txt%, so 'cat' matches 'MyCat'. An empty txt gives %%, which
            // returns every non-null hashtag in the group, and any % or _ in txt acts as a
            // wildcard.
            return DbConn.Query<FavHashTag>(Query, "%" + txt + "%").ToList();
        }

        public int GetHashtagCount(int groupid)
        {
            string Query = $"SELECT COUNT(HashTag) FROM favhashtag WHERE groupid={groupid}";
            return DbConn.ExecuteScalar<int>(Query);
        }

        public List<FavHashTag> GetList(int groupid)
        {
            string Query = $"SELECT * FROM favhashtag WHERE groupid={groupid}";
            return DbConn.Query<FavHashTag>(Query).ToList();
        }

        public FavHashTag GetTag(int id)
        {
            string Query = $"SELECT * FROM favhashtag WHERE id={id}";
            // First throws when no row has that id.
            return DbConn.Query<FavHashTag>(Query).First();
        }

        public bool Delete(int id)
        {
            string Query = $"DELETE FROM favhashtag WHERE id = {id};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }

        public bool DeleteGroupHashtag(int groupid)
        {
            // Returns false when the group held no hashtags.
            string Query = $"DELETE FROM favhashtag WHERE groupid = {groupid};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }
    }
}
