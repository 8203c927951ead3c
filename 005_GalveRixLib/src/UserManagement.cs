/*
 * Keeps the process-wide user list WFUser, answers lookups against it, and reaches Active
 * Directory through LDAP searches and binds. ReadWFUser is the startup path: it loads
 * userlevels.xml and users.usr, replaces WFUser, links deputies through ReadDeputies, sorts the
 * list and appends UserInfo entries. LoginUser and ValidateUser find a stored session by Guid and
 * push its TimeOut forward by the configured session timeout. ReadAdUsers builds separate sessions
 * straight from the directory and leaves WFUser alone. All state is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using GalveRixLib.logIf;
using WebSocketSharp;

namespace GalveRixLib
{
    public class UserManagement
    {

        /// <summary>
        /// Created on the first read of Users and then reused. The indexer holds no state of its
        /// own, so it always reads the current WFUser list.
        /// </summary>
        private static UserManagement.ConfigurationPropertyIndexer Indexer = null;

        /// <summary>
        /// Gives indexer syntax over WFUser, e.g. UserManagement.Users[guid], which returns the
        /// matching session or null when no entry has that Guid.
        /// </summary>
        public static UserManagement.ConfigurationPropertyIndexer Users
        {
            get
            {
                if (UserManagement.Indexer == null)
                {
                    UserManagement.Indexer = new UserManagement.ConfigurationPropertyIndexer();
                }
                return UserManagement.Indexer;
            }
        }

        /// <summary>
        /// Nested type whose only member delegates to the private getUser, a linear scan of WFUser
        /// by userGuid.
        /// </summary>
        public sealed class ConfigurationPropertyIndexer
        {
            public UserSession this[Guid guid]
            {
                get
                {
                    return getUser(guid);
                }
            }
        }

        /// <summary>
        /// Shared registry of loaded users. ReadWFUser replaces the whole list from users.usr.
        /// Every lookup below scans it in order and returns the first match.
        /// </summary>
        public static List<UserSession> WFUser = new List<UserSession>();

        private static WcfLogInterfaceClient logger = new WcfLogInterfaceClient(new System.ServiceModel.BasicHttpBinding(), new System.ServiceModel.EndpointAddress("http://localhost:1337/log"));

        /// <summary>
        /// fins ad user in active directory
        /// </summary>
        /// <returns></returns>
        public static List<DirectoryEntry> FindAdUsers()
        {
            List<DirectoryEntry> entries = new List<DirectoryEntry>();
            // Searches the directory under Settings.settings.LdapRootPath, as GetUserMemberOf does.
            DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry(Settings.settings.LdapRootPath));
            // Matches every object of class user. Setting a nonzero PageSize turns on paged
            // searching, so results beyond one server page are still collected.
            searcher.Filter = "(objectClass=user)";
            searcher.PageSize = int.MaxValue;
            searcher.SizeLimit = int.MaxValue;
            // Stays null if FindAll throws, so a failed search only prints the error and the
            // method returns an empty list instead of throwing.
            SearchResultCollection coll = null;
            try
            {
                coll = searcher.FindAll();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());

            }
            if (coll != null)
            {
                foreach (SearchResult res in coll)
                {
                    // Each hit becomes a DirectoryEntry bound to that object. ReadAdUsers reads
                    // only its Guid.
                    entries.Add(res.GetDirectoryEntry());
                }
            }
            return entries;
        }

        /// <summary>
        ///  Converts the AD DirectoryEntry output to a Epic useritem
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public static UserSession GetUser(Guid g)
        {
            // Binds directly to the object through the LDAP <GUID=...> path form, with no search,
            // and passes the entry to the DirectoryEntry overload.
            return GetUser(new DirectoryEntry(String.Format(@"LDAP://<GUID=" + g.ToString() + ">")));
        }
        /// <summary>
        /// Builds an unsaved session that sets only userGuid, full name and account name. Groups,
        /// level and deputy data stay at their field defaults.
        /// </summary>
        public static UserSession GetUser(DirectoryEntry de)
        {
            // Substring(3) drops the first three characters of the entry name, e.g. "CN=Name"
            // becomes "Name". Indexing [0] throws when sAMAccountName has no value, and
            // ReadAdUsers catches that.
            UserSession u = new UserSession()
            {
                userGuid = de.Guid,
                GUserName = de.Name.Substring(3),
                GsAMAccountName = de.Properties["sAMAccountName"][0].ToString()
            };

            return u;

        }

        /// <summary>
        /// returns the guid of a userr with sAMAccount (by ID Guid -> Empty)
        /// </summary>
        /// <param name="sAMAccountName"></param>
        /// <returns></returns>
        public static Guid getUserBysAMAccountName(string sAMAccountName)
        {
            // Linear scan using ordinal, case-sensitive string equality. Guid.Empty signals no
            // match, so callers must test for it rather than for null.
            foreach (UserSession ui in WFUser)
            {
                if (ui.GsAMAccountName == sAMAccountName)
                {
                    return ui.userGuid;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// lists al user groups
        /// </summary>
        /// <returns></returns>
        public static List<string> GetUserGroups()
        {
            // Collects distinct group names in first-seen order, e.g. users with [A, B] and [B, C]
            // give [A, B, C].
            List<string> AllGroups = new List<string>();
            foreach (UserSession ui in WFUser)
            {
                foreach (string s in ui.Groups)
                {
                    if (!AllGroups.Contains(s)) AllGroups.Add(s);
                }
            }
            return AllGroups;
        }

        /// <summary>
        /// list all groups of a user
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static List<string> GetUserMemberOf(string userName)
        {
            // Declared outside the try so the finally block can reach it.
            DirectorySearcher deSearch = null;
            List<string> groups = new List<string>();
            try
            {
                // The account name is escaped before it enters the filter, so characters such as *
                // or ( match literally instead of altering the query.
                deSearch = new DirectorySearcher(
                    new DirectoryEntry(Settings.settings.LdapRootPath))
                {
                    Filter = "(&(objectClass=User) (sAMAccountName=" + EscapeLdapFilterValue(userName) + "))"
                };
                // Only MemberOf is requested. Each of its values is a group's full distinguished
                // name.
                deSearch.PropertiesToLoad.Add("MemberOf");
                // If no account matches, FindOne gives no result and the next line throws. The
                // empty catch swallows that, so an unknown user yields an empty list.
                SearchResult result = deSearch.FindOne();
                for (int counter = 0; counter < result.Properties["MemberOf"].Count; counter++)
                {
                    String memberString = (String)result.Properties["MemberOf"][counter];
                    // Keeps the first name component of the group DN. For
                    // "CN=Editors,OU=Groups,DC=x", IndexOf(",") is 10 and Substring(3, 7) is
                    // "Editors". A value that throws ends the loop, and the groups collected
                    // before it are returned.
                    groups.Add(memberString.Substring(3, memberString.IndexOf(",") - 3));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                deSearch.Dispose();
            }
            return groups;
        }

        /// <summary>
        /// Replaces backslash, asterisk, both parentheses and NUL with a backslash and two hex
        /// digits, e.g. "a*b" becomes "a\2ab". Each input character is handled once, so a backslash
        /// added by an escape is never escaped again. Null returns null.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// returns a user with the guid
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static UserSession GetWFUserByGuid(Guid userID)
        {
            // Returns the first session with that userGuid, or null. It checks no level and leaves
            // TimeOut untouched.
            foreach (UserSession i in WFUser)
            {
                if (i.userGuid == userID)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// returns a user with the loginname
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static UserSession GetWFUserByLoginName(string userName)
        {
            // Compares the raw sAMAccountName field, the same storage GsAMAccountName wraps,
            // case-sensitively.
            foreach (UserSession i in WFUser)
            {
                if (i.sAMAccountName == userName)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// returns userlist with ID and Name
        /// </summary>
        /// <returns></returns>
        public static Dictionary<Guid, string> GetAvailableUsers()
        {
            // Users with DeputyActivated set are left out. Dictionary.Add throws ArgumentException
            // if two sessions share a userGuid, so this expects each Guid once in WFUser.
            Dictionary<Guid, string> Users = new Dictionary<Guid, string>();
            foreach (UserSession k in WFUser)
            {
                if (k.DeputyActivated == false)
                {
                    Users.Add(k.userGuid, k.UserFullName);
                }
            }
            return Users;
        }

        /// <summary>
        /// logs in the user with the guid, returns null if unknown or disabled
        /// </summary>
        /// <param name="us"></param>
        /// <returns></returns>
        public static UserSession LoginUser(Guid us)
        {
            // Every matching entry, even a disabled one, gets a fresh TimeOut and RequestCode
            // before the level check decides whether it is returned.
            UserSession ret = null;
            foreach (UserSession ui in WFUser)
            {
                if (ui.userGuid == us)
                {
                    // TimeOut is an absolute tick count. A SessionTimeOut of 600 seconds adds 600
                    // × 10,000,000 = 6,000,000,000 ticks to the current local time.
                    ui.TimeOut = DateTime.Now.Ticks + TimeSpan.FromSeconds(Settings.settings.SessionTimeOut).Ticks;
                    ui.RequestCode = Guid.NewGuid();
                    // Only the exact text "disabled" blocks login. A disabled match does not break
                    // the loop, so a later entry with the same Guid could still be returned.
                    if (ui.UserLvl != "disabled")
                    {
                        ret = ui;
                        break;
                    }
                }
            }
            return ret;

        }

        /// <summary>
        /// gets all User from AD and convert them to UserItems
        /// </summary>
        /// <returns></returns>
        public static List<UserSession> ReadAdUsers()
        {
            // Builds a new list from the directory and does not touch WFUser.
            List<UserSession> Users = new List<UserSession>();
            List<DirectoryEntry> ADusers = FindAdUsers();
            foreach (DirectoryEntry de in ADusers)
            {
                try
                {
                    // Rebinds each object by Guid and reads it again. Any entry whose conversion
                    // throws, such as one without sAMAccountName, is skipped silently.
                    Users.Add(GetUser(de.Guid));
                }
                catch
                {
                }
            }
            foreach (UserSession ui in Users)
            {
                // Group lookup runs as a second pass, costing one more directory search per user.
                ui.Groups = GetUserMemberOf(ui.GsAMAccountName);
            }
            return Users;
        }

        /// <summary>
        /// Turns each user's assigned deputies into reverse links on the deputies themselves. Every
        /// other member of an AssignedDeputyGroups group, and every user in AssignedDeputyUsers,
        /// receives this user's Guid in DeputyForUsers and this user's groups in DeputyGroups. It
        /// resolves only users present in WFUser, so it must run after the list is loaded.
        /// </summary>
        public static void ReadDeputies()
        {
            Console.WriteLine("\nEstablishing Deputylist...");
            // Counts every pairing that reaches the add calls, including ones rejected as
            // duplicates, so the printed total can exceed the distinct links.
            int deputyCount = 0;
            foreach (UserSession Us in WFUser)
            {

                if (Us.AssignedDeputyUsers.Any() || Us.AssignedDeputyGroups.Any())
                {
                    foreach (string DeputyGroup in Us.AssignedDeputyGroups)
                    {
                        // Group deputies are found through their own Groups, e.g. user A with
                        // AssignedDeputyGroups [Team] makes every other member of Team a deputy
                        // for A.
                        foreach (UserSession ul in WFUser.FindAll(element => element.Groups.Contains(DeputyGroup)))
                        {
                            // Keeps a user from becoming their own deputy through a group they
                            // belong to.
                            if (Us.userGuid != ul.userGuid)
                            {
                                deputyCount++;
                                ul.AddUserToDeputyForUsers(Us.userGuid);
                                foreach (string s in Us.Groups)
                                {
                                    ul.AddGroupToDeputyGroups(s);
                                }
                            }
                        }
                    }
                    foreach (string s in Us.AssignedDeputyUsers)
                    {
                        // Guid.Parse throws FormatException on malformed text, which nothing here
                        // catches, so it stops ReadDeputies and ReadWFUser. A well-formed Guid
                        // with no matching user is skipped.
                        UserSession ul = GetWFUserByGuid(Guid.Parse(s));
                        if (ul != null)
                        {
                            deputyCount++;
                            ul.AddUserToDeputyForUsers(Us.userGuid);
                            foreach (string x in Us.Groups)
                            {
                                ul.AddGroupToDeputyGroups(x);
                            }
                        }
                    }

                }
            }
            Console.WriteLine("Deputylist created with: "+ deputyCount.ToString() + " Deputy entrys!");
        }

        /// <summary>
        /// Startup loader. It reads optional custom levels, replaces WFUser from users.usr, links
        /// deputies, sorts the list and appends one UserInfo per user. GetAllUserInfo is only
        /// appended to here, never cleared.
        /// </summary>
        public static void ReadWFUser()
        {
            // Only printed. The file checks below join the settings by plain concatenation, so
            // RootFolder and userManagers must carry their own trailing separators.
            Console.WriteLine(System.IO.Path.GetFullPath(System.IO.Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers)));
            if (System.IO.File.Exists(Settings.settings.RootFolder + Settings.settings.userManagers + "userlevels.xml"))
            {
                string uLevelXML = System.IO.File.ReadAllText(Settings.settings.RootFolder + Settings.settings.userManagers + "userlevels.xml");
                // Replaces UserLevel.levels wholesale. If the file is missing, any levels already
                // set stay as they were.
                UserLevel.levels = (List<UserLevel>)XSerializer.DeSerialize(typeof(List<UserLevel>), uLevelXML);
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("\nFound 'userlevels.xml' with:");
                Console.WriteLine(UserLevel.levels.Count.ToString() + " custom userlevel!");
            }
            if (System.IO.File.Exists(Settings.settings.RootFolder + Settings.settings.userManagers + "users.usr"))
            {
                Console.WriteLine("\nFound 'users.usr with:'");
                System.IO.StreamReader sr = new System.IO.StreamReader(Settings.settings.RootFolder + Settings.settings.userManagers + "users.usr");
                // XmlIgnore fields such as TimeOut, Online, DeputyGroups and DeputyForUsers come
                // back at their initializers, so every loaded session starts offline with no
                // deputy links.
                WFUser = XSerializer.DeSerialize(typeof(List<UserSession>), sr.ReadToEnd()) as List<UserSession>;
                Console.WriteLine(WFUser.Count.ToString() + " Users!");
                // Must follow the assignment above, because it walks the freshly loaded list and
                // fills the in-memory deputy fields.
                ReadDeputies();
                // Sorted with UserComparer, so UserInfo entries below are appended in that order.
                WFUser.Sort(new UserComparer());
                foreach (UserSession tmpSM in WFUser)
                {
                    List<string> DeputyUsers = new List<string>();
                    // Stored deputy Guids are matched against Guid.ToString(), which is lowercase
                    // and hyphenated. An entry saved in uppercase or in braces finds nothing and
                    // is dropped.
                    foreach (string userID in tmpSM.AssignedDeputyUsers)
                    {
                        // Find returns null for an unknown guid, which is left out as in ReadDeputies.
                        UserSession deputy = WFUser.Find(key => key.userGuid.ToString() == userID);
                        if (deputy != null) DeputyUsers.Add(deputy.sAMAccountName);
                    }
                    UserInfo uI = new UserInfo()
                    {
                        FullName = tmpSM.UserFullName,
                        ID = tmpSM.userGuid.ToString(),
                        LoginName = tmpSM.sAMAccountName,
                        Role = tmpSM.UserLvl,
                        Online = false,
                        Groups = tmpSM.Groups,
                        Mandators = tmpSM.Mandators,
                        DeputyUsers = DeputyUsers,
                        DeputyGroups = tmpSM.AssignedDeputyGroups,
                        DeputyActive = tmpSM.DeputyActivated,
                        Mail = tmpSM.Mail
                    };
                    // The deputy period is set only when both ends are present. DateTime.Parse
                    // uses the current culture and throws on unreadable text, which aborts the
                    // load.
                    if (!String.IsNullOrEmpty(tmpSM.DeputyStart) && !String.IsNullOrEmpty(tmpSM.DeputyEnd))
                    {
                        uI.DeputyPeriodStart = DateTime.Parse(tmpSM.DeputyStart);
                        uI.DeputyPeriodEnd = DateTime.Parse(tmpSM.DeputyEnd);
                    }
                    // An empty level becomes "user". Only the empty string is tested, so a null
                    // level stays null.
                    uI.Role = uI.Role == "" ? "user" : uI.Role;
                    UserInfo.GetAllUserInfo.Add(uI);
                }
                sr.Close();
                sr.Dispose();
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("users.usr could not be found!");
            }
            Console.ForegroundColor = ConsoleColor.White;
        }

        /// <summary>
        /// Persists only the session's SortDefinitions as XML under the user's Guid. An unknown
        /// Guid leaves ReqUser null, and reading its SortDefinitions throws NullReferenceException.
        /// </summary>
        public static void Save(Guid UserG)
        {
            //overwrite userfile
            UserSession ReqUser = GetWFUserByGuid(UserG);
            FileWorker.SaveFile(UserG.ToString(), XSerializer.Serialize(typeof(UserSortDefinition), ReqUser.SortDefinitions), FileWorker.FileType.User, "");
        }
        /// <summary>
        /// Resolves a security identifier to the directory object's Guid by binding through the
        /// LDAP &lt;SID=...&gt; path form.
        /// </summary>
        public static Guid SidToGUID(System.Security.Principal.SecurityIdentifier sid)
        {
            DirectoryEntry entry = new DirectoryEntry($@"LDAP://<SID={sid.Value}>");
            return entry.Guid;
        }

        /// <summary>
        /// Matches only on userGuid, then returns the stored session rather than the argument, with
        /// its TimeOut pushed forward. Unlike LoginUser, it does not check the level or issue a new
        /// RequestCode.
        /// </summary>
        public static UserSession ValidateUser(UserSession usession)
        {
            if (usession == null)
            {
                return null;
            }
            UserSession ret = null;
            foreach (UserSession ui in WFUser)
            {
                if (ui.userGuid == usession.userGuid)
                {
                    ui.TimeOut = DateTime.Now.Ticks + TimeSpan.FromSeconds(Settings.settings.SessionTimeOut).Ticks;
                    ret = ui;
                    break;
                }
            }
            if (ret != null)
            {
                return ret;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Backs the Users indexer with the same first-match scan as GetWFUserByGuid.
        /// </summary>
        private static UserSession getUser(Guid g)
        {
            foreach (UserSession ui in WFUser)
            {
                if (ui.userGuid == g)
                {
                    return ui;
                }
            }
            return null;
        }
    }
}
