/*
 * Shows and edits one entry of a CSV source's ViewColumns list, found by its index, and checks its
 * radio button when its text equals ValueColumn.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for CsvRow.xaml
    /// </summary>
    public partial class CsvRow : UserControl
    {
        private DataSourceCSV dataSource;
        private int columnIndex;
        public CsvRow()
        {
            IsEnabled = false;
            InitializeComponent();
        }
        public CsvRow(DataSourceCSV ds, int valNumber)
        {
            // Disabled while filling the controls, so the TextChanged and Checked handlers, which
            // test IsEnabled, neither write back nor call redraw during construction.
            IsEnabled = false;
            InitializeComponent();
            dataSource = ds;
            columnIndex = valNumber;
            tbCSVcolumn.Text = dataSource.ViewColumns[columnIndex];
            if (dataSource.ViewColumns[columnIndex] == ds.ValueColumn)
            {
                rbIsValue.IsChecked = true;
            }
            IsEnabled = true;
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Rows after the removed one now hold shifted indices. The full redraw rebuilds every
            // row, so with three columns, deleting index 1 makes the old index 2 become 1.
            dataSource.ViewColumns.RemoveAt(columnIndex);
            CsvControl.Instance.redraw();
        }

        private void rbIsValue_Checked(object sender, RoutedEventArgs e)
        {
            if (dataSource != null)
            {
                if (IsEnabled)
                {
                    // ValueColumn is stored as text, so after the redraw every row whose name
                    // matches is checked.
                    dataSource.ValueColumn = tbCSVcolumn.Text;
                    CsvControl.Instance.redraw();
                }
            }
        }

        private void tbCSVcolumn_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dataSource != null)
            {
                if (IsEnabled)
                {
                    // Only the list entry changes here, and ValueColumn keeps its previous text.
                    dataSource.ViewColumns[columnIndex] = tbCSVcolumn.Text;
                }
            }
        }
    }
}
