/*
 * Loads saved data source definitions from a relative folder and lets the user browse, add and
 * save them, one tab per source type. Six ReadSources calls feed the shared DataSource.Sources
 * dictionary, and the constructor then sorts its entries by exact runtime type into six observable
 * lists bound to six list boxes. Picking an entry in a list box passes it to the matching editor
 * control's Init. Add appends a new default instance to the list for the current tab, and Save
 * serializes each non-empty list to its own XML file.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GalveRixLib;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each collection holds one concrete source type; because they are ObservableCollections,
        /// adding an item updates the bound list box without resetting ItemsSource.
        /// </summary>
        ObservableCollection<DataSourceCSV> dscsv = new ObservableCollection<DataSourceCSV>();
        ObservableCollection<DataSourceSQL> dssql = new ObservableCollection<DataSourceSQL>();
        ObservableCollection<DataSourceMySQL> dsmysql = new ObservableCollection<DataSourceMySQL>();
        ObservableCollection<DataSourceSAW> dsadb = new ObservableCollection<DataSourceSAW>();
        ObservableCollection<DataSourceTA> dsta = new ObservableCollection<DataSourceTA>();
        ObservableCollection<DataSourceOracle> dsorcl = new ObservableCollection<DataSourceOracle>();
        public MainWindow()
        {
            InitializeComponent();
            // An exception while reading or sorting is shown, and Save stays off: the lists may
            // be empty or hold only the entries sorted before the failure.
            try
            {
                readDataSources();
                // The test uses GetType() == typeof, not "is". A subclass of one of these six
                // types, or any other type, goes into no list, so saveXmls never writes it back.
                foreach (var ds in DataSource.Sources.Values)
                {
                    if (ds.GetType() == typeof(DataSourceSQL))
                    {
                        dssql.Add((DataSourceSQL)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceMySQL))
                    {
                        dsmysql.Add((DataSourceMySQL)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceSAW))
                    {
                        dsadb.Add((DataSourceSAW)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceOracle))
                    {
                        dsorcl.Add((DataSourceOracle)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceCSV))
                    {
                        dscsv.Add((DataSourceCSV)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceTA))
                    {
                        dsta.Add((DataSourceTA)ds);
                    }
                }
            }
            catch (Exception ex)
            {
                btnSaveCSV.IsEnabled = false;
                MessageBox.Show("Error reading the data sources: " + ex.Message);
            }

            // Binding happens after the try block, so the list boxes are bound even when reading
            // failed, and Add still works on the empty lists.
            lbCSV.ItemsSource = dscsv;
            lbSQL.ItemsSource = dssql;
            lbMySQL.ItemsSource = dsmysql;
            lbOracle.ItemsSource = dsorcl;
            lbADB.ItemsSource = dsadb;
            lbTA.ItemsSource = dsta;
        }

        private void btnAddCSV_Click(object sender, RoutedEventArgs e)
        {
            // The header text must match a literal exactly. For example, a tab headed
            // "SqlAnywhere" adds a DataSourceSAW to dsadb, and a header matching none of the six
            // adds nothing. With no tab selected the cast yields null and reading Header throws.
            string tab = ((TabItem)tabControl.SelectedItem).Header.ToString();
            if (tab == "CSV")
            {
                DataSourceCSV ds = new DataSourceCSV();
                dscsv.Add(ds);
            }
            if (tab == "SQL")
            {
                DataSourceSQL ds = new DataSourceSQL();
                dssql.Add(ds);
            }
            if (tab == "MySQL")
            {
                DataSourceMySQL ds = new DataSourceMySQL();
                dsmysql.Add(ds);
            }
            if (tab == "SqlAnywhere")
            {
                DataSourceSAW ds = new DataSourceSAW();
                dsadb.Add(ds);
            }
            if (tab == "TA")
            {
                DataSourceTA ds = new DataSourceTA();
                dsta.Add(ds);
            }
            if (tab == "Oracle")
            {
                DataSourceOracle ds = new DataSourceOracle();
                dsorcl.Add(ds);
            }
        }

        private void btnCloseCSV_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOpenCSV_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Writes the lists for all six types, whichever tab is active.
        /// </summary>
        private void btnSaveCSV_Click(object sender, RoutedEventArgs e)
        {
            saveXmls();

        }

        private void lbCSV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, leaving SelectedItem
            // null. This check keeps Init from being called with null. The same pattern recurs in
            // the other list box handlers.
            if (lbCSV.SelectedItem != null)
            {
                
                csvControl.Init((DataSourceCSV)lbCSV.SelectedItem);
            }
        }

        private void btnAddCSVline_Click(object sender, RoutedEventArgs e)
        {

        }

        private void lbADB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbADB.SelectedItem != null)
            {
                adbControl.Init((DataSourceSAW)lbADB.SelectedItem);
            }
        }

        void readDataSources()
        {
            // Path.Combine with one argument returns it unchanged, so this is the relative folder
            // "Datasources", resolved against the process's current working directory.
            string path = System.IO.Path.Combine("Datasources");

            // All six readers get the same folder. Whatever they register in DataSource.Sources is
            // what the constructor then sorts, and the count logged below covers all types
            // together.
            DataSourceSAW.ReadSources(path);
            DataSourceCSV.ReadSources(path);
            DataSourceTA.ReadSources(path);
            DataSourceSQL.ReadSources(path);
            DataSourceMySQL.ReadSources(path);
            DataSourceOracle.ReadSources(path);
            Console.WriteLine("" + DataSource.Sources.Count + " datasources detected.");
        }

        void saveXmls()
        {
            // Relative path, resolved against the current working directory like the read path.
            // The folder is created first so the WriteAllText calls below do not fail on a missing
            // directory.
            string path = "DataSources";
            if (!System.IO.Directory.Exists(path)) { System.IO.Directory.CreateDirectory(path); }
            // An empty list writes nothing, so any existing file for that type is left as it was.
            // For example, with two CSV sources and no others, only DataSourcesCSV.xml is
            // rewritten.
            if (dscsv.Count > 0)
            {
                // The observable collection is copied into a plain List<T>, and that list's
                // runtime type (here List<DataSourceCSV>) is what XSerializer.Serialize receives.
                // WriteAllText then replaces the whole file with the result.
                var sources = new System.Collections.Generic.List<DataSourceCSV>();
                foreach (var ds in dscsv) { sources.Add(ds); }
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesCSV.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }
            if (dssql.Count > 0)
            {
                var sources = new System.Collections.Generic.List<DataSourceSQL>();
                foreach (var ds in dssql) { sources.Add(ds); }
                // An exception from serialization or writing here is not caught in this method;
                // files written for earlier types in the sequence stay written.
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesSQL.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }
            if (dsmysql.Count > 0)
            {
                var sources = new System.Collections.Generic.List<DataSourceMySQL>();
                foreach (var ds in dsmysql) { sources.Add(ds); }
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesMySQL.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }
            if (dsadb.Count > 0)
            {
                var sources = new System.Collections.Generic.List<DataSourceSAW>();
                foreach (var ds in dsadb) { sources.Add(ds); }
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesSAW.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }
            if (dsta.Count > 0)
            {
                var sources = new System.Collections.Generic.List<DataSourceTA>();
                foreach (var ds in dsta) { sources.Add(ds); }
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesTA.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }
            if (dsorcl.Count > 0)
            {
                var sources = new System.Collections.Generic.List<DataSourceOracle>();
                foreach (var ds in dsorcl) { sources.Add(ds); }
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "DataSourcesOracle.xml"), XSerializer.Serialize(sources.GetType(), sources));
            }

        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void AdbControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void lbSQL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSQL.SelectedItem != null)
            {
                sqlControl.Init((DataSourceSQL)lbSQL.SelectedItem);
            }
        }

        private void lbMySQL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbMySQL.SelectedItem != null)
            {
                MysqlControl.Init((DataSourceMySQL)lbMySQL.SelectedItem);
            }
        }

        private void lbOracle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbOracle.SelectedItem != null)
            {
                orclControl.Init((DataSourceOracle)lbOracle.SelectedItem);
            }
        }

        private void lbTA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbTA.SelectedItem != null)
            {
                taControl.Init((DataSourceTA)lbTA.SelectedItem);
            }
        }
    }
}
