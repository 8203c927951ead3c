// Stand-in helper shared by the Oracle and SQL Anywhere client stand-ins: no server of either
// kind can be had here, so a "server" is a SQLite file. The connection's server setting names
// the file; a table stub_users(name, password) in it, when present, holds the accounts that may
// log on, so a wrong user or password is refused as a real server would.
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace StandIn
{
    internal static class SqliteDatabase
    {
        public static SqliteConnection Open(string file, string user, string password)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new Exception("Database server not found: " + file);
            var con = new SqliteConnection("Data Source=" + file + ";Version=3");
            con.Open();
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='stub_users'";
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    cmd.CommandText = "SELECT count(*) FROM stub_users WHERE name=@n AND password=@p";
                    cmd.Parameters.AddWithValue("@n", user ?? "");
                    cmd.Parameters.AddWithValue("@p", password ?? "");
                    if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                    {
                        con.Close();
                        throw new Exception("Invalid user name or password for " + user);
                    }
                }
            }
            return con;
        }

        public static IDataReader Execute(SqliteConnection con, string sql)
        {
            if (con == null || con.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection is not open");
            var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// A connection-string value, or "" when it is not set.
        /// </summary>
        public static string Value(this DbConnectionStringBuilder builder, string key)
        {
            return builder.TryGetValue(key, out object v) ? v.ToString() : "";
        }
    }

    /// <summary>
    /// The reader members the data sources call, over the SQLite reader.
    /// </summary>
    public class DataReader
    {
        readonly IDataReader reader;
        internal DataReader(IDataReader reader) { this.reader = reader; }
        public bool Read() => reader.Read();
        public int FieldCount => reader.FieldCount;
        public string GetName(int i) => reader.GetName(i);
        public object GetValue(int i) => reader.GetValue(i);
    }
}
