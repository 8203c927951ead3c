/*
 * Shared base and static state for named lookup sources that answer a named query with a list of
 * AutoCompleteItem rows. Each subclass's ReadSources adds its configured instances to Sources by
 * ID, and query templates are kept in querys by name. A Query call takes a template, replaces
 * #Key# placeholders with call arguments, then calls ReplaceSystemCondition for the job-related
 * placeholders. ShowQuerys turns on console logging in several subclasses, and the Base64 helpers
 * convert passwords to and from their stored form.
 */
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    public abstract class DataSource : IDataSource
    {
        public abstract List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null);

        /// <summary>
        /// When true, the MySQL, Oracle and SQL Anywhere sources print their connection settings
        /// with the password masked, plus the final query text.
        /// </summary>
        public static bool ShowQuerys = false;

        /// <summary>
        /// Keyed by ID; each ReadSources skips IDs already present, so the first source loaded
        /// under an ID wins.
        /// </summary>
        public static Dictionary<string, DataSource> Sources = new Dictionary<string, DataSource>();

        /// <summary>
        /// Query name to SQL template text; placeholders take the form #Name#.
        /// </summary>
        public static Dictionary<string, string> querys = new Dictionary<string, string>();

        /// <summary>
        /// Runs the input through Encryption.Padded, Base64-decodes it and reads the bytes as
        /// UTF-8, reversing EncodeTo64; input that is not valid Base64 throws FormatException.
        /// </summary>
        public static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(Encryption.Padded(encodedData));
            return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        }

        /// <summary>
        /// UTF-8 bytes to Base64, e.g. "ab" gives "YWI=".
        /// </summary>
        public static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        

        public string ID { get; set; }

        

        public override string ToString()
        {
            if (ID != "" && ID != null)
            {
                return ID;
            }
            else
            {
                return "Datenquelle";
            }
        }

        /// <summary>
        /// The containment test looks for the bare name, so "#TaskType#" matches "tasktype" once
        /// lowercased; a null sysConditions leaves the query unchanged. Example: "t = '#TaskType#'"
        /// with TaskType "Order" becomes "t = 'Order'".
        /// </summary>
        public static string ReplaceSystemCondition(string query, SystemConditions sysConditions)
        {


            foreach (var systCond in new string[]{ "tasktype", "wftype", "taskcaption", "userlanguage" })
            {
                if (query.ToLower().Contains(systCond) && sysConditions != null)
                {
                    string systQueryValue;
                    switch (systCond)
                    {
                        // Only needed so systQueryValue is definitely assigned; each of the four
                        // names in the loop has its own case.
                        default:
                            systQueryValue = "";
                            break;
                        case "tasktype":
                            systQueryValue = sysConditions.TaskType;
                            break;
                        case "wftype":
                            systQueryValue = sysConditions.WFType;
                            break;
                        case "taskcaption":
                            systQueryValue = sysConditions.Caption;
                            break;
                        case "userlanguage":
                            {
                                systQueryValue = sysConditions.UserLanguage;
                                break;
                            }

                    }
                
                    query = ReplaceCaseInsensitive(query, "#" + systCond + "#", systQueryValue);
                }
            }
            return query;
        }

        #region Methods
        /// <summary>
        /// Escaping the search turns regex metacharacters into literals, and doubling '$' stops
        /// "$1" in a value from being read as a group reference; a null replacement removes the
        /// match.
        /// </summary>
        public static string ReplaceCaseInsensitive(string input, string search, string replacement)
        {
            string result = Regex.Replace(
                input,
                Regex.Escape(search),
                (replacement ?? "").Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
            return result;
        }

        /// <summary>
        /// Doubles single quotes, e.g. O'Neil gives O''Neil; null stays null, and string.Replace
        /// with a null replacement removes the placeholder.
        /// </summary>
        protected static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
        #endregion
    }
}
