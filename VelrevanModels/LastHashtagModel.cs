/*
 * Keeps one row per hashtag, with the day it was last added stored as yyyy-MM-dd text. Add inserts
 * a new hashtag and, for a known one, rewrites that row with today's day. The readers filter on
 * that text, which compares like a date because its fields are fixed width and run year, month,
 * day.
 */
using SQLite;

namespace VelrevanModels;

public class LastHashtagModel
{
    public class LastHashtag
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string Hashtag { get; set; }

        public string AddedOn { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public LastHashtagModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<LastHashtag>();
    }

    public bool IsExisting(string hashtag)
    {
        // COUNT gives 0 when no row matches, so false means the hashtag has no row yet.
        var query = $"SELECT COUNT(hashtag) FROM lasthashtag WHERE hashtag = ?";
        return DbConn.ExecuteScalar<int>(query, hashtag) > 0;
    }

    /// <summary>
    /// Returns the affected row count. Insert sets ID on the object; the update path matches on the
    /// object's ID, so an existing hashtag first takes its stored ID.
    /// </summary>
    public int Add(LastHashtag lastHashtag)
    {
        if (!IsExisting(lastHashtag.Hashtag))
        {
            lastHashtag.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Insert(lastHashtag);
        }
        else
        {
            lastHashtag.ID = DbConn.ExecuteScalar<int>("SELECT ID FROM lasthashtag WHERE hashtag = ?", lastHashtag.Hashtag);
            lastHashtag.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Update(lastHashtag);
        }
    }

    public List<LastHashtag> GetHashtag(DateTime date)
    {
        // Only the day part of date is kept, so every row added on that day or later matches.
        var today = date.ToString("yyyy-MM-dd");
        var query = $"SELECT * FROM lasthashtag WHERE AddedOn >= ?";
        return DbConn.Query<LastHashtag>(query, today);
    }

    public List<LastHashtag> GetHashtags()
    {
        // Returns only rows added on the current day; the single argument fills the one parameter.
        var query = $"SELECT * FROM lasthashtag WHERE AddedOn=@AddedOn;";
        return DbConn.Query<LastHashtag>(query, DateTime.Now.ToString("yyyy-MM-dd")).ToList();
    }

    public List<LastHashtag> GetList()
    {
        var query = $"SELECT * FROM lasthashtag";
        return DbConn.Query<LastHashtag>(query).ToList();
    }

    public List<LastHashtag> Get()
    {
        var query = $"SELECT * FROM lasthashtag ORDER by ID Desc";
        // Orders by ID, so a hashtag re-added through Add keeps its first place rather than moving
        // to the top.
        return DbConn.Query<LastHashtag>(query).ToList();
    }

    public bool Delete(int id)
    {
        var query = "DELETE FROM lasthashtag WHERE id = ?;";
        return DbConn.Execute(query, id) > 0;
    }
}
