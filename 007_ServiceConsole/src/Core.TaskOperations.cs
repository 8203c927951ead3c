using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml.Serialization;
using GalveRixLib;
using GalveRixLib.DataSources;
namespace ServiceConsole {
    internal static partial class Core {

        private static string AttributeValueToString(object Value) {
            if (Value == null) {
                return "";
            } else {
                return Value.ToString();
            }
        }

        public static void InitAutomaticDeletion() {
            string the_time = "02:45:00";
            string[] the_array = the_time.Split(':');
            DateTime date = DateTime.Now;
            DateTime end = new DateTime(date.Year, date.Month, date.Day, int.Parse(the_array[0]), int.Parse(the_array[1]), int.Parse(the_array[2]));
            TimeSpan duration;

            if (end > date) {
                duration = end - date;
            } else {
                end = end.AddDays(1);
                duration = end - date;
            }

            System.Threading.Tasks.Task.Delay(duration).ContinueWith((x) => HandleAutomaticDeletion());
        }

        private static void HandleAutomaticDeletion() {
            var tstate = new TimerState { Counter = 0 };
            timer = new System.Threading.Timer(callback: new TimerCallback(FindAndDeleteInactiveWorkflows),
                         state: tstate, dueTime: 0, period: 86400000);
        }

        public static void FindAndDeleteInactiveWorkflows(object timerState) {
            GalveRixLib.Settings.GenerateCfgEntrys();
            int interval = int.Parse(GalveRixLib.API.CfgEntry.CfgEntrys["WFDeleteInterval"].Value);
            if (interval >= 30) {
                GalveRixLib.SearchModel currentModel = new GalveRixLib.SearchModel() {
                    JobStatus = 2,
                    LastAction = new DateRange() { MaxValue = System.DateTime.Now.AddDays(interval*-1) }
                };
                List<GalveRixLib.Job> FoundJobs = SearchTasksAdvanced(currentModel, false);
                List<Guid> WorkFlowIDsFinishedJobs = FoundJobs.GroupBy(x => x.WorkFlowID).Select(x => x.First().WorkFlowID).ToList();
                foreach (Guid x in WorkFlowIDsFinishedJobs) {
                    currentModel = new GalveRixLib.SearchModel() {
                        JobStatus = 0,
                        WorkflowID = new List<EGUID>() { new EGUID() { guid = x } }
                    };
                    FoundJobs = SearchTasksAdvanced(currentModel, false);
                    if (FoundJobs.Any(y => y.SelectedAction == "")) {
                    } else {
                        DeleteWFFiles(x);
                        foreach (GalveRixLib.Job job in FoundJobs) {
                            DeleteJobAutomatic(job.ID);
                        }
                    }
                }
            }
            Console.WriteLine("automatic deletion done");
        }

