/*
 * Catalogue of local videos: title, description, tags, video and thumbnail paths, extension,
 * duration and creation time, kept in a VideoInfo table that is created when the model is built.
 * Add and Delete return true when a row was affected, and GetList returns every stored video.
 */
using SQLite;

namespace VelrevanModels;

public class VideoInfoModel
{
    public class VideoInfo
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Tags { get; set; }

        public string VideoPath { get; set; }

        public string ThumbnailPath { get; set; }

        public string VideoExtension { get; set; }

        public string VideoDuration { get; set; }

        public DateTime CreateDate { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public VideoInfoModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<VideoInfo>();
    }

    public bool Add(VideoInfo videoInfo)
    {
        return DbConn.Insert(videoInfo) > 0;
    }

    public List<VideoInfo> GetList()
    {
        var query = "SELECT * FROM VideoInfo";
        return DbConn.Query<VideoInfo>(query).ToList();
    }

    public bool Delete(int id)
    {
        var query = "DELETE FROM VideoInfo WHERE ID = ?;";
        // An unknown ID affects no row and gives false.
        return DbConn.Execute(query, id) > 0;
    }
}
