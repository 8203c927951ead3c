/*
 * Lookup source backed by a delimited text file instead of a database. ReadSources adds the
 * entries from DataSourcesCSV.xml to the shared registry. Each Query call reads the whole file
 * again, keeps the rows whose ValueColumn cell starts with the passed value, and returns the
 * chosen ViewColumns for each of those rows. Query templates and the task are not involved.
 */
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    public class DataSourceCSV : DataSource, IDataSource
    {
        #region Variables

        /// <summary>
        /// Read again on every Query call.
        /// </summary>
        public string FilePath = "";

        /// <summary>
        /// Header name of the column being filtered on; it is also the key Query looks up first in
        /// args.
        /// </summary>
        public string ValueColumn = "";

        /// <summary>
        /// Copied into each item by header name; a column missing from the header, or a row that is
        /// too short, gives "".
        /// </summary>
        public List<string> ViewColumns = new List<string>();

        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when the file is absent.
        /// </summary>
        public static void ReadSources(string path)
        {
            string test = Path.Combine(path, "DataSourcesCSV.xml");
            if (File.Exists(test))
            {
                List<DataSourceCSV> sources = (List<DataSourceCSV>)XSerializer.DeSerialize(typeof(List<DataSourceCSV>), File.ReadAllText(test));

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
        /// The rows of the file whose value column starts with the value the call passes (the
        /// argument named like the value column, else the first one), ignoring case; each with its
        /// view columns. The header line names the columns, separated by ';' or ','.
        /// </summary>
        public override List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null)
        {
            List<AutoCompleteItem> output = new List<AutoCompleteItem>();
            // If no key matches, the first argument's value is used, and with empty args the value
            // is "", which every row starts with. A null value makes StartsWith throw, and the
            // catch then returns an empty list.
            string value = args.ContainsKey(ValueColumn) ? args[ValueColumn] : args.Values.FirstOrDefault() ?? "";
            try
            {
                // An empty file makes lines[0] throw, so the result is empty.
                string[] lines = File.ReadAllLines(FilePath);
                // The separator is chosen from the header alone: "Id;Name" gives ';'. Quoted cells
                // are not handled; every separator splits.
                char separator = lines[0].Contains(";") ? ';' : ',';
                List<string> header = lines[0].Split(separator).Select(h => h.Trim()).ToList();
                // -1 when ValueColumn is not in the header, in which case every row is skipped.
                int valueIndex = header.IndexOf(ValueColumn);
                foreach (string line in lines.Skip(1))
                {
                    string[] cells = line.Split(separator).Select(c => c.Trim()).ToArray();
                    if (valueIndex < 0 || valueIndex >= cells.Length || !cells[valueIndex].StartsWith(value, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    AutoCompleteItem item = new AutoCompleteItem();
                    foreach (string column in ViewColumns)
                    {
                        int i = header.IndexOf(column);
                        item.sqlResult[column] = i >= 0 && i < cells.Length ? cells[i] : "";
                    }
                    output.Add(item);
                }
            }
            catch (Exception e)
            {
                // Returns whatever rows were collected before the error.
                Console.WriteLine(e.Message);
            }
            return output;
        }

        public override string ToString()
        {
            if (ID != "" && ID != null)
            {
                return ID;
            }
            else
            {
                return "CSV-Datenquelle";
            }
        }
        #endregion

    }
}
