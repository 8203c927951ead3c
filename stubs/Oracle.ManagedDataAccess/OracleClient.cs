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
        public string UserID { get => this.Value("User ID"); set => this["User ID"] = value; }
        public string Password { get => this.Value("Password"); set => this["Password"] = value; }
        public string DataSource { get => this.Value("Data Source"); set => this["Data Source"] = value; }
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

    public class OracleDataReader : DataReader
    {
        internal OracleDataReader(IDataReader reader) : base(reader) { }
    }
}
