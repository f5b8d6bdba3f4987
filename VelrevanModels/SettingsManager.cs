/*
 * Key/value settings store that opens its own connection to the file at FileName instead of
 * receiving one. Keys are unique. Update inserts a setting whose Id is 0 and updates one whose Id
 * is set, so callers can write a value by key without checking first whether it exists.
 */
using SQLite;
using System.Linq;
namespace VelrevanModels;

public class SettingsManager {
    public class Setting{
        [PrimaryKey]
        [AutoIncrement]
        public int Id {get;set;}

        [Unique]
        public string Key {get;set;}

        public string Value {get;set;}

    }
    SQLiteConnection _dbConnection;
    public SQLiteConnection DbConn {
        get { return _dbConnection; }
    }

    public string FileName {get; set;}

    public SettingsManager(string fileName)
    {
        FileName=fileName;
        _dbConnection=new SQLiteConnection(FileName);
        DbConn.CreateTable<Setting>();
    }

    public Setting Get(string key, string? defaultVal=null){
        var data = DbConn.Table<Setting>().FirstOrDefault(setting=>setting.Key==key);
        // A missing key with a default gives an unsaved Setting whose Id is 0; a missing key
        // without a default gives null.
        if(data==null && defaultVal!=null)
            return new Setting(){Key=key, Value=defaultVal};
        else
            return data; 
    }

    public int Update(Setting setting){
        if(setting.Id>0){
            DbConn.Update(setting);
            return setting.Id;
        }
        else
        {
            DbConn.Insert(setting);
            return setting.Id;
        }
    }

    public int Update(string key, object value){
        // Passing the value as the default means Get never returns null here, and a new key has Id
        // 0, which sends Update to insert.
        var setting = Get(key, value.ToString());
        setting.Value = value.ToString();
        return Update(setting);
    }

    public bool Drop(){
        // Only the constructor creates the table.
        DbConn.DropTable<Setting>();
        return true;
    }
} 
