/*
 * Stores named video groups in a GroupVideo table on a connection the caller passes in, and
 * creates the table if it is missing when the model is built. Delete and Update return true only
 * when a row was affected, so an unknown ID gives false.
 */
using SQLite;

namespace VelrevanModels;

public class GroupVideoModel
{
    public class GroupVideo
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string GroupName { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public GroupVideoModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<GroupVideo>();
    }

    public bool Add(GroupVideo group)
    {
        return DbConn.Insert(group) > 0;
    }

    public List<GroupVideo> GetList()
    {
        var query = "SELECT * FROM GroupVideo";
        return DbConn.Query<GroupVideo>(query).ToList();
    }

    public bool Delete(int groupid)
    {
        var query = "DELETE FROM GroupVideo WHERE ID=?";
        return DbConn.Execute(query, groupid) > 0;
    }

    public bool Update(GroupVideo group)
    {
        // SQLite column names are case-insensitive, so groupName addresses the GroupName column.
        var query = "UPDATE GroupVideo SET groupName=? WHERE ID=?";
        return DbConn.Execute(query, group.GroupName, group.ID) > 0;
    }
}
