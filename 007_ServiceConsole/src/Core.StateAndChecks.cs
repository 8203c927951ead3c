/*
 * Holds the workflow service's shared static state and runs its background checks. onlineUsers
 * maps each connected user's Guid to an IClient callback. UpdateJobsForUser merges filtered jobs
 * into the per-user changes buffer under lockPushVar, then calls PushJobsToUser and drops clients
 * whose push throws. CheckEscalation and CheckTimeouts are endless loops: the first escalates
 * expired, untouched OpenJobs within a configured daily window, and the second pings every client
 * every 30 seconds and removes those that fail. CheckUserInJobs and UsersActive maintain each
 * job's NoActiveUsers flag, while the remaining helpers load configuration and resources from
 * disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Reflection;
using System.IO;
using System.Threading;
using System.ServiceModel.Channels;
using GalveRixLib;
using GalveRixLib.Models;
using LDAP;
using UserSession = GalveRixLib.UserSession;
using LDAP.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;


namespace ServiceConsole
{
    internal static partial class Core
    {
        public static bool BlockLogin = false;
        public static List<Guid> ChangedMaps = new List<Guid>();
        public static bool isService = false;
        public static Guid LastChange = Guid.Empty;
        public static int MaxFileLength = 12;
        /// <summary>
        /// Guards the changes dictionary; UpdateJobsForUser takes it once to prune and once per
        /// user to merge, and never holds it while calling into a client.
        /// </summary>
        public static object lockPushVar = new object();
        /// <summary>
        /// Concurrent because the console loop, UpdateJobsForUser and CheckTimeouts add, read and
        /// remove entries from different threads.
        /// </summary>
        public static ConcurrentDictionary<Guid, IClient> onlineUsers = new ConcurrentDictionary<Guid, IClient>();
        /// <summary>
        /// A plain Dictionary; CheckEscalation calls ClaimOpenJobs before iterating it and clears
        /// LockOpenJobs afterwards.
        /// </summary>
        public static Dictionary<Guid, Job> OpenJobs = new Dictionary<Guid, Job>();
        public static Version WorkFlowVersion = new Version();
        public static List<LDAPPaths> LDAPPaths = new List<LDAPPaths>();
        public static Maintenance maintenanceMessage = new Maintenance();
        public static int ApiPort = 9084;

        static private byte[] BinClnt = null;
        static private byte[] BinIcon = null;
        static private byte[] BinSplsh = null;
        static private byte[] BinWeb = null;
        static private byte[] BinStat = null;
        static private byte[] BinHostFile = null;
        static private byte[] BinXAP = null;
        static byte[] BinLOFF = null;
        static List<FileSystemWatcher> fsws = new List<FileSystemWatcher>();
        static List<ServiceHost> HostsToClose = new List<ServiceHost>();
        static List<FileInfo> openFileOperation = new List<FileInfo>();
        /// <summary>
        /// Assembly whose manifest resources GetResPath falls back to when a file is not on disk.
        /// </summary>
        static Assembly thisAssembly = Assembly.GetCallingAssembly();
        private static Dictionary<Guid, Job> UnpublishedJobs = new Dictionary<Guid, Job>();



        private static Dictionary<string, MemoryStream> Cached = new Dictionary<string, MemoryStream>();
        public static bool AllowLogin = false;

        static long lastLock = DateTime.Now.Ticks;
        static bool jobsLocked = false;
        // Held while a thread waits for LockOpenJobs and claims it, so two cannot claim it at once.
        static readonly object openJobsGuard = new object();

        /// <summary>
        /// Pending job updates per online user, keyed first by user Guid and then by FJob ID, so
        /// each job appears at most once per user. Read and written here only under lockPushVar.
        /// </summary>
        static Dictionary<Guid, Dictionary<Guid, FJob>> changes = new Dictionary<Guid, Dictionary<Guid, FJob>>();
        /// <summary>
        /// Recomputes the jobs each online user should see after affectedJob changed, and pushes
        /// them. It first prunes entries in changes that belong to users who are no longer online.
        /// For each online user it then merges FilterJobsForUser's result into that user's buffer,
        /// and calls PushJobsToUser outside the lock so a slow client does not hold lockPushVar.
        /// </summary>
        public static void UpdateJobsForUser(Guid affectedJob)
        {
            Console.WriteLine("Calling job update");
            Console.WriteLine("found " + onlineUsers.Count + " users onilne:");
            Console.WriteLine("+++++++++++++++ starting job update ++++++++++++++");
            List<Guid> rmv = new List<Guid>();
            lock (lockPushVar)
            {
                Console.WriteLine("lock push");
                List<Guid> rmvUsers = new List<Guid>();
                foreach (var change in changes)
                    if (!onlineUsers.ContainsKey(change.Key))
                        rmvUsers.Add(change.Key);
                foreach (var guid in rmvUsers)
                    changes.Remove(guid);
                Console.WriteLine("unlock push");
            }
            foreach (Guid userGuid in onlineUsers.Keys)
            {
                Console.WriteLine("try push jobs to : " + UserManagement.Users[userGuid].UserFullName);
                Console.WriteLine("success");


                lock (lockPushVar)
                {

                    Console.WriteLine("lock push");
                    if (!changes.ContainsKey(userGuid))
                        changes.Add(userGuid, new Dictionary<Guid, FJob>());


                    Dictionary<string, int> ht = new Dictionary<string, int>();
                    foreach (FJob j in FilterJobsForUser(ht, userGuid, affectedJob))
                    {
                        // Overwrites rather than adds, so a job already pending for this user is
                        // replaced by its newest FJob instead of throwing on a duplicate key.
                        if (!changes[userGuid].ContainsKey(j.ID))
                            changes[userGuid].Add(j.ID, j);
                        else
                            changes[userGuid][j.ID] = j;
                    }
                    Console.WriteLine("unlock push");
                }
                try
                {
                    onlineUsers[userGuid].PushJobsToUser();
                }
                catch (Exception e)
                {
                    rmv.Add(userGuid);
                    Console.WriteLine(e.ToString());
                }
            }
            // Users whose push threw are removed only after the loop over onlineUsers.Keys has
            // finished.
            foreach (Guid guid in rmv)
                onlineUsers.TryRemove(guid, out _);

            Console.WriteLine("++++++++++++++++ finish job update +++++++++++++++");
        }

        /// <summary>
        /// Decides whether escalation may run now, using the HH:mm settings
        /// CheckEscalationStartTime and CheckEscalationEndTime, which default to 00:00 and 23:59.
        /// Both bounds become minutes since midnight and are compared with the fractional minutes
        /// of the current local time of day.
        /// </summary>
        private static bool ItsTime()
        {
            string startTime = "00:00";
            string endTime = "23:59";

            if (Settings.SetDict.ContainsKey("CheckEscalationStartTime"))
                startTime = Settings.SetDict["CheckEscalationStartTime"];
            if (Settings.SetDict.ContainsKey("CheckEscalationEndTime"))
                endTime = Settings.SetDict["CheckEscalationEndTime"];

            int startHour = 0;
            int startMinute = 0;
            int endHour = 23;
            int endMinute = 59;
            // A value that fails to parse or lacks a colon stops assignment at that point; parts
            // already parsed keep their new values and the rest keep the defaults above.
            try
            {
                startHour = Convert.ToInt32(startTime.Split(':')[0]);
                startMinute = Convert.ToInt32(startTime.Split(':')[1]);
                endHour = Convert.ToInt32(endTime.Split(':')[0]);
                endMinute = Convert.ToInt32(endTime.Split(':')[1]);
            }
            catch
            {
            }
            int startMinValue = startHour * 60 + startMinute;
            int endMinValue = endHour * 60 + endMinute;


            // Equal bounds mean no restriction, so 08:00 to 08:00 always returns true.
            if (startMinValue == endMinValue)
                return true;
            // Same-day window, true only strictly between the bounds: with 08:00 (480) to 18:00
            // (1080), 12:30 (750) is true, while exactly 08:00 or any time from 18:00 on is false.
            if (startMinValue < endMinValue)
            {
                if (startMinValue >= DateTime.Now.TimeOfDay.TotalMinutes || DateTime.Now.TimeOfDay.TotalMinutes >= endMinValue)
                    return false;
            }
            else
            {
                if (startMinValue >= DateTime.Now.TimeOfDay.TotalMinutes && endMinValue <= DateTime.Now.TimeOfDay.TotalMinutes)
                    return false;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Looks up a folder configured per workflow type in DeviatingFolderPaths.json under
        /// cfgFolder, reading and parsing the file again on each call. A type of "new" selects
        /// newFolder, "done" selects doneFolder, and any other value falls back to newFolder. The
        /// first entry whose wfTypes contains wfType, compared case-insensitively through ToLower,
        /// supplies the path. A missing file, a null list or no match yields an empty string.
        /// </summary>
        public static string GetDeviatingPath(string wfType, string type = "done")
        {
            if (!File.Exists(Settings.settings.cfgFolder + "DeviatingFolderPaths.json"))
            {
                return "";
            }
            else
            {
                DeviatingPaths devPaths = JsonConvert.DeserializeObject<DeviatingPaths>(File.ReadAllText(Settings.settings.cfgFolder + "DeviatingFolderPaths.json"));
                List<DeviatingFolder> typeFolder;
                switch (type)
                {
                    case "new":
                        typeFolder = devPaths.newFolder;
                        break;
                    case "done":
                        typeFolder = devPaths.doneFolder;
                        break;
                    default:
                        typeFolder = devPaths.newFolder;
                        break;
                }
                DeviatingFolder devPathCorrendComponent = null;
                if (typeFolder != null)
                {
                    devPathCorrendComponent = typeFolder.Find(key =>
                    {
                        return key.wfTypes.Any(tmptype =>
                        {
                            return tmptype.ToLower() == wfType.ToLower();
                        });
                    });
                }
                if (devPathCorrendComponent != null)
                {
                    return devPathCorrendComponent.path;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Endless background loop. Inside the ItsTime window it escalates each expired job that
        /// nobody has acted on or is editing, pushes jobs whose dead locks were freed, and
        /// refreshes every online user's job list once per escalated job. Outside the window it
        /// only sleeps.
        /// </summary>
        private static void CheckEscalation()
        {
            while (true)
            {
                if (ItsTime())
                {
                    try
                    {
                        // LockOpenJobs is a flag shared with other code touching OpenJobs.
                        ClaimOpenJobs();
                        List<Guid> usersToUpdate = new List<Guid>();
                        List<Job> escJobs = new List<Job>();
                        foreach (Job job in Core.OpenJobs.Values)
                        {
                            // A job qualifies when its TotalTimeoutDate is now or past,
                            // SelectedAction is empty or null, and EditingBy is exactly an empty
                            // string.
                            if (job.TotalTimeoutDate.Ticks <= DateTime.Now.Ticks && (job.SelectedAction == "" || job.SelectedAction == null) && job.EditingBy == "")
                            {
                                escJobs.Add(job);
                                // Holds job IDs, each later passed to UpdateJobsForUser as the
                                // affected job.
                                usersToUpdate.Add(job.ID);
                            }
                        }
                        // Each freed ID is looked up with the OpenJobs indexer, so an ID that is
                        // not present throws and ends this pass through the catch below.
                        List<Guid> openJobs = LockService.FreeDeadObjectLocks();
                        foreach(Guid id in openJobs)
                        {
                            Job fjob = OpenJobs[id];
                            fjob.UpdateToSocket(false, true);
                        }
                        // Expired jobs flagged NoActiveUsers are dropped from the list unsaved, so
                        // they remain unescalated and qualify again on the next pass.
                        while (escJobs.Count > 0)
                        {
                            if (!escJobs[0].NoActiveUsers)
                            {
                                escJobs[0].LastUserEdit = "System";
                                escJobs[0].SelectedAction = "Eskaliert";
                                escJobs[0].LastAction = DateTime.Now;
                                Thread.Sleep(2);
                                escJobs[0].Save("EscalationService",false);
                                escJobs[0].UpdateToSocket(false,true);
                            }
                            escJobs.Remove(escJobs[0]);
                        }

                        foreach (Guid id in usersToUpdate)
                            UpdateJobsForUser(id);
                    }
                    catch(Exception e)
                    {
                        // On any failure the claim is released and the loop retries after five
                        // seconds, skipping the normal interval sleep.
                        Console.WriteLine(e);
                        LockOpenJobs = false;
                        Thread.Sleep(5000);
                        continue;
                    }
                    LockOpenJobs = false;
                }
                // The default interval is one minute in milliseconds;
                // CheckEscalationIntervalMinutes may be fractional, so 0.5 gives 30000 and 2 gives
                // 120000. A value that cannot be parsed leaves the default.
                int min = 60000;
                try
                {
                   if (Settings.SetDict.ContainsKey("CheckEscalationIntervalMinutes"))
                        min = Convert.ToInt32(Convert.ToDouble(Settings.SetDict["CheckEscalationIntervalMinutes"]) * 60000 );
                }
                catch
                {
                }
                Thread.Sleep(min);
            }
        }

        /// <summary>
        /// Refreshes NoActiveUsers for open jobs whose SelectedAction is exactly an empty string. A
        /// job that is already flagged is rechecked, so the flag clears once a user becomes active
        /// again. A job with no groups is always rechecked, and if it has no active users it is
        /// saved and pushed.
        /// </summary>
        public static void CheckUserInJobs()
        {
            foreach(Job job in OpenJobs.Values)
            {
                if (job.SelectedAction == "")
                {
                    // For a job with groups UsersActive returns true, so this step can only clear
                    // the flag.
                    if (job.NoActiveUsers) { 
                        job.NoActiveUsers = !UsersActive(job);
                    }
                    if (job.Groups.Count == 0)
                    {
                        job.NoActiveUsers = !UsersActive(job);
                        if (job.NoActiveUsers)
                        {
                            job.Save("EscalationService",false);
                            job.UpdateToSocket(false,false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any group counts as an active user. Otherwise each listed user whose session is unknown
        /// or whose UserLvl is "disabled" counts as inactive, and the result is true unless every
        /// user is inactive. For example, three users with one disabled and one unknown give 2 ≠ 3,
        /// so true. An empty Users list gives 0 == 0, so false.
        /// </summary>
        private static bool UsersActive(Job Job)
        {
            if (Job.Groups.Count > 0)
            {
                return true;
            }
            else
            {
                int numberOfUsersInactive = 0;
                foreach (EGUID userGUID in Job.Users)
                {
                    UserSession userSession = GalveRixLib.UserManagement.GetWFUserByGuid(userGUID.guid);
                    if(userSession != null)
                    {
                        if (userSession.UserLvl == "disabled")
                        {
                            numberOfUsersInactive++;
                        }
                    }
                    else
                    {
                        numberOfUsersInactive++;
                    }
                }
                return !(numberOfUsersInactive == Job.Users.Count);
            }
        }

        /// <summary>
        /// A reference type wrapping a counter, so every holder of one instance sees the same
        /// value.
        /// </summary>
        private class TimerState { public int Counter; }


        /// <summary>
        /// Endless loop that pings each online client every 30 seconds and removes any whose ping
        /// throws. The keys are copied first, so the dictionary may change while clients are
        /// pinged.
        /// </summary>
        private static void CheckTimeouts()
        {
            while (true)
            {
                try
                {
                    List<Guid> keys = new List<Guid>();
                    foreach (KeyValuePair<Guid, IClient> kvp in onlineUsers)
                        keys.Add(kvp.Key);
                    foreach (Guid g in keys)
                    {
                        try
                        {
                            // A user removed since the snapshot also makes this indexer throw,
                            // which lands in the catch where ContainsKey is then false.
                            onlineUsers[g].ping();
                        }
                        catch
                        {
                            string username = UserManagement.GetWFUserByGuid(g)?.UserFullName;
                            if (onlineUsers.ContainsKey(g))
                            { // nur wenn sich der user noch nicht neu angemeldet hat löschen
                                onlineUsers.TryRemove(g, out _);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    // Any other error is logged, and the loop carries on after the usual pause.
                    if (e.GetType() == typeof(ThreadAbortException))
                        return;
                }
                Thread.Sleep(30000);
            }
        }
        static List<string> xmlFjobs = new List<string>();

        /// <summary>
        /// Opens filename from the current directory if it exists there, otherwise returns the
        /// embedded resource with "WorkFlowService.Resources." prefixed, so "logo.png" maps to
        /// "WorkFlowService.Resources.logo.png". GetManifestResourceStream returns null when no
        /// such resource exists. Errors are added to Diag.ErrorsOccurred and yield an empty
        /// MemoryStream. The caller owns and must dispose any stream returned.
        /// </summary>
        static Stream GetResPath(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    return thisAssembly.GetManifestResourceStream("WorkFlowService.Resources." + filename);
                }
                else
                {
                    return new FileStream(filename, FileMode.Open);
                }
            }
            catch (Exception ex)
            {
                Diag.ErrorsOccurred.Add(ex.ToString());
                return new MemoryStream();
            }
        }

        /// <summary>
        /// Loads the LDAP directory list from cfg/LDAPPaths.json, which resolves against the
        /// current directory. When the file is missing it writes and uses a single "Default" entry
        /// built from Settings, with LdapRootPath as its path. The stored username and password are
        /// copied only when both are non-empty; otherwise both stay blank.
        /// </summary>
        public static void ReadLDAPPaths()
        {
            if (!File.Exists("cfg/LDAPPaths.json"))
            {
                List<LDAPPaths> ldapPaths;
                string LDAPUsername = "";
                string LDAPPassword = "";
                if(Settings.settings.LDAPUsername != "" && Settings.settings.LDAPPassword != "")
                {
                    LDAPUsername = Settings.settings.LDAPUsername;
                    LDAPPassword = Settings.settings.LDAPPassword;
                }
                ldapPaths = new List<LDAPPaths>() { new LDAPPaths() { LDAPName = "Default", LDAPPath = Settings.settings.LdapRootPath, LDAPUsername = LDAPUsername, LDAPPassword = LDAPPassword, LDAPDomain = "" } };
                File.WriteAllText("cfg/LDAPPaths.json", JsonConvert.SerializeObject(ldapPaths, Formatting.Indented));
                Core.LDAPPaths = ldapPaths;
            }
            else
            {
                Core.LDAPPaths = JsonConvert.DeserializeObject<List<LDAPPaths>>(File.ReadAllText("cfg/LDAPPaths.json"));
            }
        }

    }
}
