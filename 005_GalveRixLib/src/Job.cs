/*
 * Job holds one workflow task: its assignments to users and groups, its workflow attributes,
 * positions, attached files and timing fields. It turns that state into the views, permissions,
 * notifications and stored forms the portal uses. Permission and notification work reads shared
 * registries: the online session list, the user registry, the group cache and the lock service.
 * InvolvedUsers feeds UpdateToSocket, and InvolvedUsers and InvolvedMandat both rely on
 * MatchFilter to apply custom user-level filters. Edits come in through SaveAttributes, and Save
 * then writes a completion event when an action has been chosen and stores the task as XML, while
 * toQuery renders the same state as SQL.
 */
using GalveRixLib.DataSources;
using GalveRixLib.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GalveRixLib
{

    /// <summary>
    /// The public fields let toXML write the whole task out, and fields marked XmlIgnore stay in
    /// memory only.
    /// </summary>
    [Serializable]
    public class Job
    {
        /// <summary>
        /// Workflow instance this task belongs to. It also names the per-workflow subfolder under
        /// RootFolder/files where GetVFolders looks for attached files, and it is written into the
        /// event XML and the SQL row.
        /// </summary>
        public Guid WorkFlowID;  //workflow info
        /// <summary>
        /// Task identity used as the lock key, as the name of the saved job and event files, and as
        /// the SQL TaskID. SetIdIfEmpty fills it when it is Guid.Empty.
        /// </summary>
        public Guid ID;  //workflow info // tsk id
        // security agency
        public List<EGUID> Users; // assigned session guids
        /// <summary>
        /// Group names are compared case-insensitively against session groups in GetPermission,
        /// MatchFilter and the group cache in InvolvedUsers. The deputy check in UpdateToSocket
        /// compares them exactly.
        /// </summary>
        public List<EString> Groups; // assigned groups
        /// <summary>
        /// Passed into every DocumentFolder that GetVFolders builds. When true, GetVFolders returns
        /// a single empty-named folder for a task that has no documents at all.
        /// </summary>
        public bool UploadUserFiles = false; // security aggency
        /// <summary>
        /// Save refuses to write anything and returns false while this is false.
        /// </summary>
        public bool IsPublished = false; // security aggency
        /// <summary>
        /// Lets non-admins delete in GetVFolders, together with either the global deleteByEveryone
        /// setting or ownership of the file.
        /// </summary>
        public bool DeleteUserFiles = false; // security aggency
        public bool NoActiveUsers = false; // are assigned users active?
        // Versions info
        public List<ActionDef> Actions;

        public List<WFAttribute> Attributes; // all wf attributes
        public List<ItemSet> Positions; // documenttype items
        /// <summary>
        /// GetVFolders rewrites isDeletable, ForceOpen, isOnFileSystem, FileSize and FileEditTime
        /// on these entries in place each time it runs.
        /// </summary>
        public List<DocumentInfo> files;
        /// <summary>
        /// One entry per required document type. GetVFolders turns each entry into a folder with
        /// its limits.
        /// </summary>
        public List<MandatoryDocumentsDescription> MandatoryDocuments = new List<MandatoryDocumentsDescription>();
        /// <summary>
        /// Only written out as a column by toQuery here.
        /// </summary>
        public List<KeyValue<Guid, Guid>> FilePositionRelations = new List<KeyValue<Guid, Guid>>();
        //timevalues
        public DateTime CreationDate;
        /// <summary>
        /// Stamped with the current time by each Save outside convert mode. GetFJob reports it as
        /// the completion time, and toQuery reuses it as the timestamp for every child row.
        /// </summary>
        public DateTime LastAction;
        public DateTime TotalTimeoutDate;
        public DateTime EscalationDate;
        /// <summary>
        /// GetHistoryView treats this as either a user guid or a login name. Save writes it escaped
        /// into the event XML as the index user name when it gets no account name.
        /// </summary>
        public string LastUserEdit; // last user guid
        /// <summary>
        /// Looked up on every read: the full name of the user who holds the lock on this task, or
        /// an empty string when there is no lock. The setter discards any value.
        /// </summary>
        public string EditingBy { get { ObjectLock l = LockService.GetObjectLockUserID(ID); if (l == null) { return ""; } return UserManagement.GetWFUserByGuid(l.UserId).UserFullName; } set { } }
        // view properties
        public string SelectedAction;

        /// <summary>
        /// XmlIgnore keeps this working value out of XML serialization, so it is not part of a
        /// saved job.
        /// </summary>
        [XmlIgnore]
        public int tmpReadingID;

        // row properties
        public string JobColor = "#00000000"; // taskrow color
        public string PositionsDisplayed = "true"; // take documenttype boolean
        public string ItemTamplateName = "Default"; //poslist rowtemplate
        /// <summary>
        /// Not serialized. When set, UpdateToSocket sends a delete notification without task
        /// content.
        /// </summary>
        [XmlIgnore]
        public bool IsDeleted = false; // task is soft deleted if v3.9 // info for socket notification
        /// <summary>
        /// Not serialized. While this is false Save writes the completion event; when it is true,
        /// the event is written only if dpcForceFinishTask is passed.
        /// </summary>
        [XmlIgnore]
        public bool IsFinished = false; // task info for closed task
        /// <summary>
        /// Written escaped into the event XML as TaskType.
        /// </summary>
        public string JobType; // has tousers option workflowtype?
        public string Description; // taskdescription - if present under 3.9.x Use it
        public string UniqueIdentifier; // usefull for unique indexing in erp or crm
        public string Caption; // taskheading
        public string Comment;  //comment  div
        // editor
        public string WorkFlowType; // wfguid is enough -> cache delete on WFSAVED, Ediotrproperties, do_reindex
        public string CommentID = ""; // if empty, no comment button emabled
        /// <summary>
        /// MatchFilter matches this by case-insensitive substring, so a filter value "north" also
        /// matches "Northwest".
        /// </summary>
        public string Mandator = ""; // private taskscope

        /// <summary>
        /// Stamps CreationDate at construction. InitJob stamps it again for jobs that were built
        /// elsewhere.
        /// </summary>
        public Job()
        {
            CreationDate = DateTime.Now;
        }
        /// <summary>
        /// Adds admin-only actions by permission. AdminReadOnlyPermission gets __FREE_TASK__ plus
        /// both delete actions, AdminPermission gets only the two delete actions, and every other
        /// permission gets an empty list. Save later resets a selected __FREE_TASK__ to an empty
        /// SelectedAction.
        /// </summary>
        public List<ActionDef> AdditionalActions(TaskPermission tp)
        {
            List<ActionDef> res = new List<ActionDef>();
            if (tp.PermissionInfo == permission.AdminReadOnlyPermission)
            {
                res.Add(new ActionDef() { Caption = "__FREE_TASK__", NeedsConfirmation = true, IsMainAction = true, WaitForFollowingTask = true });
            }
            if (tp.PermissionInfo == permission.AdminPermission || tp.PermissionInfo == permission.AdminReadOnlyPermission)
            {
                res.Add(new ActionDef() { Caption = "__DELETE_TASK__", NeedsConfirmation = true, IsMainAction = false });
                res.Add(new ActionDef() { Caption = "__DELETE_WORKFLOW__", NeedsConfirmation = true, IsMainAction = false });
            }
            return res;
        }
        /// <summary>
        /// Groups the task's files into folders keyed by document type. Mandatory types are added
        /// first, so they exist even when they hold no file. File types that are not mandatory get
        /// a folder built with zero limits. Each file's deletable, force-open and on-disk state is
        /// recomputed for the given session, so the result depends on who asks.
        /// </summary>
        public Dictionary<string, DocumentFolder> GetVFolders(UserSession userSession)
        {
            Dictionary<string, DocumentFolder> res = new Dictionary<string, DocumentFolder>();
            foreach (var d in MandatoryDocuments)
            {
                if (!res.ContainsKey(d.DocumentType))
                {
                    res.Add(d.DocumentType, null);
                }
                // A repeated mandatory type replaces its folder, so the last description for that
                // type sets its limits.
                res[d.DocumentType] = new DocumentFolder(d.Min, d.Max, UploadUserFiles, d.UserCanAnnotate, d.MaxFileSize, d.AllowedFileTypes);
            }
            bool forcedOpen = false;
            foreach (var d in files)
            {
                if (!res.ContainsKey(d.DocumentType))
                {
                    res.Add(d.DocumentType, new DocumentFolder(0, 0, UploadUserFiles));
                }
                // && binds tighter than ||, so an admin may always delete. Others need
                // DeleteUserFiles plus either the global deleteByEveryone setting or ownership of
                // the file. Example: DeleteUserFiles true, deleteByEveryone false, a file owned by
                // someone else and level user gives false.
                if (DeleteUserFiles && (Settings.settings.deleteByEveryone || d.FileOwner == userSession.userGuid) || userSession.UserLvl == "admin")
                {
                    d.isDeletable = true;
                }
                else
                {
                    d.isDeletable = false;
                }

                // Only the first file flagged ForceOpen keeps the flag, and every later file has
                // it cleared. At most one file per call stays forced open.
                if (!forcedOpen && d.ForceOpen)
                {
                    forcedOpen = true;
                }
                else
                {
                    d.ForceOpen = false;
                }
                String filePath = "";
                // Path.Combine throws for a null file name or, on some runtimes, for invalid path
                // characters. Such a file is then treated as not on disk instead of failing the
                // whole listing.
                try
                {
                    filePath = Path.Combine(Settings.settings.RootFolder, "files", WorkFlowID.ToString(), d.FileName);
                    d.isOnFileSystem = File.Exists(filePath);
                }
                catch (Exception)
                {
                    Console.WriteLine("Path not found, probably a link");
                    d.isOnFileSystem = false;
                }

                if (d.isOnFileSystem)
                {
                    // The size is read again from the same combined path. The cast of Length to
                    // int is unchecked by default, so a file larger than int.MaxValue bytes yields
                    // a wrapped value.
                    d.FileSize = (int)new FileInfo(Path.Combine(Settings.settings.RootFolder, "files", WorkFlowID.ToString(), d.FileName)).Length;
                    d.FileEditTime = File.GetLastWriteTime(filePath);
                }
                res[d.DocumentType].Docs.Add(d);
                // Recomputed after each added file and never clamped at zero. With Min 2, one file
                // gives 1 missing, and three files give -1.
                res[d.DocumentType].MissingDocuments = res[d.DocumentType].Min - res[d.DocumentType].Docs.Count;
            }
            // With uploads allowed and neither mandatory types nor files, one folder keyed by an
            // empty string is returned.
            if (res.Count == 0 && UploadUserFiles)
            {
                res.Add("", new DocumentFolder(0, 0, UploadUserFiles));
            }
            return res;
        }
        /// <summary>
        /// Prepares a job built elsewhere for a fresh start. It overwrites CreationDate with now,
        /// assigns a new ID only if there is none, and returns the same instance.
        /// </summary>
        public static Job InitJob(Job j)
        {
            j.CreationDate = DateTime.Now;
            j.SetIdIfEmpty();
            return j;
        }
        /// <summary>
        /// Pushes this task's state to every online session that has a stake in it, and sends all
        /// records in one SendCallback call. created marks the update as an addition, closeTask is
        /// passed through to the client, and IsDeleted overrides both into a delete without
        /// content.
        /// </summary>
        public void UpdateToSocket(bool created = false, bool closeTask = false)
        {
            int count = 0;
            string js = "";
            // Computed once before the loop and then grown while iterating. A deputy added for one
            // session stays in the list handed to GetUpdateInfo for later sessions.
            List<Guid> involvedUser = InvolvedUsers();
            // OnlineUsers stays locked for the whole pass, including the registry lookups and the
            // GetUpdateInfo call made for each session.
            lock (wsCallback.OnlineUsers)
            {
                foreach (UserSession us in wsCallback.OnlineUsers)
                {
                    bool addedFromDeputyGroup = false;
                    // we need also users with a deputy group
                    try
                    {
                        // Deputy resolution runs only for sessions that are not already involved.
                        // It looks for involved users who named this session as deputy and have
                        // deputies switched on. The session counts in if such a user shares a
                        // group with the task or is directly assigned.
                        if (!involvedUser.Contains(us.userGuid))
                        {
                            List<UserSession> usersWithDeputies = UserManagement.WFUser.FindAll(u => involvedUser.Any(g => g == u.userGuid));
                            foreach (var u in usersWithDeputies)
                            {
                                if (u.AssignedDeputyUsers.Contains(us.userGuid.ToString()) && u.DeputyActivated)
                                {
                                    foreach (String deputyGroup in u.Groups)
                                    {
                                        foreach (EString g in Groups)
                                        {
                                            if (deputyGroup == g.str)
                                            {
                                                involvedUser.Add(us.userGuid); addedFromDeputyGroup = true;
                                                // break leaves only the task-group loop and the
                                                // outer loops continue. The same session can
                                                // therefore be added once per matching group or
                                                // assigned user.
                                                break;
                                            }
                                        }
                                    }
                                    foreach (EGUID g in Users)
                                    {
                                        if (u.userGuid == g.guid)
                                        {
                                            involvedUser.Add(us.userGuid); addedFromDeputyGroup = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception deputyResolveException)
                    {
                        // Resolution errors are written to the Windows event log and to the
                        // console. The session is then still checked against whatever involvedUser
                        // holds at that point.
                        EventLog.WriteEntry("WorkFlowPortal", deputyResolveException.ToString(), EventLogEntryType.Error, 1000);
                        Console.WriteLine(deputyResolveException.ToString());
                    }

                    if (involvedUser.Contains(us.userGuid))
                    {
                        // A null result from GetUpdateInfo means nothing is sent to this session.
                        TaskUpdateInfo info = us.GetUpdateInfo(this, involvedUser, addedFromDeputyGroup);
                        if (info != null)
                        {
                            if (created)
                            {
                                info.Type = UpdateInfo.added;
                            }
                            // Checked after created, so a deleted task is reported as a delete.
                            // Its content is cleared before being read into fJob, which is then
                            // null.
                            if (IsDeleted)
                            {
                                info.Type = UpdateInfo.delete;
                                info.TaskContent = null;
                            }
                            FJob fJob = info.TaskContent;
                            var updateObj = new { recipient = us.userGuid.ToString(), ID = ID.ToString(), type = info.Type.ToString(), fjob = fJob, wfType = WorkFlowType, closeTask = closeTask };
                            // Each record is the Base64 of its JSON and ends with "|", so two
                            // recipients give "A|B|" with a trailing separator. With no recipients
                            // the callback gets an empty string.
                            js += Encryption.B64Encode(JsonConvert.SerializeObject(updateObj)) + "|";
                            count++;
                        }
                    }
                }
            }
            wsCallback.SendCallback(js);
        }
        /// <summary>
        /// Returns the first permission that matches, in a fixed order: admin, finished task,
        /// foreign lock, direct assignment, deputy of an assigned user, task group, deputy group,
        /// superuser level, then custom levels mapped to a superuser system level. Anything else,
        /// and a null session, gets NoPermission. The order decides the result: an assigned user of
        /// a finished task gets FinishedTask, not IsOwnTask.
        /// </summary>
        public TaskPermission GetPermission(UserSession us, bool skipLockCheck = false)
        {
            if (us != null)
            {
                // A non-empty SelectedAction is the only sign of completion used here. IsFinished
                // is not consulted.
                bool taskFinished = !String.IsNullOrEmpty(SelectedAction);
                // The non-short-circuit & evaluates both sides, which has no side effect here.
                // Admins never reach the lock check.
                if (us.UserLvl == "admin" & taskFinished)
                {
                    // need admin features for finished tasks like try changing users users or groups to reopen
                    return new TaskPermission(permission.AdminReadOnlyPermission);
                }
                else if (us.UserLvl == "admin")
                {
                    return new TaskPermission(permission.AdminPermission);
                }
                if (taskFinished)
                {
                    return new TaskPermission(permission.FinishedTask);
                }
                // Unless skipLockCheck is set, an unexpired lock held by someone else (TOD still
                // in the future) wins over every assignment.
                if (!skipLockCheck)
                {
                    ObjectLock l = LockService.GetObjectLockUserID(ID);
                    if (l != null && l.UserId != us.userGuid && l.TOD > DateTime.Now)
                    {
                        // Before the task is reported as locked, any lock the requesting user
                        // holds is released through its task id.
                        ObjectLock lt = LockService.GetObjectLockTaskID(us.userGuid);
                        if (lt != null)
                        {
                            LockService.FreeLock(us.userGuid, lt.TaskId);
                        }
                        return new TaskPermission(permission.LockedTask);
                    }
                }

                // Direct assignment is checked across all Users before any deputy check. Being
                // assigned gives IsOwnTask even if the user is also someone's deputy.
                foreach (EGUID g in Users)
                {
                    if (g.guid == us.userGuid)
                    {
                        return new TaskPermission(permission.IsOwnTask);
                    }
                }
                // Deputy by person: for each assigned user, every registry session with that guid
                // is checked. It must name the requester as a deputy user, or list one of the
                // requester's groups as a deputy group.
                foreach (var g in Users)
                {
                    List<UserSession> searchingList = UserManagement.WFUser.FindAll(u => u.userGuid == g.guid);
                    foreach (var currentUserSession in searchingList)
                    {
                        if (currentUserSession.AssignedDeputyUsers.Contains(us.userGuid.ToString()))
                        {
                            return new TaskPermission(permission.DeputyPermission);
                        }
                        //Do the same for groups
                        foreach (string deputyGroup in us.Groups)
                        {
                            if (currentUserSession.AssignedDeputyGroups.Contains(deputyGroup))
                            {
                                return new TaskPermission(permission.DeputyPermission);
                            }
                        }
                    }
                }

                // Per task group, the requester's own groups are compared first (GroupPermission),
                // then the groups they stand in for (DeputyPermission), both case-insensitively. A
                // deputy match on an earlier task group returns before a direct match on a later
                // one is checked.
                foreach (EString g in Groups)
                {
                    foreach (string g2 in us.Groups)
                    {
                        if (g2.ToLower() == g.str.ToLower())
                        {
                            return new TaskPermission(permission.GroupPermission);
                        }
                    }
                    foreach (string groupName in us.DeputyGroups)
                    {
                        if (groupName.ToLower() == g.str.ToLower())
                        {
                            return new TaskPermission(permission.DeputyPermission);
                        }
                    }
                }
                // The superuser level becomes read-only when the global superUserReadOnly setting
                // is on.
                if (us.UserLvl == "superuser")
                {
                    if (Settings.settings.superUserReadOnly)
                    {
                        return new TaskPermission(permission.SuperUserReadOnlyPermission);
                    }
                    return new TaskPermission(permission.SuperUserPermission);
                }
                UserLevel lvl = null;
                // Only custom level names are resolved here. A session whose level is literally
                // user or superuserReadOnly gets NoPermission when none of the checks above
                // matched.
                if (us.UserLvl != "admin" && us.UserLvl != "user" && us.UserLvl != "superuser" && us.UserLvl != "superuserReadOnly")
                {
                    // A custom level grants rights only through its system level,
                    // superuserReadOnly or superuser. Any other system level lets the loop
                    // continue and ends in NoPermission.
                    foreach (UserLevel l in UserLevel.levels)
                    {
                        if (l.name == us.UserLvl)
                        {
                            lvl = l;
                            if (lvl.syslvl.ToString() == "superuserReadOnly")
                            {
                                return new TaskPermission(permission.SuperUserReadOnlyPermission);
                            }
                            else if (lvl.syslvl.ToString() == "superuser")
                            {
                                return new TaskPermission(permission.SuperUserPermission);
                            }
                        }
                    }
                }
            }
            return new TaskPermission(permission.NoPermission);
        }
        /// <summary>
        /// Tests one Task-type filter of a user level against this task for the given session. Any
        /// other property type or operator yields false. Mandator and attribute filters match by
        /// case-insensitive substring, group filters by case-insensitive equality. The value
        /// User.Groups turns a group filter into "shares a group with the session".
        /// </summary>
        public bool MatchFilter(TaskFilter tf, UserSession us)
        {
            if (tf.PropertyType == TaskFilter.PropertyTypes.Task)
            {
                if (tf.PropertyName.ToLower() == "Mandator".ToLower())
                {
                    if (tf.Operator == TaskFilter.OperatorType.EQ && Mandator.ToLower().Contains(tf.Value.ToLower()))
                    {
                        return true;
                    }
                }
                else if (tf.PropertyName.ToLower() == "Groups".ToLower())
                {
                    if (tf.Operator == TaskFilter.OperatorType.EQ)
                    {
                        List<string> gs = new List<string>();
                        foreach (string g in us.Groups)
                        {
                            gs.Add(g.ToLower());
                        }
                        foreach (EString g in Groups)
                        {
                            // Example: task groups [Sales] and session groups [sales, hr] with
                            // value User.Groups give true. Value "HR" gives false, because only
                            // the task's groups are compared.
                            if (tf.Value == "User.Groups")
                            {
                                if (gs.Contains(g.str.ToLower()))
                                {
                                    return true;
                                }
                                continue;
                            }
                            if (g.str.ToLower() == tf.Value.ToLower())
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (tf.PropertyName.ToLower() == "User.Groups".ToLower())
                {
                    if (tf.Operator == TaskFilter.OperatorType.EQ)
                    {
                        List<string> gs = new List<string>();
                        foreach (string g in us.Groups)
                        {
                            gs.Add(g.ToLower());
                        }
                        // Here the groups compared are those of the task's assigned users, looked
                        // up in the user registry, not the task's own Groups.
                        foreach (EGUID g in Users)
                        {
                            // A user who has been removed has no groups.
                            foreach (string g2 in UserManagement.GetWFUserByGuid(g.guid)?.Groups ?? new List<string>())
                            {
                                if (tf.Value == "User.Groups")
                                {
                                    if (gs.Contains(g2.ToLower()))
                                    {
                                        return true;
                                    }
                                    continue;
                                }
                                if (g2.ToLower() == tf.Value.ToLower())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other property name is taken as an attribute caption, compared
                    // case-insensitively. The text of the attribute value must contain the filter
                    // value, and attributes without a value never match.
                    foreach (WFAttribute wfa in Attributes)
                    {
                        if (wfa.Caption.ToLower() == tf.PropertyName.ToLower() && wfa.Value != null && wfa.Value.ToString().ToLower().Contains(tf.Value.ToLower()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects, without duplicates, the guids of everyone who should hear about this task.
        /// That means admins and superusers in the registry, custom-level users whose level has a
        /// matching filter, directly assigned users (even when they are not in the registry) and
        /// members of the task groups from the group cache. Users at level user or
        /// superuserReadOnly are included only through assignment or group membership.
        /// </summary>
        public List<Guid> InvolvedUsers()
        {
            List<Guid> res = new List<Guid>();
            // WFUser stays locked for the whole scan, including the MatchFilter calls made for
            // each custom-level user.
            lock (UserManagement.WFUser)
            {
                foreach (UserSession u in UserManagement.WFUser)
                {
                    if (u.UserLvl == "admin" || u.UserLvl == "superuser")
                    {
                        res.Add(u.userGuid);
                    }
                    else if (u.UserLvl != "admin" && u.UserLvl != "superuser" && u.UserLvl != "superuserReadOnly" && u.UserLvl != "user")
                    {
                        foreach (UserLevel l in UserLevel.levels)
                        {
                            if (l.name.ToLower() == u.UserLvl.ToLower())
                            {
                                // The filters of a level are alternatives. The first one that
                                // matches adds the user, and break ends the filter loop.
                                foreach (TaskFilter tf in l.Filters)
                                {
                                    if (MatchFilter(tf, u) && !res.Contains(u.userGuid))
                                    {
                                        res.Add(u.userGuid);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (EGUID g in Users)
            {
                if (!res.Contains(g.guid))
                {
                    res.Add(g.guid);
                }
            }
            foreach (EString g in Groups)
            {
                // The group cache maps a group name, compared case-insensitively, to its member
                // guids. It is locked once per task group.
                lock (UserRegistResponse.UserGroupCache)
                {
                    foreach (KeyValuePair<string, Dictionary<Guid, string>> kv in UserRegistResponse.UserGroupCache)
                    {
                        if (kv.Key.ToLower() == g.str.ToLower())
                        {

                            foreach (KeyValuePair<Guid, string> kv1 in kv.Value)
                            {
                                if (!res.Contains(kv1.Key))
                                {
                                    res.Add(kv1.Key);
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Runs the same custom-level filter pass as the first part of InvolvedUsers, but without
        /// admins, superusers, assignments or group members. It returns only users reached through
        /// level filters.
        /// </summary>
        public List<Guid> InvolvedMandat() // over mandator id
        {
            List<Guid> res = new List<Guid>();
            lock (UserManagement.WFUser)
            {
                foreach (UserSession u in UserManagement.WFUser)
                {
                    if (u.UserLvl != "admin" && u.UserLvl != "superuser" && u.UserLvl != "superuserReadOnly" && u.UserLvl != "user")
                    {
                        foreach (UserLevel l in UserLevel.levels)
                        {
                            if (l.name.ToLower() == u.UserLvl.ToLower())
                            {
                                foreach (TaskFilter tf in l.Filters)
                                {
                                    if (MatchFilter(tf, u) && !res.Contains(u.userGuid))
                                    {
                                        res.Add(u.userGuid);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return res;
        }
        /// <summary>
        /// Builds a flat caption-to-value map of the task for display. Fixed keys wrapped in double
        /// underscores come first, then one entry per attribute caption. Keys are only added when
        /// absent, so an attribute named like a fixed key or repeating an earlier caption is
        /// dropped.
        /// </summary>
        public Dictionary<string, object> GetFJob()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("__CAPTION__", Caption);
            result.Add("__DESCRIPTION__", Description);
            result.Add("__COMMENT__", Comment);
            result.Add("__ESCALATION_DATE__", EscalationDate);
            result.Add("__TOTAL_TIMEOUT_DATE__", TotalTimeoutDate);
            result.Add("__CREATION_DATE__", CreationDate);
            result.Add("__EDITING_BY__", EditingBy);
            result.Add("__SELECTED_ACTION__", SelectedAction);
            // An unfinished task reports an empty completer and DateTime.MaxValue as its
            // completion time instead of its last edit.
            if (!String.IsNullOrEmpty(SelectedAction))
            {
                result.Add("__COMPLETED_BY__", LastUserEdit);
                result.Add("__COMPLETED_ON__", LastAction);
            }
            else
            {
                result.Add("__COMPLETED_BY__", "");
                result.Add("__COMPLETED_ON__", DateTime.MaxValue);
            }
            foreach (WFAttribute attr in Attributes)
            {
                // Any exception while adding one attribute skips only that attribute, for example
                // a null Caption rejected by ContainsKey.
                try
                {
                    if (!result.ContainsKey(attr.Caption))
                    {
                        // Null values get a per-type placeholder: DateTime.MaxValue, false, 0,
                        // 0.0, or an empty string for every other type. Separator also gets the
                        // empty string, because this check comes before the separator skip.
                        if (attr.Value == null)
                        {
                            object tmp = null;
                            switch (attr.Type)
                            {
                                case WFAttribute.AttributeType.DateTime:
                                    tmp = DateTime.MaxValue;
                                    break;
                                case WFAttribute.AttributeType.Bool:
                                    tmp = false;
                                    break;
                                case WFAttribute.AttributeType.Int:
                                    tmp = 0;
                                    break;
                                case WFAttribute.AttributeType.Double:
                                    tmp = 0.0;
                                    break;
                                default:
                                    tmp = "";
                                    break;
                            }
                            result.Add(attr.Caption, tmp);
                            continue;
                        }



                        if (attr.Type == WFAttribute.AttributeType.Separator)
                        {
                            continue;
                        }
                        else if (attr.Type == WFAttribute.AttributeType.Memo)
                        {

                            // Line endings are normalised: \r\n, a lone \r and \n each become
                            // Environment.NewLine, so "a\nb" and "a\r\nb" give the same text.
                            string tmp = System.Text.RegularExpressions.Regex.Replace(attr.Value.ToString(), @"\r\n?|\n", Environment.NewLine);
                            result.Add(attr.Caption, tmp);
                        }
                        else
                        {
                            result.Add(attr.Caption, attr.Value);
                        }
                    }
                }
                catch
                {

                }
            }
            return result;
        }

        /// <summary>
        /// Summarises the task for a history row. Timestamps go through ToUnixTimestamp, and the
        /// editor is shown by full name when it can be resolved.
        /// </summary>
        public Dictionary<String, object> GetHistoryView()
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>
            {
                { "SELECTED_ACTION", SelectedAction },
                { "LAST_ACTION_TICKS", LastAction.ToUnixTimestamp() },
                { "CREATION_DATE_TICKS", CreationDate.ToUnixTimestamp() },
                { "CAPTION", Caption },
                { "TSK_ID", ID },
                { "COMMENT", Comment }
            };

            // LastUserEdit may hold a guid or a login name, so both lookups are tried. A failed
            // Guid.Parse is swallowed, and a login-name hit overrides a guid hit. When neither
            // resolves, the raw string is shown.
            var sessString = LastUserEdit;
            var lastItemFullName = sessString;
            try
            {
                var session = UserManagement.GetWFUserByGuid(Guid.Parse(sessString));
                if (session != null)
                {
                    lastItemFullName = session.UserFullName;
                }
            }
            catch { }
            try
            {
                var session = UserManagement.GetWFUserByLoginName(sessString);
                if (session != null)
                {
                    lastItemFullName = session.UserFullName;
                }
            }
            catch { }

            retVal.Add("EDITUSER", lastItemFullName);

            return retVal;
        }

        /// <summary>
        /// Takes the edited field values of the web client: Base64 of a JSON object that maps an
        /// attribute caption to its new value (an array for a multi-value field). Every named
        /// attribute is set; false when one of them is refused.
        /// </summary>
        public bool SaveAttributes(string base64Json)
        {
            bool saved = true;
            // JObject.Parse throws on input that is not a JSON object. That exception leaves this
            // method before any attribute has been changed.
            Newtonsoft.Json.Linq.JObject values = Newtonsoft.Json.Linq.JObject.Parse(Encryption.B64Decode(base64Json));
            foreach (var value in values)
            {
                // Captions are matched exactly, and unknown captions are skipped without affecting
                // the result.
                WFAttribute wfa = Attributes.Find(a => a.Caption == value.Key);
                if (wfa == null)
                {
                    continue;
                }
                // An array goes to the multi-value path, which refuses any attribute that is not
                // MultiValue. Example: {"Amount":"5","Tags":["a","b"]} sets Amount through
                // SaveWFAttribute and Tags through SaveWFMultiValueAttribute.
                if (value.Value is Newtonsoft.Json.Linq.JArray list)
                {
                    // &= keeps evaluating every entry. One refused value makes the result false,
                    // while later attributes are still saved.
                    saved &= SaveWFMultiValueAttribute(wfa, list.Select(v => v.ToString()).ToList());
                }
                else
                {
                    // A JSON null is passed on as an empty string. That clears a DateTime
                    // attribute but fails the Int conversion.
                    saved &= SaveWFAttribute(wfa, value.Value.Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : value.Value.ToString());
                }
            }
            return saved;
        }

        /// <summary>
        /// Converts the string to the attribute's type and writes both Value and the matching typed
        /// field. Types without a branch here, such as MultiValue or Separator, are left unchanged
        /// and still report true. A conversion failure or an out-of-range number returns false
        /// before either field is assigned.
        /// </summary>
        private bool SaveWFAttribute(WFAttribute wfa, string newValue)
        {
            Console.WriteLine("Try save Att:" + wfa.Caption + " to: " + newValue + " (req? " + wfa.IsMandatory.ToString() + ")");
            try
            {
                if (wfa.Type == WFAttribute.AttributeType.Bool)
                {
                    bool val = Parse.Bool(newValue);
                    wfa.Value = val;
                    wfa.valBool = val;
                }
                if (wfa.Type == WFAttribute.AttributeType.Text || wfa.Type == WFAttribute.AttributeType.Memo || wfa.Type == WFAttribute.AttributeType.List)
                {
                    wfa.Value = newValue;
                    wfa.valString = newValue;
                }
                if (wfa.Type == WFAttribute.AttributeType.DateTime)
                {
                    // An empty string clears the date: the typed field and Value become null, and
                    // the string form becomes empty.
                    if (String.IsNullOrEmpty(newValue))
                    {
                        wfa.valDateTime = null;
                        wfa.valString = "";
                        wfa.Value = null;
                    }
                    else
                    {
                        // DateTime.Parse uses the current culture, so the same text can parse
                        // differently under other regional settings. It is parsed once for each
                        // field.
                        wfa.valDateTime = DateTime.Parse(newValue);
                        wfa.valString = newValue;
                        wfa.Value = DateTime.Parse(newValue);
                    }
                }
                if (wfa.Type == WFAttribute.AttributeType.Double)
                {
                    decimal val = newValue.ToDecimal();
                    // Bounds are inclusive and applied only when ValueRangeActive is set. With
                    // MinValue "0" and MaxValue "100", "100" is stored and "150" returns false.
                    if (wfa.ValueRangeActive)
                    {
                        if (val < wfa.MinValue.ToDecimal())
                        {
                            return false;
                        }
                        if (val > wfa.MaxValue.ToDecimal())
                        {
                            return false;
                        }
                    }
                    wfa.Value = val;
                    wfa.valDouble = val;
                }
                if (wfa.Type == WFAttribute.AttributeType.Int)
                {
                    // Convert.ToInt32 throws for text such as "" or "1.5", which the catch turns
                    // into false. MinValue and MaxValue are converted the same way on each check.
                    int val = Convert.ToInt32(newValue);
                    if (wfa.ValueRangeActive)
                    {
                        if (val < Convert.ToInt32(wfa.MinValue))
                        {
                            return false;
                        }
                        if (val > Convert.ToInt32(wfa.MaxValue))
                        {
                            return false;
                        }
                    }
                    wfa.Value = val;
                    wfa.valInt = val;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores the whole list in valList and as a "#"-joined string, and puts the first element
        /// into Value, or an empty string for an empty list. ["a","b"] gives Value "a" and
        /// valListString "a#b".
        /// </summary>
        private bool SaveWFMultiValueAttribute(WFAttribute wfa, List<string> values)
        {
            if (wfa.Type != WFAttribute.AttributeType.MultiValue)
            {
                return false;
            }
            try
            {
                if (values.Count == 0)
                {
                    wfa.Value = "";
                }
                else
                {
                    wfa.Value = values[0];
                }
                wfa.valList = values;
                wfa.valListString = String.Join("#", values);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads DeviatingFolderPaths.json from the config folder on every call. It returns the
        /// path of the first doneFolder entry that lists this task's WorkFlowType, compared
        /// case-insensitively. A missing file, a missing doneFolder list or no match gives an empty
        /// string. The file name is appended directly, so cfgFolder must end with a path separator.
        /// </summary>
        private string getDonePath()
        {
            if (!File.Exists(Settings.settings.cfgFolder + "DeviatingFolderPaths.json"))
                return "";
            List<DeviatingFolder> cfgs = JsonConvert.DeserializeObject<DeviatingPaths>(File.ReadAllText(Settings.settings.cfgFolder + "DeviatingFolderPaths.json")).doneFolder;
            DeviatingFolder result = cfgs?.Find(key => key.wfTypes.Any(type => type.ToLower() == WorkFlowType.ToLower()));
            if (result != null)
            {
                return result.path;
            }

            return "";
        }
        //Save is invoked anywhere in portal - changed fields, velocity vars, skript calls, action calls etc.. - that means we have to lock/unlock the file here or better in getversion etc
        public bool Save(string sAMAcc = "", bool dpcForceFinishTask = false)
        {
            Console.WriteLine("Save Task - LUE: " + LastUserEdit);
            if (!IsPublished)
            {
                //If task data are not imported yet any changes will overwrite props of existing tasks!
                return false;
            }
            if (!SystemDataSource.ConvertMode)
            {
                LastAction = DateTime.Now;
            }
            // | binds tighter than &&. The event is written when an action is set and convert mode
            // is off, and either the task is not yet finished or dpcForceFinishTask is true.
            if (!String.IsNullOrEmpty(SelectedAction) && !SystemDataSource.ConvertMode && !IsFinished | dpcForceFinishTask)
            {
                bool delegation = false; ;
                // SelectedAction may be "action|target", and only its first two parts are used.
                // "Approve|Finance" gives Action Approve with delegation group Finance. A target
                // that parses as a guid is resolved to that user's account name instead.
                string[] sa = SelectedAction.Split('|');
                if (sa.Length != 1)
                {
                    delegation = true;
                }
                string eventXML = "";
                eventXML += "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                eventXML += "<WorkflowEvent>\r\n";
                eventXML += "<TaskID>" + ID.ToString() + "</TaskID>\r\n";

                // An explicit sAMAcc replaces LastUserEdit as the reported user name.
                if (sAMAcc == "")
                {
                    eventXML += "<IndexUserName>" + System.Security.SecurityElement.Escape(LastUserEdit) + "</IndexUserName>\r\n";
                }
                else
                {
                    //occurs with LDAPPortal and no Active Directory entry
                    eventXML += "<IndexUserName>" + System.Security.SecurityElement.Escape(sAMAcc) + "</IndexUserName>\r\n";
                }
                eventXML += "<Action>" + System.Security.SecurityElement.Escape(sa[0]) + "</Action>\r\n";
                eventXML += "<TaskType>" + System.Security.SecurityElement.Escape(JobType) + "</TaskType>\r\n";
                eventXML += "<WorkflowID>" + WorkFlowID.ToString() + "</WorkflowID>\r\n";
                eventXML += "<WorkflowType>" + System.Security.SecurityElement.Escape(WorkFlowType) + "</WorkflowType>\r\n";

                if (delegation)
                {
                    Guid tmpGuid;
                    if (Guid.TryParse(sa[1], out tmpGuid))
                    {
                        var userSession = UserManagement.GetWFUserByGuid(Guid.Parse(sa[1]));
                        // A guid with no known user still produces an event, with a placeholder
                        // account name.
                        if (userSession == null)
                        {
                            userSession = new UserSession
                            {
                                GsAMAccountName = "USER DOESNT EXIST!!"
                            };
                        }
                        eventXML += "<DelegationUserName>" + System.Security.SecurityElement.Escape(userSession.GsAMAccountName) + "</DelegationUserName>\r\n";
                        eventXML += " <DelegationGroupName></DelegationGroupName>\r\n";
                    }
                    else
                    {
                        eventXML += "<DelegationUserName></DelegationUserName>\r\n";
                        eventXML += "<DelegationGroupName>" + System.Security.SecurityElement.Escape(sa[1]) + "</DelegationGroupName>\r\n";
                    }
                }
                else
                {
                    eventXML += "<DelegationUserName></DelegationUserName>\r\n";
                    eventXML += "<DelegationGroupName></DelegationGroupName>\r\n";
                }

                eventXML += "</WorkflowEvent>";
                // An empty path from getDonePath is passed on unchanged to FileWorker.
                string filesPath = getDonePath();
                FileWorker.SaveFile(ID.ToString(), eventXML, FileWorker.FileType.JobDone, filesPath);
            }
            // Freeing is not stored as an outcome. After the event is written, SelectedAction is
            // cleared, so the saved task counts as unfinished again.
            if (SelectedAction == "__FREE_TASK__")
            {
                SelectedAction = "";
            }
            if (SystemDataSource.UseSQL)
            {
                // In SQL mode only a cache file of the XML is written here, and its outcome does
                // not change the return value.
                FileWorker.SaveFile(ID.ToString(), toXML(), FileWorker.FileType.DataBaseCache);
            }
            else
            {
                if (!SystemDataSource.ConvertMode || SystemDataSource.UseFileBackup)
                {
                    try
                    {
                        // The job file at the relative jobs\ path is deleted before FileWorker
                        // writes the new one.
                        if (File.Exists(@"jobs\" + ID.ToString() + ".job"))
                        {
                            File.Delete(@"jobs\" + ID.ToString() + ".job");
                        }
                        FileWorker.SaveFile(ID.ToString(), toXML(), FileWorker.FileType.Job);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        // On failure, the content found under jobFolder is read and the relative
                        // job file is removed. That old content is written back when it was not
                        // empty, and the method returns false.
                        String oldFile = "";
                        if (File.Exists(Settings.settings.jobFolder + ID.ToString() + ".job"))
                        {
                            oldFile = File.ReadAllText(Settings.settings.jobFolder + ID.ToString() + ".job");
                        }
                        if (File.Exists(@"jobs\" + ID.ToString() + ".job"))
                        {
                            File.Delete(@"jobs\" + ID.ToString() + ".job");
                        }
                        if (oldFile != "")
                        {
                            FileWorker.SaveFile(ID.ToString(), oldFile, FileWorker.FileType.Job);
                        }
                        return false;
                    }
                }
            }
            return true;
        }
        private String toXML()
        {
            // Serializes the whole job through XSerializer. Save writes this text as the job file
            // or the cache file.
            return XSerializer.Serialize(typeof(Job), this);
        }
        /// <summary>
        /// Renders the task as SQL text. jobCreation holds one INSERT into the Tasks table, with
        /// the [DB_PREFIX] token left in the table name. metaCreation holds the queries of all
        /// actions, attributes, positions, files and mandatory document descriptions, one per line.
        /// Every value is wrapped in single quotes after conversion by ToSQL, and Deleted is always
        /// written as '0'.
        /// </summary>
        public jobQuery toQuery()
        {
            String cmd = "";
            // LastAction is read once, so the task row and every child query carry the same
            // timestamp.
            var t = LastAction;
            cmd += "INSERT INTO [DB_PREFIX]Tasks (";
            cmd += "\"TaskID\", ";
            cmd += "\"WorkFlowID\", ";
            cmd += "\"UploadUserFiles\", ";
            cmd += "\"DeleteUserFiles\", ";
            cmd += "\"LastAction\", ";
            cmd += "\"CreationDate\", ";
            cmd += "\"TotalTimeoutDate\", ";
            cmd += "\"EscalationDate\", ";
            cmd += "\"JobColor\", ";
            cmd += "\"LastUserEdit\", ";
            cmd += "\"PositionsDisplayed\", ";
            cmd += "\"SelectedAction\", ";
            cmd += "\"ItemTamplateName\", ";
            cmd += "\"JobType\", ";
            cmd += "\"Description\", ";
            cmd += "\"UniqueIdentifier\", ";
            cmd += "\"Caption\", ";
            cmd += "\"Comment\", ";
            cmd += "\"WorkFlowType\", ";
            cmd += "\"Mandator\", ";
            cmd += "\"Users\", ";
            cmd += "\"Groups\", ";
            cmd += "\"FilePositionRelations\", ";
            cmd += "\"Deleted\" ";

            cmd += ") ";
            cmd += "VALUES (";
            cmd += "'" + ID.ToString() + "', ";
            cmd += "'" + WorkFlowID.ToString() + "', ";

            cmd += "'" + ToSQL.toSQL(UploadUserFiles) + "', ";
            cmd += "'" + ToSQL.toSQL(DeleteUserFiles) + "', ";
            cmd += "'" + ToSQL.toSQL(t) + "', ";
            cmd += "'" + ToSQL.toSQL(CreationDate) + "', ";
            cmd += "'" + ToSQL.toSQL(TotalTimeoutDate) + "', ";
            cmd += "'" + ToSQL.toSQL(EscalationDate) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(JobColor) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(LastUserEdit) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(PositionsDisplayed) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(SelectedAction) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(ItemTamplateName) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(JobType) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(Description) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(UniqueIdentifier) + "', ";
            cmd += "'" + ToSQL.toSQLCaptionID(Caption) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(Comment) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(WorkFlowType) + "', ";
            cmd += "'" + ToSQL.toSQLTaskMetaID(Mandator) + "', ";
            cmd += "'" + ToSQL.toSQL(Users) + "', ";
            cmd += "'" + ToSQL.toSQL(Groups) + "', ";
            cmd += "'" + ToSQL.toSQL(FilePositionRelations) + "', ";
            cmd += "'0' ";
            cmd += "); ";

            jobQuery ret = new jobQuery()
            {
                justDelete = false,
                // job
                jobCreation = cmd
            };

            cmd = "";

            foreach (ActionDef ad in Actions)
            {
                cmd += ad.ToQuery() + Environment.NewLine;

            }
            foreach (WFAttribute wfa in Attributes)
            {
                cmd += wfa.toQuery(t, ID) + Environment.NewLine;
            }
            foreach (ItemSet p in Positions)
            {
                cmd += p.toQuery(t, ID) + Environment.NewLine;
            }
            foreach (DocumentInfo d in files)
            {
                cmd += d.toQuery(t, ID) + Environment.NewLine;

            }
            foreach (MandatoryDocumentsDescription md in MandatoryDocuments)
            {
                cmd += md.toQuery(t, ID) + Environment.NewLine;
            }
            ret.metaCreation = cmd;
            ret.ID = ID.ToString();
            ret.lastAction = LastAction;
            return ret;
        }
        /// <summary>
        /// Leaves an existing ID untouched, so calling it on a loaded task never changes the task's
        /// identity.
        /// </summary>
        public void SetIdIfEmpty()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
            }
        }
    }
}
