// Stand-in for the Oracle managed client (Oracle.ManagedDataAccess.Client), which has no net48
// package here: only the members DataSourceOracle calls. "Data Source" names a SQLite file that
// plays the Oracle server (see ../SqliteDatabase.cs).
using Mono.Data.Sqlite;
using StandIn;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        string Get(string key) => TryGetValue(key, out object v) ? v.ToString() : "";
        public string UserID { get => Get("User ID"); set => this["User ID"] = value; }
        public string Password { get => Get("Password"); set => this["Password"] = value; }
        public string DataSource { get => Get("Data Source"); set => this["Data Source"] = value; }
    }

    public class OracleConnection
    {
        internal SqliteConnection Database;
        public string ConnectionString { get; set; }
        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        public void Open()
        {
            var cs = new OracleConnectionStringBuilder { ConnectionString = ConnectionString };
            Database = SqliteDatabase.Open(cs.DataSource, cs.UserID, cs.Password);
        }

        public void Close() => Database?.Close();
    }

    public class OracleCommand
    {
        public OracleConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public OracleDataReader ExecuteReader() => new OracleDataReader(SqliteDatabase.Execute(Connection?.Database, CommandText));
    }

    public class OracleDataReader
    {
        readonly IDataReader reader;
        internal OracleDataReader(IDataReader reader) { this.reader = reader; }
        public bool Read() => reader.Read();
        public int FieldCount => reader.FieldCount;
        public string GetName(int i) => reader.GetName(i);
        public object GetValue(int i) => reader.GetValue(i);
    }
}