        /// <summary>
        /// Workflow was finished - delete all files
        /// </summary>
        private static void DeleteWFFiles(Guid WFID)
        {
            try
            {
                if (Directory.Exists("Files/" + WFID.ToString()))
                {
                    DirectoryInfo di = new DirectoryInfo("Files/" + WFID.ToString());
                    SetAttributesNormal(di);
                    di.Delete(true);
                }
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void SetAttributesNormal(DirectoryInfo dir)
        {
            foreach (var subDir in dir.GetDirectories())
            {
                SetAttributesNormal(subDir);
                subDir.Attributes = FileAttributes.Normal;
            }
            foreach (var file in dir.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
            }
        }

        private static void DeleteJobAutomatic(Guid TaskID)
        {
            try
            {
                File.Delete("jobs/" + TaskID.ToString() + ".job");
                OpenJobs[TaskID].IsDeleted = true;
                OpenJobs[TaskID].UpdateToSocket(false, true);
                OpenJobs.Remove(TaskID);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// gibt die Suchergebnisse einer Datenquelle zurück
        /// </summary>
        /// <param name="filter">hier kommt der User Input rein</param>
        /// <param name="args">zusätzliche argumente für die Datenquelle</param>
        /// <param name="ID">die ID der Datenquelle</param>
        /// <returns>eine Auflistung von möglichen Antworten in der Datenquelle</returns>
        public static List<GalveRixLib.AutoCompleteItem> SearchInDatasource(string filter,Dictionary<string,string> args,string ID) {
            List<GalveRixLib.AutoCompleteItem> res = new List<GalveRixLib.AutoCompleteItem>();
            String queryFile = "";
            String datasource_id = "";
            if (ID.Split(".".ToCharArray()).Length == 3)
                {
                    queryFile = ID.Split(".".ToCharArray())[1];
                    datasource_id = ID.Split(".".ToCharArray())[0];
                    if (ID.Split(".".ToCharArray())[2] == "query")
                    {
                        queryFile += ".query";
                    }
                }
            if (ID.Split(".".ToCharArray()).Length == 2)
            {
                queryFile = ID.Split(".".ToCharArray())[0];
                datasource_id = "";
                if (ID.Split(".".ToCharArray())[1] == "query")
                {
                    queryFile += ".query";
                }
            }
            Console.WriteLine("datasource id: " + datasource_id);
            Console.WriteLine("query file   : " + queryFile);
            if (GalveRixLib.DataSources.DataSource.Sources.Count == 1)
            {
                try
                {
                    res = GalveRixLib.DataSources.DataSource.Sources.First().Value.Query(queryFile,"",args,null);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
            else
            {

                if (GalveRixLib.DataSources.DataSource.Sources.ContainsKey(datasource_id))
                {
                    IDataSource used_datasource = GalveRixLib.DataSources.DataSource.Sources[datasource_id];
                    Console.WriteLine("using datasource: " + used_datasource.ToString());
                    res = used_datasource.Query(queryFile,"",args,null);
                    
                }
                else
                {
                    Console.WriteLine("no Datasources with id: " + ID);
                }

                Console.WriteLine("SQL result = " + res.Count().ToString() + " hits");
            }
            return res;
        }


        /// <summary>
        /// Client bekommt eine Message, dass die Session noch aktiv ist
        /// </summary>
        public static void CheckUsersConnection() {
            int wakeUpInterval = GalveRixLib.Settings.settings.SessionTimeOut * 500;
            while (true) {
                List<Guid> remove = new List<Guid>();
                Thread.Sleep(wakeUpInterval);
                foreach (KeyValuePair<Guid,IClient> user in onlineUsers) {
                    try {
                        user.Value.ping();
                    } catch (Exception e) {
                        remove.Add(user.Key);                        
                        if (e.GetType() == typeof(ThreadAbortException))
                            break;
                    }
                  }
                foreach (Guid r in remove) {
                    onlineUsers.TryRemove(r, out _);
                }
                
            }
        }

        /// <summary>
        /// Workflow löschen
        /// </summary>
        public static bool DeleteWorkFlow(Guid WorkFlowID) {
            bool all_deleted = true;
            List<Guid> deleteJobList = new List<Guid>();
            try {
                foreach (GalveRixLib.Job job in OpenJobs.Values) {
                    if (job.WorkFlowID == WorkFlowID) {
                        deleteJobList.Add(job.ID);
                    }
                }

                foreach (Guid id in deleteJobList) {
                    bool deleted = DeleteJob(id);
                    if (!deleted) {
                        all_deleted = false;
                    }
                }

                if (System.IO.Directory.Exists(System.IO.Path.Combine(GalveRixLib.Settings.settings.fileFolder, WorkFlowID.ToString()))) {
                    System.IO.Directory.Delete(System.IO.Path.Combine(GalveRixLib.Settings.settings.fileFolder, WorkFlowID.ToString()), true);
                }
            } catch {
                all_deleted = false;
            }

            return all_deleted;
        }

        /// <summary>
        /// die aktiven Stellvertreter eines Users abfragen
        /// </summary>
        public static List<GalveRixLib.UserSession> GetDeputies(Guid user) {
            List<GalveRixLib.UserSession> deputyUsers = new List<GalveRixLib.UserSession>();
            GalveRixLib.UserSession current = GalveRixLib.UserManagement.GetWFUserByGuid(user);
            DateTime deputyEnd = DateTime.MinValue;
            DateTime deputyStart = DateTime.MinValue;
            foreach (UserSession currentUser in GalveRixLib.UserManagement.WFUser) {
                if (currentUser.DeputyActivated) {
                    bool unlimited = false;
                    if (currentUser.DeputyStart != null && currentUser.DeputyEnd != null && currentUser.DeputyStart != "" && currentUser.DeputyEnd != "") {
                        deputyStart = DateTime.ParseExact(currentUser.DeputyStart, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        deputyEnd = DateTime.ParseExact(currentUser.DeputyEnd, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1);
                    } else {
                        unlimited = true;
                    }
                    if ((DateTime.Now >= deputyStart && DateTime.Now < deputyEnd) || unlimited) {
                        if (currentUser.AssignedDeputyUsers.Contains(user.ToString())) {
                            deputyUsers.Add(currentUser);
                        } else {
                            foreach (string groupName in current.Groups) {
                                if (currentUser.AssignedDeputyGroups.Contains(groupName)) {
                                    deputyUsers.Add(currentUser);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return deputyUsers;
        }

        public static List<GalveRixLib.MandatoryDocumentsDescription> GetMandatoryDocuments(Guid TaskID) {
            List<GalveRixLib.MandatoryDocumentsDescription> result = new List<GalveRixLib.MandatoryDocumentsDescription>();
            if (UnpublishedJobs.ContainsKey(TaskID)) {
                GalveRixLib.Job job = UnpublishedJobs[TaskID];
                if (job.ID == TaskID) {
                    result = job.MandatoryDocuments;
                    return result;
                }
            } else if (OpenJobs.ContainsKey(TaskID)) {
                GalveRixLib.Job job = OpenJobs[TaskID];
                if (job.ID == TaskID)
                    if (job.ID == TaskID) {
                        result = job.MandatoryDocuments;
                        return result;
                    }
            }
            return result;
        }

        /// <summary>
        /// Statistiken zu einem User abfragen
        /// </summary>
        public static List<GalveRixLib.UserSession> GetUserStats() {
            // Copies of the users without their password hash, user hash and request code.
            var users = Newtonsoft.Json.JsonConvert.DeserializeObject<List<GalveRixLib.UserSession>>(Newtonsoft.Json.JsonConvert.SerializeObject(GalveRixLib.UserManagement.WFUser));
            users.ForEach(u => { u.PasswordHash = null; u.UserHash = null; u.RequestCode = Guid.Empty; });
            return users;
        }

        /// <summary>
        /// Suche über die offenen Tasks
        /// </summary>
        /// <param name="query">der bereits escapete Such-String</param>
        /// <returns>Liste der gefundenen Tasks</returns>
        public static List<GalveRixLib.Job> SearchTasks(string query, bool ContainsAll) {
            Log("start SearchTask. query: " + query);
            bool active = query.Contains("active:1");
            if (active) {
                query = query.Replace("active:1", "");
                Log("just search activ tasks");
            }
            List<string> splittedQuery = new List<string>();
            bool InHochkommata = false;
            string queryPart = "";
            foreach (char c in query) {
                if (c == '"') InHochkommata = !InHochkommata;
                if (InHochkommata)
                    queryPart += c;
                else {
                    if (queryPart != "") {
                        splittedQuery.Add(queryPart.Replace("\"", ""));
                        queryPart = "";
                    }
                }
            }
            foreach (string q in splittedQuery)
                query = query.Replace(q, "");
            query = query.Replace("\"", "");
            splittedQuery.AddRange(query.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList());

            List<GalveRixLib.Job> Tasks = new List<GalveRixLib.Job>();

            int hits = 0;
            lock (OpenJobs) {
                List<Guid> OpenJobKeys = OpenJobs.Keys.ToList();
                foreach (Guid JobKey in OpenJobKeys) {
                    try {
                        if (OpenJobs.ContainsKey(JobKey)) {
                            GalveRixLib.Job job = OpenJobs[JobKey];
                            if (GalveRixLib.FJob.FJobContainsStrings(GalveRixLib.FJob.GetFjob(job), splittedQuery, ContainsAll)) {
                                hits++;
                                if (active) {
                                    if (job.SelectedAction == "")
                                        Tasks.Add(job);
                                } else {
                                    Tasks.Add(job);
                                }
                            }
                        }
                    } catch {
                        Log("!task " + JobKey + " not available");
                    }
                }
            }
            if (active)
                Log("found " + hits + " tasks. " + Tasks.Count + " active");
            else
                Log("found " + Tasks.Count + " tasks.");
            return Tasks;
        }

        /// <summary>
        /// Tasks eines Workflows abfragen
        /// </summary>
        public static List<GalveRixLib.Job> GetWorkFlowTasks(Guid WorkFlowID) {
            List<GalveRixLib.Job> result = new List<GalveRixLib.Job>();
            foreach (GalveRixLib.Job job in OpenJobs.Values) {
                if (job.WorkFlowID == WorkFlowID) {
                    result.Add(job);
                }
            }
            JobByDateCompare comparer = new JobByDateCompare();
            result.Sort(comparer);
            return result;
        }

        /// <summary>
        /// die Applikations Einstellungen ändern
        /// </summary>
        public static string ChangeSettings(string name, string value) {
            string res = "no!";
            switch (name) {
                case "JobFolder":
                    GalveRixLib.Settings.SetDict["JobFolder"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["JobFolder"]).FullName;
                    GalveRixLib.Settings.settings.jobFolder = value;
                    if (!System.IO.Directory.Exists(GalveRixLib.Settings.settings.jobFolder))
                        System.IO.Directory.CreateDirectory(GalveRixLib.Settings.settings.jobFolder);
                    break;

                case "CfgFolder":
                    GalveRixLib.Settings.SetDict["CfgFolder"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["CfgFolder"]).FullName;
                    GalveRixLib.Settings.settings.cfgFolder = value;
                    if (!System.IO.Directory.Exists(GalveRixLib.Settings.settings.cfgFolder))
                        System.IO.Directory.CreateDirectory(GalveRixLib.Settings.settings.cfgFolder);
                    break;

                case "DoneFolder":
                    GalveRixLib.Settings.SetDict["DoneFolder"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["DoneFolder"]).FullName;
                    GalveRixLib.Settings.settings.doneFolder = value;
                    if (!System.IO.Directory.Exists(GalveRixLib.Settings.settings.doneFolder))
                        System.IO.Directory.CreateDirectory(GalveRixLib.Settings.settings.doneFolder);
                    break;

                case "NewFolder":
                    GalveRixLib.Settings.SetDict["NewFolder"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["NewFolder"]).FullName;
                    GalveRixLib.Settings.settings.newFolder = value;
                    if (!System.IO.Directory.Exists(GalveRixLib.Settings.settings.newFolder))
                        System.IO.Directory.CreateDirectory(GalveRixLib.Settings.settings.newFolder);
                    break;

                case "FileFolder":
                    GalveRixLib.Settings.SetDict["FileFolder"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["FileFolder"]).FullName;
                    
                    GalveRixLib.Settings.settings.fileFolder = new DirectoryInfo(GalveRixLib.Settings.SetDict["FileFolder"]).FullName;
                    if (!System.IO.Directory.Exists(GalveRixLib.Settings.settings.fileFolder))
                        System.IO.Directory.CreateDirectory(GalveRixLib.Settings.settings.fileFolder);
                    break;

                case "UserManagers":
                    GalveRixLib.Settings.SetDict["UserManagers"] = value;
                    res = new DirectoryInfo(GalveRixLib.Settings.SetDict["UserManagers"]).FullName;
                    GalveRixLib.Settings.settings.userManagers = value;
                    break;

                case "SuperUserReadOnly":
                    GalveRixLib.Settings.SetDict["SuperUserReadOnly"] = value;
                    res = GalveRixLib.Settings.SetDict["SuperUserReadOnly"];
                    GalveRixLib.Settings.settings.superUserReadOnly = Convert.ToBoolean(value);
                    break;

                case "SuperUserEditDeputy":
                    GalveRixLib.Settings.SetDict["SuperUserEditDeputy"] = value;
                    res = GalveRixLib.Settings.SetDict["SuperUserEditDeputy"];
                    GalveRixLib.Settings.settings.superUserEditDeputy = Convert.ToBoolean(value);
                    break;
                case "DeleteByEveryone":
                    GalveRixLib.Settings.SetDict["DeleteByEveryone"] = value;
                    res = GalveRixLib.Settings.SetDict["DeleteByEveryone"];
                    GalveRixLib.Settings.settings.deleteByEveryone = Convert.ToBoolean(value);
                    break;
                case "FileNameCanBeChanged":
                    GalveRixLib.Settings.SetDict["FileNameCanBeChanged"] = value;
                    res = GalveRixLib.Settings.SetDict["FileNameCanBeChanged"];
                    GalveRixLib.Settings.settings.fileNameCanBeChanged = Convert.ToBoolean(value);
                    break;
                case "EscalationActive":
                    GalveRixLib.Settings.SetDict["EscalationActive"] = value;
                    res = GalveRixLib.Settings.SetDict["EscalationActive"];
                    GalveRixLib.Settings.settings.EscalationActive= Convert.ToBoolean(value);
                    break;
                case "FilePosRelation":
                    GalveRixLib.Settings.SetDict["FilePosRelation"] = value;
                    res = GalveRixLib.Settings.SetDict["FilePosRelation"];
                    GalveRixLib.Settings.settings.filePosRelation = Convert.ToBoolean(value);
                    break;
                case "NewTaskUI":
                    GalveRixLib.Settings.SetDict["NewTaskUI"] = value;
                    res = GalveRixLib.Settings.SetDict["NewTaskUI"];
                    GalveRixLib.Settings.settings.NewTaskUI = Convert.ToBoolean(value);
                    break;
                case "SessionTimeOutActive":
                    GalveRixLib.Settings.SetDict["SessionTimeOutActive"] = value;
                    res = GalveRixLib.Settings.SetDict["SessionTimeOutActive"];
                    GalveRixLib.Settings.settings.SessionTimeOutActive = Convert.ToBoolean(value);
                    break;
                case "SetupModeActive":
                    GalveRixLib.Settings.SetDict["SetupModeActive"] = value;
                    res = GalveRixLib.Settings.SetDict["SetupModeActive"];
                    GalveRixLib.Settings.settings.SetupModeActive = Convert.ToBoolean(value);
                    break;

                case "WaitForTaskTimeOut":
                case "AutoOpenNextTask":
                case "AutoCompleteSearchDelayPos":
                case "AutoCompleteSearchDelayAttr":
                case "ListUpdateInterval":
                case "NativePDFViewer":
                case "ShowDownloadBtnPDFViewer":
                case "ShowPrintBtnPDFViewer":
                case "SessionTimeOut":
                case "CustomLogo":
                case "UserManagement":
                case "ClientID":
                case "TenantID":
                case "ClientSecret":
                case "LoginRedirect":
                case "LogoutRedirect":
                case "WFDeleteInterval":
                    GalveRixLib.Settings.SetDict[name] = value;
                    res = GalveRixLib.Settings.SetDict[name];
                    break;
            }

            GalveRixLib.Settings.WriteIni();
            GalveRixLib.Settings.IniToCfg();

            return res;
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            try {
                EventLog.WriteEntry("WorkFlowPortal", ((Exception)e.ExceptionObject).Message, EventLogEntryType.Error, 1000);
                Console.WriteLine(((Exception)e.ExceptionObject).Message);
                Console.WriteLine(((Exception)e.ExceptionObject).InnerException.ToString());
            } catch {
                EventLog.WriteEntry("WorkFlowPortal", e.ExceptionObject.ToString(), EventLogEntryType.Error, 1000);
                Console.WriteLine(e.ExceptionObject.ToString());
            }
        }

        public static Stream NewXAP(string url) {
            Console.WriteLine("create XAP");
            Stream newXap = new System.IO.MemoryStream(GalveRixLib.Zipper.SetHostToXAP(XAP, url, GalveRixLib.Settings.settings.FrontEndListenPort, GalveRixLib.Settings.settings.NetTcpListenPort));
            BinXAP = new byte[newXap.Length];
            newXap.Read(BinXAP, 0, (int)newXap.Length);
            Console.WriteLine("send XAP. size:" + BinXAP.Length.ToString());
            return new System.IO.MemoryStream(BinXAP);
        }

        /// <summary>
        /// Waits for LockOpenJobs to clear, polling every 100 ms, and claims it; the wait and the
        /// claim are one step under openJobsGuard, so two threads cannot claim it at once.
        /// </summary>
        private static void ClaimOpenJobs() {
            lock (openJobsGuard) {
                while (LockOpenJobs) { Thread.Sleep(100); }
                LockOpenJobs = true;
            }
        }

        private static bool LockOpenJobs {
            get { return jobsLocked; }
            set {
                if (value) {
                    if (!jobsLocked) {
                        jobsLocked = value;
                        lastLock = System.DateTime.Now.Ticks;
                    }
                }else {
                    if (jobsLocked) {
                        jobsLocked = value;
                    }

                }
            }
        }


        /// <summary>
        /// speichert einen Task
        /// </summary>
        /// <param name="jobToSave">der zu speichernde Task</param>
        /// <param name="us">das User Objekt</param>
        /// <returns>gibt an ob alles geklappt hat</returns>
        public static bool SaveTask(GalveRixLib.Job jobToSave, GalveRixLib.UserSession us) {
            try {
                Console.WriteLine("try save");
                jobToSave.LastUserEdit = us.UserFullName;
                GalveRixLib.Job toSave = OpenJobs[jobToSave.ID];
                toSave = jobToSave;
                toSave.LastAction = DateTime.Now;
                List<GalveRixLib.ActionDef> todel = new List<GalveRixLib.ActionDef>();
                foreach (GalveRixLib.ActionDef ad in toSave.Actions)
                    if (ad.Caption == GalveRixLib.LNG.TL["_delTask"] || ad.Caption == GalveRixLib.LNG.TL["_setFreeTask"] || ad.Caption == GalveRixLib.LNG.TL["_deleteWorkFlow"])
                        todel.Add(ad);
                Console.WriteLine("remove");
                foreach (GalveRixLib.ActionDef ad in todel)
                    toSave.Actions.Remove(ad);

                Console.WriteLine("free?");
                if (jobToSave.SelectedAction == GalveRixLib.LNG.TL["_setFreeTask"]) {
                    jobToSave.Save(us.sAMAccountName, false);
                    jobToSave.SelectedAction = "";
                    jobToSave.TotalTimeoutDate = DateTime.MaxValue;
                }

                Console.WriteLine("del?");
                if (jobToSave.SelectedAction == GalveRixLib.LNG.TL["_delTask"]) {
                    jobToSave.Save(us.sAMAccountName, false);
                    DeleteJob(jobToSave.ID);
                } else if (jobToSave.SelectedAction == GalveRixLib.LNG.TL["_deleteWorkFlow"]) {
                    jobToSave.Save(us.sAMAccountName, false);
                    DeleteWorkFlow(jobToSave.WorkFlowID);
                } else {
                    Console.WriteLine("else!");
                    
                    Console.WriteLine("safe");

                    OpenJobs[toSave.ID] = toSave;
                    OpenJobs[toSave.ID].Save(us.sAMAccountName, false);
                    UpdateJobsForUser(toSave.ID);
                }
            } catch (Exception e) {
                Console.WriteLine("error save task");
                Console.WriteLine(e.Message);
                if (e.InnerException != null)
                    Console.WriteLine(e.InnerException.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// beendet einen Task
        /// </summary>
        /// <param name="TaskId">die TaskID</param>
        /// <param name="UserID">die UserID von dem der Task kommt</param>
        /// <param name="Action">die Ausgewählte Action</param>
        /// <param name="Comment">der Kommentar des Users</param>
        public static void FinishTask(Guid TaskId, Guid UserID, string Action, string Comment) {
            GalveRixLib.Job finishedEvent = GetTask(TaskId);
            finishedEvent.LastAction = DateTime.Now;
            finishedEvent.SelectedAction = Action;
            finishedEvent.Comment = Comment;
            try {
                UpdateJobsForUser(finishedEvent.ID);
                GalveRixLib.UserSession u = GalveRixLib.UserManagement.GetWFUserByGuid(UserID);
                if (u == null)
                    finishedEvent.LastUserEdit = "System";
                else
                    finishedEvent.LastUserEdit = GalveRixLib.UserManagement.GetWFUserByGuid(UserID).UserFullName;
                Console.WriteLine("set last user edit to: " + finishedEvent.LastUserEdit);
                Console.WriteLine(finishedEvent.LastUserEdit + " ... OK - saving ...");
                finishedEvent.Save("", true);
                Console.WriteLine("Task " + TaskId + " successfull finished with " + Action);

                finishedEvent.UpdateToSocket(false, true);
            } catch (Exception e) {
                Console.WriteLine("Error on finishTask " + TaskId.ToString());
                Console.WriteLine(e.ToString());
                if (e.InnerException != null)
                    Console.WriteLine(e.InnerException.ToString());
            }
        }

        /// <summary>
        /// Dienst beenden
        /// </summary>
        public static void ShutDownService() {
            JobChecker.Abort();
            KeepSessionAlive.Abort();
            TotalEscalation.Abort();
            foreach (ServiceHost sh in HostsToClose) {
                try {
                    sh.Close();
                } catch { }
            }
            Thread.Sleep(2000);
        }

        /// <summary>
        /// prüft ob Task Existiert anhand der externen ID
        /// </summary>
        /// <param name="UniqueIdentifier">die externe ID des Tasks</param>
        /// <returns>true wenn Task existiert</returns>
        public static bool TaskExists(string UniqueIdentifier) {
            foreach (KeyValuePair<Guid, GalveRixLib.Job> kvp in OpenJobs) {
                if (kvp.Value.UniqueIdentifier == UniqueIdentifier) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// gebe alle Änderungen für den User
        /// </summary>
        /// <param name="g">die User ID</param>
        public static List<GalveRixLib.FJob> GetChanges(Guid g) {
            List<GalveRixLib.FJob> result = new List<GalveRixLib.FJob>();
            int i = 0;
            while (result.Count == 0 && i < 20) {
                lock (lockPushVar) {
                    Console.WriteLine("lock push");
                    if (changes.ContainsKey(g)) {
                        result = changes[g].Values.ToList();
                        if (changes[g].Count != 0)
                            Console.WriteLine("send (" + changes[g].Count + ") " + changes[g].First().Key + " to user " + g);
                    }

                    changes[g] = new Dictionary<Guid, GalveRixLib.FJob>();
                    Console.WriteLine("unlock push");
                }
                i++;
                System.Threading.Thread.Sleep(1000);
            }
            return result;
        }
    }


}
