/*
 * Lookup source for SQL Anywhere whose settings come from DataSourcesSAW.xml, with the password
 * Base64-encoded in ENCPassword. Query first builds the final query text, with #Key# placeholders
 * replaced by quote-doubled arguments and the task's system placeholders applied. Only then does
 * it build the UID/PWD/DBN/ServerName/Host connection string, connect and read each row into an
 * item mapping column names to strings. Unlike the other sources, it reports a failure in its
 * result: the list gains an item whose only key is "__ERROR". TestSQLAnywhereCon checks the same
 * settings with SAConnectionStringBuilder.
 */
using GalveRixLib.Models;
using Sap.Data.SQLAnywhere;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    public class DataSourceSAW : DataSource, IDataSource
    {

        #region XML Settings

        /// <summary>
        /// Sent as DBN in the connection string.
        /// </summary>
        public string DataBaseName { get; set; }

        /// <summary>
        /// Sent as ServerName.
        /// </summary>
        public string DataBaseServer { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Base64 form of the password, as stored in the XML.
        /// </summary>
        public string ENCPassword { get; set; } // encoded

        /// <summary>
        /// Always reports "SQLAnywhere"; the setter discards assignments and XmlIgnore keeps the
        /// property out of the XML.
        /// </summary>
        [XmlIgnore] // workaround
        public string Type { get => "SQLAnywhere"; set { } }

        /// <summary>
        /// Sent as Host, next to ServerName.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Decodes on every access, with no null check.
        /// </summary>
        [XmlIgnore]
        private string DecPW { get => DataSource.DecodeFrom64(ENCPassword); }

        /// <summary>
        /// The getter returns the encoded form and the setter encodes plain text.
        /// </summary>
        [XmlIgnore]
        public string PW { get => ENCPassword; set { ENCPassword = EncodeTo64(value); } }


        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when the file is absent; IDs already registered are skipped.
        /// </summary>
        public static void ReadSources(string path)
        {
            string test = Path.Combine(path, "DataSourcesSAW.xml");
            if (File.Exists(test))
            {
                List<DataSourceSAW> sources = (List<DataSourceSAW>)XSerializer.DeSerialize(typeof(List<DataSourceSAW>), File.ReadAllText(test));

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
                try
                {
                // There is no ContainsKey check, so an unknown name throws KeyNotFoundException
                // and produces the "__ERROR" item.
                string query = DataSource.querys[queryName];
                string userLanguage = "";
                foreach (var keyval in args)
                    {
                        // "O'Neil" becomes "O''Neil"; a null value removes the placeholder.
                        string val = EscapeSqlValue(keyval.Value);
                        query = query.Replace("#" + keyval.Key + "#", val);
                        if (keyval.Key == "UserLanguage")
                        {
                            // Fills #userlanguage# later; stays "" without a "UserLanguage"
                            // argument.
                            userLanguage = val;
                        }
                    }
                    // Without a task, the job-related placeholders stay in the text.
                    if (task != null)
                    {
                        query = ReplaceSystemCondition(query, new SystemConditions(
                            EscapeSqlValue(task.JobType),
                            EscapeSqlValue(task.WorkFlowType),
                            EscapeSqlValue(task.Caption),
                            userLanguage));
                    }
                    // Built after substitution, so errors in the template happen before any
                    // connection attempt; the password is wrapped in double quotes.
                    string ConString = string.Format("UID={0};PWD=\"{1}\";DBN={2};ServerName={3};Host={4}",
                                            UserName,
                                            DecPW,
                                            DataBaseName,
                                            DataBaseServer,
                                            Host);
                    // Masked copy of the connection string, followed by the final query.
                    if (DataSource.ShowQuerys)
                    {
                        System.Console.WriteLine("open ---------------------");
                        System.Console.WriteLine(string.Format("UID={0};PWD=\"{1}\";DBN={2};ServerName={3};Host={4}",
                                                UserName,
                                                "***",
                                                DataBaseName,
                                                DataBaseServer,
                                                Host));
                        System.Console.WriteLine("query template -----------");
                        System.Console.WriteLine(query);
                        System.Console.WriteLine("query template -----------");
                    }

                var con = new SAConnection(ConString);
                    con.Open();
                    SACommand cmd = con.CreateCommand();
                    cmd.CommandText = query;
                    cmd.CommandType = CommandType.Text;
                    SADataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        AutoCompleteItem item = new AutoCompleteItem();

                        // Each item gets a new dictionary, replacing whatever AutoCompleteItem set
                        // up.
                        item.sqlResult = new Dictionary<string, string>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // A database NULL becomes "".
                            item.sqlResult.Add(reader.GetName(i).ToString(), reader.GetValue(i).ToString());

                        }
                        output.Add(item);
                    }
                    con.Close();
                }
                catch (Exception ex)
                {
                    // The list keeps any rows read before the failure and ends with one item whose
                    // only key is "__ERROR", holding the full exception text; callers can check
                    // for that key.
                    AutoCompleteItem item = new AutoCompleteItem();
                    item.sqlResult = new Dictionary<string, string>();
                    item.sqlResult.Add("__ERROR", ex.ToString());
                    output.Add(item);

                    
                }
            // The count includes the "__ERROR" item when there was one.
            System.Console.WriteLine(" -- " + output.Count.ToString() + " Results --- ");
            System.Console.WriteLine();
            return output;
        }

        /// <summary>
        /// Unlike Query, it fills a connection string builder, including Host; returns (true, "")
        /// on success, or false with the exception message.
        /// </summary>
        public static Tuple<bool, string> TestSQLAnywhereCon(DataSourceSAW DataSource)
        {
            var myConSB = new SAConnectionStringBuilder();
            myConSB.UserID = DataSource.UserName;
            myConSB.Password = DataSource.DecPW;
            myConSB.DatabaseName = DataSource.DataBaseName;
            myConSB.ServerName = DataSource.DataBaseServer;
            myConSB.Host = DataSource.Host;
            SAConnection connection = new SAConnection(myConSB.ConnectionString);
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
                return "SqlAnywhere-Datenquelle";
            }
        }


        #endregion
    }
}
