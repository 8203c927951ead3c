using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.ServiceModel;
using LDAP.Models;
using Newtonsoft.Json;
using WorkFlowUserSync.wfRef;

namespace LDAP
{
    public static class LdapReader
    {
        public static bool UseNativeGuids = false;

        /// <summary>
        /// The directory entry the last walk was reading when it failed, for the error message;
        /// empty when the walk went through.
        /// </summary>
        public static string ErrUser = "";

        /// <summary>
        /// The configured directories; a path is bound with the account of the one on its server.
        /// </summary>
        private static List<LDAPPaths> Paths = new List<LDAPPaths>();

        /// <summary>
        /// Takes the template as the web client sends it (JSON) and returns it as the XML file.
        /// </summary>
        public static string CreateTemplate(string json)
        {
            GroupMapping.Mappings = JsonConvert.DeserializeObject<List<GroupMapping>>(json);
            return XS.Serialize(typeof(List<GroupMapping>), GroupMapping.Mappings);
        }

        /// <summary>
        /// Reads the template file (XML) and returns it as JSON for the web client.
        /// </summary>
        public static string LoadTemplate(string xml)
        {
            GroupMapping.Mappings = (List<GroupMapping>)XS.DeSerialize(typeof(List<GroupMapping>), xml);
            return JsonConvert.SerializeObject(GroupMapping.Mappings);
        }

        /// <summary>
        /// The users a JSON template would give, as JSON, without saving anything.
        /// </summary>
        public static string CreatePreview(string json, bool addDisabled, List<LDAPPaths> paths)
        {
            return JsonConvert.SerializeObject(GenerateFinalUsers(JsonConvert.DeserializeObject<List<GroupMapping>>(json), addDisabled, paths));
        }

        public static List<LDAP.UserSession> GenerateFinalUsers(List<GroupMapping> mappings, bool disabledUsers, List<LDAPPaths> paths)
        {
            Paths = paths ?? new List<LDAPPaths>();
            return GenerateFinalUsers(mappings, disabledUsers);
        }

        private static string Server(string path)
        {
            path = path.Substring(path.IndexOf("//") + 2);
            return path.Split('/')[0].ToLower();
        }

        private static DirectoryEntry Bind(string path)
        {
            LDAPPaths p = Paths.Find(x => !string.IsNullOrEmpty(x.LDAPPath) && !string.IsNullOrEmpty(x.LDAPUsername) && Server(x.LDAPPath) == Server(path));
            if (p == null)
            {
                return new DirectoryEntry(path);
            }
            return new DirectoryEntry(path, p.LDAPUsername, string.IsNullOrEmpty(p.LDAPPassword) ? "" : GalveRixLib.EntraIDHandler.DecryptSecret(p.LDAPPassword));
        }

        private static Dictionary<Guid, List<string>> UserDeps = new Dictionary<Guid, List<string>>();

        /// <summary>
        /// The deputy a known workflow user has (the first of AssignedDeputyUsers), so that a sync
        /// keeps it; 00000000-1337-0000-0000-000000000000 when there is none.
        /// </summary>
        public static Guid GetDep(Guid user)
        {
            GalveRixLib.UserSession known = GalveRixLib.UserManagement.GetWFUserByGuid(user);
            if (known != null && known.AssignedDeputyUsers.Count > 0 && Guid.TryParse(known.AssignedDeputyUsers[0], out Guid dep))
            {
                return dep;
            }
            return Guid.Parse("00000000-1337-0000-0000-000000000000");
        }

        /// <summary>
        /// The object class of an entry as the directory names it ("user", "group",
        /// "organizationalUnit", ...).
        /// </summary>
        public static string getClassType(DirectoryEntry de)
        {
            return de.SchemaClassName;
        }

        /// <summary>
        /// The display name of an entry, else its RDN value (the name without "CN=").
        /// </summary>
        public static string GetNameFromDE(DirectoryEntry de)
        {
            if (de.Properties["displayName"].Count > 0)
            {
                return de.Properties["displayName"].Value.ToString();
            }
            return de.Name.Substring(de.Name.IndexOf('=') + 1);
        }


        public static GalveRixLib.UserSession Convert(LDAP.UserSession lUser)
        {
            return new GalveRixLib.UserSession() {
                UserFullName = lUser.UserFullName,
                sAMAccountName = lUser.sAMAccountName,
                userGuid = lUser.userGuid,
                UserLvl = lUser.UserLvl.ToString(),
                Groups = lUser.GroupsH.ToList(),
                Mail = lUser.Mail
            };
        }

