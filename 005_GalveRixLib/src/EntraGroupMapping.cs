using System.Collections.Generic;

namespace GalveRixLib
{
    /// <summary>
    /// Maps Entra ID users and groups to one workflow group with a level per entry
    /// (users/EntraImportTemplate.xml); the Entra counterpart of LDAP.GroupMapping.
    /// </summary>
    public class EntraGroupMapping
    {
        public bool ExcludeFromWF = false;
        public string GroupName = "";
        public List<Entralvl> EntraNamesKvp = new List<Entralvl>();

        public static List<EntraGroupMapping> Mappings = new List<EntraGroupMapping>();
    }

    public class Entralvl
    {
        /// <summary>
        /// "person" or "group".
        /// </summary>
        public string type = "group";
        /// <summary>
        /// The Graph object id.
        /// </summary>
        public string id = "";
        public string lvl = "user";
    }
}
