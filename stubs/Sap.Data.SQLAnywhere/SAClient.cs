// Stand-in for the SQL Anywhere client (Sap.Data.SQLAnywhere), which has no package here: only
// the members DataSourceSAW calls. ServerName names a SQLite file that plays the SQL Anywhere
// server (see ../SqliteDatabase.cs).
using Mono.Data.Sqlite;
using StandIn;
using System.Data;
using System.Data.Common;

namespace Sap.Data.SQLAnywhere
{
    public class SAConnectionStringBuilder : DbConnectionStringBuilder
    {
        string Get(string key) => TryGetValue(key, out object v) ? v.ToString() : "";
        public string UserID { get => Get("UID"); set => this["UID"] = value; }
        public string Password { get => Get("PWD"); set => this["PWD"] = value; }
        public string DatabaseName { get => Get("DBN"); set => this["DBN"] = value; }
        public string ServerName { get => Get("ServerName"); set => this["ServerName"] = value; }
        public string Host { get => Get("Host"); set => this["Host"] = value; }
    }

    public class SAConnection
    {
        SqliteConnection database;
        readonly string connectionString;
        public SAConnection(string connectionString) { this.connectionString = connectionString; }

        public void Open()
        {
            var cs = new SAConnectionStringBuilder { ConnectionString = connectionString };
            database = SqliteDatabase.Open(cs.ServerName, cs.UserID, cs.Password);
        }

        public void Close() => database?.Close();
        public SACommand CreateCommand() => new SACommand(this);
        internal SqliteConnection Database => database;
    }

    public class SACommand
    {
        readonly SAConnection connection;
        internal SACommand(SAConnection connection) { this.connection = connection; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public SADataReader ExecuteReader() => new SADataReader(SqliteDatabase.Execute(connection.Database, CommandText));
    }

    public class SADataReader
    {
        readonly IDataReader reader;
        internal SADataReader(IDataReader reader) { this.reader = reader; }
        public bool Read() => reader.Read();
        public int FieldCount => reader.FieldCount;
        public string GetName(int i) => reader.GetName(i);
        public object GetValue(int i) => reader.GetValue(i);
    }
}
