using System.Windows;

namespace DataSourceTool2 {

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {
    }
}
