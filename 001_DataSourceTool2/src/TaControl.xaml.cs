/*
 * Edits a DataSourceTA object through XAML bindings, and stays disabled until Init supplies it.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for TaControl.xaml
    /// </summary>
    public partial class TaControl : UserControl
    {
        private DataSourceTA dataSource;
        public TaControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceTA ds)
        {
            dataSource = ds;
            // Setting DataContext lets the XAML bindings read and write this source object.
            DataContext = dataSource;
            IsEnabled = true;
        }
    }
}
