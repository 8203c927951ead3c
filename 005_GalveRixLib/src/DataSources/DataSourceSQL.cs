/*
 * Turns named query templates into lists of AutoCompleteItem rows, each row a set of name/value
 * strings. DataSourceSQL fills the template's #key# placeholders, mostly as SQL parameters, and
 * reads every result column from SQL Server. DataSourceTA fills the same kind of template with
 * URL-escaped text, downloads JSON from the first line, and builds each row from the mapping lines
 * that follow. Both read their settings from an XML list into the shared Sources map by ID and
 * take templates from the shared querys map. A small stack-backed TransactionQueue hands out items
 * one at a time.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Channels;
using GalveRixLib;
using GalveRixLib.Models;
using System.Xml.Serialization;
using System.Text;

namespace GalveRixLib.DataSources
{
    public class DataSourceSQL : DataSource, IDataSource
    {
        /// <summary>
        /// Loads DataSourcesSQL.xml from the given folder; a missing file adds nothing, and an ID
        /// already in Sources keeps its existing entry, so the first source loaded under an ID
        /// wins.
        /// </summary>
        public static void ReadSources(String path)
        {
            string filepath = Path.Combine(path, "DataSourcesSQL.xml");
            if (File.Exists(filepath))
            {
                List<DataSourceSQL> srcs = (List<DataSourceSQL>)XSerializer.DeSerialize(typeof(List<DataSourceSQL>), File.ReadAllText(filepath));
                foreach (DataSourceSQL src in srcs)
                {
                    if (!Sources.ContainsKey(src.ID)) Sources.Add(src.ID, src);
                }
            }
        }
        public string DataBaseName { get; set; }
        public string DataBaseServer { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Holds the encoded form that is stored in the XML; DecPW decodes it only when a
        /// connection is built.
        /// </summary>
        public string ENCPassword { get; set; }

        [XmlIgnore]
        public string Type { get { return "SQL"; } set { } }
        [XmlIgnore]
        private string DecPW { get { return DecodeFrom64(ENCPassword); } }
        [XmlIgnore]
        public string PW { get { return ENCPassword; } set { ENCPassword = EncodeTo64(value); } }

        /// <summary>
        /// Returns an empty list when queryName has no template; otherwise it returns one item per
        /// result row, keyed by column name.
        /// </summary>
        public override List<AutoCompleteItem> Query(String queryName, String connection, Dictionary<string, string> args, Job task = null)
        {
            List<AutoCompleteItem> Result = new List<AutoCompleteItem>();
            // The password is placed inside double quotes within the connection string.
            string connectionString = $"Server={this.DataBaseServer};Database={this.DataBaseName};User ID={this.UserName};Password=\"{this.DecPW}\"";
            if (querys.ContainsKey(queryName))
            {
                try
                {
                    using SqlConnection SQLConnection = new SqlConnection(connectionString);
                    SQLConnection.Open();
                    string query = querys[queryName]; string language = "";
                    List<SqlParameter> parameters = new List<SqlParameter>();
                    foreach (KeyValuePair<string, string> arg in args)
                    {
                        string value = arg.Value?.Replace("'", "''");
                        if(arg.Key == "UserLanguage")
                        {
                            Console.WriteLine(value);
                        }
                        // Each call numbers new parameters from parameters.Count, so two args
                        // yield @arg0 and then @arg1 and never collide.
                        query = BindPlaceholder(query, $"#{arg.Key}#", arg.Value, parameters);
                        if (arg.Key == "UserLanguage") { language = arg.Value; }
                    }
                    // System conditions are applied after the args, so they see the text in which
                    // placeholders outside quotes already read @argN.
                    if(task != null) query = ReplaceSystemCondition(query, new Models.SystemConditions(task, language));
                    // The logged query shows @argN names rather than the bound values, and the
                    // password is masked.
                    if (ShowQuerys) { 
                        System.Console.WriteLine("open ---------------------");
                        System.Console.WriteLine($"Server={this.DataBaseServer};Database={this.DataBaseName};User ID={this.UserName};Password=***");
                        System.Console.WriteLine("query template -----------");
                        System.Console.WriteLine(query);
                        System.Console.WriteLine("query template -----------");
                    }
                    using SqlCommand sqlCommand = new SqlCommand(query, SQLConnection);
                    sqlCommand.Parameters.AddRange(parameters.ToArray());
                    // CommandTimeout is in seconds, so a query that runs longer than 10 seconds
                    // fails and ends in the catch below.
                    sqlCommand.CommandTimeout= 10;
                    using SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        AutoCompleteItem autoCompleteItem = new AutoCompleteItem();
                        for (int i = 0; i < sqlDataReader.FieldCount; i++)
                        {
                            // DBNull.ToString() gives an empty string, so SQL NULL columns arrive
                            // as "".
                            autoCompleteItem.sqlResult.Add(sqlDataReader.GetName(i), sqlDataReader.GetValue(i).ToString());
                        }
                        Result.Add(autoCompleteItem);
                    }
                    SQLConnection.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    // Any failure, including connect or timeout, yields the rows collected so far
                    // rather than an exception; the connection is closed on leaving the try.
                    return Result;
                }
            }

            Console.WriteLine(" -- " + Result.Count + " Results --- ");
            Console.WriteLine();
            return Result;
        }

        private static string BindPlaceholder(string query, string placeholder, string value, List<SqlParameter> parameters)
        {
            StringBuilder sb = new StringBuilder();
            bool inLiteral = false;
            int i = 0;
            while (i < query.Length)
            {
                // Ordinal comparison, so placeholders match case-sensitively.
                if (string.CompareOrdinal(query, i, placeholder, 0, placeholder.Length) == 0)
                {
                    if (inLiteral)
                    {
                        sb.Append(value?.Replace("'", "''"));
                    }
                    else
                    {
                        string name = "@arg" + parameters.Count;
                        parameters.Add(new SqlParameter(name, (object)value ?? DBNull.Value));
                        sb.Append(name);
                    }
                    // Inserted text is skipped rather than rescanned, so quotes inside a value
                    // never flip inLiteral; an escaped '' in the template flips it twice and
                    // leaves it unchanged.
                    i += placeholder.Length;
                    continue;
                }
                if (query[i] == '\'') inLiteral = !inLiteral;
                sb.Append(query[i]);
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the server, user and decoded password are set, so this checks the login without
        /// naming DataBaseName. It returns (true, "") if open and close succeed, otherwise (false,
        /// message).
        /// </summary>
        public static Tuple<bool, string> TestSQLCon(DataSourceSQL DataSource)
        {
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder
            {
                DataSource = DataSource.DataBaseServer,
                UserID = DataSource.UserName,
                Password = DataSource.DecPW
            };

            SqlConnection SQLConnection = new SqlConnection(scsb.ConnectionString);
            try
            {
                SQLConnection.Open();
                SQLConnection.Close();
                return Tuple.Create(true, "");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return Tuple.Create(false, ex.Message);
            }
        }
        /// <summary>
        /// Falls back to a fixed label when ID is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (ID != "" && ID != null)
            {
                return ID;
            }
            return "SQL-Datenquelle";
        }
    }

    /// <summary>
    /// Resolves templates by calling an HTTP endpoint and mapping the fields of its JSON response
    /// into items.
    /// </summary>
    public class DataSourceTA : DataSource, IDataSource
    {
        public String DataBaseServer { get; set; }
        public String Port { get; set; }
        public String Branch { get; set; }
        public String User { get; set; }

        public override string ToString()
        {
            if (ID != "" && ID != null)
            {
                return ID;
            }
            return "TA-Datenquelle";
        }

        /// <summary>
        /// Works like the SQL loader but reads DataSourcesTA.xml; duplicate IDs keep the entry
        /// already loaded.
        /// </summary>
        public static void ReadSources(String path)
        {
            string filepath = Path.Combine(path, "DataSourcesTA.xml");
            if (File.Exists(filepath))
            {
                List<DataSourceTA> srcs = (List<DataSourceTA>)XSerializer.DeSerialize(typeof(List<DataSourceTA>), File.ReadAllText(filepath));
                foreach (DataSourceTA src in srcs)
                {
                    if (!Sources.ContainsKey(src.ID)) Sources.Add(src.ID, src);
                }
            }
        }

        public override List<AutoCompleteItem> Query(String queryName, String connection, Dictionary<string, string> args, Job task = null)
        {
            Console.Write("Building query");
            List<AutoCompleteItem> Result = new List<AutoCompleteItem>();

            if (querys.ContainsKey(queryName))
            {
                Console.Write("OK");
                Console.WriteLine();
                string query = querys[queryName]; string language = "";
                // These entries go into the caller's dictionary and stay there. Add throws if the
                // keys are already present, and since this runs outside the try, that exception
                // reaches the caller.
                args.Add("DS.SERVER", DataBaseServer);
                args.Add("DS.PORT", Port);
                args.Add("DS.BRANCH", Branch);
                args.Add("DS.USER", User);
                foreach (KeyValuePair<string, string> arg in args)
                {
                    // The caller's values are escaped for the URL; the source's own settings are not.
                    string value = arg.Key.StartsWith("DS.") ? arg.Value : Uri.EscapeDataString(arg.Value ?? "");
                    query = query.Replace($"#{arg.Key}#", value);
                    if (arg.Key == "UserLanguage") { language = arg.Value; }
                }
                if (task != null) query = ReplaceSystemCondition(query, new Models.SystemConditions(task, language));
                if (ShowQuerys)
                {
                    System.Console.WriteLine("query template -----------");
                    System.Console.WriteLine(query);
                    System.Console.WriteLine("query template -----------");
                }

                try
                {
                    // The first line of the filled template is the URL; every later line maps
                    // response fields to a result name.
                    string url = query.Split(Environment.NewLine.ToCharArray())[0];
                    // Removes the URL text from the template, leaving only the mapping lines.
                    string args_query = query.Replace(url, "").Trim();

                    WebClient wc = new WebClient
                    {
                        Encoding = Encoding.UTF8
                    };

                    string jsonresult = wc.DownloadString(url);
                    // A single JSON object is wrapped in an array so that it is handled like a
                    // list of one.
                    if (jsonresult.StartsWith("{"))
                    {
                        jsonresult = "[" + jsonresult + "]";
                    }

                    Dictionary<string, string> td_response_args = new Dictionary<string, string>();

                    // Each line has the form "fields=name"; a line without '=' or a repeated left
                    // side throws, which the catch logs.
                    foreach (string row in args_query.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = row.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        td_response_args.Add(parts[0].Trim(), parts[1].Trim());
                    }
                    // A response that is neither an object nor an array yields no items.
                    if (jsonresult.StartsWith("["))
                    {
                        dynamic streets = JsonConvert.DeserializeObject(jsonresult);

                        foreach (dynamic response in streets)
                        {
                            AutoCompleteItem ndb_result = new AutoCompleteItem();
                            foreach (KeyValuePair<string, string> response_arg in td_response_args)
                            {
                                string ACIP_result_name = response_arg.Value;
                                string accumulated_resultstring = "";
                                // Positions 0, 2, 4… on the left side are JSON field names and odd
                                // positions are literal text. Example: "street+ +number" with
                                // street "Main" and number "5" gives "Main 5".
                                string[] td_options = response_arg.Key.Split("+".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                for (int i = 0; i < td_options.Length; i++)
                                {
                                    if (i % 2 == 1)
                                    {

                                        accumulated_resultstring += td_options[i];
                                    }
                                    else
                                    {
                                        accumulated_resultstring += response[td_options[i]].ToString();
                                    }
                                }

                                ndb_result.sqlResult.Add(ACIP_result_name, accumulated_resultstring);
                            }
                            Result.Add(ndb_result);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }

            else
            {
                Console.WriteLine("query not found");
            }
            return Result;
        }
    }

    /// <summary>
    /// Plain holder for a user ID, a query text and a success flag.
    /// </summary>
    public class TransactionQueueItem
    {
        public Guid UserID;
        public string query;
        public bool successful;
    }

    public static class TransactionQueue
    {
        static Stack<TransactionQueueItem> queue = new Stack<TransactionQueueItem>();
        /// <summary>
        /// Returns null when empty; otherwise it removes and returns the most recently pushed item,
        /// in last-in, first-out order.
        /// </summary>
        public static TransactionQueueItem GetNext()
        {
            if (queue.Count == 0) return null;
            return queue.Pop();
        }

        public static void Add() { }
    }


    static class SqlManager
    {
        private static void NonQuery(String s)
        {
        }
    }
}
