/*
 * Report table of uploads: each row holds a video's file, metadata, per-platform categories,
 * tokens, returned video IDs and the outcome. SaveUploadVideo creates the row and returns its Id,
 * which tasks reference through UploadVideoId; UpdateUploadedVideo later writes one platform's
 * result into that row. Most methods catch exceptions and return 0, false or an empty list, so a
 * failure shows only in the return value.
 */
using SQLite;
namespace VelrevanModels;

public class UploadVideoModel
{
    /// <summary>
    /// Values start at 1, and Logout sits in the same enum as the account kinds.
    /// </summary>
    public enum AccountType
    {
        YouTube = 1,
        Vimeo = 2,
        DailyMotion = 3,
        FaceBook = 4,
        Twitter = 5,
        Logout = 6
    }

    public class UploadedVideo
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string YouTubeId { get; set; }

        public string DailyMotionId { get; set; }

        public string VimeoId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Tags { get; set; }

        public string YouTubeCategory { get; set; }

        public string VimeoCategory { get; set; }

        public string DailymotionCategory { get; set; }

        public string FilePath { get; set; }

        public string YTVideoId { get; set; }

        public string DMVideoId { get; set; }

        public string VMVideoId { get; set; }

        public string YoutubeAccessToken { get; set; }

        public string DailyMotionAccessToken { get; set; }

        public string VimeoAccessToken { get; set; }

        public AccountType AccountType { get; set; }

        public string CompletedOn { get; set; }

        public string ErrorName { get; set; }

        public bool IsError { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public UploadVideoModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<UploadedVideo>();
    }

    public int SaveUploadVideo(UploadedVideo uploadedVideo)
    {
        try
        {
            // Returns the Id the insert assigned to the object, or 0 when no row was added or the
            // insert threw, so 0 signals failure.
            if (DbConn.Insert(uploadedVideo) > 0)
                return uploadedVideo.Id;
            else
                return 0;
        }
        catch(Exception ex) { return 0; }
        
    }

    public bool UpdateUploadedVideo(int id, string videoid, string tasktype, string errorname, bool error)
    {
        string query = "";
        // The tasktype text selects which platform's video ID column receives videoid, and it must
        // match exactly, for example "YouTube".
        if(tasktype == "Dailymotion")
            query = "UPDATE UploadedVideo SET DMVideoId = ?,CompletedOn = ?,ErrorName = ?,IsError = ? WHERE Id = ?";
        else if(tasktype == "YouTube")
            query = "UPDATE UploadedVideo SET YTVideoId = ?,CompletedOn = ?,ErrorName = ?,IsError = ? WHERE Id = ?";
        else if(tasktype == "Vimeo")
            query = "UPDATE UploadedVideo SET VMVideoId = ?,CompletedOn = ?,ErrorName = ?,IsError = ? WHERE Id = ?";

        try
        {
            // Arguments follow the placeholders: video ID, completion time as day-month-year with
            // 24-hour time in en-US culture, error name, error flag, then the row Id.
            return DbConn.Execute(query, videoid, DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", 
            new System.Globalization.CultureInfo("en-US")), errorname, error, id) > 0;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public List<UploadedVideo> GetUploadVideos()
    {
        var query = "SELECT * FROM UploadedVideo";
        try
        {
            return DbConn.Query<UploadedVideo>(query).ToList();
        }
        catch (Exception ex)
        {
            return new List<UploadedVideo>();
        }

    }

    public UploadedVideo? GetUploadVideos(int id)
    {
        // The id argument fills @Id by position. The result is null when no row has that Id, and
        // errors are not caught here.
        var query = "SELECT * FROM UploadedVideo where Id=@Id";
        return DbConn.Query<UploadedVideo>(query, id).FirstOrDefault();

    }

    public bool Delete(int id)
    {
        var query = "DELETE FROM UploadedVideo WHERE Id=@Id";
        return DbConn.Execute(query, id) > 0;
    }

    public bool ClearReport()
    {
        var query = "DELETE FROM UploadedVideo";

        try
        {
            // Also returns false when the table was already empty, since no rows were affected.
            return DbConn.Execute(query) > 0;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public bool ClearTask(int vidid)
    {
        // Works on the Task table that TaskModel creates and removes every task of the given
        // uploaded video. Returns false when there were none or the delete failed.
        var query = "DELETE FROM Task WHERE UploadVideoId = ?";
        try
        {
            return DbConn.Execute(query, vidid) > 0;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

}
