using GalveRixLib.DataSources;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The Oracle and SQL Anywhere sources, through their stand-in clients on a SQLite file, the
    /// MySQL source on the MariaDB and the SQL Server source on the stand-in that stubs/start.sh starts.
    /// </summary>
    public class DataSourceStandInTests
    {
        static string Server()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (var con = new SqliteConnection("Data Source=" + file + ";Version=3"))
            {
                con.Open();
                var cmd = con.CreateCommand();
                cmd.CommandText = "CREATE TABLE stub_users(name TEXT, password TEXT); INSERT INTO stub_users VALUES('wf','geheim');" +
                    "CREATE TABLE kunden(nr INTEGER, name TEXT); INSERT INTO kunden VALUES(1,'Meyer'); INSERT INTO kunden VALUES(2,'Mertens'); INSERT INTO kunden VALUES(3,'Schulz');";
                cmd.ExecuteNonQuery();
            }
            DataSource.querys["kunden.query"] = "SELECT nr, name FROM kunden WHERE name LIKE '#filter#%' ORDER BY nr";
            return file;
        }

        [Fact]
        public void OracleSourceAnswersTheQueryWithItsArguments()
        {
            var source = new DataSourceOracle() { ID = "orcl", DataBaseServer = Server(), UserName = "wf", PW = "geheim" };
            var rows = source.Query("kunden.query", "", new Dictionary<string, string> { { "filter", "Me" } });
            Assert.Equal(2, rows.Count);
            Assert.Equal("Mertens", rows[1].sqlResult["name"]);
            Assert.Empty(source.Query("unknown.query", "", new Dictionary<string, string>()));
        }

        [Fact]
        public void SqlAnywhereSourceAnswersTheQueryAndRefusesAWrongPassword()
        {
            var source = new DataSourceSAW() { ID = "saw", DataBaseServer = Server(), UserName = "wf", PW = "geheim" };
            var rows = source.Query("kunden.query", "", new Dictionary<string, string> { { "filter", "Sch" } });
            Assert.Equal("3", Assert.Single(rows).sqlResult["nr"]);

            source.PW = "falsch";
            Assert.False(DataSourceSAW.TestSQLAnywhereCon(source).Item1);
            Assert.Contains("__ERROR", source.Query("kunden.query", "", new Dictionary<string, string> { { "filter", "Sch" } })[0].sqlResult.Keys);
        }

        [Fact]
        public void OracleConnectionTestReportsAMissingServer()
        {
            var source = new DataSourceOracle() { ID = "orcl", DataBaseServer = "/nonexistent/orcl.db", UserName = "wf", PW = "geheim" };
            var result = DataSourceOracle.TestOracleCon(source);
            Assert.False(result.Item1);
            Assert.Contains("not found", result.Item2);
        }
    

        [Fact]
        public void MySqlSourceAnswersFromMariaDbAndEscapesItsArguments()
        {
            DataSource.querys["mkunden.query"] = "SELECT nr, name FROM workflow.kunden WHERE name LIKE '#filter#%' ORDER BY nr";
            var source = new DataSourceMySQL() { ID = "mysql", DataBaseServer = "127.0.0.1", Port = "3306", UserName = "wf", PW = "wf-2026" };
            var rows = source.Query("mkunden.query", "", new Dictionary<string, string> { { "filter", "Me" } });
            Assert.Equal(new[] { "Meyer", "Mertens" }, rows.ConvertAll(r => r.sqlResult["name"]));
            Assert.Empty(source.Query("mkunden.query", "", new Dictionary<string, string> { { "filter", "x' OR 'a'='a" } }));
            Assert.True(DataSourceMySQL.TestMySQLCon(source).Item1);
            Assert.False(DataSourceMySQL.TestMySQLCon(new DataSourceMySQL() { DataBaseServer = "127.0.0.1", Port = "3306", UserName = "wf", PW = "falsch" }).Item1);
        }

        [Fact]
        public void SqlServerSourceAnswersWithItsArgumentsAsParametersAndTestReportsAWrongPassword()
        {
            // The source's database is the one the query runs in.
            DataSource.querys["skunden.query"] = "SELECT nr, name FROM kunden WHERE name LIKE #filter# ORDER BY nr";
            var source = new DataSourceSQL() { ID = "sql", DataBaseServer = "localhost", DataBaseName = "Beispiel", UserName = "SA", PW = "WorkFlow-2026" };
            var rows = source.Query("skunden.query", "", new Dictionary<string, string> { { "filter", "M%" } });
            Assert.Equal(new[] { "Meyer", "Mertens" }, rows.ConvertAll(r => r.sqlResult["name"]));
            Assert.True(DataSourceSQL.TestSQLCon(source).Item1);
            source.PW = "falsch";
            Assert.Contains("Login failed", DataSourceSQL.TestSQLCon(source).Item2);
            Assert.Empty(source.Query("skunden.query", "", new Dictionary<string, string> { { "filter", "M%" } }));
        }

        [Fact]
        public void TaSourceFillsItsUrlAndMapsTheJsonFieldsToResultNames()
        {
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            string server = "127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port, asked = null;
            port.Stop();
            var endpoint = new System.Net.HttpListener();
            endpoint.Prefixes.Add("http://" + server + "/");
            endpoint.Start();
            endpoint.BeginGetContext(ar =>
            {
                var call = endpoint.EndGetContext(ar);
                asked = call.Request.Url.PathAndQuery;
                byte[] json = System.Text.Encoding.UTF8.GetBytes("[{\"name\":\"Hafenstraße\",\"nr\":7},{\"name\":\"Markt\",\"nr\":1}]");
                call.Response.OutputStream.Write(json, 0, json.Length);
                call.Response.Close();
            }, null);
            DataSource.querys["strassen.query"] = "http://#DS.SERVER#:#DS.PORT#/strassen?filiale=#DS.BRANCH#&q=#filter#\nname+ +nr = Strasse";
            var source = new DataSourceTA() { ID = "ta", DataBaseServer = server.Split(':')[0], Port = server.Split(':')[1], Branch = "Nord", User = "wf" };
            var rows = source.Query("strassen.query", "", new Dictionary<string, string> { { "filter", "Ha&B" } });
            endpoint.Close();
            Assert.Equal("/strassen?filiale=Nord&q=Ha%26B", asked);
            Assert.Equal(new[] { "Hafenstraße 7", "Markt 1" }, rows.ConvertAll(r => r.sqlResult["Strasse"]));
        }
    }
}
