/*
 * Keeps named hashtag groups in a GroupHashTag table and supports insert, list, delete by ID and
 * rename.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class GroupHashTagModel
    {
        public class GroupHashTag
        {
            [PrimaryKey, AutoIncrement]
            public int ID { get; set; }
            public string? GroupName { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public GroupHashTagModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<GroupHashTag>();
        }

        public bool Add(GroupHashTag group)
        {
            return DbConn.Insert(group) > 0;
        }
        public List<GroupHashTag> GetList()
        {
            string Query = $"SELECT * FROM grouphashtag";
            return DbConn.Query<GroupHashTag>(Query).ToList();
        }

        public bool Delete(int groupid)
        {
            string Query = $"DELETE FROM grouphashtag WHERE ID={groupid}";
            // Returns false when no group had that ID.
            return DbConn.Execute(Query) > 0;
        }

        public bool Update(GroupHashTag group)
        {
            // Only GroupName changes. The ID is written into the SQL text while the new name is
            // bound, and false comes back when no row has that ID.
            string Query = $"UPDATE grouphashtag SET groupName=? WHERE ID={group.ID}";
            return DbConn.Execute(Query, group.GroupName) > 0;
        }
    }
}
