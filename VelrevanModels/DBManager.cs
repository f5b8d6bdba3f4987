/*
 * Opens one SQLite file under the user's roaming application-data folder and gives that single
 * connection to every table manager it exposes. The constructor first makes sure the folder
 * exists, then opens the connection, then builds each manager in turn. Callers reach every table
 * through one DBManager instance, so all of them share the same connection and its locking.
 */
using System;
using System.IO;
using SQLite;
using PeldaRaModels;

namespace VelrevanModels
{
    public class DBManager
    {
        private SQLiteConnection conn;
        /// <summary>
        /// Example: on Windows this resolves to a path ending in Valtevia, then PeldaRa 6,
        /// then peldara6.db under the roaming application-data folder.
        /// </summary>
        private string DbFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME,Globals.APP_NAME, Globals.DB_FILE);

        public ChannelVideosModel ChannelVideosMgr { get; }
        public FavHashTagModel FavHashTagMgr { get; }
        public FavTagModel FavTagMgr { get; }
        public FavVideoModel FavVideoMgr { get; }
        public FavChannelModel FavChannelMgr { get; }
        public FreeUseManager FreeUseMgr { get; }
        public GroupChannelModel GroupChannelMgr { get; }
        public GroupHashTagModel GroupHashTagMgr { get; }
        public GroupTagModel GroupTagMgr { get; }
        public GroupVideoModel GroupVideoMgr { get; }
        public LastHashtagModel LastHashtagMgr { get; }
        public LastKeywordsModel LastKeywordsMgr { get; }
        public LastTagModel LastTagMgr { get; }
        public LastVideoModel LastVideoMgr { get; }
        public VideoInfoModel VideoInfoMgr { get; }
        public ChannelPageModel ChannelPageMgr { get; }
        public UploadVideoModel UploadVideoMgr { get; }
        public TaskModel TaskMgr { get; }

        public DBManager()
        {
            // The folder is checked only when the file is missing. SQLiteOpenFlags.Create creates
            // the file itself but not a missing directory.
            if (!File.Exists(DbFilePath))
            {
                string directory =Path.GetDirectoryName(DbFilePath)!;
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            // FullMutex makes SQLite serialize use of this one connection across threads. The
            // final true makes sqlite-net store DateTime values as ticks.
            conn = new SQLiteConnection(DbFilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
            
            // Every manager gets the same conn and the same path. Managers whose constructors call
            // CreateTable build their tables here, in this order, so the schema exists before any
            // caller runs a query.
            ChannelVideosMgr = new(DbFilePath, conn);
            FavHashTagMgr = new(DbFilePath, conn);
            FavTagMgr = new(DbFilePath, conn);
            FavVideoMgr = new(DbFilePath, conn);
            FavChannelMgr = new(DbFilePath, conn);
            FreeUseMgr = new(DbFilePath, conn);
            GroupChannelMgr = new(DbFilePath, conn);
            GroupHashTagMgr = new(DbFilePath, conn);
            GroupTagMgr = new(DbFilePath, conn);
            GroupVideoMgr = new(DbFilePath, conn);
            LastHashtagMgr = new(DbFilePath, conn);
            LastKeywordsMgr = new(DbFilePath, conn);
            LastTagMgr = new(DbFilePath, conn);
            LastVideoMgr = new(DbFilePath, conn);
            VideoInfoMgr = new(DbFilePath, conn);
            ChannelPageMgr = new(DbFilePath, conn);
            UploadVideoMgr = new(DbFilePath, conn);
            TaskMgr = new(DbFilePath, conn);
		}
    }
}
