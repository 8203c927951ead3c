using GalveRixLib.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    /// <summary>
    /// Lookup source for an Oracle database whose settings come from DataSourcesOracle.xml, with
    /// the password Base64-encoded in ENCPassword. Query builds a Data Source/User ID/Password
    /// connection string and always logs a masked copy of it. It takes the named template, replaces
    /// #Key# placeholders with quote-doubled arguments, then the task's system placeholders. It
    /// reads each row into an item mapping column names to strings. Errors are printed with their
    /// stack trace, and the rows read so far are returned. TestOracleCon opens and closes a
    /// connection built with OracleConnectionStringBuilder.
    /// </summary>
    public class DataSourceOracle : DataSource, IDataSource
    {
        #region XMLValues

        /// <summary>
        /// Used as the Data Source value of the connection string.
        /// </summary>
        public string DataBaseServer { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Base64 form of the password, as stored in the XML.
        /// </summary>
        public string ENCPassword { get; set; } // encoded

        /// <summary>
        /// Always reports "Oracle"; the setter discards assignments and XmlIgnore keeps the
        /// property out of the XML.
        /// </summary>
        [XmlIgnore] // workaround
        public string Type { get => "Oracle"; set { } }

        /// <summary>
        /// Decodes on every access; unlike the MySQL source, there is no null check before
        /// decoding.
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
        public override List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task=null)
        {
            List<AutoCompleteItem> output = new List<AutoCompleteItem>();

            // The password is wrapped in double quotes inside the connection string.
            string conString = string.Format("Data Source={0};User ID={1};Password=\"{2}\";",
                                  DataBaseServer,
                                  UserName,
                                  DecPW);
            // Logged on every call, with the password replaced by "***".
            System.Console.WriteLine("ORC Connection string: " + string.Format("Data Source={0};User ID={1};Password=\"{2}\";",
                                  DataBaseServer,
                                  UserName,
                                  "***"));
            // open con oracle sql
            if (DataSource.querys.ContainsKey(queryName))
            {
                try
                {
                    OracleConnection Oraconnection = new OracleConnection();
                    Oraconnection.ConnectionString = conString;
                    // Opens before the template lookup result is used; a failed open ends in the
                    // catch.
                    Oraconnection.Open();
                    System.Console.Write("OK");
                    System.Console.WriteLine();

                    var query = DataSource.querys[queryName];
                    string userLanguage = "";
                    foreach (var keyval in args)
                    {
                        // Doubling single quotes matches the SQL rule for quotes inside a '...'
                        // string literal; a null value removes the placeholder.
                        string val = EscapeSqlValue(keyval.Value);
                        query = query.Replace("#" + keyval.Key + "#", val);
                        if(keyval.Key == "UserLanguage")
                        {
                            // Fills #userlanguage# later; stays "" without a "UserLanguage"
                            // argument.
                            userLanguage = val;
                        }
                    }
                    // Task fields get the same quote doubling before they are inserted.
                    if (task != null)
                    {
                        query = ReplaceSystemCondition(query, new Models.SystemConditions(
                            EscapeSqlValue(task.JobType),
                            EscapeSqlValue(task.WorkFlowType),
                            EscapeSqlValue(task.Caption),
                            userLanguage));
                    }
                    if (DataSource.ShowQuerys)
                    {
                        System.Console.WriteLine("open ---------------------");
                        // This masked copy leaves out the quotes around the password that the real
                        // string has.
                        System.Console.WriteLine(string.Format("Data Source={0};User ID={1};Password={2};",
                        DataBaseServer,
                        UserName,
                        "***" ));
                        System.Console.WriteLine("query template -----------");
                        System.Console.WriteLine(query);
                        System.Console.WriteLine("query template -----------");
                    }

                    OracleCommand sqlCommand = new OracleCommand();
                    
                    sqlCommand.Connection = Oraconnection;
                    sqlCommand.CommandText = query;
                    sqlCommand.CommandType = System.Data.CommandType.Text;

                    OracleDataReader sqlReader = sqlCommand.ExecuteReader();

                    while (sqlReader.Read())
                    {
                        AutoCompleteItem item = new AutoCompleteItem();
                        for (int i = 0; i < sqlReader.FieldCount; i++)
                        {
                            // A database NULL becomes "" through ToString.
                            item.sqlResult.Add(sqlReader.GetName(i), sqlReader.GetValue(i).ToString());

                        }
                        output.Add(item);

                    }
                    Oraconnection.Close();


                }
                catch (Exception E)
                {
                    // Unlike the MySQL source, the catch falls through, so the count is still
                    // printed and the rows read so far are returned.
                    System.Console.WriteLine(E.Message);
                    System.Console.WriteLine(E.StackTrace);
                }
            }
            else
            {
                // An unknown query name returns an empty list without connecting.
                System.Console.WriteLine("No query found");
            }
            System.Console.WriteLine(" -- " + output.Count.ToString() + " Results --- ");
            System.Console.WriteLine();
            return output;
        }


        /// <summary>
        /// Does nothing when the file is absent; IDs already registered are skipped.
        /// </summary>
        public static void ReadSources(string path)
        {
            string test = Path.Combine(path, "DataSourcesOracle.xml");
            if (File.Exists(test))
            {
                List<DataSourceOracle> sources = (List<DataSourceOracle>)XSerializer.DeSerialize(typeof(List<DataSourceOracle>), File.ReadAllText(test));

                foreach (var source in sources)
                {
                    if (!DataSource.Sources.ContainsKey(source.ID))
                    {
                        DataSource.Sources.Add(source.ID, source);
                    }
                }
            }


        }



        /// <summary>
        /// The builder assembles and quotes the values itself; returns (true, "") on success, or
        /// false with the exception message.
        /// </summary>
        public static Tuple<bool, string> TestOracleCon(DataSourceOracle DataSource)
        {

            OracleConnectionStringBuilder myConSB = new OracleConnectionStringBuilder();
            myConSB.UserID = DataSource.UserName;
            myConSB.Password = DataSource.DecPW;
            myConSB.DataSource = DataSource.DataBaseServer;
            OracleConnection connection = new OracleConnection(myConSB.ConnectionString);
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
                return "Oracle-Datenquelle";
            }
        }

        #endregion
    }
}
