using System.DirectoryServices;

namespace WorkFlowUserSync
{
    public class WatchSource
    {
        public string ADgroup = "";
        public string DisplayName = "";

        DirectoryEntry root = new DirectoryEntry();

        /// <summary>
        /// The directory path doubles as the group identifier.
        /// </summary>
        public WatchSource(DirectoryEntry de)
        {
            root = de;
            DisplayName = MainWindow.GetNameFromDE(de);
            ADgroup = de.Path;

        }
    }
}
