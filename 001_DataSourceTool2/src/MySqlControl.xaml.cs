/*
 * Edits a MySQL data source through XAML bindings, and stays disabled until Init supplies the
 * object.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for MySqlControl.xaml
    /// </summary>
    public partial class MySqlControl : UserControl
    {
        private DataSourceMySQL dataSource;
        public MySqlControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceMySQL ds)
        {
            dataSource = ds;
            // Setting DataContext lets the XAML bindings read and write this source object.
            DataContext = dataSource;
            IsEnabled = true;
        }
    }
}
