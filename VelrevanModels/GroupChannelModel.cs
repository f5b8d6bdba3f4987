/*
 * Keeps named groups in a GroupChannel table and supports insert, fetch by ID, list, delete and
 * update.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class GroupChannelModel
    {
        public class GroupChannel
        {
            [PrimaryKey, AutoIncrement]
            public int ID { get; set; }
            public string? GroupName { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public GroupChannelModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            dbConn.CreateTable<GroupChannel>();
        }

        public bool Add(GroupChannel group)
        {
            // sqlite-net writes the generated ID back onto group, so the caller can read the new
            // group's ID from it afterwards.
            return DbConn.Insert(group) > 0;
        }

        public GroupChannel Get(int groupid)
        {
            string Query = $"SELECT * FROM groupchannel WHERE ID={groupid}";
            // First throws when no group has that ID.
            return DbConn.Query<GroupChannel>(Query).First();
        }

        public List<GroupChannel> GetList()
        {
            string Query = $"SELECT * FROM groupchannel";
            return DbConn.Query<GroupChannel>(Query).ToList();
        }

        public bool Delete(int groupid)
        {
            string Query = $"DELETE FROM groupchannel WHERE ID={groupid}";
            // Only the group row is removed; other tables' rows that hold this ID are not changed
            // here.
            return DbConn.Execute(Query) > 0;
        }

        public bool Update(GroupChannel group)
        {
            return DbConn.Update(group) > 0;
        }
    }
}
