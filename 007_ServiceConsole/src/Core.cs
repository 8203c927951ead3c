/*
 * Starts and hosts the workflow service from static state. Init runs once at startup in a fixed
 * order: logging, version, settings and language, then the host name that every endpoint URL is
 * built from, then the WCF hosts, data sources, folders, queries, permissions and the background
 * threads. The stream properties serve web assets: each resource is read once into a byte array,
 * and every call gets a fresh MemoryStream over it. A daily timer turns user deputies on or off by
 * their date range and saves the user list. AddAttributeToJob extends a job whether or not it is
 * published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Http;
using System.Xml;
using System.IO;
using System.Threading;
using GalveRixLib;
using GalveRixLib.Models;
using GalveRixLib.DataSources;
using WorkFlowService.LDAPSchedule;
using WorkFlowService.WFLogNetTcp;
using GalveRixAdministration;
using System.Drawing;
using System.Reflection;
using System.Net.Http.Headers;
using System.ComponentModel;

namespace ServiceConsole
{
    static partial class Core
    {
        /// <summary>
        /// Holds the host name followed by ":", so each endpoint URL is built by appending a port
        /// number. Init sets it before any host is opened.
        /// </summary>
        public static string CurrentMachineUrl;

        /// <summary>
        /// Background thread running CheckTimeouts over OpenJobs; started in Init after OpenJobs is
        /// loaded.
        /// </summary>
        public static Thread JobChecker;
        private static Thread KeepSessionAlive;
        /// <summary>
        /// Stays null when the client could not be created, and Log then drops messages without
        /// error.
        /// </summary>
        public static LogServiceClient LogSrvc;
        private static Thread TotalEscalation;

        /// <summary>
        /// Kept in a field so the daily deputy timer stays referenced and can be disposed when
        /// CheckDeputies runs again.
        /// </summary>
        private static Timer deputyTimer;
        private static Timer timer;

        #region Streams
        /// <summary>
        /// Returns a new MemoryStream over a cached copy of the resource on each call, so every
        /// reader gets its own position and the resource is read only once. The same caching
        /// pattern is used by every stream property below.
        /// </summary>
        public static Stream ClientAccess
        {
            get
            {
                // The byte array doubles as the "already loaded" flag; until it is filled, each
                // access reads the resource again.
                if (BinClnt == null)

                {

                    Stream resource = GetResPath( "clientaccesspolicy.xml");

                    // The buffer is sized from the resource length, which assumes GetResPath
                    // returns a seekable stream.
                    BinClnt = new byte[resource.Length];

                    resource.Read(BinClnt, 0, (int)resource.Length);
                
                }

                return new MemoryStream(BinClnt);
            }
        }


        public static Stream HTMLPage
        {
            get
            {
                if (BinWeb == null)

                {

                    Stream resource = GetResPath("WorkFlow.html");

                    BinWeb = new byte[resource.Length];

                    resource.Read(BinWeb, 0, (int)resource.Length);

                }

                return new MemoryStream(BinWeb);
            }
        }

        public static Stream StatusPage
        {
            get
            {
                if (BinStat == null)

                {

                    Stream resource = GetResPath("status.html");

                    BinStat = new byte[resource.Length];

                    resource.Read(BinStat, 0, (int)resource.Length);

                }

                return new MemoryStream(BinStat);
            }
        }

        public static Stream Icon
        {
            get
            {
                if (BinIcon == null)

                {

                    Stream resource = GetResPath("wplog.ico");

                    BinIcon = new byte[resource.Length];

                    resource.Read(BinIcon, 0, (int)resource.Length);

                }

                return new MemoryStream(BinIcon);
            }
        }

        public static Stream SplashScreen
        {
            get
            {
                if (BinSplsh == null)

                {

                    Stream resource = GetResPath("SplashScreen.xaml");

                    BinSplsh = new byte[resource.Length];

                    resource.Read(BinSplsh, 0, (int)resource.Length);

                }

                return new MemoryStream(BinSplsh);
            }
        }

        public static Stream LogOffPage
        {


            get
            {
                if (BinLOFF == null)

                {

                    Stream resource = GetResPath("LogOff.html");

                    BinLOFF = new byte[resource.Length];

                    resource.Read(BinLOFF, 0, (int)resource.Length);

                }

                return new MemoryStream(BinLOFF);
            }

        }

        /// <summary>
        /// Unlike the other asset properties, loading errors here are caught and written to the
        /// console instead of being thrown from the property.
        /// </summary>
        public static Stream XAP
        {
            get
            {
                try
                {
                    if (BinXAP == null)

                    {
                    
                        Stream resource =GetResPath("EWorkFlow.xap"); 
                        
                        BinXAP = new byte[resource.Length];

                        resource.Read(BinXAP, 0, (int)resource.Length);

                    }



                  
                }
                catch (Exception e)
                {
                    
                    Console.WriteLine(e.ToString());
                    
                }
                // Whatever BinXAP holds after the attempt is wrapped, including a value cached by
                // an earlier successful call.
                return new MemoryStream(BinXAP);

            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Sends the text to the log service without awaiting the asynchronous call, so the caller
        /// never waits on it and never sees its failures.
        /// </summary>
        public static void Log(string text)
        {



            if (LogSrvc != null) LogSrvc.AddNewLogInfoAsync(text);
            

        }
        /// <summary>
        /// Any failure while creating the client sets LogSrvc to null, which makes Log a no-op for
        /// the rest of the run.
        /// </summary>
        public static void LogConnect()
        {
            try
            {
                LogSrvc = new LogServiceClient();
                Console.WriteLine("Logger connected");
            }
            catch
            {
                LogSrvc = null;
                Console.WriteLine("Logger connection failed");
            }

        }
        /// <summary>
        /// Appends one line to log/DevLog.txt, relative to the working directory, and creates the
        /// folder when it is missing; I/O errors are only printed.
        /// </summary>
        public static void DevLogger(string Content)
        {
            try
            {
                if (!Directory.Exists("log"))
                {
                    Directory.CreateDirectory("log");
                }
                File.AppendAllText("log/DevLog.txt",Content+Environment.NewLine);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        public static void Init()
        {
            // Registered first so that failures in the rest of startup reach the handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            LogConnect();
            if (LogSrvc != null) LogSrvc.CheckConnectionAsync();


            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            WorkFlowVersion = new Version(ver.Major, ver.Minor, ver.Build, ver.Revision);

            // Default used when publicUrl is unset or "auto"; replaced below when a public URL is
            // configured.
            CurrentMachineUrl = Environment.MachineName + ":";
            


            Console.WriteLine("Starting WorkFlow Portal v" + WorkFlowVersion.ToString());

            Log("Starting WorkFlow Portal v" + WorkFlowVersion.ToString());
            // thisAssembly is the assembly that called Init, which can differ from the executing
            // assembly used for the version above.
            thisAssembly = Assembly.GetCallingAssembly();

            Settings.ReadSettings();
            // "ENG" selects English, and "GER" or a missing key selects German. Any other value
            // leaves LNG.Init uncalled.
            if (Settings.SetDict.ContainsKey("Language"))
            {
                if (Settings.SetDict["Language"] == "ENG")
                {
                    LNG.Init(LNG.lng.eng);
                }
                else if (Settings.SetDict["Language"] == "GER")
                {
                    LNG.Init(LNG.lng.deu);
                }
            }
            else
            {
                LNG.Init(LNG.lng.deu);
            }

            // "auto", null and empty all mean "use this machine". The machine name is then written
            // back into the settings, and CurrentMachineUrl keeps its default.
            if (Settings.settings.publicUrl == "auto" || Settings.settings.publicUrl == null || Settings.settings.publicUrl == "")
            {
                Settings.settings.publicUrl = Environment.MachineName;
            }
            else
            {
                CurrentMachineUrl = Settings.settings.publicUrl + ":";
            }



            FileInfo fi = new FileInfo("config.cfg");
             // Subtracts the length of the working folder path plus 90 from 247. For example, for
             // C:\svc\config.cfg (17 characters), 247 - (17 - 10 + 90) = 150.
             MaxFileLength = 247 - (fi.FullName.Length - "config.cfg".Length +90);
            // Drops the 10 characters of "config.cfg", leaving the folder path with its trailing
            // separator.
            string cfgPath = fi.FullName.Substring(0, fi.FullName.Length - 10);
            // The hosts are opened after CurrentMachineUrl is final, because their URLs are built
            // from it.
            HostFileServer();
            ReadLDAPPaths();
            StartApiServer();
            LDAPScheduler.CheckSchedule();
            
            Settings.CheckSchedule();
            UserManagement.ReadWFUser();
            ReadDataSources();
            if (Settings.settings.DomainServers == null)
            {
                Settings.settings.DomainServers = new List<DomainServerInformation>();
            }
            // Ensures a non-null list, so that code reading DomainServerInformation.Servers never
            // sees null.
            DomainServerInformation.Servers = Settings.settings.DomainServers;
            // Must run before the query folder is listed below, since GetFiles throws on a missing
            // directory.
            CreateFolders();
            

            string confPath = Path.Combine("cfg", "sql.config");

            if (File.Exists(confPath))
            {
                try
                {
                    // A sql.config that fails to load is ignored, and the database manager is then
                    // left uninitialised.
                    DBManager.DataBaseManager.Init((SystemDataSource)XSerializer.DeSerialize(typeof(SystemDataSource), File.ReadAllText(confPath)));
                }
                catch { }
            }
          

            // Query output is on only when running as a console program; the DisableQueryLog
            // setting below can still turn it off.
            if (Program.isService)
            {
                DataSource.ShowQuerys = false;

            }
            else
            {
                DataSource.ShowQuerys = true;

            }
            
            if(Settings.SetDict.ContainsKey("WriteDoneFileForSystemActions"))
            {
                // Boolean.Parse throws on any value other than true or false (in any letter case),
                // which would abort Init.
                if(Boolean.Parse(Settings.SetDict["WriteDoneFileForSystemActions"]))
                {
                    FileWorker.WriteForSystemAction = true;

                }
            }
            SystemDataSource.UseFileBackup = true;

              if (DataSource.ShowQuerys)
            {
                if (Settings.SetDict.ContainsKey("DisableQueryLog"))
                {
                    if (Parse.Bool(Settings.SetDict["DisableQueryLog"]))
                    {
                        DataSource.ShowQuerys = false;
                    }
                }
            }

            string mPath = Path.Combine(Settings.settings.cfgFolder, "maintanance.json");
            if (File.Exists(mPath))
            {
                using (StreamReader sr = new StreamReader(mPath))
                {
                    string mJson = sr.ReadToEnd();
                    if (!String.IsNullOrEmpty(mJson))
                    {
                        // The deserialized notice is kept in maintenanceMessage; an empty file
                        // leaves it untouched.
                        maintenanceMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<GalveRixLib.Models.Maintenance>(mJson);

                    }
                }
            }
          
            DirectoryInfo di = new DirectoryInfo("querys");
            foreach (FileInfo fil in di.GetFiles("*.query"))
            {
                // Keyed by the file name with its extension, so a file named a.query is looked up
                // as "a.query".
                DataSource.querys[fil.Name] = File.ReadAllText(fil.FullName);
            }
           
            /**
             * NEW JobPermissions
             */
            if (!File.Exists(Path.Combine(Settings.settings.cfgFolder, "NewJobPermissions.xml")))
            {
                // When no permission file exists, a default file with one group and two tabs is
                // written, so the read below always finds a file.
                NewJobPermissions.Permissions = new List<NewJobPermissions>();
                NewJobPermissions njP = new NewJobPermissions();
                njP.GroupName = "Logistik";
                njP.Tabs = new List<String>();
                njP.Tabs.Add("Schadensmeldung");
                njP.Tabs.Add("was anderes");
                NewJobPermissions.Permissions.Add(njP);
                String NewJobPermXML = XSerializer.Serialize(typeof(List<NewJobPermissions>), NewJobPermissions.Permissions);
                File.WriteAllText(Path.Combine(Settings.settings.cfgFolder, "NewJobPermissions.xml"), NewJobPermXML);
            }
            // Always reloads from disk, so the list comes from the file even right after the
            // default was written.
            NewJobPermissions.Permissions = FileWorker.ReadNewJobAssignment();

            UserAdministration.init(ref UserManagement.WFUser);

            ThreadStart ts = new ThreadStart(CheckUsersConnection);
            KeepSessionAlive = new Thread(ts);
            // Background threads do not keep the process alive once the foreground code exits.
            KeepSessionAlive.IsBackground = true;
            KeepSessionAlive.Start();

            // Jobs are loaded before JobChecker starts, so the timeout checks begin with the
            // current job list.
            OpenJobs = FileWorker.ReadJobsNew(false);
            ThreadStart ts2 = new ThreadStart(CheckTimeouts);
            JobChecker = new Thread(ts2);
            JobChecker.IsBackground = true;
            JobChecker.Start();

            wsCallback.StartSocket();

            ItemDefinition itemDefinition = new ItemDefinition();

            HostService();

            ThreadStart ts3 = new ThreadStart(CheckUserInJobs);
            Thread userInJobs = new Thread(ts3);
            userInJobs.IsBackground = true;
            userInJobs.Start();


            // The escalation thread exists only when escalation is enabled at startup; changing
            // the setting later starts nothing.
            if (GalveRixLib.Settings.settings.EscalationActive)
            {
                ThreadStart ts1 = new ThreadStart(CheckEscalation);
                Core.TotalEscalation = new Thread(ts1);
                Core.TotalEscalation.IsBackground = true;
                Core.TotalEscalation.Start();
            }

            CheckForPHPErrorLogs();
            Console.WriteLine("max file l: " + MaxFileLength);

            //Generische Job Sachen

            InitAutomaticDeletion();
            CheckDeputies();
        }

        /// <summary>
        /// A configured ApiPort replaces the default; Convert.ToInt32 throws on non-numeric text.
        /// </summary>
        public static void StartApiServer()
        {
            if (Settings.SetDict.ContainsKey("ApiPort"))
            {

                ApiPort = Convert.ToInt32(Settings.SetDict["ApiPort"]);
            }

            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("API startet on: " + ApiPort);
            Console.ForegroundColor = ConsoleColor.White;

            Uri[] myAddresses = { new Uri("http://" + Core.CurrentMachineUrl + ApiPort) };
            // Rebuilds the same address already set in the initializer above.
            myAddresses[0] = new Uri("http://" + Core.CurrentMachineUrl + ApiPort);

            // All size and reader quotas are raised to Int32.MaxValue and transfer is streamed, so
            // large request and response bodies are not rejected by the binding.
            ServiceHost host = new ServiceHost(typeof(API), myAddresses);
            host.AddServiceEndpoint(typeof(GalveRixLib.API.IAPI), new WebHttpBinding()
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferPoolSize = Int32.MaxValue,
                TransferMode = System.ServiceModel.TransferMode.Streamed,
                ReaderQuotas = new XmlDictionaryReaderQuotas()
                 {
                     MaxDepth = int.MaxValue,
                     MaxStringContentLength = int.MaxValue,
                     MaxArrayLength = int.MaxValue,
                     MaxBytesPerRead = int.MaxValue,
                     MaxNameTableCharCount = int.MaxValue
                 },
                MaxBufferSize = int.MaxValue
            }, "").Behaviors.Add(new WebHttpBehavior());
            host.Open();
            // Each opened host is kept in HostsToClose so it can be closed later.
            HostsToClose.Add(host);


        }

        public static void HostFileServer()
        {


            Uri[] myAddresses = { new Uri("http://" + Core.CurrentMachineUrl + 80) };
            // The initializer's port 80 is replaced here, so the file server listens only on
            // FrontEndListenPort.
            myAddresses[0] = new Uri("http://" + Core.CurrentMachineUrl + Settings.settings.FrontEndListenPort);

            ServiceHost host = new ServiceHost(typeof(SSOFileServer), myAddresses);
            host.AddServiceEndpoint(typeof(IFileService), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());
            host.Open();
            HostsToClose.Add(host);


        }

        public static void HostService()
        {

            // The second address is the http one on the port after NetTcpListenPort.
            Uri[] myAddresses2 = { new Uri("net.tcp://" + Core.CurrentMachineUrl + Settings.settings.NetTcpListenPort), new Uri("http://" + CurrentMachineUrl + (Settings.settings.NetTcpListenPort + 1)) };
            // For example, with NetTcpListenPort 8080 the front end uses net.tcp on 8080 and http
            // on 8081, while DPC uses its own DPCListenPort.
            Uri[] myAddressesHTTP = { new Uri("http://" + Core.CurrentMachineUrl + Settings.settings.DPCListenPort) };

            ServiceHost wcfHost = new ServiceHost(typeof(FrontEndWCF), myAddresses2);
            wcfHost.Open();
            try
            {

                // A policy server on port 80 starts only if a file named ForcePolicy exists in the
                // working directory. Any failure is printed and startup goes on without it.
                if (File.Exists("ForcePolicy"))
            {

                Uri[] myAddresses = { new Uri("http://" + Core.CurrentMachineUrl + 80) };
                ServiceHost host = new ServiceHost(typeof(PolicyService), myAddresses);
                host.AddServiceEndpoint(typeof(IPolicyHttp), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());
                host.Open();
                HostsToClose.Add(host);
            }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            ServiceHost dpcHost = new ServiceHost(typeof(DPCWcf), myAddressesHTTP);
           


            ServiceEndpoint dedMEX = dpcHost.AddServiceEndpoint(typeof(IPolicy), new WebHttpBinding(), "");
            dedMEX.Behaviors.Add(new WebHttpBehavior());
        

            // FlatWsdl is added to every endpoint of the DPC host before it is opened.
            foreach (ServiceEndpoint ep in dpcHost.Description.Endpoints)
            {
                ep.Behaviors.Add(new FlatWsdl());
            }
            dpcHost.Open();
            HostsToClose.Add(dpcHost);

            // The front-end host is registered here, after the DPC host has opened.
            HostsToClose.Add(wcfHost);

                          // Logins are allowed only after every host above has opened; an
                          // exception from any Open call except the policy host leaves AllowLogin
                          // unchanged.
                          AllowLogin = true;
        }

        /// <summary>
        /// Creates each working folder only when it is missing, so existing content is kept.
        /// </summary>
        private static void CreateFolders()
        {
            if (!Directory.Exists(Settings.settings.cfgFolder))
            {
                Directory.CreateDirectory(Settings.settings.cfgFolder);
            }
            if (!Directory.Exists(Settings.settings.jobFolder))
            {
                Directory.CreateDirectory(Settings.settings.jobFolder);
            }
            if (!Directory.Exists(Path.Combine(Settings.settings.jobFolder,"New")))
            {
                Directory.CreateDirectory(Path.Combine(Settings.settings.jobFolder,"New"));
            }
            if (!Directory.Exists(Settings.settings.doneFolder))
            {
                Directory.CreateDirectory(Settings.settings.doneFolder);
            }
            if (!Directory.Exists(Settings.settings.fileFolder))
            {
                Directory.CreateDirectory(Settings.settings.fileFolder);
            }
            if (!Directory.Exists(Settings.settings.StampFolder))
            {
                Directory.CreateDirectory(Settings.settings.StampFolder);
                // The empty JSON array is written only when the folder is new. The name is joined
                // by plain concatenation, so StampFolder must end with a separator for the file to
                // land inside the folder.
                File.WriteAllText(Settings.settings.StampFolder + "StampCFG.json", "[]");
            }
            if (!Directory.Exists(Settings.settings.userManagers))
            {
                Directory.CreateDirectory(Settings.settings.userManagers);
            }
            if (!Directory.Exists("dbcache"))
            {
                Directory.CreateDirectory("dbcache");
            }
            if (!Directory.Exists(Path.Combine("dbcache", "failed")))
            {
                Directory.CreateDirectory(Path.Combine("dbcache", "failed"));
            }
            if (!Directory.Exists("dbcache/backup"))
            {
                Directory.CreateDirectory("dbcache/backup");
            }
            if (!Directory.Exists("querys"))
            {
                Directory.CreateDirectory("querys");
            }

        }

        private static void ReadDataSources()
        {
            // Path.Combine with a single argument returns it unchanged, so each reader below gets
            // the relative folder "DataSources", except the offline source, which gets an empty
            // path.
            string path = Path.Combine("DataSources");
            DataSourceSAW.ReadSources(path);
            DataSourceCSV.ReadSources(path);
            DataSourceSQL.ReadSources(path);
            DataSourceMySQL.ReadSources(path);
            DataSourceTA.ReadSources(path);
            DataSourceOffline.ReadSources("");
            DataSourceOracle.ReadSources(path);
            Console.WriteLine(DataSource.Sources.Count + " datasources detected.");
        }



        /// <summary>
        /// Deletes .log files of 30,000,000 bytes or more, both directly in the executable's folder
        /// and anywhere under its web\html subfolder.
        /// </summary>
        private static void CheckForPHPErrorLogs()
        {
            //look in root Directory
            string assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

            string path = Path.Combine(assemblyPath + @"\web\html");
            // Put all files matching the file filter applied into an array
            string[] fileArraySVC = Directory.GetFiles(assemblyPath, "*.log", SearchOption.TopDirectoryOnly);
            // web\html must exist under the executable's folder, since Directory.GetFiles throws
            // when it is missing and this runs inside Init.
            string[] fileArrayHTML = Directory.GetFiles(path, "*.log", SearchOption.AllDirectories);
            long maxFileSize = 30000000;//30 MB
            foreach (string file in fileArraySVC)
            {
                long fileLengh = new FileInfo(file).Length;
                if (fileLengh >= maxFileSize)
                {
                    File.Delete(file);
                }
            }
            foreach (string file in fileArrayHTML)
            {
                long fileLengh = new FileInfo(file).Length;
                if (fileLengh >= maxFileSize)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Gets the deputyStart and deputyEnd from all users and checks whether now lies between them. If yes, the deputy is activated, if not, deactivated.
        /// </summary>
        /// <param name="timerState"></param>
        private static void DeputyDurationObserver(object timerState)
        {

            var tmr = DateTime.Now;
            int index = 0;
            foreach (var user in UserManagement.WFUser)
            {
                // Users that lack either date, or whose dates the current culture cannot parse
                // (such as the empty ones of a cleared period), keep their current DeputyActivated
                // value. They are not switched off. This runs on a timer thread with no catch.
                if (DateTime.TryParse(user.DeputyStart, out DateTime depStart) && DateTime.TryParse(user.DeputyEnd, out DateTime depEnd))
                {
                        // Active when start <= now <= end, inclusive at both ends. For example,
                        // with start 01.03 08:00 and end 05.03 08:00, a run at 05.03 08:00
                        // activates and one at 05.03 08:01 deactivates.
                        if (depStart.Ticks <= tmr.Ticks  && !(tmr.Ticks > depEnd.Ticks))
                        {
                            user.DeputyActivated = true;
                            UserManagement.WFUser[index].DeputyActivated = true;
                        }
                        else
                        {
                            user.DeputyActivated = false;
                            UserManagement.WFUser[index].DeputyActivated = false;
                        }
                }

                index++;
            }


            // The whole user list is saved through a queued FileAction on every run, even when no
            // flag changed.
            String serializedUsers = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);
            FileAction newXMLFile = FileAction.CreateNewFile(Path.Combine(Settings.settings.userManagers, "users.usr"), serializedUsers);
            FileAction.Add(newXMLFile);
        }




        /// <summary>
        /// Disposes any previous timer before creating a new one, so repeated calls leave only one
        /// daily observer. The first run comes at the next 13:12, then every 86,400,000 ms (24
        /// hours).
        /// </summary>
        public static void CheckDeputies()
        {
            TimerState tmpState = new TimerState { Counter = 0 };

            if (deputyTimer != null)
                deputyTimer.Dispose();
            int firstTimeAdjustment = AdjustFirstTimerInterval();
            deputyTimer = new System.Threading.Timer(new TimerCallback(DeputyDurationObserver), tmpState, firstTimeAdjustment, 86400000);
        }

        /// <summary>
        /// Adjust the first time when a call of DeputyDurationObserver should be made
        /// </summary>
        /// <returns></returns>
        private static int AdjustFirstTimerInterval()
        {
            //ms von 24 h
            int interval = 86400000;
            try
            {
                //Aktuelle Uhrzeit
                var currTime = DateTime.Now;
                //Uhrzeit zu der DeputyDurationObserver das erste mal aufgerufen werden soll
                var firstObservation = new DateTime(currTime.Year, currTime.Month, currTime.Day, 13, 12, 00);
                // Exactly 13:12:00 counts as too late, so the first run moves to the next day. At
                // 14:00 the wait is 23h12m = 83,520,000 ms; at 09:00 it is 4h12m = 15,120,000 ms.
                if (currTime >= firstObservation)
                {
                    //wenn es zu spät ist, dann verschiebe um einen Tag
                    firstObservation = firstObservation.AddDays(1);
                }
                TimeSpan FirstIntervall = firstObservation - currTime;
                return (int)FirstIntervall.TotalMilliseconds;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // Falls back to a full 24-hour wait when computing the delay fails.
                return interval;
            }
        }







        #endregion

        /// <summary>
        /// Unpublished jobs take precedence over jobs found by GetTask. When neither has the id,
        /// nothing is added and null is returned, so callers must check the result.
        /// </summary>
        public static Job AddAttributeToJob(Guid jobId, WFAttribute attribute)
        {
            Job job;
            if (UnpublishedJobs.ContainsKey(jobId))
            {
                job = UnpublishedJobs[jobId];
            }
            else
            {
                job = GetTask(jobId);
               
            }
            if (job != null)
            {
                job.Attributes.Add(attribute);
            }
           
            return job;
        }
    }

  
 
  
}
