using System.Collections.Generic;

namespace LDAP
{
    public class GroupMapping
    {
        public bool ExcludeFromWF = false;

        public string GroupName = "";

        /// <summary>
        /// Dictionary cannot be handled by XmlSerializer; it is stored through LdapPathsKvp
        /// instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, string> LdapPaths = new Dictionary<string, string>();

        /// <summary>
        /// Backing list for LdapPathsKvp; ignored so it is not written twice.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<LdapLvl> ldapPathsKvp = new List<LdapLvl>();

        public GroupMapping(string Name, string path)
        {
            GroupName = Name;
            // A path passed here starts with level "user"; Add throws on a duplicate path.
            LdapPaths.Add(path, "user");
        }

        public GroupMapping()
        {

        }



        /// <summary>
        /// Serialized form of LdapPaths: the getter rebuilds the array from the dictionary each
        /// time, and the setter replaces the dictionary; a duplicate path in the value throws. An
        /// array, so that XML and JSON readers hand the paths to the setter.
        /// </summary>
        public LdapLvl[] LdapPathsKvp
        {

            get
            {
                ldapPathsKvp.Clear();
                foreach (KeyValuePair<string, string> k in LdapPaths)
                {
                    ldapPathsKvp.Add(new LdapLvl(k.Key, k.Value));
                }

                return ldapPathsKvp.ToArray();
            }
            set
            {
                LdapPaths.Clear();
                foreach (LdapLvl k in value)
                {
                    LdapPaths.Add(k.path, k.lvl);
                }
            }
        }


        public static List<GroupMapping> Mappings = new List<GroupMapping>();
    }

    public class LdapLvl
    {
        /// <summary>
        /// Default level for a path when none is given.
        /// </summary>
        public string lvl = "user";
        public string path = "";

        public LdapLvl()
        { }
        public LdapLvl(string p, string l)
        {
            path = p;
            lvl = l;
        }
    }
}
