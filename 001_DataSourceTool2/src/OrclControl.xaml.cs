/*
 * Edits an Oracle data source through XAML bindings, and stays disabled until Init supplies the
 * object.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for OrclControl.xaml
    /// </summary>
    public partial class OrclControl : UserControl
    {
        private DataSourceOracle dataSource;
        public OrclControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceOracle ds)
        {
            dataSource = ds;
            // Setting DataContext lets the XAML bindings read and write this source object.
            DataContext = dataSource;
            IsEnabled = true;
        }
    }
}
