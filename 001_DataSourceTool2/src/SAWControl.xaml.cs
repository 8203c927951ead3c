/*
 * Edits a DataSourceSAW object through XAML bindings, and stays disabled until Init supplies it.
 */
using System.Windows;
using System.Windows.Controls;
using GalveRixLib.DataSources;

namespace DataSourceTool2
{
    /// <summary>
    /// Interaction logic for SAWControl.xaml
    /// </summary>
    public partial class SAWControl : UserControl
    {
        private DataSourceSAW dataSource;
        public SAWControl()
        {
            InitializeComponent();
            IsEnabled = false;
        }

        public void Init(DataSourceSAW ds)
        {
            dataSource = ds;
            // Setting DataContext lets the XAML bindings read and write this source object.
            DataContext = dataSource;
            IsEnabled = true;
        }
    }
}
