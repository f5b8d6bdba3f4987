/*
 * Stores named groups in a GroupTag table on a connection the caller passes in, and creates the
 * table if it is missing when the model is built. Each write returns true only when SQLite reports
 * at least one affected row, so deleting or updating an unknown ID gives false.
 */
using SQLite;

namespace VelrevanModels;

public class GroupTagModel
{
    public class GroupTag
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string GroupName { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public GroupTagModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<GroupTag>();
    }

    public bool Add(GroupTag group)
    {
        return DbConn.Insert(group) > 0;
    }

    public List<GroupTag> GetList()
    {
        var query = "SELECT * FROM GroupTag";
        return DbConn.Query<GroupTag>(query).ToList();
    }

    public bool Delete(int groupid)
    {
        var query = "DELETE FROM GroupTag WHERE ID=?";
        return DbConn.Execute(query, groupid) > 0;
    }

    public bool Update(GroupTag group)
    {
        var query = "UPDATE GroupTag SET GroupName=? WHERE ID=?";
        // Only GroupName changes; the row is found by ID, so an object whose ID is still 0 matches
        // nothing and returns false.
        return DbConn.Execute(query, group.GroupName, group.ID) > 0;
    }
}
