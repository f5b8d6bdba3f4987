/*
 * Keeps one row per keyword with the day it was last added, stored as yyyy-MM-dd text. Add inserts
 * a new keyword and, for a known one, rewrites that row with today's day. Readers return the
 * latest rows by ID, today's rows, or rows on or after a given day.
 */
using SQLite;

namespace VelrevanModels;

public class LastKeywordsModel
{
    public class LastKeyword
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string Keyword { get; set; }

        public string AddedOn { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public LastKeywordsModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<LastKeyword>();
    }

    public bool IsExisting(string keyword)
    {
        // COUNT gives 0 when nothing matches, so false means the keyword has no row yet.
        var query = "SELECT COUNT(keyword) FROM lastkeyword WHERE keyword=?";
        return DbConn.ExecuteScalar<int>(query, keyword) > 0;
    }

    /// <summary>
    /// Returns the affected row count. A repeated keyword takes the stored row's ID, so the update
    /// refreshes that row's AddedOn.
    /// </summary>
    public int Add(LastKeyword lastKeyword)
    {
        if (!IsExisting(lastKeyword.Keyword))
        {
            lastKeyword.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Insert(lastKeyword);
        }
        else
        {
            lastKeyword.ID = DbConn.ExecuteScalar<int>("SELECT ID FROM lastkeyword WHERE keyword=?", lastKeyword.Keyword);
            lastKeyword.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Update(lastKeyword);
        }
    }

    public List<LastKeyword> GetLastFiveKeywords()
    {
        // These are the five highest IDs. A keyword re-added through Add keeps its old ID, so it
        // does not move into this list.
        var query = "SELECT * FROM lastkeyword ORDER BY ID DESC LIMIT 5";
        return DbConn.Query<LastKeyword>(query).ToList();
    }

    public List<LastKeyword> GetKeywords()
    {
        var query = $"SELECT * FROM lastkeyword WHERE AddedOn=@AddedOn;";
        // Only rows whose AddedOn equals today's yyyy-MM-dd text match.
        return DbConn.Query<LastKeyword>(query, DateTime.Now.ToString("yyyy-MM-dd")).ToList();
    }

    public List<LastKeyword> GetKeyword(DateTime date)
    {
        var today = date.ToString("yyyy-MM-dd");
        // The text comparison works as a date comparison because both sides use the same
        // fixed-width yyyy-MM-dd form.
        var query = $"SELECT * FROM lastkeyword WHERE AddedOn >= ?";
        return DbConn.Query<LastKeyword>(query,today);
    }

    public List<LastKeyword> GetList()
    {
        var query = $"SELECT * FROM lastkeyword";
        return DbConn.Query<LastKeyword>(query).ToList();
    }

    public List<LastKeyword> Get()
    {
        var query = $"SELECT * FROM lastkeyword ORDER by ID Desc";
        return DbConn.Query<LastKeyword>(query).ToList();
    }

    public bool Delete(int id)
    {
        var query = $"DELETE FROM lastkeyword WHERE id = ?";
        return DbConn.Execute(query, id) > 0;
    }

    public void DeleteAll()
    {
        var query = $"DELETE FROM lastkeyword";
        // Removes every row, but the table itself stays.
        DbConn.Execute(query);
    }
}