        /// <summary>
        /// Builds one session per user GUID from all mappings; a user found through several paths
        /// keeps the highest-ranked level and collects every group name of the mappings not
        /// excluded from the workflow.
        /// </summary>
        public static List<LDAP.UserSession> GenerateFinalUsers(List<GroupMapping> mappings, bool disabledUsers)
        {
            // Reloads the custom levels first, since GetAllUserLvl throws on any level name it
            // does not know.
            UserLevel.load("..\\users\\userlevels.xml");
            ErrUser = "";
            Dictionary<Guid, LDAP.UserSession> finalUsers = new Dictionary<Guid, LDAP.UserSession>();

            foreach (GroupMapping maping in mappings)
            {
                foreach (KeyValuePair<string, string> lPath in maping.LdapPaths)
                {
                    ErrUser = lPath.Key;
                    foreach (KeyValuePair<DirectoryEntry, bool> uDE in SearchForUsers(lPath.Key, disabledUsers))
                    {
                        // The level comes from the value of the path entry, so different paths of
                        // one mapping can grant different levels.
                        string userLevel = lPath.Value;
                        // A disabled account (only returned when disabledUsers is true) gets the
                        // level "disabled", ranked int.MaxValue, so it outranks every other level
                        // the user holds.
                        if (uDE.Value == false) {
                            userLevel = "disabled";
                        }
                        ErrUser = uDE.Key.Path;
                        LDAP.UserSession lUser = new LDAP.UserSession(uDE.Key, userLevel);
                        
                        // The first hit creates the session with its own level; later hits only
                        // raise the level or add groups.
                        if (!finalUsers.ContainsKey(lUser.userGuid))
                        {
                            finalUsers.Add(lUser.userGuid, lUser);
                        }

                        if (!maping.ExcludeFromWF)
                        {
                            finalUsers[lUser.userGuid].GroupsH.Add(maping.GroupName);
                        }

                        // Levels compare by rank: "user" 0 is replaced by "superuser" 50, but
                        // never the other way round.
                        if (UserLevel.GetAllUserLvl(finalUsers[lUser.userGuid].UserLvl) < UserLevel.GetAllUserLvl(userLevel))
                        {
                            finalUsers[lUser.userGuid].UserLvl = userLevel;
                        }
                    }
                }
            }

            Console.WriteLine("to list");
            List<LDAP.UserSession> toList = finalUsers.Values.ToList<LDAP.UserSession>();

            Console.WriteLine("sort");
            // Sorting by full name happens only after merging; dictionary order is not stable.
            toList.Sort(new UserCompare());

            ErrUser = "";
            return toList;
        }

        /// <summary>
        /// Converts every session to the service type and sends the whole list in a single Inject
        /// call.
        /// </summary>
        public static void InjectToWorkFlow(List<LDAP.UserSession> sessions)
        {
            List<GalveRixLib.UserSession> workflowUsers = GalveRixLib.Helper.ConvertUserSessionList(sessions);

            // The client is duplex, so it needs an instance context with a callback object even
            // though no callback is handled here.
            var instanceContext = new InstanceContext(new CallbackDummy());
            FrontEndWCFClient client = new FrontEndWCFClient(instanceContext);

            client.Inject(workflowUsers);
        }


        
        /// <summary>
        /// Walks a path recursively: the entry itself if it is a user, its child containers, and
        /// every DN in its member attribute. Disabled users (userAccountControl exactly 514) are
        /// flagged false when addDisabled is set, otherwise removed.
        /// </summary>
        public static Dictionary<DirectoryEntry, bool> SearchForUsers(string path, bool addDisabled)
        {
            DirectoryEntry de = Bind(path);

            // Enter User directly
            Dictionary<DirectoryEntry, bool> individuums = new Dictionary<DirectoryEntry, bool>();
            if (LdapReader.getClassType(de) == "user")
            {
                individuums.Add(de, true);
            }

            // Search child objects
            foreach (object obj in de.Children)
            {
                DirectoryEntry child = (DirectoryEntry)obj;
                if (LdapReader.getClassType(child) == "user")
                {
                    individuums.Add(child, true);
                }
                else
                {
                    foreach (KeyValuePair<DirectoryEntry, bool> user in SearchForUsers(child.Path, addDisabled))
                    {
                        individuums.Add(user.Key, user.Value);
                    }
                }
            }

            // search member / links
            foreach (object obj in de.Properties.PropertyNames)
            {
                string name = obj.ToString();
                if (name == "member")
                {
                    // member holds an object array for several values and a single string for one
                    // value; both are turned into one array.
                    object[] items = new object[1];

                    if (de.Properties[name].Value.GetType() == typeof(object[]))
                    {
                        items = (object[])de.Properties[name].Value;
                    }

                    if (de.Properties[name].Value.GetType() == typeof(string))
                    {
                        items[0] = (string)de.Properties[name].Value;
                    }

                    foreach (object item in items)
                    {
                        // Member values are distinguished names, so the prefix makes them bindable
                        // paths.
                        foreach (KeyValuePair<DirectoryEntry, bool> user in SearchForUsers("LDAP://" + item.ToString(), addDisabled))
                        {
                            // Add throws on duplicate keys, so a user reached twice within one
                            // search aborts it.
                            individuums.Add(user.Key, user.Value);
                        }
                    }
                }
            }

            // Search  disabled User
            List<DirectoryEntry> list = new List<DirectoryEntry>();

            foreach (DirectoryEntry user in individuums.Keys)
            {

                foreach (object o in user.Properties.PropertyNames)
                {
                    if (o.ToString() == "userAccountControl")
                    {
                        // Only the exact value 514 counts; other flag combinations are kept as
                        // enabled.
                        if (user.Properties[o.ToString()].Value.ToString() == "514")
                        {
                            list.Add(user);
                            break;
                        }
                    }
                }
            }

                // remove disabled
                foreach (DirectoryEntry user in list)
                {
                    if (addDisabled)
                    {
                        individuums[user] = false;
                    }
                    else
                    {
                        individuums.Remove(user);
                    }
                }
            

            return individuums;
        }


    }

    internal class UserCompare : IComparer<LDAP.UserSession>
    {
        public int Compare(LDAP.UserSession x, LDAP.UserSession y)
        {
            return string.Compare(x.UserFullName, y.UserFullName);
        }
    }
}
