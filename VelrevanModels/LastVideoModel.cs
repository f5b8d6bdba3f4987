/*
 * Records videos by URL, each with a title and the day it was last added. Add keys on VideoURL: an
 * unknown URL is inserted, and a known one has its stored row overwritten, title included, through
 * the ID taken from that row. Readers take the latest five, and rows can be deleted singly or all
 * together.
 */
using SQLite;

namespace VelrevanModels;

public class LastVideoModel
{
    public class LastVideo
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string AddedOn { get; set; } 

        /// <summary>
        /// Title and URL start as empty text, so a new row holds no null there unless one is
        /// assigned.
        /// </summary>
        public string VideoTitle { get; set; } = string.Empty;

        public string VideoURL { get; set; } = string.Empty;
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public LastVideoModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<LastVideo>();
    }

    public bool IsExisting(string video)
    {
        // COUNT is 0 for an unknown URL, which sends Add to the insert path.
        var query = "SELECT COUNT(videourl) FROM lastvideo WHERE videourl=?";
        return DbConn.ExecuteScalar<int>(query, video) > 0;
    }

    /// <summary>
    /// Returns the affected row count. An already known URL is updated by the object's ID, which it
    /// first takes from the stored row.
    /// </summary>
    public int Add(LastVideo lastVideo)
    {
        if (!IsExisting(lastVideo.VideoURL))
        {
            lastVideo.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Insert(lastVideo);
        }
        else
        {
            lastVideo.ID = DbConn.ExecuteScalar<int>("SELECT ID FROM lastvideo WHERE videourl=?", lastVideo.VideoURL);
            lastVideo.AddedOn = DateTime.Now.ToString("yyyy-MM-dd");
            return DbConn.Update(lastVideo);
        }
    }

    public List<LastVideo> GetLastFiveVideos()
    {
        // These are the five highest IDs. A URL re-added through Add keeps its old ID, so it does
        // not move up.
        var query = "SELECT * FROM lastvideo ORDER BY ID DESC LIMIT 5";
        return DbConn.Query<LastVideo>(query).ToList();
    }

    public bool Delete(int id)
    {
        var query = $"DELETE FROM lastvideo WHERE id = ?";
        return DbConn.Execute(query, id) > 0;
    }

    public void DeleteAll()
    {
        var query = $"DELETE FROM lastvideo";
        // Empties the table but keeps it.
        DbConn.Execute(query);
    }
}
