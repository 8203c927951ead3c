// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship: only the
// members the server calls. It looks the identity up over LDAP with the
// System.DirectoryServices stand-in (sAMAccountName, else userPrincipalName or the distinguished name).
using System;
using System.DirectoryServices;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2
    }

    public class PrincipalContext : IDisposable
    {
        internal readonly string Path;
        internal readonly string UserName;
        internal readonly string Password;

        public PrincipalContext(ContextType contextType) : this(contextType, null, null, null, null) { }

        public PrincipalContext(ContextType contextType, string name, string userName, string password) : this(contextType, name, null, userName, password) { }

        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            // Without a name the machine's own domain: a path without a server, which the
            // System.DirectoryServices stand-in sends to this machine's domain controller.
            Path = "LDAP://" + name + (string.IsNullOrEmpty(container) ? "" : "/" + container);
            UserName = userName;
            Password = password;
        }

        public void Dispose() { }
    }

    public class Principal
    {
        public Guid? Guid { get; private set; }
        public string SamAccountName { get; private set; }
        public string DistinguishedName { get; private set; }

        public static Principal FindByIdentity(PrincipalContext context, string identityValue)
        {
            string value = identityValue.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
            using (var root = new DirectoryEntry(context.Path, context.UserName, context.Password))
            using (var searcher = new DirectorySearcher(root, "(|(sAMAccountName=" + value + ")(userPrincipalName=" + value + ")(distinguishedName=" + value + "))"))
            {
                searcher.PropertiesToLoad.AddRange(new[] { "objectGUID", "sAMAccountName", "distinguishedName" });
                SearchResult result = searcher.FindOne();
                if (result == null)
                    return null;
                var principal = new Principal();
                if (result.Properties["objectGUID"].Count > 0)
                {
                    object guid = result.Properties["objectGUID"][0];
                    principal.Guid = guid is byte[] bytes ? new System.Guid(bytes) : System.Guid.Parse(guid.ToString());
                }
                if (result.Properties["sAMAccountName"].Count > 0)
                    principal.SamAccountName = result.Properties["sAMAccountName"][0].ToString();
                if (result.Properties["distinguishedName"].Count > 0)
                    principal.DistinguishedName = result.Properties["distinguishedName"][0].ToString();
                return principal;
            }
        }
    }
}
