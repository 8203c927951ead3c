namespace LDAP.Models
{
    /// <summary>
    /// One configured directory (cfg/LDAPPaths.json): its root path and the account that binds to
    /// it; LDAPPassword is stored encrypted (EntraIDHandler.EncryptSecret).
    /// </summary>
    public class LDAPPaths
    {
        public string LDAPName = "";
        public string LDAPPath = "";
        public string LDAPUsername = "";
        public string LDAPPassword = "";
        public string LDAPDomain = "";
    }
}
