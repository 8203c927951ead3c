using System.DirectoryServices;

namespace LDAP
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
            DisplayName = LdapReader.GetNameFromDE(de);
            ADgroup = de.Path;

        }
    }
}
