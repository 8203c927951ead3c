using GalveRixLib;
using GalveRixLib.DataSources;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The data-source files as DataSourceTool2 saves them (XSerializer, DataSources/DataSources*.xml)
    /// and as the service reads them back (ReadSources).
    /// </summary>
    public class DataSourceFileTests
    {
        [Fact]
        public void SourcesSavedByTheToolAreReadBackByTheService()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var csv = new List<DataSourceCSV> { new DataSourceCSV() { ID = "csv-" + Guid.NewGuid(), FilePath = "kunden.csv", ValueColumn = "Nr" } };
            var saw = new List<DataSourceSAW> { new DataSourceSAW() { ID = "saw-" + Guid.NewGuid(), DataBaseServer = "srv", Host = "dbhost:2638", PW = "geheim" } };
            File.WriteAllText(Path.Combine(folder, "DataSourcesCSV.xml"), XSerializer.Serialize(csv.GetType(), csv));
            File.WriteAllText(Path.Combine(folder, "DataSourcesSAW.xml"), XSerializer.Serialize(saw.GetType(), saw));

            DataSourceCSV.ReadSources(folder);
            DataSourceSAW.ReadSources(folder);

            Assert.Equal("kunden.csv", ((DataSourceCSV)DataSource.Sources[csv[0].ID]).FilePath);
            var read = (DataSourceSAW)DataSource.Sources[saw[0].ID];
            Assert.Equal("dbhost:2638", read.Host);
            Assert.Equal(saw[0].PW, read.PW);
        }
    }
}
