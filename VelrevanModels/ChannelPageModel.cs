/*
 * Stores linked account records in an Accounts table on a connection it is given, and creates that
 * table in its constructor. Callers can check whether a channel id exists, insert a record, read
 * all records or one, count records by account type, and delete by row ID. Queries that use
 * @-named parameters get their argument by position, so each of them takes exactly one value.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace VelrevanModels
{
    public class ChannelPageModel
    {
        public class Accounts
        {
            [PrimaryKey, AutoIncrement]
            public int ID { get; set; }
            public string? ChannelId { get; set; }
            public string? Title { get; set; }
            /// <summary>
            /// Stored as the enum's integer value, so the numbers in AccountType must not change
            /// once rows exist.
            /// </summary>
            public AccountType AccountType { get; set; }
            public string? AddedOn { get; set; }
            public string? Description { get; set; }
            public string? AppId { get; set; }
            public string? SuccessCode { get; set; }
            public string? AppSecret { get; set; }
            public string? Category { get; set; }
            public string? Refresh_Token { get; set; }
        }

        public enum AccountType
        {
            YouTube = 1, 
            Vimeo = 2,
            DailyMotion = 3,
            FaceBook = 4,
            Twitter = 5,
            Logout = 6
        }

        public string FileName { get; set; }
        public SQLiteConnection DbConn { get; set; } = default!;

        public ChannelPageModel(string fileName, SQLiteConnection dbConn)
        {
            FileName = fileName;

            DbConn = dbConn;
            // CreateTable creates the table if it is missing and adds columns for new properties,
            // so it must run before any query below.
            dbConn.CreateTable<Accounts>();
        }

        public bool IsChannelExisting(string channelId)
        {
            string Query = $"SELECT COUNT(ChannelId) FROM Accounts WHERE ChannelId=@channelId";
            int count = DbConn.ExecuteScalar<int>(Query, channelId);
            return count > 0;

        }

        public int SaveChannelsOrPage(Accounts channel)
        {
            // Returns the number of rows inserted, which is 1 on success, not the new ID.
            // sqlite-net writes the generated ID back onto channel.
            return DbConn.Insert(channel);
        }

        public List<Accounts> GetChannel()
        {
            string Query = $"SELECT * FROM Accounts";
            return DbConn.Query<Accounts>(Query).ToList();
        }

        public Accounts GetChannel(string channelId)
        {
            string Query = $"SELECT * FROM Accounts where ChannelId=@channelId";
            // Returns null when no row has that id. If several rows match, the first one returned
            // is used.
            return DbConn.Query<Accounts>(Query, channelId).FirstOrDefault();
        }

        public int GetChannel(AccountType accountType)
        {
            string Query = $"SELECT COUNT(ChannelId) FROM Accounts where AccountType=@accountType";
            // Counts only rows whose ChannelId is not null. The enum argument is bound as its
            // integer value.
            return DbConn.ExecuteScalar<int>(Query, accountType);
        }

        public bool Delete(int id)
        {
            string Query = "DELETE FROM Accounts WHERE ID = ?;";
            int r = DbConn.Execute(Query, id);
            return r > 0;
        }
    }
}
