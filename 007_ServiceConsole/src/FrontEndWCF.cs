/*
 * Implements the front-end WCF service contract, with one public method per client call. Most
 * calls first pass the client's UserSession through UserManagement.ValidateUser, then answer with
 * a response whose RequestUser is the validated session, or whose ErrorMsg is "Invalid
 * userrequest" when validation yields null. Job operations read and change the shared
 * Core.OpenJobs by GUID and persist through job.Save. User data lives in UserManagement.WFUser and
 * is written to users.usr as a serialized List<UserSession>. RefreshUser builds a per-user job
 * list under listLock and registers the caller's callback channel in Core.onlineUsers, and GetNext
 * then drains that list in batches of up to 100.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Data.Odbc;
using System.Text;
using LDAP.Models;
using System.IO;
using GalveRixLib;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using GalveRixLib.WAPI;
using GalveRixLib.Models;
using System.Reflection;
using GalveRixLib.DataSources;

namespace ServiceConsole
{
    /// <summary>
    /// The two instance dictionaries hold per-caller working data: job batches waiting to be
    /// fetched and uploaded bytes. Users, jobs and online connections live in the static stores of
    /// UserManagement and Core.
    /// </summary>
    public class FrontEndWCF : IFrontEndWCF
    {
        #region Interface Methods

        /// <summary>
        /// Static map from a GUID to a list of strings, shared by every instance of the service.
        /// </summary>
        public static Dictionary<Guid, List<string>> MapsToRemoveFromGroup = new Dictionary<Guid, List<string>>();

        /// <summary>
        /// Appends the given attribute to an open job and saves the job. An invalid session returns
        /// an empty response that has neither RequestUser nor ErrorMsg set.
        /// </summary>
        public EpicResponse AddAttributeToJob(Guid jobId,WFAttribute attribute, UserSession userSession)
        {
            userSession = UserManagement.ValidateUser(userSession);
            var toRet = new EpicResponse();

            if (userSession != null)
            {
                var job = Core.OpenJobs[jobId];
                if (job != null)
                    job.Attributes.Add(attribute);

                job.Save();
                toRet.RequestUser = userSession;
            }

            return toRet;
        }
        /// <summary>
        /// Overwrites the Value of the first attribute whose Caption equals attributeCaption
        /// exactly, so the match is case-sensitive, then saves the job. The returned response
        /// carries no user and no error in every case.
        /// </summary>
        public EpicResponse ChangeAttributeInJob(Guid jobId, string attributeCaption, string value, UserSession userSession)
        {
            userSession = UserManagement.ValidateUser(userSession);
            var toRet = new EpicResponse();

            if (userSession != null)
            {
                var job = Core.OpenJobs[jobId];
                if (job != null)
                {
                    var att = job.Attributes.Find((WFAttribute Attribute) => Attribute.Caption.Equals(attributeCaption));
                    att.Value = value;
                    job.Save();
                }
            }

            return toRet;
        }

        public EpicResponse AddFileToJob(Guid jobId, string fileName, string Base64String, UserSession userSession)
        {
            return new EpicResponse();
        }

        /// <summary>
        /// The job is handed to Core.AddJob, and the GUID it returns is the result. A Guid.Empty
        /// result is reported to the client as "Invalid userrequest", and RequestUser holds
        /// whatever ValidateUser returned, which may be null.
        /// </summary>
        public TaskOperationResponse AddJob(Job job, UserSession userSession)
        {
            userSession = UserManagement.ValidateUser(userSession);
            var toRet = new TaskOperationResponse();

            toRet.RequestUser = userSession;

            toRet.JobGUID = Core.AddJob(job);

            if (toRet.JobGUID == Guid.Empty)
                toRet.ErrorMsg = "Invalid userrequest";

            return toRet;
        }

        /// <summary>
        /// Takes a bare user GUID with no session check. It sets two flags in that user's
        /// SortDefinitions and persists them through UserManagement.Save.
        /// </summary>
        public EpicResponse ChangeAutoOpen(Guid user, bool AutoOpen, bool Empty)
        {
            UserManagement.GetWFUserByGuid(user).SortDefinitions.AutoOpenNextTask = AutoOpen;
            UserManagement.GetWFUserByGuid(user).SortDefinitions.showEmptyTabs = Empty;
            UserManagement.Save(user);
            return new EpicResponse();
        }

        /// <summary>
        /// Toggles a deputy: the deputy GUID, stored as a string, is removed if it is already in
        /// the user's AssignedDeputyUsers and added otherwise. For example, calling this twice with
        /// the same deputy leaves the list as it was. It returns false when the deputy is not a
        /// known user or is the user themself.
        /// </summary>
        public bool ChangeDeputy(Guid user, Guid deputy)
        {
            if (UserManagement.GetWFUserByGuid(deputy) == null)
                return false;

            if (user != deputy)
            {
                var sUser = UserManagement.GetWFUserByGuid(user);

                var index = sUser.AssignedDeputyUsers.FindIndex(element => element == deputy.ToString());
                if (index != -1)
                {
                    sUser.AssignedDeputyUsers.RemoveAt(index);
                }
                else
                {
                    sUser.AssignedDeputyUsers.Add(deputy.ToString());
                }

                // The whole WFUser list is serialized, not only the changed user, and the write is
                // queued as a FileAction rather than done directly.
                var serializedFile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);

                FileAction fa = FileAction.CreateNewFile(Path.Combine(Settings.settings.userManagers,"users.usr"), serializedFile);
                FileAction.Add(fa);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same toggle as ChangeDeputy, but for group names in AssignedDeputyGroups. The match is
        /// exact and case-sensitive, and the group name is not checked against known groups, so the
        /// method always reports true.
        /// </summary>
        public bool ChangeDeputyGroup(Guid user, string deputy)
        {
            var wfUser = UserManagement.GetWFUserByGuid(user);

            var index = wfUser.AssignedDeputyGroups.FindIndex(element => element == deputy);
            if (index != -1)
            {
                wfUser.AssignedDeputyGroups.RemoveAt(index);
            }
            else
            {
                wfUser.AssignedDeputyGroups.Add(deputy);
            }
            var serializedFile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);

            FileAction fa = FileAction.CreateNewFile(Path.Combine(Settings.settings.userManagers, "users.usr"), serializedFile);
            FileAction.Add(fa);

            return true;
        }

        /// <summary>
        /// Echoes its input back to the caller unchanged.
        /// </summary>
        public string DebugWrite(string write)
        {
            return write;
        }

        /// <summary>
        /// Returns an open job together with its workflow history. Only read-only superusers go
        /// through an access check. When that check fails, the job is still returned, but ErrorMsg
        /// is "READONLY" so the client can show it without edit rights. An unknown TaskID returns
        /// job null and no error message.
        /// </summary>
        public TaskResponse EditTask(UserSession providedUserSession, Guid TaskID)
        {
            UserSession trueUserSession;

            trueUserSession = UserManagement.ValidateUser(providedUserSession);

            var toRet = new TaskResponse();

            if (trueUserSession != null)
            {
                bool accessPrivileges = false;

                toRet.RequestUser = trueUserSession;


                if (Core.OpenJobs.ContainsKey(TaskID))
                {
                    Job job = Core.OpenJobs[TaskID];

                    toRet.History = GetHistory(job.WorkFlowID);

                    toRet.ErrorMsg = "";

                    // A read-only superuser is either MaxLVL "superuserReadOnly", or "superuser"
                    // while the superUserReadOnly setting is on. The same condition appears again
                    // before the READONLY flag is set, so other roles never get that flag.
                    if (trueUserSession.MaxLVL == "superuserReadOnly" || (trueUserSession.MaxLVL == "superuser" && Settings.settings.superUserReadOnly))
                    {
                        //Attempted superuserRead only access, need to check if user has access to read job
                        foreach (var user in job.Users)
                        {
                            // First check, for each user assigned to the job: the caller is that
                            // user, the caller has that user as a deputy user, or one of that
                            // user's groups is in the caller's deputy groups.
                            if (user.guid == trueUserSession.userGuid)
                            {
                                accessPrivileges = true;
                                break;
                            }
                            if (trueUserSession.AssignedDeputyUsers.Contains(user.guid.ToString()))
                            {
                                accessPrivileges = true;
                                break;
                            }

                            // A user who has been removed has no groups.
                            UserSession Holder = UserManagement.GetWFUserByGuid(user.guid);
                            // An assigned GUID with no matching user yields null, which is turned
                            // into an empty group list so the loop simply does nothing.
                            foreach (string x in Holder?.Groups ?? new List<string>())
                            {
                                if (trueUserSession.AssignedDeputyGroups.Contains(x))
                                {
                                    accessPrivileges = true;
                                    break;
                                }
                            }
                        }
                        if (!accessPrivileges)
                        {
                            // Second check: a group of the job matches a group of the caller. Both
                            // sides are lower-cased, so "Sales" matches "sales".
                            foreach (EString x in job.Groups)
                            {
                                foreach (var y in trueUserSession.Groups)
                                {
                                    if (y.ToLower() == x.str.ToLower())
                                    {
                                        accessPrivileges = true;
                                        break;
                                    }
                                }
                                if (accessPrivileges)
                                { break; }
                            }
                        }

                        //check if user has assigned deputygroups that are sufficient to open job
                        if (!accessPrivileges)
                        {
                            // Third check, in the reverse direction: an assigned user has named
                            // the caller as a deputy user, or has one of the caller's groups among
                            // their deputy groups. These group lookups use Contains and are
                            // case-sensitive.
                            foreach (EGUID x in job.Users)
                            {
                                var assignedUser = UserManagement.GetWFUserByGuid(x.guid);
                                if (assignedUser != null)
                                {
                                    if (assignedUser.AssignedDeputyUsers.Contains(trueUserSession.userGuid.ToString()))
                                    {
                                        accessPrivileges = true;
                                        break;
                                    }
                                    foreach (var y in trueUserSession.Groups)
                                    {
                                        if (assignedUser.AssignedDeputyGroups.Contains(y))
                                        {
                                            accessPrivileges = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    toRet.job = job;
                    if (!accessPrivileges && ((Settings.settings.superUserReadOnly && trueUserSession.MaxLVL == "superuser") || (trueUserSession.MaxLVL == "superuserReadOnly")))
                        toRet.ErrorMsg = "READONLY";

                    return toRet;
                }
                else
                {
                    toRet.job = null;
                    return toRet;
                }
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
                return toRet;
            }
        }

        public bool ForceSend(Guid userID)
        {
            return true;
        }
        /// <summary>
        /// Returns directory users only when LdapRootPath is not "LOCAL". For a local setup, Users
        /// stays unset with no error. Any exception from the directory read becomes the message
        /// "could not read ADUsers".
        /// </summary>
        public UserSessionsResponse GetADUsers(UserSession userSession)
        {
            UserSession trueUserSession = null;

            trueUserSession = UserManagement.ValidateUser(userSession);

            var toRet = new UserSessionsResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;

                try
                {
                    if (Settings.settings.LdapRootPath != "LOCAL")
                        toRet.Users = UserManagement.ReadAdUsers();
                }
                catch
                {
                    toRet.ErrorMsg = "could not read ADUsers";
                }
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        public DownloadTicket GetDownloadTicket(System.Guid id)
        {
            string file = "";
            var toRet = DownloadTicket.Create(file);
            toRet.FilePath = new FileInfo(file).Name;
            return toRet;
        }

        /// <summary>
        /// Only validates the session. The response carries the user or the error, and no job data.
        /// </summary>
        public EpicResponse GetJobs(GalveRixLib.UserSession userSession)
        {
            var trueUserSession = GalveRixLib.UserManagement.ValidateUser(userSession);
            EpicResponse toRet = new EpicResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Hands out the job list that RefreshUser prepared, at most 100 entries per call. An FJob
        /// with ID Guid.Empty marks the end of the list. For example, 250 prepared jobs come back
        /// as 100, then 100, then 50 plus the end marker. After that the list is removed, so any
        /// further call returns only the marker.
        /// </summary>
        public List<FJob> GetNext(Guid userID)
        {
            List<FJob> responseList = new List<FJob>();

            if (tempLists.ContainsKey(userID))
            {
                Console.WriteLine("list found - send jobs");
                lock (listLock)
                {
                    int counter = 0;
                    foreach (FJob j in tempLists[userID])
                    {
                        counter++;
                        responseList.Add(j);
                        // counter is raised before this test, so the loop breaks right after the
                        // 100th job has been added.
                        if (counter > 99)
                            break;
                    }

                    // The handed-out jobs are removed from the stored list inside the same lock,
                    // so a concurrent RefreshUser cannot interleave between the copy and the
                    // removal.
                    foreach (var responseJob in responseList)
                        tempLists[userID].Remove(responseJob);

                    if (tempLists[userID].Count == 0)
                    {
                        Console.WriteLine("no job left");
                        responseList.Add(new FJob() { ID = Guid.Empty });
                        tempLists.Remove(userID);
                    }
                }
            }
            else
            {
                Console.WriteLine("list empty ...");
                responseList.Add(new FJob() { ID = Guid.Empty });
            }
            return responseList;
        }

        /// <summary>
        /// Returns the attribute list of an open job. An unknown TaskID leaves Attributes at its
        /// default, while a job whose own ID differs from its key gets Attributes explicitly set to
        /// null.
        /// </summary>
        public AttributeResponse GetTaskAttributes(Guid TaskID, UserSession userSession)
        {
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            AttributeResponse toRet = new AttributeResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;

                if (Core.OpenJobs.ContainsKey(TaskID))
                {
                    Job job = Core.OpenJobs[TaskID];
                    if (job.ID == TaskID)
                    {
                        toRet.Attributes = job.Attributes;
                        return toRet;
                    }
                    else
                    {
                        toRet.Attributes = null;
                        return toRet;
                    }
                }
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Guards tempLists: RefreshUser replaces a user's list under this lock, and GetNext copies
        /// and shrinks it under the same lock.
        /// </summary>
        private object listLock = new object();

        /// <summary>
        /// Upload buffers keyed by an ID. SaveImageStream appends each received chunk to the buffer
        /// for its ID.
        /// </summary>
        private Dictionary<Guid, List<byte>> tempFiles = new Dictionary<Guid, List<byte>>();

        /// <summary>
        /// Job lists per user GUID, filled by RefreshUser and drained by GetNext.
        /// </summary>
        private Dictionary<Guid, List<FJob>> tempLists = new Dictionary<Guid, List<FJob>>();

        public Thread Cleaner;

        /// <summary>
        /// Writes a request file for a new job as four UTF-8 lines: the type, the caller's
        /// sAMAccountName, the caller's groups joined by commas, and the workflow ID. For example,
        /// groups ["A","B"] give the line "A,B", because the trailing comma and spaces are trimmed.
        /// A user with no groups gives an empty third line.
        /// </summary>
        public void CreateJob(string type, UserSession userSession, Guid wfId)
        {
            string jobFormatString = type;
            jobFormatString += Environment.NewLine;
            jobFormatString += userSession.sAMAccountName;
            jobFormatString += Environment.NewLine;

            // Core.GetDeviatingPath is asked for a type-specific location with the key "new". An
            // empty result means the default newFolder is used.
            var deviatingPath = Core.GetDeviatingPath(type, "new");

            foreach (string s in userSession.Groups)
            {
                jobFormatString += s + ",";
            }
            jobFormatString = jobFormatString.TrimEnd(new char[] { ',',' ' });
            var id = wfId;
            jobFormatString += Environment.NewLine;
            jobFormatString += id.ToString();

            byte[] data = Encoding.UTF8.GetBytes(jobFormatString);
            // The UTF-8 preamble bytes are put in front of the data and the whole array is decoded
            // back into a string. Encoding.GetString keeps the preamble as the U+FEFF character,
            // so the written file begins with a byte order mark.
            byte[] result = Encoding.UTF8.GetPreamble().Concat(data).ToArray();
            var e = new UTF8Encoding(true);

            string location = Settings.settings.RootFolder;

            if (deviatingPath != "")
            {
                if (!Directory.Exists(deviatingPath))
                {
                    Directory.CreateDirectory(deviatingPath);
                }
                // The deviating path is appended to RootFolder by plain string concatenation, so
                // it must carry its own separator where one is needed.
                location += deviatingPath;
            }
            else
            {
                location += Settings.settings.newFolder;
            }
            // The file name is the current DateTime ticks with ".txt", for example
            // "638000000000000000.txt", so names grow with time.
            File.WriteAllText(Path.Combine(location, DateTime.Now.Ticks.ToString() + ".txt"), e.GetString(result));
        }

        /// <summary>
        /// A plain registration: RefreshUser with an empty update level, which also replaces any
        /// existing connection of this user.
        /// </summary>
        public UserRegistResponse GetUser(Guid userGuid, Guid Request)
        {
            return RefreshUser(userGuid, Request, "");
        }

        /// <summary>
        /// Builds everything a client needs after logging on: a freshly filtered job list, which is
        /// stored in tempLists for GetNext, along with visible attributes, groups, domain servers,
        /// modules, settings, permissions and the user directory. When newUserUpdatelvl is empty,
        /// this also makes the caller's callback channel the one active connection for the user.
        /// </summary>
        public UserRegistResponse RefreshUser(Guid userGuid, Guid Request, string newUserUpdatelvl)
        {
            var toRet = new UserRegistResponse();

            UserSession us = new UserSession() { userGuid = userGuid, RequestCode = Request };
            toRet.RequestUser = UserManagement.ValidateUser(us);
            if (toRet.RequestUser == null)
            {
                toRet.ErrorMsg = "Invalid userrequest";
                return toRet;
            }
            // Resetting lastFUpdate to 0 on the validated session starts change tracking for this
            // user from zero.
            toRet.RequestUser.lastFUpdate = 0;
            us.dtLastUpdate = DateTime.MinValue;

            // MaxLVL is taken from the first UserLevel whose name equals the user's UserLvl, as
            // that level's syslvl text. If no level matches and MaxLVL is still null, it falls
            // back to the UserLvl string itself.
            foreach (var z in UserLevel.levels)
                if (z.name == toRet.RequestUser.UserLvl)
                {
                    toRet.RequestUser.MaxLVL = z.syslvl.ToString();
                    break;
                }

            if (toRet.RequestUser.MaxLVL == null)
                toRet.RequestUser.MaxLVL = toRet.RequestUser.UserLvl;

            if (newUserUpdatelvl != "")
            {
                Console.WriteLine("new updatelvl: " + newUserUpdatelvl);
            }

            toRet.CurrentUserJobs = new List<FJob>();

            Dictionary<string, int> d;
            // d is created fresh for each call and handed to Core.FilterJobsForUser. It is not
            // read again in this method.
            lock (listLock)
            {
                d = new Dictionary<string, int>();
                if (!tempLists.ContainsKey(userGuid))
                    tempLists.Add(userGuid, Core.FilterJobsForUser(d, toRet.RequestUser.userGuid, Guid.Empty));
                else
                    tempLists[userGuid] = Core.FilterJobsForUser(d, toRet.RequestUser.userGuid, Guid.Empty);
            }

            // Only attribute templates for which VisibleForUser returns true for this user are
            // sent.
            toRet.VisibleAttributes = new List<AttributesTemplate>();
            foreach (AttributesTemplate at in Settings.settings.VisibleAttributes)
                if (at.VisibleForUser(toRet.RequestUser))
                    toRet.VisibleAttributes.Add(at);

            toRet.userGroups = UserRegistResponse.UserGroups;
            List<string> DomainServerNames = new List<string>();
            foreach (DomainServerInformation dsi in DomainServerInformation.Servers)
                DomainServerNames.Add(dsi.ServerName);
            toRet.DomainServerNames = DomainServerNames;
            toRet.ActiveModuls = Settings.settings.Moduls;
            toRet.FileLength = Core.MaxFileLength;
            toRet.sets = Settings.SetDict;
            toRet.Groups = UserManagement.GetUserGroups();
            toRet.Groups.Sort();
            toRet.JobPermissions = NewJobPermissions.Permissions;
            toRet.AdminModes = AdminModeOptions.GetModes(toRet.RequestUser);
            // Maps every known user GUID to a display name. Disabled users get a fixed marker in
            // front of their name so the client can tell them apart. Dictionary.Add throws if
            // WFUser holds two entries with the same GUID.
            Dictionary<Guid, string> systemUsers = new Dictionary<Guid, string>();
            foreach (UserSession us1 in UserManagement.WFUser)
            {
                if (us1.UserLvl == "disabled")
                    systemUsers.Add(us1.userGuid, "[__USR__DSBL__]" + us1.UserFullName);
                else
                    systemUsers.Add(us1.userGuid, us1.UserFullName);
            }
            toRet.SystemUsers = systemUsers;
            toRet.VisiblePositions = Settings.settings.VisiblePositions;
            // For example, publicUrl "srv" and port 8080 give "srv:8080".
            toRet.baseURL = Settings.settings.publicUrl + ":" + Settings.settings.FrontEndListenPort.ToString();

            // On a fresh registration, a client already registered for this user is told to close.
            // If calling that client fails, its entry is dropped instead.
            if (Core.onlineUsers.ContainsKey(userGuid) && newUserUpdatelvl == "")
            {
                try
                {
                    Core.onlineUsers[userGuid].Kick("Sie haben sich an einem anderen PC angemeldet");
                }
                catch
                {
                    IClient client;
                    Core.onlineUsers.TryRemove(userGuid, out client);
                }
            }

            // The old entry is removed before the caller's own callback channel is added, so
            // TryAdd normally succeeds. A single retry after one second covers a concurrent add
            // for the same GUID. If both attempts fail, the error code [004] is returned. This
            // needs OperationContext.Current, so it must run inside a WCF operation on a duplex
            // channel.
            if (newUserUpdatelvl == "")
            {
                IClient KickMe;
                Core.onlineUsers.TryRemove(userGuid, out KickMe);
                var success = Core.onlineUsers.TryAdd(userGuid, OperationContext.Current.GetCallbackChannel<IClient>());
                if (!success)
                {
                    Thread.Sleep(1000);
                    success = Core.onlineUsers.TryAdd(userGuid, OperationContext.Current.GetCallbackChannel<IClient>());
                }
                if (!success)
                {
                    toRet.ErrorMsg = "Fehler bei der Anmeldung[004]";
                }
            }
            return toRet;
        }
        /// <summary>
        /// Replaces the stored callback channel for GUID g with the caller's channel, without
        /// validating a session. The lock is taken on the onlineUsers object itself.
        /// </summary>
        public string ReRegistUser(Guid g)
        {
            Console.WriteLine("reconnect " + g.ToString());
            lock (Core.onlineUsers)
            {
                Core.onlineUsers[g] = OperationContext.Current.GetCallbackChannel<IClient>();
            }
            return g.ToString();
        }

        /// <summary>
        /// Returns Core.GetUserStats for any validated session.
        /// </summary>
        public UserSessionsResponse GetUserStats(UserSession userSession)
        {
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);

            var toRet = new UserSessionsResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;
                toRet.Users = Core.GetUserStats();
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Merges an imported user list into WFUser. Imported users that already exist keep their
        /// stored login state, sort settings and deputies. New users get defaults. After the merge,
        /// the list is saved with a backup of the old file, the UserInfo cache is rebuilt, and
        /// BlockLogin is cleared. isLDAP marks a directory import: new users get no password hash,
        /// and remaining users without one are disabled.
        /// </summary>
        public bool Inject(List<UserSession> injectUsers, bool isLDAP = true)
        {
            var ldapUserGuids = new HashSet<Guid>();
            List<UserSession> newUsers = new List<UserSession>();
            foreach (UserSession u in injectUsers)
            {
                bool found = false;
                foreach (UserSession wfUser in UserManagement.WFUser)
                {
                    if (wfUser.userGuid == u.userGuid)
                    {
                        // The stored state is copied onto the incoming object. The incoming
                        // object, not the stored one, is what ends up in WFUser, so only directory
                        // fields such as name and groups come from the import.
                        u.Valid = wfUser.Valid;
                        u.UserHash = wfUser.UserHash;
                        u.toImport = wfUser.toImport;
                        u.TimeOut = wfUser.TimeOut;
                        u.SortDefinitions = wfUser.SortDefinitions;
                        u.RequestCode = wfUser.RequestCode;
                        u.PasswordHash = wfUser.PasswordHash;
                        u.lastFUpdate = wfUser.lastFUpdate;
                        u.dtLastUpdate = wfUser.dtLastUpdate;
                        u.AssignedDeputyUsers = wfUser.AssignedDeputyUsers;
                        u.AssignedDeputyGroups = wfUser.AssignedDeputyGroups;
                        u.DeputyActivated = wfUser.DeputyActivated;
                        u.DeputyStart = wfUser.DeputyStart;
                        u.DeputyEnd = wfUser.DeputyEnd;
                        found = true;
                        break;
                    }
                }
                try
                {
                    // The stored entry is taken out here. Any exception, for example when no entry
                    // exists, is ignored.
                    UserManagement.WFUser.Remove(UserManagement.GetWFUserByGuid(u.userGuid));
                }
                catch { }
                if (!found)
                {
                    // A new user starts valid and marked toImport, with a timeout five minutes
                    // from now, default sorting, no request code, and empty deputy lists.
                    u.Valid = true;
                    u.UserHash = "";
                    u.toImport = true;
                    u.TimeOut = DateTime.Now.AddMinutes(5).Ticks;
                    u.SortDefinitions = new UserSortDefinition();
                    u.RequestCode = Guid.Empty;
                    if (isLDAP)
                        u.PasswordHash = "";
                    u.lastFUpdate = 0;
                    u.dtLastUpdate = DateTime.MinValue;
                    u.AssignedDeputyUsers = new List<string>();
                    u.AssignedDeputyGroups = new List<string>();
                }
                // A fixed GUID string is stripped from the deputy list. List.Remove drops only its
                // first occurrence.
                if (u.AssignedDeputyUsers.Contains("00000000-1337-0000-0000-000000000000"))
                {
                    u.AssignedDeputyUsers.Remove("00000000-1337-0000-0000-000000000000");
                }
                ldapUserGuids.Add(u.userGuid);
                newUsers.Add(u);
            }
            // At this point WFUser holds only users that were not in the import. For a directory
            // import, any of them without a PasswordHash, meaning not a local password account, is
            // set to "disabled". Local password accounts stay active.
            foreach (UserSession user in UserManagement.WFUser)
            {
                if (isLDAP)
                {
                    if (string.IsNullOrEmpty(user.PasswordHash))
                    {
                        user.UserLvl = "disabled";
                    }
                }
                if (user.AssignedDeputyUsers.Count != 0)
                {
                    if (user.AssignedDeputyUsers.Contains("00000000-1337-0000-0000-000000000000"))
                    {
                        user.AssignedDeputyUsers.Remove("00000000-1337-0000-0000-000000000000");
                    }
                }
            }

            // Remove deputies whose users no longer exist in the imported list
            foreach (UserSession user in newUsers)
            {
                // The loop runs only when AssignedDeputyUsers is a public property of the runtime
                // type, because GetProperty returns null for a field.
                if (user.GetType().GetProperty(nameof(user.AssignedDeputyUsers)) != null)
                {
                    foreach (var guid in user.AssignedDeputyUsers.ToList())
                    {
                        // A deputy survives only if its GUID belongs to an imported user, so a
                        // deputy pointing at a non-imported user is removed as well. Guid.Parse
                        // throws FormatException for an entry that is not GUID text, and that ends
                        // Inject.
                        if (!ldapUserGuids.Contains(Guid.Parse(guid)))
                        {
                            user.AssignedDeputyUsers.Remove(guid);
                        }
                    }
                }
            }

            // Removes any remaining stored entry with the GUID of an imported user before the
            // imported objects are added. This keeps WFUser to one entry per GUID.
            List<UserSession> removeUsers = UserManagement.WFUser.Where(x => newUsers.Any(y => y.userGuid == x.userGuid)).ToList();
            foreach (var user in removeUsers)
            {
                UserManagement.WFUser.Remove(user);
            }

            UserManagement.WFUser.AddRange(newUsers);

            // Remove useless connections from Core.onlineUsers
            foreach (KeyValuePair<Guid, IClient> entry in Core.onlineUsers)
            {
                try
                {
                    if (UserManagement.GetWFUserByGuid(entry.Key).UserLvl == "disabled")
                    {
                        entry.Value.Kick("Von System getrennt");
                    }
                }
                catch
                {
                    Console.WriteLine("error - try again in a few seconds");
                }
            }

            UserManagement.ReadDeputies();

            var serializedFile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);
            // The old file is copied aside, over a backup of the same second, so the new one is always written.
            if (File.Exists(Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users.usr")))
                File.Copy(Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users.usr"), Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users[" + DateTime.Now.ToString("yyyyMMddHHmmss") + "].usr"), true);

            File.WriteAllText(Settings.settings.RootFolder + Settings.settings.userManagers + "users.usr", serializedFile);

            // The UserInfo list is cleared and rebuilt from WFUser, so it ends up holding exactly
            // one entry per user.
            UserInfo.GetAllUserInfo.Clear();

            foreach (var user in UserManagement.WFUser)
            {
                var DeputyUsers = new List<string>();

                foreach (var userID in user.AssignedDeputyUsers)
                {
                    // Deputy GUIDs are shown as account names. Each must match a user in WFUser;
                    // otherwise Find returns null and reading sAMAccountName throws.
                    DeputyUsers.Add(UserManagement.WFUser.Find(key => key.userGuid.ToString() == userID).sAMAccountName);
                }

                UserInfo userInfo;
                // The deputy period is set only when both the start and end strings are present.
                // DateTime.Parse reads them with the current culture.
                if (!string.IsNullOrEmpty(user.DeputyStart) && !string.IsNullOrEmpty(user.DeputyEnd))
                {
                    userInfo = new UserInfo
                    {
                        FullName = user.UserFullName,
                        ID = user.userGuid.ToString(),
                        LoginName = user.sAMAccountName,
                        Role = user.UserLvl,
                        Online = false,
                        Groups = user.Groups,
                        Mandators = user.Mandators,
                        DeputyUsers = DeputyUsers,
                        DeputyGroups = user.AssignedDeputyGroups,
                        DeputyActive = user.DeputyActivated,
                        DeputyPeriodStart = DateTime.Parse(user.DeputyStart),
                        DeputyPeriodEnd = DateTime.Parse(user.DeputyEnd),
                        Mail = user.Mail
                    };
                }
                else
                {
                    userInfo = new UserInfo
                    {
                        FullName = user.UserFullName,
                        ID = user.userGuid.ToString(),
                        LoginName = user.sAMAccountName,
                        Role = user.UserLvl,
                        Online = false,
                        Groups = user.Groups,
                        Mandators = user.Mandators,
                        DeputyUsers = DeputyUsers,
                        DeputyGroups = user.AssignedDeputyGroups,
                        DeputyActive = user.DeputyActivated,
                        Mail = user.Mail
                    };
                }

                // An empty role is reported as "user".
                if (userInfo.Role == "")
                {
                    userInfo.Role = "user";
                }
                UserInfo.GetAllUserInfo.Add(userInfo);
            }
            Core.CheckUserInJobs();
            // Login and PerformAXLogin refuse every attempt while BlockLogin is set. Finishing an
            // import clears it.
            Core.BlockLogin = false;
            return true;
        }

        /// <summary>
        /// Reports who holds a task's lock. The response is filled only when the task is open and
        /// has an EditingBy value; otherwise it comes back empty, with RequestUser unset as well.
        /// </summary>
        public UserInformationResponse IsInUse(Guid task, UserSession userSession)
        {
            UserInformationResponse toRet = new UserInformationResponse();
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            if (trueUserSession != null)
            {
                if (Core.OpenJobs.ContainsKey(task))
                {
                    Job job = Core.OpenJobs[task];
                    if (job.EditingBy != null)
                    {
                        toRet.RequestUser = trueUserSession;
                        // The user who holds the task's lock, if anyone does.
                        toRet.userSession = UserManagement.GetWFUserByGuid(LockService.GetObjectLockUserID(task)?.UserId ?? Guid.Empty);
                    }
                }
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Only calls ValidateUser and discards the result.
        /// </summary>
        public void KeepAlive(UserSession us) { UserManagement.ValidateUser(us); }

        /// <summary>
        /// Tells the user's client that the session has expired and removes its entry. The removal
        /// happens whether or not Kick throws.
        /// </summary>
        public void KickMe(Guid user)
        {
            if (Core.onlineUsers.ContainsKey(user))
            {
                IClient client;
                try
                {
                    Core.onlineUsers[user].Kick("Die sitzung ist abgelaufen.");
                    Core.onlineUsers.TryRemove(user, out client);
                }
                catch
                {
                    Core.onlineUsers.TryRemove(user, out client);
                }
            }
        }

        //Handles login request sent by user
        public EpicResponse Login(string name, string password, string DomainServerName)
        {
            // foundNonDomainLogin marks an account with a stored password hash, which is checked
            // locally instead of against the directory.
            bool foundNonDomainLogin = false;

            Console.WriteLine(DateTime.Now.ToString() + " " + name + " trying login manual");

            var toRet = new EpicResponse();

            if (Core.BlockLogin)
            {
                toRet.ErrorMsg = "blocked Login";
                toRet.RequestUser = null;
                return toRet;
            }

            LDAPPaths Selected = null;

            // The account name is compared case-insensitively. Any matching user with a non-empty
            // PasswordHash makes this a local login, and no LDAP path is selected.
            if (UserManagement.WFUser.Any(x => x.sAMAccountName.ToLower() == name.ToLower() && !string.IsNullOrEmpty(x.PasswordHash)))
            {
                foundNonDomainLogin = true;
            }
            else
            {
                // With several LDAP paths, the client must name a domain that equals a path's
                // LDAPDomain. With one path, that path is used whatever was sent. With no paths at
                // all, First throws, outside the try block.
                if (Core.LDAPPaths.Count > 1)
                {
                    if (DomainServerName != "")
                    {
                        Selected = Core.LDAPPaths.Find((LDAPPaths x) => x.LDAPDomain == DomainServerName);
                    }
                }
                else
                {
                    Selected = Core.LDAPPaths.First();
                }
            }

            if (!foundNonDomainLogin && Selected == null && !Settings.settings.SetupModeActive)
            {
                toRet.ErrorMsg = "invalid Domain";
                toRet.RequestUser = null;
                return toRet;
            }

            // In setup mode, the user is found by name alone, with no password check. The first
            // matching user who is not disabled is logged in. When several paths exist and one is
            // selected, a name match in another domain only records "invalid Domain" and the
            // search continues. If no user matches, an empty response is returned.
            if (Settings.settings.SetupModeActive)
            {
                bool found = false;
                foreach (UserSession user in UserManagement.WFUser)
                {
                    if (Selected != null)
                    {
                        if (name.ToLower() == user.sAMAccountName.ToLower() && user.UserLvl != "disabled")
                        {
                            if (Core.LDAPPaths.Count == 1)
                            {
                                found = true;
                            }
                            else if (user.LDAPDomain == DomainServerName)
                            {
                                found = true;
                            }
                            else if (user.LDAPDomain != DomainServerName)
                            {
                                found = false;
                                toRet.ErrorMsg = "invalid Domain";
                                toRet.RequestUser = null;
                            }
                        }
                    }
                    else
                    {
                        if (name.ToLower() == user.sAMAccountName.ToLower() && user.UserLvl != "disabled")
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        // A new RequestCode is set both in the UserManagement.Users entry and on
                        // the WFUser object before LoginUser runs.
                        UserManagement.Users[user.userGuid].RequestCode = Guid.NewGuid();
                        user.RequestCode = Guid.NewGuid();

                        if (UserManagement.LoginUser(user.userGuid) != null)
                        {
                            toRet.RequestUser = user;
                        }
                        toRet.ErrorMsg = "success";
                        return toRet;
                    }
                }
                return toRet;
            }

            try
            {
                if (UserManagement.WFUser.Count != 0)
                {
                    if (foundNonDomainLogin)
                    {
                        // The hash is built from the lower-cased name and the Base64-decoded
                        // password, so "Admin" and "admin" with the same password give the same
                        // hash. It must equal the stored PasswordHash of a user with that name.
                        string pwHash = Encryption.CreateSHAHash(Encryption.Create_SHA1_String(name.ToLower(), Encryption.B64Decode(password)));
                        var LoginUser = UserManagement.WFUser.Find(x => x.sAMAccountName.ToLower() == name.ToLower() && x.PasswordHash == pwHash);
                        if (LoginUser != null)
                        {
                            toRet.RequestUser = LoginUser;
                            toRet.ErrorMsg = "Success";
                        }
                        else
                        {
                            toRet.ErrorMsg = "wrong credentials";
                            toRet.RequestUser = null;
                        }
                    }
                    else
                    {
                        // A successful SimpleWfAdGear.Login ends the call here, provided a user
                        // with that name exists. The loop keeps the first matching user who is not
                        // disabled; if all matches are disabled, it keeps the last one, and
                        // LoginUser then answers null, reported as "disabled". If this login
                        // fails, or no user matches, the code goes on to bind against the
                        // directory.
                        if (SimpleWfAdGear.Login(name, Encryption.B64Decode(password), DomainServerName))
                        {
                            Guid id = Guid.Empty;
                            foreach (UserSession x in UserManagement.WFUser)
                            {
                                if (x.sAMAccountName.ToLower() == name.ToLower())
                                {
                                    id = x.userGuid;
                                    if (x.UserLvl != "disabled")
                                    {
                                        break;
                                    }
                                }
                            }
                            if (id != Guid.Empty)
                            {
                                UserSession adUser = UserManagement.LoginUser(id);
                                if (adUser == null)
                                {
                                    toRet.ErrorMsg = "disabled";
                                    toRet.RequestUser = null;
                                }
                                else
                                {
                                    toRet.RequestUser = adUser;
                                    toRet.ErrorMsg = "success";
                                }
                                return toRet;
                            }
                        }
                        // Without a selected path the machine's default domain is used; otherwise
                        // the server and container come from the path's LDAPPath.
                        PrincipalContext prinContext = null;
                        if (Selected == null)
                        {
                            prinContext = new PrincipalContext(ContextType.Domain);
                        }
                        else
                        {
                            string domain = Selected.LDAPPath.Replace("LDAP://", "");
                            string container = null;

                            // Check for OU if LDAPPath contains more than a domain
                            var splitDomain = domain.Split(new[] { '/' }, 2);
                            domain = splitDomain[0];
                            container = splitDomain.Length > 1 ? splitDomain[1] : null;

                            // Check if Password is empty
                            string ldapPassword = string.IsNullOrEmpty(Selected.LDAPPassword) ? "" : EntraIDHandler.DecryptSecret(Selected.LDAPPassword);

                            // Pass the extracted domain and optional container to PrincipalContext
                            if (container != null)
                            {
                                prinContext = new PrincipalContext(ContextType.Domain, domain, container, Selected.LDAPUsername, ldapPassword);
                            }
                            else
                            {
                                prinContext = new PrincipalContext(ContextType.Domain, domain, Selected.LDAPUsername, ldapPassword);
                            }

                        }

                        bool success = false;
                        string reason = "Unknown";

                        // An empty password is refused before any bind attempt.
                        if (password != "")
                        {
                            // The credentials count as valid when reading the "cn" property
                            // through a DirectoryEntry bound with them succeeds. A
                            // DirectoryServicesCOMException is reported as "wrong credentials".
                            // Any other exception is logged and leaves the reason "Unknown".
                            DirectoryEntry AdEntry = new DirectoryEntry(Selected.LDAPPath, name, Encryption.B64Decode(password));
                            try
                            {
                                AdEntry.RefreshCache(new[] { "cn" });
                                success = true;
                            }
                            catch (System.DirectoryServices.DirectoryServicesCOMException)
                            {
                                success = false;
                                reason = "wrong credentials";
                            }
                            catch (Exception e)
                            {
                                success = false;
                                Console.WriteLine(e.ToString());
                            }
                        }
                        else
                        {
                            toRet.ErrorMsg = "missing password";
                            toRet.RequestUser = null;
                            return toRet;
                        }

                        if (success)
                        {
                            Guid userGuid = Guid.Empty;

                            try
                            {
                                // The user GUID comes from the directory object. If the lookup
                                // fails, the GUID is taken from WFUser by name instead, unless the
                                // path has no service account name or password, which yields
                                // "cannot connect".
                                Principal pri = Principal.FindByIdentity(prinContext, name);
                                userGuid = Guid.Parse(pri.Guid.ToString());
                            }
                            catch
                            {
                                if (string.IsNullOrEmpty(Selected.LDAPUsername) && string.IsNullOrEmpty(Selected.LDAPPassword))
                                {
                                    toRet.ErrorMsg = "cannot connect";
                                    toRet.RequestUser = null;
                                    return toRet;
                                }

                                bool found = false;
                                foreach (UserSession x in UserManagement.WFUser)
                                {
                                    if (Selected != null && DomainServerName != "")
                                    {
                                        if (x.sAMAccountName.ToLower() == name && DomainServerName == x.LDAPDomain)
                                        {
                                            found = true;
                                        }
                                    }
                                    else
                                    {
                                        if (x.sAMAccountName.ToLower() == name)
                                        {
                                            found = true;
                                        }
                                    }
                                    if (found)
                                    {
                                        userGuid = x.userGuid;
                                        if (x.UserLvl != "disabled")
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (userGuid == Guid.Empty)
                                {
                                    toRet.ErrorMsg = "Unknown";
                                    toRet.RequestUser = null;
                                    return toRet;
                                }
                            }

                            // LoginUser returns null for a GUID it will not log in, which is
                            // reported as "not registed".
                            UserSession LoginUser = UserManagement.LoginUser(userGuid);
                            if (LoginUser != null)
                            {
                                toRet.RequestUser = LoginUser;
                                toRet.ErrorMsg = "Success";
                            }
                            else
                            {
                                toRet.ErrorMsg = "not registed";
                            }
                        }
                        else
                        {
                            toRet.ErrorMsg = reason;
                        }
                    }
                }
                else
                {
                    // With no users yet, the directory account that logs on with its password
                    // becomes the first admin.
                    if (!SimpleWfAdGear.Login(name, Encryption.B64Decode(password), DomainServerName))
                    {
                        toRet.ErrorMsg = "wrong credentials";
                        return toRet;
                    }
                    // The bootstrap uses the default domain context. The directory object's GUID
                    // selects the user through UserManagement.GetUser, and that user's level is
                    // set to "admin".
                    Principal pri = Principal.FindByIdentity(new PrincipalContext(ContextType.Domain), name);
                    Guid userGuid = Guid.Parse(pri.Guid.ToString());
                    UserSession user = UserManagement.GetUser(userGuid);
                    user.UserLvl = "admin";

                    toRet.RequestUser = user;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the credential check ends in "Unknown", and the exception is
                // logged with a time stamp.
                toRet.ErrorMsg = "Unknown";
                Console.WriteLine(DateTime.Now.ToString() + " " + ex.ToString());
            }
            return toRet;
        }

        /// <summary>
        /// Looks up the user whose sAMAccountName equals the given SAMAccountName exactly, case
        /// included, and returns the stored entry. An unknown name gives "not registed".
        /// </summary>
        public EpicResponse EntraIDLogin(GalveRixLib.Models.EntraUser Logindata)
        {
            var toRet = new EpicResponse();
            var user = GalveRixLib.UserManagement.WFUser.Find(x => x.sAMAccountName == Logindata.SAMAccountName);

            if(user != null)
            {
                toRet.RequestUser = user;
                toRet.ErrorMsg = "Success";
            }
            else
            {
                toRet.ErrorMsg = "not registed";
            }

            return toRet;
        }

        /// <summary>
        /// Logs in from a single login name. "name@domain" keeps only the part before "@" and
        /// selects no domain. "DOM\name" selects the lower-cased domain "dom" and keeps "name". A
        /// path is then chosen as in Login, and the name is lower-cased before matching.
        /// </summary>
        public EpicResponse PerformAXLogin(string userLoginName)
        {
            var toRet = new EpicResponse();
            string Domain = "";

            if (Core.BlockLogin)
            {
                toRet.ErrorMsg = "blocked Login";
                toRet.RequestUser = null;
                return toRet;
            }

            if (userLoginName.Contains("@"))
            {
                Core.DevLogger("SSO @ called - " + userLoginName);
                userLoginName = userLoginName.Split('@')[0];
            }
            else if (userLoginName.Contains("\\"))
            {
                Domain = userLoginName.Split('\\')[0];
                Domain = Domain.ToLower();
                userLoginName = userLoginName.Split('\\')[1];
            }

            LDAPPaths Selected = null;
            if (Core.LDAPPaths.Count > 1)
            {
                if (Domain != "")
                {
                    // The lower-cased domain is compared exactly with LDAPDomain, so a configured
                    // domain in mixed case will not match.
                    Selected = Core.LDAPPaths.Find((LDAPPaths x) => x.LDAPDomain == Domain);
                }
            }
            else
            {
                Selected = Core.LDAPPaths.First();
            }

            if (Selected == null)
            {
                toRet.ErrorMsg = "invalid Domain";
                toRet.RequestUser = null;
                return toRet;
            }

            userLoginName = userLoginName.ToLower();
            Console.WriteLine(DateTime.Now.ToString() + " Try AX Login, User: " + userLoginName);


            try
            {
                if (UserManagement.WFUser.Count != 0)
                {
                    Guid userGuid = Guid.Empty;
                    bool found = false;

                    // When a domain is given, a user counts as found if only one path exists or
                    // their LDAPDomain equals the domain. Without a domain, a user counts as found
                    // by name alone. The name must match in either case. A user who is not
                    // disabled stops the search; otherwise the last match is kept.
                    foreach (UserSession x in UserManagement.WFUser)
                    {
                        if (Selected != null && Domain != "")
                        {
                            if (Core.LDAPPaths.Count == 1)
                            {
                                found = true;
                            }
                            else if (x.LDAPDomain == Domain)
                            {
                                found = true;
                            }
                        }
                        else
                        {
                            if (x.sAMAccountName.ToLower() == userLoginName)
                            {
                                found = true;
                            }
                        }
                        if (found)
                        {
                            if (userLoginName == x.sAMAccountName.ToLower())
                            {
                                userGuid = x.userGuid;
                                if (x.UserLvl != "disabled")
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // If no user matched, userGuid is still Guid.Empty when LoginUser is called. A
                    // null result is reported as "disabled".
                    var userExists = UserManagement.LoginUser(userGuid);
                    if (userExists == null)
                    {
                        toRet.ErrorMsg = "disabled";
                        toRet.RequestUser = null;
                        return toRet;
                    }

                    toRet.RequestUser = userExists;
                    toRet.ErrorMsg = "success";

                    if (userGuid != Guid.Empty)
                    {
                        // After a successful login, RequestUser is replaced by the entry from
                        // UserManagement.Users for that GUID.
                        userExists = UserManagement.Users[userGuid];
                    }
                    if (userExists != null)
                    {
                        toRet.RequestUser = userExists;
                    }
                    else
                    {
                        toRet.RequestUser = null;
                        toRet.ErrorMsg = "Unknown";
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. With no users at all, an empty response is returned.
                Console.WriteLine(ex.ToString());
            }
            return toRet;
        }

        /// <summary>
        /// Removes a document from an open job by its exact file name, saves the job, and then
        /// queues deletion of the file under fileFolder/WorkFlowID/FileName. The deletion is queued
        /// only when the document entry was found; otherwise the method returns false.
        /// </summary>
        public bool RemoveFileFromJob(Guid WfId, Guid JiD, string FileName)
        {
            if (Core.OpenJobs.ContainsKey(JiD))
            {
                Job job = Core.OpenJobs[JiD];
                FileAction fa = FileAction.CreateFileDelete(Path.Combine(Settings.settings.fileFolder, job.WorkFlowID.ToString(), FileName));
                DocumentInfo di = null;
                foreach (DocumentInfo doc in job.files)
                {
                    if (doc.FileName == FileName)
                    {
                        di = doc;
                        break;
                    }
                }
                if (di != null)
                {
                    job.files.Remove(di);
                    job.Save();
                    FileAction.Add(fa);
                }
                else return false;
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Appends a received chunk to the buffer for ID, creating the buffer on first use. The
        /// bytes end up in the order the calls arrive. Any exception makes the call return false.
        /// </summary>
        public bool SaveImageStream(List<byte> filetransport, Guid ID)
        {
            bool success = true;
            try
            {
                if (!tempFiles.ContainsKey(ID))
                {
                    tempFiles.Add(ID, new List<byte>());
                }
                tempFiles[ID].AddRange(filetransport);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Stores the client's last open tab in its sort settings and saves the user.
        /// </summary>
        public EpicResponse SaveLastTab(UserSession userSession, string lastTab)
        {
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            var toRet = new EpicResponse();

            if (trueUserSession != null)
            {
                UserManagement.Users[trueUserSession.userGuid].SortDefinitions.LastTab = lastTab;
                UserManagement.Save(trueUserSession.userGuid);
                toRet.RequestUser = trueUserSession;
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Before the job is saved, list attributes are refreshed from the server's copy of the
        /// job. An attribute whose valList contains "USE_BACKEND_LISTE_STATE" takes the server
        /// attribute's valList. Every attribute takes the server's valListString, where the last
        /// server attribute with the same Caption wins. jobToSave.ID must be an open job.
        /// </summary>
        public EpicResponse SaveTask(Job jobToSave, UserSession userSession)
        {
            EpicResponse toRet = new EpicResponse();
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;

                int counter = 0;
                foreach (WFAttribute attribute in jobToSave.Attributes)
                {
                    counter++;

                    if (attribute.valList != null)
                        if (attribute.valList.Contains("USE_BACKEND_LISTE_STATE"))
                        {
                            foreach (WFAttribute backendAttribute in Core.OpenJobs[jobToSave.ID].Attributes)
                                if (backendAttribute.Caption == attribute.Caption)
                                {
                                    attribute.valList = backendAttribute.valList;
                                    break;
                                }
                        }

                    foreach (var backendAttribute in Core.OpenJobs[jobToSave.ID].Attributes)
                        if (backendAttribute.Caption == attribute.Caption)
                            attribute.valListString = backendAttribute.valListString;
                }

                // Core.SaveTask receives the session object the client sent, not the one returned
                // by ValidateUser.
                Core.SaveTask(jobToSave, userSession);
            }
            else
            {
                Console.WriteLine("error");
                toRet.ErrorMsg = "Invalid userrequest";
            }
            Console.WriteLine("return job ");

            return toRet;
        }

        public EpicResponse SaveUserOrder(UserSortDefinition userSort, UserSession userSession)
        {
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            var toRet = new EpicResponse();

            if (trueUserSession != null)
            {
                UserManagement.Users[trueUserSession.userGuid].SortDefinitions = userSort;
                UserManagement.Save(trueUserSession.userGuid);
                toRet.RequestUser = trueUserSession;
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
            }
            return toRet;
        }

        /// <summary>
        /// Delegates to Core.GetChanges for the given user.
        /// </summary>
        public List<FJob> GetChangedJobs(Guid userID)
        {
            return Core.GetChanges(userID);
        }

        /// <summary>
        /// Runs a lookup query against a configured data source and returns its hits as
        /// autocomplete items.
        /// </summary>
        public List<AutoCompleteItem> SearchInSQLDatasource(string filter, Dictionary<string, string> args, string ID, Job task)
        {
            List<AutoCompleteItem> toRet = new List<AutoCompleteItem>();

            string query = "";
            string id = "";
            // ID is read as "source.file.query" or "file.query", where the last part only adds
            // ".query" when it equals "query". For example, "crm.cust.query" gives source "crm"
            // and query "cust.query"; "cust.x" gives source "" and query "cust". Other segment
            // counts leave both values empty.
            if (ID.Split(".".ToCharArray()).Length == 3)
            {
                query = ID.Split(".".ToCharArray())[1];
                id = ID.Split(".".ToCharArray())[0];
                if (ID.Split(".".ToCharArray())[2] == "query")
                    query += ".query";
            }

            if (ID.Split(".".ToCharArray()).Length == 2)
            {
                query = ID.Split(".".ToCharArray())[0];
                id = "";
                if (ID.Split(".".ToCharArray())[1] == "query")
                    query += ".query";
            }

            string lookFor = filter.ToLower();

            Console.WriteLine("datasource id: " + id);
            Console.WriteLine("query file   : " + query);

            // When exactly one source is configured, it is used whatever source name ID contains,
            // and its errors are logged with an empty list returned. Otherwise the named source is
            // used, and an unknown name returns an empty list.
            if (DataSource.Sources.Count == 1)
            {
                try
                {
                    Console.WriteLine(DataSource.Sources.First().Value.ToString());
                    toRet = (DataSource.Sources.First().Value as IDataSource).Query(query, "", args, task);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DataSourceError");
                    Console.WriteLine(ex.ToString());
                }
            }
            else
            {
                if (DataSource.Sources.ContainsKey(id))
                {
                    Console.WriteLine(DataSource.Sources[id].ToString());
                    toRet = (DataSource.Sources[id] as IDataSource).Query(query, "", args, task);
                }
                else
                    Console.WriteLine("no Datasources with id: " + ID);
                Console.WriteLine("SQL result = " + toRet.Count.ToString() + " hits");
            }

            return toRet;
        }

        /// <summary>
        /// Hands a job over: the calling user is removed from the job's users and newUseId is
        /// added. Other assigned users stay on the job.
        /// </summary>
        public EpicResponse SendJobToUser(Guid newUseId, Guid jobId, UserSession userSessin)
        {
            var trueUserSession = UserManagement.ValidateUser(userSessin);
            var toRet = new EpicResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;

                var job = Core.OpenJobs[jobId];
                foreach (EGUID eg in job.Users.ToList())
                {
                    if (eg.guid == trueUserSession.userGuid)
                        job.Users.Remove(eg);
                }

                job.Users.Add(new EGUID() { guid = newUseId });
                job.Save();
            }

            return toRet;
        }

        /// <summary>
        /// Releases a task by calling Core.UpdateJobsForUser for it. The job itself is read from
        /// OpenJobs but not changed here.
        /// </summary>
        public EpicResponse SetTaskFree(Guid JobID, UserSession userSession)
        {
            Console.WriteLine("set task " + JobID.ToString() + " free");
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            var toRet = new EpicResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;

                var job = Core.OpenJobs[JobID];
                Core.UpdateJobsForUser(JobID);

                return toRet;
            }
            else
            {
                Console.WriteLine("error set task free");
                toRet.ErrorMsg = "Invalid userrequest";
                return toRet;
            }
        }

        /// <summary>
        /// Scans every open job for an exact, case-sensitive match of UniqueIdentifier and stops at
        /// the first hit.
        /// </summary>
        public CheckResponse TaskExists(string UniqueIdentifier, UserSession userSession)
        {
            UserSession trueUserSession = UserManagement.ValidateUser(userSession);
            CheckResponse toRet = new CheckResponse();

            if (trueUserSession != null)
            {
                toRet.RequestUser = trueUserSession;
                toRet.isTrue = false;
                foreach (KeyValuePair<System.Guid, Job> entry in Core.OpenJobs)
                {
                    if (entry.Value.UniqueIdentifier == UniqueIdentifier)
                    {
                        toRet.isTrue = true;
                        return toRet;
                    }
                }
                return toRet;
            }
            else
            {
                toRet.ErrorMsg = "Invalid userrequest";
                return toRet;
            }
        }

        /// <summary>
        /// Builds a workflow history: a "Start" entry first, then one history view per open job of
        /// that workflow, ordered by LastAction. For example, a workflow with three open jobs
        /// yields four entries. If no job matches, the Start entry has only its CAPTION.
        /// </summary>
        public static List<Dictionary<string, object>> GetHistory(Guid WorkFlowID)
        {
            var toRet = new List<Dictionary<string, object>>();
            var start = new Dictionary<string, object>();

            start.Add("CAPTION", "Start");
            toRet.Add(start);

            foreach (var job in Core.OpenJobs.Values.OrderBy(i => i.LastAction))
            {
                // The start is the creation of the workflow's first job.
                if (job.WorkFlowID == WorkFlowID && !start.ContainsKey("TICKS"))
                    start.Add("TICKS", job.CreationDate.ToUnixTimestamp());
                if (job.WorkFlowID == WorkFlowID) toRet.Add(job.GetHistoryView());
            }
            return toRet;
        }

        #endregion
    }
}
