/*
 * Lookup source for a MySQL server whose settings come from DataSourcesMySQL.xml, with the
 * password kept Base64-encoded in ENCPassword. Query builds the connection string from the decoded
 * password. It takes the named template and replaces #Key# placeholders with MySqlHelper-escaped
 * arguments, then the system placeholders from the task. The query runs with a 10-second timeout
 * and yields one item per row, mapping column names to string values. TestMySQLCon opens and
 * closes a connection to check the settings.
 */
using GalveRixLib.Models;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    public class DataSourceMySQL : DataSource, IDataSource
    {

        // XML Settings
        public string DataBaseName { get; set; }

        public string DataBaseServer { get; set; }
        /// <summary>
        /// A string inserted into the connection string exactly as given.
        /// </summary>
        public string Port { get; set; }



        public string UserName { get; set; }

        /// <summary>
        /// Always reports "MySQL"; the setter discards assignments and XmlIgnore keeps the property
        /// out of the XML.
        /// </summary>
        [XmlIgnore]
        public string Type { get => "MySQL"; set { } }



        /// <summary>
        /// Base64 form of the password, as stored in the XML.
        /// </summary>
        public string ENCPassword { get; set; } // encoded

        /// <summary>
        /// Yields "" instead of decoding when no password is set.
        /// </summary>
        [XmlIgnore]
        private string DecPW { get { if (ENCPassword != null) { return DataSource.DecodeFrom64(ENCPassword); } return ""; } }

        /// <summary>
        /// The getter returns the encoded form and the setter encodes plain text, so after setting
        /// "x" it reads back "eA==".
        /// </summary>
        [XmlIgnore]
        public string PW { get => ENCPassword; set { ENCPassword = EncodeTo64(value); } }

        // read xml file
        public static void ReadSources(string path)
        {
            // Does nothing when the file is absent; IDs already registered are skipped.
            string test = Path.Combine(path, "DataSourcesMySQL.xml");
            if (File.Exists(test))
            {
                var ds = File.ReadAllText(test);
                List<DataSourceMySQL> sources = (List<DataSourceMySQL>)XSerializer.DeSerialize(typeof(List<DataSourceMySQL>), ds);

                foreach (var source in sources)
                {
                    if (!DataSource.Sources.ContainsKey(source.ID))
                    {
                        DataSource.Sources.Add(source.ID, source);
                    }
                }
            }


        }


        public override List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null)
        {
            List<AutoCompleteItem> output = new List<AutoCompleteItem>();
            // open con mysql
            string conString = string.Format("server={0};port={1};uid={2};pwd=\"{3}\"",
                                DataBaseServer,
                                Port,
                                UserName,
                                DecPW);
            // An unknown query name opens no connection and returns an empty list.
            if (DataSource.querys.ContainsKey(queryName))
            {
                try
                {

               

                using MySqlConnection Oraconnection = new MySqlConnection(conString);


 
                // The connection opens before substitution, so connection failures go to the catch
                // as well.
                Oraconnection.Open();
                string query = DataSource.querys[queryName];
                string userLanguage = "";
                foreach (var keyval in args)
                {
                        // Arguments are escaped by MySqlHelper rather than by quote doubling; a
                        // null value removes its placeholder.
                        string val = keyval.Value == null ? null : MySqlHelper.EscapeString(keyval.Value);
                        
                        if(keyval.Key == "UserLanguage")
                        {
                            System.Console.WriteLine(val);
                        }
                        
                        // Exact, case-sensitive match on "#Key#", unlike the system placeholders,
                        // which ignore case.
                        query = query.Replace("#" + keyval.Key + "#", val);
                        if (keyval.Key == "UserLanguage")
                        {
                            // The escaped value later fills #userlanguage#; without a
                            // "UserLanguage" argument that placeholder becomes "".
                            userLanguage = val;
                        }
                    }
                    // Without a task, #tasktype#, #wftype# and #taskcaption# remain in the query
                    // text.
                    if (task != null)
                    {
                        // Task fields are escaped here because ReplaceSystemCondition inserts
                        // values exactly as given.
                        query = ReplaceSystemCondition(query, new SystemConditions(
                            EscapeMySqlValue(task.JobType),
                            EscapeMySqlValue(task.WorkFlowType),
                            EscapeMySqlValue(task.Caption),
                            userLanguage));
                    }
                    
                    if (DataSource.ShowQuerys)
                    {
                        System.Console.WriteLine("open ---------------------");
                        System.Console.WriteLine(string.Format("server={0};port={1};uid={2};pwd=\"{3}\"",
                                                 DataBaseServer,
                                                 Port, 
                                                 UserName,
                                                 "***"));
                        System.Console.WriteLine("query template -----------");
                        System.Console.WriteLine(query);
                        System.Console.WriteLine("query template -----------");
                    }
                    using MySqlCommand sqlCommand = new MySqlCommand(query, Oraconnection);
                    // Seconds; a longer query throws and ends in the catch.
                    sqlCommand.CommandTimeout = 10;
                    using MySqlDataReader sqlReader = sqlCommand.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        AutoCompleteItem item = new AutoCompleteItem();
                        for (int i = 0; i < sqlReader.FieldCount; i++)
                        {
                            // GetValue(i).ToString() turns a database NULL into "".
                            item.sqlResult.Add(sqlReader.GetName(i), sqlReader.GetValue(i).ToString());

                        }
                        output.Add(item);
                    }
                    Oraconnection.Close();
                }
                catch (Exception E)
                {
                    System.Console.WriteLine(E.Message);
                    // Returns the rows read before the error.
                    return output;
                }
            }
            System.Console.WriteLine(" -- " + output.Count.ToString() + " Results --- ");
            System.Console.WriteLine();
            return output;
        }

        /// <summary>
        /// Same null handling as EscapeSqlValue, but with MySQL escaping.
        /// </summary>
        private static string EscapeMySqlValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Uses the same connection string as Query; returns (true, "") on success, or false with
        /// the exception message.
        /// </summary>
        public static Tuple<bool, string> TestMySQLCon(DataSourceMySQL DataSource)
        {
            string conString = string.Format("server={0};port={1};uid={2};pwd=\"{3}\"",
                                                 DataSource.DataBaseServer,
                                                  DataSource.Port,
                                                 DataSource.UserName,
                                                 DataSource.DecPW);
            MySqlConnection connection = new MySqlConnection(conString);
            try
            {
                connection.Open();
                connection.Close();
                return Tuple.Create<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                return Tuple.Create<bool, string>(false, ex.Message);
            }
        }
        public override string ToString()
        {
            if (ID != "" && ID != null)
            {
                return ID;
            }
            else
            {
                return "MySQL-Datenquelle";
            }
        }
    }
}
