using System.Windows;

namespace WorkFlowUserSync
{
    public partial class App : Application
    {
    }
}
