using GalveRixLib.Models;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GalveRixLib.DataSources
{
    public class DataSourceCSV : DataSource, IDataSource
    {
        #region Variables

        public string FilePath = "";

        public string ValueColumn = "";

        public List<string> ViewColumns = new List<string>();

        #endregion

        #region Methods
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

        public override List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null)
        {
            return new List<AutoCompleteItem>();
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
