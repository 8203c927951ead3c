using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace LDAP
{
    /// <summary>
    /// Browses a directory for the admin's LDAP tree: one level at a time.
    /// </summary>
    public static class LdapManager
    {
        /// <summary>
        /// The entry at ldapPath and its direct children, each with name, path and object class.
        /// </summary>
        public static object LdapRootElement(string ldapPath, string user, string plainPassword)
        {
            DirectoryEntry root = new DirectoryEntry(ldapPath, string.IsNullOrEmpty(user) ? null : user, string.IsNullOrEmpty(user) ? null : plainPassword);
            var children = new List<Dictionary<string, string>>();
            foreach (DirectoryEntry child in root.Children)
            {
                children.Add(Describe(child));
            }
            var element = Describe(root).ToDictionary(kv => kv.Key, kv => (object)kv.Value);
            element.Add("Children", children);
            return element;
        }

        private static Dictionary<string, string> Describe(DirectoryEntry de)
        {
            return new Dictionary<string, string>() { { "Name", LdapReader.GetNameFromDE(de) }, { "Path", de.Path }, { "Type", LdapReader.getClassType(de) } };
        }
    }
}
