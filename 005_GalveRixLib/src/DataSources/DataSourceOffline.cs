/*
 * Lookup source that uses the SQL Server client classes and follows the same steps as the other
 * database sources. Query takes the named template, replaces #Key# placeholders with quote-doubled
 * argument values, applies the system placeholders when a task is given, and turns each row into
 * an item mapping column names to strings. ReadSources has no body, so it registers nothing.
 */
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace GalveRixLib.DataSources
{
    public class DataSourceOffline : DataSource, IDataSource
    {
        public static void ReadSources(string path)
        {

        }

        #region methodes    
        public override List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null)
        {
            List<AutoCompleteItem> output = new List<AutoCompleteItem>();
            // open con sql server

            if (DataSource.querys.ContainsKey(queryName))
            {
                try
                {
                    SqlConnection sqlConnection = new SqlConnection();
                    
                    // Any failure here or later goes to the catch, which returns the rows read so
                    // far.
                    sqlConnection.Open();
                    string query = DataSource.querys[queryName];
                    string userLanguage = "";
                    foreach (var keyval in args)
                    {
                        // Quote doubling: "O'Neil" gives "O''Neil"; a null value removes the
                        // placeholder.
                        string val = EscapeSqlValue(keyval.Value);
                        query = query.Replace("#" + keyval.Key + "#", val);
                        if (keyval.Key == "UserLanguage")
                        {
                            // Fills #userlanguage# in ReplaceSystemCondition; stays "" when the
                            // argument is absent.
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
                    // Prints every query regardless of ShowQuerys.
                    System.Console.WriteLine("Start Query:" + query);
                    
                    SqlCommand sqlCommand = new SqlCommand(query, sqlConnection);
                    SqlDataReader sqlReader = sqlCommand.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        AutoCompleteItem item = new AutoCompleteItem();
                        for (int i = 0; i < sqlReader.FieldCount; i++)
                        {
                            // A database NULL becomes "".
                            item.sqlResult.Add(sqlReader.GetName(i), sqlReader.GetValue(i).ToString());

                        }
                        output.Add(item);
                    }
                    sqlConnection.Close();


                }
                catch (Exception E)
                {
                    System.Console.WriteLine(E.Message);
                    return output;
                }
            }
            return output;
        }
        #endregion
    }
}
