/*
 * Mirrors FavHashTagModel for plain tags: a FavTag table keyed by row ID and grouped by GroupID.
 * It offers per-group duplicate checks, counts, substring search, listing and deletes.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class FavTagModel
    {
        public class FavTag
        {
            [SQLite.PrimaryKey, SQLite.AutoIncrement]
            public int ID { get; set; }
            public string? Tag { get; set; }
            public int GroupID { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public FavTagModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<FavTag>();
        }

        /// <summary>
        /// The arguments are bound in order, tag then group, so the check applies within one group
        /// only.
        /// </summary>
        public bool IsExisting(string favtag, int groupid)
        {
            string Query = "SELECT COUNT(tag) FROM favtag WHERE tag=? AND groupid=?";
            int count = DbConn.ExecuteScalar<int>(Query, favtag,groupid);
            return count > 0;
        }
        public int GetTagsCount(int groupid)
        {
            // Counts only rows whose Tag is not null, so null tags in the group are left out of
            // the total.
            string Query = $"SELECT COUNT(Tag) FROM FavTag WHERE GroupID = ?";
            int count = DbConn.ExecuteScalar<int>(Query,groupid);
            return count;
        }

        public int Add(FavTag favTag)
        {
            return DbConn.Insert(favTag);
        }

        public List<FavTag> Search(string txt, int groupid)
        {
            string Query = $"SELECT * FROM favtag WHERE groupid={groupid} " +
    $"AND (tag LIKE ?) COLLATE NOCASE";
            // The pattern %txt% matches the tag anywhere in its text. An empty txt matches every
            // non-null tag in the group.
            return DbConn.Query<FavTag>(Query, "%" + txt + "%").ToList();
        }

        public List<FavTag> GetList(int groupid)
        {
            string Query = $"SELECT * FROM favtag WHERE groupid={groupid}";
            return DbConn.Query<FavTag>(Query).ToList();
        }

        public FavTag GetTag(int id)
        {
            string Query = $"SELECT * FROM favtag WHERE id={id}";
            // First throws InvalidOperationException when the id is not found.
            return DbConn.Query<FavTag>(Query).First();
        }

        public bool Delete(int id)
        {
            string Query = $"DELETE FROM favtag WHERE id = {id};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }

        public bool DeleteGroupTag(int groupid)
        {
            // Returns false when the group had no tags.
            string Query = $"DELETE FROM favtag WHERE groupid = {groupid};";
            int r = DbConn.Execute(Query);
            return r > 0;
        }
    }
}
