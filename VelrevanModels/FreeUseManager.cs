/*
 * Keeps FreeUse rows, each holding a feature name, a date and a use count. Callers can look a row
 * up by feature, add one, or update one.
 */
using SQLite;
using System;
using System.Linq;

namespace VelrevanModels
{
    public class FreeUseManager
    {
        public class FreeUse
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public DateTime DateUsed { get; set; }
            public string? Feature { get; set; }
            public int UseCount { get; set; }
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public FreeUseManager(string fileName)
        {
            FileName= fileName;
            // This constructor opens its own connection to the file, separate from any shared one,
            // using the same flags as DBManager.
            DbConn = new SQLiteConnection(FileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
            DbConn.CreateTable<FreeUse>();
        }

        public FreeUseManager(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;
            DbConn = dbConn;
            dbConn.CreateTable<FreeUse>();
        }

        public FreeUse GetFreeUse(string feature)
        {
            // Returns null when the feature has no row. If several rows share the feature, the
            // first one is returned.
            return DbConn.Table<FreeUse>().Where(x => x.Feature == feature).FirstOrDefault();
        }

        public bool Add(FreeUse freeUse)
        {
            return DbConn.Insert(freeUse) > 0;
        }

        public bool Update(FreeUse freeUse)
        {
            return DbConn.Update(freeUse) > 0;
        }
    }
}
