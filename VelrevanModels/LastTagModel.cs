/*
 * Keeps one row per tag with the day it was last added, stored as yyyy-MM-dd text. Add inserts
 * unknown tags and refreshes the day on known ones. Readers list the rows, newest first, or those
 * added on or after a given day.
 */
using SQLite;

namespace VelrevanModels;

public class LastTagModel
{
    public class LastTag
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string Tag { get; set; }

        public string AddedOn { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public LastTagModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<LastTag>();
    }

    public bool IsExisting(string Tag)
    {
        var query = $"SELECT COUNT(tag) FROM lasttag WHERE tag = ?";
        // COUNT is 0 when no row matches, so false means the tag is new.
        return DbConn.ExecuteScalar<int>(query, Tag) > 0;
    }

    /// <summary>
    /// Returns the affected row count. The update path matches by ID, so an existing tag first
    /// takes its stored ID.
    /// </summary>
    public int Add(LastTag lastTag)
    {
        if (!IsExisting(lastTag.Tag))
        {
            lastTag.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Insert(lastTag);
        }
        else
        {
            lastTag.ID = DbConn.ExecuteScalar<int>("SELECT ID FROM lasttag WHERE tag = ?", lastTag.Tag);
            lastTag.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Update(lastTag);
        }
    }

    public List<LastTag> GetTag(DateTime date)
    {
        var today = date.ToString("yyyy-MM-dd");
        // Rows added on the given day also match, because only the day part of date is compared.
        var query = $"SELECT * FROM lasttag WHERE AddedOn >= ?";
        return DbConn.Query<LastTag>(query, today);
    }

    public List<LastTag> GetList()
    {
        var query = $"SELECT * FROM lasttag";
        return DbConn.Query<LastTag>(query).ToList();
    }

    public List<LastTag> Get()
    {
        // Order follows first insertion, because updates through Add keep the old ID.
        var query = $"SELECT * FROM lasttag ORDER by ID Desc";
        return DbConn.Query<LastTag>(query).ToList();
    }

    public bool Delete(int id)
    {
        var query = $"DELETE FROM lasttag WHERE id = ?;";
        return DbConn.Execute(query, id) > 0;
    }
}
