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
        public string UserID { get => this.Value("UID"); set => this["UID"] = value; }
        public string Password { get => this.Value("PWD"); set => this["PWD"] = value; }
        public string DatabaseName { get => this.Value("DBN"); set => this["DBN"] = value; }
        public string ServerName { get => this.Value("ServerName"); set => this["ServerName"] = value; }
        public string Host { get => this.Value("Host"); set => this["Host"] = value; }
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

    public class SADataReader : DataReader
    {
        internal SADataReader(IDataReader reader) : base(reader) { }
    }
}
