/*
 * Upload task queue: each task points to an uploaded video through UploadVideoId and names a
 * target platform. Its Pending or Done status is stored as the enum's number. Callers insert
 * tasks, fetch one by status, update it, and count or purge pending work.
 */
using SQLite;
namespace VelrevanModels;

public class TaskModel
{
    public enum Status
    {
        Pending = 1,
        Done = 2
    }

    public enum TaskType
    {
        YouTube = 1,
        Vimeo = 2,
        Dailymotion = 3
    }

    public class Task
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public int UploadVideoId { get; set; }

        public TaskType TaskType { get; set; }

        public Status Status { get; set; }

        public bool Error { get; set; }

        public string CompletedOn { get; set; }

        public string AddedOn { get; set; }

        public string ErrorName { get; set; }
    }

    public string FileName { get; set; }

    public SQLiteConnection DbConn { get; set; }

    public TaskModel(string fileName, SQLiteConnection dbConn)
    {
        FileName = fileName;
        DbConn = dbConn;
        dbConn.CreateTable<Task>();
    }

    public bool CreateTask(Task task)
    {
        return DbConn.Insert(task) > 0;
    }

    public bool UpdateTask(Task task)
    {
        return DbConn.Update(task) > 0;
    }

    public int GetTaskCount(Status status)
    {
        var query = "SELECT COUNT(Id) FROM Task WHERE Status = ?";
        // Status binds as its number, for example Pending as 1.
        return DbConn.ExecuteScalar<int>(query, status);
    }

    public bool DeleteTask()
    {
        var query = "DELETE FROM Task WHERE Status = ?";
        // Removes only pending tasks; tasks marked Done stay.
        return DbConn.Execute(query, Status.Pending) > 0;
    }

    public Task? GetTasks(Status status)
    {
        var query = "SELECT * FROM Task WHERE Status = ? LIMIT 1";
        // With no ORDER BY, SQLite decides which matching task comes back; null when none match.
        return DbConn.Query<Task>(query, status).FirstOrDefault();
    }
}
