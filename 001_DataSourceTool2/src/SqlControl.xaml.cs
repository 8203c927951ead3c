/*
 * Edits a DataSourceSQL object through XAML bindings, and stays disabled until Init supplies it.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for SqlControl.xaml
    /// </summary>
    public partial class SqlControl : UserControl
    {
        private DataSourceSQL dataSource;

        public SqlControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceSQL ds)
        {
            dataSource = ds;
            // Setting DataContext lets the XAML bindings read and write this source object.
            DataContext = dataSource;
            IsEnabled = true;
        }
    }
}
