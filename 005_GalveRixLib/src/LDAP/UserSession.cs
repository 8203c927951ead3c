using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Xml.Serialization;

namespace LDAP
{
    public class UserSession
    {
        /// <summary>
        /// The Username dor the Logon
        /// </summary>
        public string sAMAccountName;

        public string UserFullName;
        public Guid userGuid;

        [XmlIgnore]
        public HashSet<string> GroupsH = new HashSet<string>();

        public List<string> AssignedDeputyUsers = new List<string>();
        public List<string> AssignedDeputyGroups = new List<string>();

        public string UserLvl;
        public string Mail;
        public string Domain;
        public Guid deputySid;

        /// <summary>
        /// The key is the native GUID parsed from its string form when UseNativeGuids is set, else
        /// Guid; both modes must not be mixed, or one user shows up twice.
        /// </summary>
        public UserSession(DirectoryEntry De, string  usl)
        {

            UserLvl = usl;
            UserFullName = LdapReader.GetNameFromDE(De);
            if (LdapReader.UseNativeGuids)
            {
                userGuid = Guid.Parse(De.NativeGuid);
            } else
            {
                userGuid = De.Guid;
            }
            
            // Throws if the entry has no sAMAccountName; mail is optional and stays null.
            sAMAccountName = De.Properties["sAMAccountName"].Value.ToString();
            if (De.Properties["mail"].Count > 0)
            {
                Mail = De.Properties["mail"].Value.ToString();
            }
        }

        /// <summary>
        /// Needed for XML serialization.
        /// </summary>
        public UserSession() { }
    }
}
