/*
 * Loads, merges and saves the application's settings, and runs a daily backup of the workflow JSON
 * files. ReadSettings sets the order: CreateIni seeds SetDict with defaults, then the shared
 * `settings` instance is read from config.cfg or built by CreateConfig. After that, config.ini is
 * laid over SetDict and copied into the instance by IniToCfg; if config.ini does not exist, it is
 * written from the instance by CfgToIni and WriteIni. The static `settings` and `SetDict` are the
 * state every method shares. Separately, CheckSchedule sets a timer that copies four JSON files
 * into a dated backup folder at 23:45 and deletes copies older than 30 days.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Linq;

namespace GalveRixLib
{
    public class Settings
    {
        /// <summary>
        /// The single shared instance that all static methods read and write. It stays null until
        /// ReadCfgFromFile or CreateConfig assigns it, so IniToCfg and CfgToIni must run after one
        /// of them.
        /// </summary>
        public static Settings settings;
        public string AbsoluteMapsOutPath = "";
        public bool AutoOpenNextTask;
        public string cfgFolder;

        public string doneFolder;
        public int DPCListenPort;
        public List<DomainServerInformation> DomainServers = new List<DomainServerInformation>();

        public int FrontEndListenPort;
        public string jobFolder;
        public string newFolder;
        public string LdapRootPath;
        public string MapsFolder;
        public string StampFolder;
        public int NetTcpListenPort;
        public int PreViewResolution;
        public int ApiPort;
        public string publicUrl;
        public string RootFolder;
        public bool SessionTimeOutActive = false;
        public int SessionTimeOut;
        public bool SplitView = false;
        public bool SSObyActivX;

        public bool superUserReadOnly = true;
        public bool superUserEditDeputy = false;
        public bool deleteByEveryone = false;
        public bool filePosRelation = false;
        public bool NewTaskUI = false;
        public bool fileNameCanBeChanged = false;
        public bool EscalationActive = true;
        public bool SetupModeActive = false;
        public string fileFolder;
        public string userManagers;

        /// <summary>
        /// Kept out of the config.cfg XML. ReadCfgFromFile loads it from VisibleAttributes.xml in
        /// the cfg folder instead.
        /// </summary>
        [XmlIgnore]
        public List<AttributesTemplate> VisibleAttributes;

        /// <summary>
        /// Kept out of config.cfg as well. It is filled from VisiblePositions.xml and, when that
        /// file is loaded, it is the same list as ItemTemplates.Templates.
        /// </summary>
        [XmlIgnore]
        public List<ItemTemplate> VisiblePositions = new List<ItemTemplate>();

        public List<string> Moduls = new List<string>();
        public string UserManagement;
        public string ClientID;
        public string TenantID;
        public string EntraAuthorityHost;
        public string GraphBaseUrl;
        public string ClientSecret;
        public string LoginRedirect;
        public string LogoutRedirect;
        public string LDAPUsername;
        public string LDAPPassword;
        public int WFDeleteInterval = 0;

        /// <summary>
        /// Holds the string form of config.ini. WriteIni writes these entries in the dictionary's
        /// enumeration order, and ReadIniFromFile keeps keys it does not know, so they are written
        /// back too.
        /// </summary>
        [XmlIgnore]
        public static Dictionary<string, string> SetDict = new Dictionary<string, string>();

        [XmlIgnore]
        public static readonly string DEBUGPath = @"C:\Code\Frontend\Workflow\data\WorkFlow Configuration";

        /// <summary>
        /// A relative path, so it resolves against the process working directory. Path.Combine puts
        /// in the platform's separator.
        /// </summary>
        [XmlIgnore]
        public static readonly string LIVEPath = Path.Combine("web", "html", "data", "WorkFlow Configuration");

        /// <summary>
        /// Keeping the reference in a static field keeps the timer reachable between runs.
        /// CheckSchedule disposes the old timer before it sets a new one.
        /// </summary>
        [XmlIgnore]
        private static System.Threading.Timer dailyBackupTimer;

        /// <summary>
        /// Copies only part of the instance into SetDict: the folders, the LDAP root, the DPC port
        /// and the flags. Keys not copied keep their CreateIni defaults; for example,
        /// FrontEndListenPort stays "8081" whatever the instance holds. Booleans come out through
        /// ToString as "True" or "False".
        /// </summary>
        public static void CfgToIni()
        {
            SetDict["JobFolder"] = settings.jobFolder;
            SetDict["CfgFolder"] = settings.cfgFolder;
            SetDict["NewFolder"] = settings.newFolder;
            SetDict["DoneFolder"] = settings.doneFolder;
            SetDict["FileFolder"] = settings.fileFolder;
            SetDict["UserManagers"] = settings.userManagers;
            SetDict["LdapRootPath"] = settings.LdapRootPath;
            SetDict["DPCListenPort"] = settings.DPCListenPort.ToString();
            SetDict["SuperUserReadOnly"] = settings.superUserReadOnly.ToString();
            SetDict["SuperUserEditDeputy"] = settings.superUserEditDeputy.ToString();
            SetDict["DeleteByEveryone"] = settings.deleteByEveryone.ToString();
            SetDict["FilePosRelation"] = settings.filePosRelation.ToString();
            SetDict["NewTaskUI"] = settings.NewTaskUI.ToString();
            SetDict["FileNameCanBeChanged"] = settings.fileNameCanBeChanged.ToString();
            SetDict["EscalationActive"] = settings.EscalationActive.ToString();
            // Derived, not copied: an LDAP root of "LOCAL" gives "True", and any other root gives
            // "False".
            SetDict["SetupModeActive"] = settings.LdapRootPath == "LOCAL" ? "True" : "False";
        }

        /// <summary>
        /// Builds the default instance when config.cfg is missing. Every folder is RootFolder plus
        /// a fixed suffix, so with RootFolder "" the job folder is "jobs\". cfgFolder alone ends in
        /// the platform separator.
        /// </summary>
        public static void CreateConfig()
        {
            Settings s = new Settings();
            s.RootFolder = "";
            s.publicUrl = "auto";
            s.AutoOpenNextTask = true;
            s.AbsoluteMapsOutPath = "";
            s.superUserReadOnly = true;
            s.superUserEditDeputy = false;
            s.SplitView = false;
            s.SessionTimeOutActive = false;
            s.SessionTimeOut = 60;
            s.SSObyActivX = true;
            s.DPCListenPort = 8082;
            s.PreViewResolution = 400;
            s.EscalationActive = true;
            s.MapsFolder = @"Maps\";
            s.FrontEndListenPort = 8081;
            s.NetTcpListenPort = 4530;
            s.LdapRootPath = "LOCAL";

            s.UserManagement = "LDAP";
            s.ClientID = "";
            s.TenantID = "";
            s.EntraAuthorityHost = "https://login.microsoftonline.com/";
            s.GraphBaseUrl = "https://graph.microsoft.com/v1.0";
            s.ClientSecret = "";
            s.LoginRedirect = "https://localhost/WorkflowPortal/login.php";
            s.LogoutRedirect = "https://localhost/WorkflowPortal";
            s.LDAPUsername = "";
            s.LDAPPassword = "";

            s.WFDeleteInterval = 0;

            s.jobFolder = s.RootFolder + @"jobs\";
            s.cfgFolder = s.RootFolder + "cfg" + Path.DirectorySeparatorChar;
            s.newFolder = s.RootFolder + @"jobs\new\";
            s.doneFolder = s.RootFolder + @"jobs\done\";
            s.fileFolder = s.RootFolder + @"Files\";
            s.StampFolder = s.RootFolder + @"Stamps\";
            s.userManagers = s.RootFolder + @"users\";

            // The default attribute template is named "Default", belongs to the "Default" workflow
            // type and has five attribute names.
            s.VisibleAttributes = new List<AttributesTemplate>();

            AttributesTemplate deAtts = new AttributesTemplate();
            deAtts.Name = "Default";
            deAtts.WorkFlowTypes.Add("Default");
            deAtts.VisibleAttributes.Add("bla");
            deAtts.VisibleAttributes.Add("test2");
            deAtts.VisibleAttributes.Add("test3");
            deAtts.VisibleAttributes.Add("test4");
            deAtts.VisibleAttributes.Add("test5");
            s.VisibleAttributes.Add(deAtts);

            // LdapRootPath was set to "LOCAL" above, so this branch always turns setup mode on
            // here.
            if (s.LdapRootPath == "LOCAL")
            {
                s.SetupModeActive = true;
            }
            else
            {
                s.SetupModeActive = false;
            }

            // Must come before the template lookup below, because the path for
            // VisiblePositions.xml is built from `settings`.
            settings = s;

            // This template is used only when VisiblePositions.xml does not exist.
            ItemTemplate def = new ItemTemplate() { TemplateName = "Default" };
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 1, isVisible = "true", MinVal = 0, Name = "count", MaxVal = 100, Type = ItemDefinition.ItemType.Int, DisplayName = "pos" });
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 1, isVisible = "true", MinVal = 0, Name = "bool", MaxVal = 100, Type = ItemDefinition.ItemType.Bool, DisplayName = "wahr" });
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 1, isVisible = "true", MinVal = 0, Name = "int1", MaxVal = 100, Type = ItemDefinition.ItemType.Int, DisplayName = "zahl1" });
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 1, isVisible = "true", MinVal = 0, Name = "doub1", MaxVal = 100, Type = ItemDefinition.ItemType.Double, DisplayName = "zahl" });
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 5, isVisible = "true", MinVal = 0, Name = "doub", MaxVal = 1000, Type = ItemDefinition.ItemType.Int, DisplayName = "kommaZahl", resultSuggestion = "" });
            def.ItemDefinitions.Add(new ItemDefinition() { DecPlaces = 1, isVisible = "true", MinVal = 0, Name = "string", MaxVal = 100, Type = ItemDefinition.ItemType.Int, DisplayName = "text"});

            // With RootFolder "" this resolves to "cfg\VisiblePositions.xml" ("cfg/…" off Windows).
            var path = Path.Combine(settings.RootFolder, settings.cfgFolder, "VisiblePositions.xml");
            // A file that exists replaces the shared ItemTemplates.Templates, and VisiblePositions
            // then refers to that same list.
            if (File.Exists(path))
            {
                List<ItemTemplate> res = (List<ItemTemplate>)XSerializer.DeSerialize(typeof(List<ItemTemplate>), File.ReadAllText(path));
                settings.VisiblePositions = res;
                ItemTemplates.Templates = res;
            }
            else
            {
                // Without the file, the default template is added to ItemTemplates and
                // VisiblePositions points at its list.
                ItemTemplates.Add(def);
                settings.VisiblePositions = ItemTemplates.Templates;
            }
        }

        /// <summary>
        /// Starts from the defaults again, so a restart inside the same process reads the ini anew;
        /// it runs before the ini is read.
        /// </summary>
        public static void CreateIni()
        {
            // Clearing first keeps the Add calls below from throwing on duplicate keys when this
            // runs again. Every key that IniToCfg reads is seeded here, so reading a key there
            // cannot fail for a missing entry.
            SetDict.Clear();
            SetDict.Add("RootFolder", "");
            SetDict.Add("JobFolder", @"jobs\");
            SetDict.Add("CfgFolder", @"cfg\");
            SetDict.Add("NewFolder", @"jobs\new\");
            SetDict.Add("DoneFolder", @"jobs\done\");
            SetDict.Add("AbsoluteMapsOutPath", "");
            SetDict.Add("UserManagers", @"users\");

            SetDict.Add("MapsFolder", @"Maps\");
            SetDict.Add("FileFolder", @"Files\");
            SetDict.Add("StampFolder", @"Stamps\");

            SetDict.Add("ApiPort", "9084");
            SetDict.Add("FrontEndListenPort", "8081");
            SetDict.Add("DPCListenPort", "8082");
            SetDict.Add("NetTcpListenPort", "4530");
            SetDict.Add("EscalationActive", "true");

            SetDict.Add("SplitView", "false");
            SetDict.Add("SSObyActivX", "true");
            SetDict.Add("AutoOpenNextTask", "false");
            SetDict.Add("PublicUrl", "auto");
            SetDict.Add("SuperUserReadOnly", "true");
            SetDict.Add("SuperUserEditDeputy", "false");

            SetDict.Add("LdapRootPath", "LOCAL");

            SetDict.Add("SessionTimeOutActive", "False");
            SetDict.Add("SessionTimeOut", "60");
            // Language and DisplaySaveButton have no field in Settings. They live only in SetDict
            // and reach the CfgEntry values through GenerateCfgEntrys.
            SetDict.Add("Language", "GER");

            SetDict.Add("DisplaySaveButton", "False");
            SetDict.Add("DeleteByEveryone", "False");
            SetDict.Add("FilePosRelation", "False");
            SetDict.Add("NewTaskUI", "False");
            SetDict.Add("FileNameCanBeChanged", "False");

            SetDict.Add("UserManagement", "LDAP");
            SetDict.Add("ClientID", "");
            SetDict.Add("TenantID", "");
            SetDict.Add("EntraAuthorityHost", "https://login.microsoftonline.com/");
            SetDict.Add("GraphBaseUrl", "https://graph.microsoft.com/v1.0");
            SetDict.Add("ClientSecret", "");
            SetDict.Add("LoginRedirect", "https://localhost/WorkflowPortal/login.php");
            SetDict.Add("LogoutRedirect", "https://localhost/WorkflowPortal");
            SetDict.Add("LDAPUsername", "");
            SetDict.Add("LDAPPassword", "");

            SetDict.Add("WFDeleteInterval", "0");
            // Pairs with the "LOCAL" LDAP root above. ReadIniFromFile switches setup mode off when
            // the ini names another root.
            SetDict.Add("SetupModeActive", "true");
        }

        /// <summary>
        /// Copies every ini key back into the shared instance and overwrites what config.cfg or
        /// CreateConfig set. Text values are copied as they are. Numbers and flags are converted by
        /// Parse.Int and Parse.Bool, because SetDict holds only strings.
        /// </summary>
        public static void IniToCfg()
        {
            settings.RootFolder = SetDict["RootFolder"];
            settings.jobFolder = SetDict["JobFolder"];
            settings.cfgFolder = SetDict["CfgFolder"];
            settings.newFolder = SetDict["NewFolder"];
            settings.doneFolder = SetDict["DoneFolder"];
            settings.AbsoluteMapsOutPath = SetDict["AbsoluteMapsOutPath"];

            settings.LdapRootPath = SetDict["LdapRootPath"];
            settings.userManagers = SetDict["UserManagers"];

            settings.MapsFolder = SetDict["MapsFolder"];
            settings.fileFolder = SetDict["FileFolder"];
            settings.StampFolder = SetDict["StampFolder"];


            settings.UserManagement = SetDict["UserManagement"];
            settings.ClientID = SetDict["ClientID"];
            settings.TenantID = SetDict["TenantID"];
            settings.EntraAuthorityHost = SetDict["EntraAuthorityHost"];
            settings.GraphBaseUrl = SetDict["GraphBaseUrl"];
            settings.ClientSecret = SetDict["ClientSecret"];
            settings.LoginRedirect = SetDict["LoginRedirect"];
            settings.LogoutRedirect = SetDict["LogoutRedirect"];
            settings.LDAPUsername = SetDict["LDAPUsername"];
            settings.LDAPPassword = SetDict["LDAPPassword"];


            settings.FrontEndListenPort = Parse.Int(SetDict["FrontEndListenPort"]);
            settings.DPCListenPort = Parse.Int(SetDict["DPCListenPort"]);
            settings.NetTcpListenPort = Parse.Int(SetDict["NetTcpListenPort"]);
            settings.WFDeleteInterval = Parse.Int(SetDict["WFDeleteInterval"]);


            settings.SessionTimeOut = Parse.Int(SetDict["SessionTimeOut"]);
            settings.EscalationActive = Parse.Bool(SetDict["EscalationActive"]);
            settings.SplitView = Parse.Bool(SetDict["SplitView"]);
            settings.SSObyActivX = Parse.Bool(SetDict["SSObyActivX"]);

            settings.AutoOpenNextTask = Parse.Bool(SetDict["AutoOpenNextTask"]);
            settings.publicUrl = SetDict["PublicUrl"];
            settings.superUserReadOnly = Parse.Bool(SetDict["SuperUserReadOnly"]);
            settings.superUserEditDeputy = Parse.Bool(SetDict["SuperUserEditDeputy"]);
            settings.SessionTimeOutActive = Parse.Bool(SetDict["SessionTimeOutActive"]);
            settings.deleteByEveryone = Parse.Bool(SetDict["DeleteByEveryone"]);
            settings.filePosRelation = Parse.Bool(SetDict["FilePosRelation"]);
            settings.NewTaskUI = Parse.Bool(SetDict["NewTaskUI"]);
            settings.fileNameCanBeChanged = Parse.Bool(SetDict["FileNameCanBeChanged"]);
            settings.SetupModeActive = Parse.Bool(SetDict["SetupModeActive"]);
        }

        /// <summary>
        /// Reads config.cfg from the working directory. If the result is not a Settings, `as` gives
        /// null and the next property access throws.
        /// </summary>
        public static void ReadCfgFromFile()
        {
            StreamReader fsr;

            using (fsr = new StreamReader("config.cfg"))
            {
                settings = XSerializer.DeSerialize(typeof(Settings), fsr.ReadToEnd()) as Settings;
            }

            // With RootFolder "" and cfg folder "cfg\", the result is "cfg\VisibleAttributes.xml".
            // A rooted cfg folder makes Path.Combine drop RootFolder.
            var atts = Path.Combine(settings.RootFolder, settings.cfgFolder, "VisibleAttributes.xml");
            var positionsFile = Path.Combine(settings.RootFolder, settings.cfgFolder, "VisiblePositions.xml");

            if (File.Exists(atts))
            {
                settings.VisibleAttributes = (List<AttributesTemplate>)XSerializer.DeSerialize(typeof(List<AttributesTemplate>), File.ReadAllText(atts));
            }
            else
            { 
                // A missing attributes file leaves an empty list here, while CreateConfig adds a
                // default template.
                settings.VisibleAttributes = new List<AttributesTemplate>();
            }


            if (File.Exists(positionsFile))
            {
                List<ItemTemplate> res = (List<ItemTemplate>)XSerializer.DeSerialize(typeof(List<ItemTemplate>), File.ReadAllText(positionsFile));
                settings.VisiblePositions = res;
                ItemTemplates.Templates = res;
            }
            else
            {
                // A missing positions file gives an empty list, and ItemTemplates.Templates is
                // left as it was.
                settings.VisiblePositions = new List<ItemTemplate>();
            }
        }

        /// <summary>
        /// Parses config.ini into SetDict by splitting each line on double quotes with empty parts
        /// removed. For example, `JobFolder      "jobs"` gives the key "JobFolder" and the value
        /// "jobs". A line that splits into anything other than two parts is ignored and its key
        /// keeps its default. This covers blank lines and `Key ""`, which splits into one part.
        /// </summary>
        public static void ReadIniFromFile()
        {
            var timeoutConverted = false;
            var hasSetupModeKey = false;
            foreach (var _line in File.ReadAllLines("config.ini"))
            {
                if (_line.StartsWith("/"))
                {
                    continue; // == COMMENT
                }

                var pair = new string[] { "", "" };
                var split = _line.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (split.Length == 2)
                {
                    pair[0] = split[0].Trim();
                    pair[1] = split[1].Trim();

                    // check to add the platform's separator at the end of the string, unless it
                    // ends with "\" or "/" already
                    if (pair[0].Contains("Folder") || pair[0].Contains("Path"))
                    {
                        if (!pair[0].Contains("Ldap"))
                        {
                            if (pair[1].Substring(pair[1].Length - 1) != "\\" && pair[1].Substring(pair[1].Length - 1) != "/")
                            {
                                pair[1] += Path.DirectorySeparatorChar;
                            }
                        }
                    }

                    // Records whether the ini names SetupModeActive. An ini without that key is
                    // rewritten at the end so the key gets into the file.
                    if (pair[0] == "SetupModeActive")
                    {
                        hasSetupModeKey = true;
                    }

                    // An old value of 3600 is rewritten to 60, and timeoutConverted forces the ini to be saved
                    // with the new value.
                    if (pair[0] == "SessionTimeOut")
                    {
                        if (pair[1] == "3600")
                        {
                            pair[1] = "60";
                            timeoutConverted = true;
                        }
                    }

                    // add to dic
                    if (!Settings.SetDict.ContainsKey(pair[0]))
                    {
                        Settings.SetDict.Add(pair[0], pair[1]);
                    }
                    else
                    {
                        Settings.SetDict[pair[0]] = pair[1];
                    }
                }
            }

            // A non-local LDAP root cannot keep setup mode on. The value is reset before IniToCfg
            // parses it.
            if (SetDict["LdapRootPath"] != "LOCAL" && SetDict["SetupModeActive"] == "true")
            {
                SetDict["SetupModeActive"] = "False";
            }

            if (timeoutConverted || !hasSetupModeKey)
            { //damit die 60 minuten oder SetupModeActive in der Ini landen
                // WriteIni rebuilds the whole file from SetDict. Any hand-written comments, and
                // the original line order, are replaced by the fixed headers and the dictionary
                // order.
                WriteIni();
            }
        }

        /// <summary>
        /// The order matters. CreateIni runs first so that every key IniToCfg reads exists, and the
        /// cfg is read before the ini so ini values win where both set a field. AddDefaultValues
        /// runs after the ini is read, so it only fills keys the ini left out. CfgEntry.Init runs
        /// before GenerateCfgEntrys, which reads CfgEntry.CfgEntrys.
        /// </summary>
        public static void ReadSettings()
        {
            CreateIni();
            if (File.Exists("config.cfg"))
            {
                ReadCfgFromFile();
            }
            else
            {
                CreateConfig();
            }

            if (File.Exists("config.ini"))
            {
                ReadIniFromFile();
                IniToCfg();
            }
            else
            {
                CfgToIni();
                WriteIni();
            }

            if (File.Exists("AdminMode.xml"))
            {
                AdminModeOptions.ReadFromFiles("AdminMode.xml");
            }
            else
            {
                // Without AdminMode.xml, an empty file name is passed.
                AdminModeOptions.ReadFromFiles("");
            }

            AddDefaultValues();
            GalveRixLib.API.CfgEntry.Init();
            GenerateCfgEntrys();
        }

        /// <summary>
        /// Pushes each SetDict value into the CfgEntry with the same key. Keys that have no entry
        /// are skipped, and entries that have no key keep their value.
        /// </summary>
        public static void GenerateCfgEntrys()
        {
            foreach (var _pair in SetDict)
            {
                if (GalveRixLib.API.CfgEntry.CfgEntrys.ContainsKey(_pair.Key))
                {
                    GalveRixLib.API.CfgEntry.CfgEntrys[_pair.Key].Value = _pair.Value;
                }
            }
        }

        public static void AddDefaultValues()
        {
            AddValue("DisableSaveButton", "false");
            AddValue("WaitForTaskTimeOut", "10");
            AddValue("EnablePosFileRelation", "false");
            AddValue("UserUpdateTimeout", "60");
            AddValue("AlternativeLogOffPage", "false");
        }

        /// <summary>
        /// Adds the value only when the key is absent, so values from the ini take priority. Keys
        /// added this way reach config.ini only on a later WriteIni.
        /// </summary>
        public static void AddValue(string name, string value)
        {
            if (!SetDict.ContainsKey(name))
            {
                SetDict.Add(name, value);
            }
        }

        /// <summary>
        /// Writes one header, then each pair as the key padded with spaces to 24 characters
        /// followed by the quoted value. "JobFolder" (9 characters) gets 15 spaces; a key of 24 or
        /// more characters gets none. The header lines begin with "/", so ReadIniFromFile skips
        /// them. A value that contains a double quote splits into more than two parts when read and
        /// is dropped.
        /// </summary>
        public static void WriteIni()
        {
            List<string> newData = new List<string>();
            newData.Add("// ---- Folder settings ------------------ //");
            newData.Add("");

            foreach (var _pair in SetDict)
            {
                var diff = 24 - _pair.Key.Length;
                var buf = "";
                for (var i = 0; i < diff; i++)
                {
                    buf += " ";
                }

                newData.Add(_pair.Key + buf + "\"" + _pair.Value + "\"");
                // Section headers are placed after the FileFolder and NetTcpListenPort entries,
                // wherever those keys fall in the enumeration.
                switch (_pair.Key)
                {
                    case ("FileFolder"):
                        {
                            newData.Add("");
                            newData.Add("// ---- Ports ---------------------------- //");
                            newData.Add("");
                            break;
                        }
                    case ("NetTcpListenPort"):
                        {
                            newData.Add("");
                            newData.Add("// ---- System vars ---------------------- //");
                            newData.Add("");
                            break;
                        }
                }
            }
            File.WriteAllLines("config.ini", newData);
        }

        /// <summary>
        /// The timer callback: it takes today's copies first, then deletes copies older than 30
        /// days from the same folder.
        /// </summary>
        public static void CheckBackup(object timerState)
        {
            GenerateBackup();
            ClearOldBackups();
        }

        /// <summary>
        /// Copies each of the four JSON files from LIVEPath into "backup" with a "yyyyMMdd_"
        /// prefix, for example "yyyyMMdd_WorkFlowLists.json". A second run on the same day
        /// overwrites that day's copies. CreateDirectory does nothing if the folder already exists.
        /// </summary>
        public static void GenerateBackup()
        {
            string folder = LIVEPath;
            string backupDirectory = Path.Combine(folder, "backup");
            Directory.CreateDirectory(backupDirectory);

            string dateforfile = DateTime.Now.ToString("yyyyMMdd") + "_";

            List<string> filenames = new List<string>();
            filenames.Add("WorkFlowLists.json");
            filenames.Add("DisplayNames.json");
            filenames.Add("WorkFlowTables.json");
            filenames.Add("WorkFlowSettings.json");

            foreach (string filename in filenames)
            {
                try
                {
                    var json = File.ReadAllText(System.IO.Path.Combine(folder, filename));
                    File.WriteAllText(System.IO.Path.Combine(backupDirectory, dateforfile + filename), json);
                }
                catch (FileNotFoundException ex)
                {
                    File.AppendAllText(System.IO.Path.Combine(backupDirectory, dateforfile + "Backup-ERR.txt"), ex.Message + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public static void ClearOldBackups()
        {
            // Deletes each file whose name starts with a parseable yyyyMMdd date earlier than 30
            // days before now. The parsed date is midnight, so in a 23:45 run a file dated exactly
            // 30 days back is already earlier than that moment and is deleted. Error logs share
            // the prefix and are pruned the same way. Names without a leading date are kept.
            string path = LIVEPath+"/backup";
            DateTime daysAgo = DateTime.Now.AddDays(-30);

            // Throws if the folder is missing. CheckBackup calls GenerateBackup first, which
            // creates it.
            var files = Directory.GetFiles(path);

            foreach (var f in files)
            {
                var datestring = Path.GetFileNameWithoutExtension(f);
                DateTime compare;
                if (datestring != null && datestring.Length >= 8 && DateTime.TryParseExact(datestring.Substring(0, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out compare) && compare < daysAgo)
                {
                    File.Delete(f);
                }
            }
        }

        /// <summary>
        /// Calling this again replaces the timer instead of adding a second one. The first run is
        /// at the next 23:45, and after that every 86,400,000 ms (24 hours).
        /// </summary>
        public static void CheckSchedule()
        {
            TimerState state = new TimerState { Counter = 0 };

            if (dailyBackupTimer != null)
            {
                dailyBackupTimer.Dispose();
            }

            // Berechne den Intervall bis zur nächsten 23:45 Ausführung
            int firstTimerInterval = AdjustFirstTimerInterval();
            dailyBackupTimer = new System.Threading.Timer(CheckBackup, state, firstTimerInterval, 24 * 60 * 60 * 1000);
        }

        /// <summary>
        /// Returns the milliseconds until the next 23:45. At 22:45 this is 3,600,000. At 23:50 the
        /// target moves to the next day, 23 h 55 min away, which is 86,100,000. Both fit well
        /// within an int. If an exception is thrown, the fallback is 24 hours.
        /// </summary>
        private static int AdjustFirstTimerInterval()
        {
            int defaultInterval = 24 * 60 * 60 * 1000; // Standardintervall von 24 Stunden in Millisekunden

            try
            {
                DateTime now = DateTime.Now;
                DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, 23, 45, 0);

                if (now >= scheduledTime)
                {
                    // Wenn die aktuelle Zeit nach 23:45 liegt, den Timer für den nächsten Tag um 23:45 starten.
                    scheduledTime = scheduledTime.AddDays(1);
                }

                // Berechne den Intervall von jetzt aus bis zur Zielzeit
                TimeSpan interval = scheduledTime - now;
                return (int)interval.TotalMilliseconds; // Umwandlung in Millisekunden
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return defaultInterval;
            }
        }
    }
}
