/*
 * Edits a CSV data source: text boxes push the ID and file path straight into the source object,
 * and one CsvRow is rebuilt per ViewColumns entry on every redraw. Init must run first, and it
 * also publishes this control in the static Instance that rows call to redraw.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for CsvControl.xaml
    /// </summary>
    public partial class CsvControl : UserControl
    {
        private DataSourceCSV dataSource;
        public static CsvControl Instance;
        public CsvControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceCSV ds)
        {
            IsEnabled = true;
            Instance = this;
            dataSource = ds;

            redraw();

        }
        /// <summary>
        /// The control is disabled while rebuilding. Setting the two text boxes fires their
        /// TextChanged handlers, which write the same values back.
        /// </summary>
        public void redraw()
        {
            IsEnabled = false;
            txtSourceID.Text = dataSource.ID;
            txtCSVPath.Text = dataSource.FilePath;
            stpItems.Children.Clear();
            for (int i = 0; i < dataSource.ViewColumns.Count; i++)
            {
                stpItems.Children.Add(new CsvRow(dataSource, i));
            }
            IsEnabled = true;
        }

        private void btnAddNewRow_Click(object sender, RoutedEventArgs e)
        {
            // The name uses the count before adding, so with two columns the new one is "CSV
            // Spalte 2".
            dataSource.ViewColumns.Add("CSV Spalte " + dataSource.ViewColumns.Count.ToString());
            redraw();
        }

        private void btnSelectCSV_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog opf = new OpenFileDialog();
            bool? result = opf.ShowDialog();
            if (result == true && !string.IsNullOrEmpty(opf.FileName))
            {
                // txtCSVPath_TextChanged then copies this path into the source.
                txtCSVPath.Text = opf.FileName;
            }
        }

        private void txtCSVPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataSource.FilePath = txtCSVPath.Text;
        }

        private void txtSourceID_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataSource.ID = txtSourceID.Text;
        }
    }
}
