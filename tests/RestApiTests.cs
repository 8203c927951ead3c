using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The REST API of the running server, with the sample users (local admin/admin and
    /// maria/maria, the directory users of the Active Directory stand-in).
    /// </summary>
    [Collection("service")]
    public class RestApiTests : IClassFixture<RunningService>
    {
        readonly RunningService service;

        public RestApiTests(RunningService running) { service = running; }

        const string Admin = "0a000000-0000-4000-8000-000000000001";
        const string Maria = "0a000000-0000-4000-8000-000000000002";
        const string Bernd = "b2b2b2b2-0000-4000-8000-000000000002";

        /// <summary>A client of the capture engine's service, as the engine connects.</summary>
        internal static ServiceConsole.IDPCWcf Dpc() =>
            new ChannelFactory<ServiceConsole.IDPCWcf>(new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue }, "http://localhost:8082/dpc").CreateChannel();

        static JObject Login(string user, string password) =>
            RunningService.Post("auth", new { user, pw = RunningService.B64(password) });

        [Fact]
        public void LocalAndDirectoryUsersLogOnWithTheirPasswordOnly()
        {
            Assert.Equal(Admin, (string)Login("admin", "admin")["UserInfo"]["userGuid"]);
            Assert.Equal("wrong credentials", (string)Login("admin", "falsch")["Content"]);

            Assert.Equal("b2b2b2b2-0000-4000-8000-000000000002", (string)Login("WF\\bernd", "Bernd-2026")["UserInfo"]["userGuid"]);
            Assert.Equal("Success", (string)Login("bernd", "Bernd-2026")["Result"]);
            Assert.Equal("Failed", (string)Login("bernd", "falsch")["Result"]);
            Assert.Equal("Failed", (string)Login("carla", "Carla-2026")["Result"]);
        }
    

        [Fact]
        public void TaskIsListedOpenedAndFinishedWithAnActionThatWritesTheDoneEvent()
        {
            const string task = "7a5c0000-0000-4000-8000-000000000001";
            var list = (JArray)RunningService.Post("tasks", new { types = "Rechnung", updatelvl = 0 }, Maria)["Content"]["d"];
            Assert.Contains(list, t => (string)t["ID"] == task);

            JObject opened = RunningService.Post("task/" + task + "/", "", Maria);
            Assert.Equal("Meyer", (string)opened["Content"]["Jobdata"]["Attributes"][0]["Value"]);
            Assert.True((bool)RunningService.Post("task/" + task + "/", "", "b2b2b2b2-0000-4000-8000-000000000002")["Content"]["AccessDenied"]);

            RunningService.Post("task/" + task + "?action=" + RunningService.B64("Freigeben") + "&param=", RunningService.B64("{\"Betrag\":\"12,5\"}"), Maria);

            Assert.Contains(Directory.GetFiles(Path.Combine(service.Folder, "jobs/done")), f => File.ReadAllText(f).Contains("<Action>Freigeben</Action>"));
            Assert.Contains("<valDouble>12.5</valDouble>", File.ReadAllText(Path.Combine(service.Folder, "jobs", task + ".job")));
            Assert.Empty((JArray)RunningService.Post("tasks", new { types = "Rechnung", updatelvl = 0 }, Maria)["Content"]["d"]);
        }

        [Fact]
        public void OnlyAnAdminChangesTheServerSettings()
        {
            Assert.Equal("invalidData", (string)RunningService.Post("setcfg", new { name = "SessionTimeOut", value = "30" }, Maria)["Result"]);
            RunningService.Post("setcfg", new { name = "SessionTimeOut", value = "45" }, Admin);
            Assert.Contains("\"45\"", File.ReadAllText(Path.Combine(service.Folder, "config.ini")));

            Assert.Equal("Denied", (string)RunningService.Post("updateItemTemplate", "{}", Maria)["Result"]);
            Assert.Equal("Error", (string)RunningService.Post("updateItemTemplate", "keine Vorlage", Admin)["Result"]);
            Assert.Equal("Denied", (string)RunningService.Post("setmaintanance", new { Message = "Wartung" }, Maria)["Result"]);
            Assert.Equal("Denied", (string)RunningService.Post("savemanualuser?update=true", new { Login = "maria", Password = RunningService.B64("neu"), UserLvl = "admin" }, Maria)["Result"]);
        }

        [Fact]
        public void DirectoryDeputyAndStampChangesNeedTheRightSession()
        {
            // The directory's stored credentials, its import template and the Entra secret are an admin's.
            Assert.Equal("invalidData", (string)RunningService.Post("ldap?path=", "Default", Maria)["Result"]);
            Assert.Equal("internalERR", (string)RunningService.Post("ldapTemplate?inject=false&addDisabled=false", "[]", Maria)["Result"]);
            Assert.Equal("", (string)RunningService.Post("entraparams", "")["Content"]["ClientSecret"]);
            Assert.NotEqual("", (string)RunningService.Post("entraparams", "", Admin)["Content"]["ClientSecret"]);

            // A user changes their own deputy period and activation, not another's.
            Assert.Equal("Denied", (string)RunningService.Post("deputyduration?deputyid=" + Maria, new { from = "2026-12-01", to = "2026-12-24" }, Bernd)["Result"]);
            Assert.Equal("Denied", (string)RunningService.Post("activatedeputy?deputyid=" + Maria, "true", Bernd)["Result"]);
            Assert.Equal("Success", (string)RunningService.Post("deputyduration?deputyid=" + Maria, new { from = "", to = "" }, Maria)["Result"]);

            Assert.Equal("NoLogin", (string)RunningService.Post("addStamp", new { Name = "Eingang", FileName = "eingang.png", FileType = "png", BinaryData = "" })["Result"]);
        }

        [Fact]
        public void UserConfigValueThatDoesNotParseIsRefusedAndLaterValuesAreSaved()
        {
            Assert.Equal("InvalidContent", (string)RunningService.Post("setuserconfig?userid=" + Bernd, new { type = "latestrestriction", value = "viele" }, Bernd)["Result"]);
            Assert.Equal(7, (int)RunningService.Post("setuserconfig?userid=" + Bernd, new { type = "latestrestriction", value = "7" }, Bernd)["Content"]["latestRestriction"]);
        }

        [Fact]
        public void LiveListsAndTablesAreExportedForTheChosenEntries()
        {
            string live = Path.Combine(service.Folder, "web/html/data/WorkFlow Configuration");
            Directory.CreateDirectory(live);
            File.WriteAllText(Path.Combine(live, "WorkFlowLists.json"), "{\"version\":\"3.4\",\"areas\":[{\"title\":\"Einkauf\",\"wfLists\":{\"lists\":[{\"indexOfList\":\"0\",\"visibility\":\"true\"}]}}],\"lists\":[{\"title\":\"Rechnungen\"}]}");
            File.WriteAllText(Path.Combine(live, "WorkFlowTables.json"), "{\"Positionen\":{\"TemplateName\":\"Positionen\",\"ItemDefinitions\":[{\"Name\":\"menge\"}]}}");

            Assert.Equal("Rechnungen", (string)RunningService.Post("configdecomposer?type=lists", "", Admin)["Content"][0]["listNames"][0]);
            RunningService.Post("configexport?type=lists", "[{\"AreaName\":\"Einkauf\",\"listNames\":[\"Rechnungen\"]}]", Admin);
            Assert.Equal("Einkauf", (string)JObject.Parse(File.ReadAllText(Path.Combine(service.Folder, "export/EXPORT_WorkflowLists.json")))["areas"][0]["title"]);

            Assert.Equal("Positionen", (string)RunningService.Post("configdecomposer?type=tables", "", Admin)["Content"][0]);
            RunningService.Post("configexport?type=tables", "[\"Positionen\"]", Admin);
            Assert.Equal("menge", (string)JObject.Parse(File.ReadAllText(Path.Combine(service.Folder, "export/EXPORT_WorkflowTables.json")))["Positionen"]["ItemDefinitions"][0]["Name"]);
        }

        [Fact]
        public void NewAreaImportedWithATakenListNameGetsItsRenamedCopy()
        {
            string live = Path.Combine(service.Folder, "web/html/data/WorkFlow Configuration"), import = Path.Combine(service.Folder, "import");
            Directory.CreateDirectory(live);
            Directory.CreateDirectory(import);
            Func<string, string> list = title => "{\"title\":\"" + title + "\",\"allowNewWorkflow\":{},\"userVisibility\":{}}";
            File.WriteAllText(Path.Combine(live, "WorkFlowLists.json"), "{\"areas\":[{\"title\":\"Einkauf\",\"wfLists\":{\"lists\":[{\"indexOfList\":\"0\",\"visibility\":\"true\"}]}}],\"lists\":[" + list("Rechnungen") + "," + list("Bestellungen") + "," + list("Lieferscheine") + "]}");
            File.WriteAllText(Path.Combine(import, "IMPORT_WorkFlowLists.json"), "{\"areas\":[{\"title\":\"Vertrieb\",\"wfLists\":{\"lists\":[{\"indexOfList\":\"0\"},{\"indexOfList\":\"1\"}]}}],\"lists\":[" + list("Angebote") + "," + list("Rechnungen") + "]}");

            JToken merged = RunningService.Post("configimport?type=lists&mergeareas=false&replacelists=false&pathkeep=true&newwflkeep=false", "[{\"AreaName\":\"Vertrieb\",\"listNames\":[\"Angebote\",\"Rechnungen\"]}]", Admin)["Content"];
            Assert.Equal("Rechnungen(1)", (string)merged["lists"][4]["title"]);
            Assert.Equal(new[] { "3", "4" }, merged["areas"].Single(a => (string)a["title"] == "Vertrieb")["wfLists"]["lists"].Select(l => (string)l["indexOfList"]));

            // Into an empty live config: the chosen area with the import's lists, each once.
            File.Delete(Path.Combine(live, "WorkFlowLists.json"));
            File.WriteAllText(Path.Combine(import, "IMPORT_WorkFlowLists.json"), "{\"areas\":[{\"title\":\"Vertrieb\",\"wfLists\":{\"lists\":[{\"indexOfList\":\"0\"},{\"indexOfList\":\"1\"}]}},{\"title\":\"Service\",\"wfLists\":{\"lists\":[]}}],\"lists\":[" + list("Angebote") + "," + list("Rechnungen") + "]}");
            merged = RunningService.Post("configimport?type=lists&mergeareas=false&replacelists=false&pathkeep=true&newwflkeep=false", "[{\"AreaName\":\"Vertrieb\",\"listNames\":[\"Angebote\",\"Rechnungen\"]}]", Admin)["Content"];
            Assert.Equal(new[] { "Angebote", "Rechnungen" }, merged["lists"].Select(l => (string)l["title"]));
            Assert.Equal(new[] { "Vertrieb" }, merged["areas"].Select(a => (string)a["title"]));
        }

        [Fact]
        public void ManualUserIsSavedAndCanLogOn()
        {
            RunningService.Post("savemanualuser?update=false", new { Login = "jonas", Password = RunningService.B64("Jonas-1"), EMail = "jonas@wf.local", FullName = "Jonas Neu", UserLvl = "user", Groups = new[] { "Sachbearbeitung" } }, Admin);
            Assert.Equal("Jonas Neu", (string)Login("jonas", "Jonas-1")["UserInfo"]["UserFullName"]);
            Assert.Contains("<sAMAccountName>jonas</sAMAccountName>", File.ReadAllText(Path.Combine(service.Folder, "users/users.usr")));
            Assert.Equal("Success", (string)RunningService.Post("changepassword", new { Login = "Jonas", CurrentPassword = RunningService.B64("Jonas-1"), Password = RunningService.B64("Jonas-2") }, Admin)["Result"]);
            Assert.Equal("Success", (string)Login("jonas", "Jonas-2")["Result"]);
        }

        [Fact]
        public void DirectoryTreeAndSyncPreviewComeFromTheConfiguredDirectory()
        {
            var tree = RunningService.Post("ldap?path=", "Default", Admin)["Content"];
            Assert.Contains((JArray)tree["Children"], c => (string)c["Name"] == "Benutzer");

            string template = "[{\"GroupName\":\"Verwaltung\",\"LdapPathsKvp\":[{\"lvl\":\"admin\",\"path\":\"LDAP://127.0.0.1:3890/CN=WF-Admins,OU=Gruppen,DC=wf,DC=local\"}]}]";
            var preview = JArray.Parse((string)RunningService.Post("ldapPreview?addDisabled=false", template, Admin)["Content"]);
            Assert.Equal("anna", (string)preview.Single()["sAMAccountName"]);
        }
    

        [Fact]
        public void UpdateInjectsTheDirectoryUsersIntoTheRunningServer()
        {
            DirectoryTests.RunUpdate(Path.Combine(service.Folder, "update"), "-inject");
            string users = File.ReadAllText(Path.Combine(service.Folder, "users/users.usr"));
            Assert.Contains("<sAMAccountName>anna</sAMAccountName>", users);
            Assert.Contains("<sAMAccountName>admin</sAMAccountName>", users);
        }
    

        class Client : WorkFlowUserSync.wfRef.IFrontEndWCFCallback
        {
            public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();
            public void Kick(string msg) => Calls.Add("Kick " + msg);
            public void Message(string text) => Calls.Add("Message " + text);
            public void ping() { }
            public void NextTaksID(Guid ntID) { }
            public void PushJobsToUser(List<GalveRixLib.FJob> jobs) => Calls.Add("Push");

            /// <summary>The next call that starts with the text, within 20 seconds; null if none.</summary>
            public string Next(string start)
            {
                while (Calls.TryTake(out string call, 20000))
                    if (call.StartsWith(start)) return call;
                return null;
            }
        }

        [Fact]
        public void DesktopClientLogsOnOverNetTcpEditsATaskAndReceivesTheConsolesMessageAndKick()
        {
            var callback = new Client();
            var client = new WorkFlowUserSync.wfRef.FrontEndWCFClient(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://localhost:4530/"));
            GalveRixLib.EpicResponse login = client.Login("bernd", RunningService.B64("Bernd-2026"), "WF");
            Assert.Equal("b2b2b2b2-0000-4000-8000-000000000002", login.RequestUser.userGuid.ToString());

            ServiceConsole.IDPCWcf dpc = Dpc();
            Guid id = dpc.AddJob(new GalveRixLib.Job()
            {
                ID = Guid.NewGuid(), Caption = "Reisekosten", WorkFlowType = "Reise", TotalTimeoutDate = DateTime.MaxValue, EscalationDate = DateTime.MaxValue,
                WorkFlowID = Guid.NewGuid(),
                Users = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = login.RequestUser.userGuid } }, Groups = new List<GalveRixLib.EString>(), Actions = new List<GalveRixLib.ActionDef>(),
                Attributes = new List<GalveRixLib.WFAttribute> { new GalveRixLib.WFAttribute() { Caption = "Ziel", Type = GalveRixLib.WFAttribute.AttributeType.Text, Value = "Kiel" } },
            });
            dpc.PublishJob(id);
            client.GetUser(login.RequestUser.userGuid, login.RequestUser.RequestCode);
            Assert.Contains(client.GetNext(login.RequestUser.userGuid), j => j.ID == id);

            GalveRixLib.TaskResponse edited = client.EditTask(login.RequestUser, id);
            GalveRixLib.Job task = edited.job;
            // The history starts when this task's workflow did, not with another workflow's task.
            Assert.Equal(GalveRixLib.Extensions.ToUnixTimestamp(task.CreationDate), Convert.ToInt64(edited.History[0]["TICKS"]));
            Assert.Equal("Kiel", task.Attributes[0].Value);
            task.Attributes[0].Value = "Husum";
            client.SaveTask(task, login.RequestUser);
            Assert.Equal("Husum", dpc.GetTask(id).Attributes[0].Value);
            RunningService.Post("task/" + id + "?action=&param=", RunningService.B64("{}"), Bernd);
            Assert.Equal("Bernd Berger", client.IsInUse(id, login.RequestUser).userSession.UserFullName);
            Assert.Equal("Invalid userrequest", client.GetUser(Guid.NewGuid(), Guid.Empty).ErrorMsg);
            Assert.Contains((JArray)RunningService.Post("newtasks", "", login.RequestUser.userGuid.ToString())["Content"], j => (string)j["ID"] == id.ToString());
            dpc.FinishTask(id, login.RequestUser.userGuid, "", "");
            Assert.Equal("Push", callback.Next("Push"));

            service.Type("list users");
            Assert.NotNull(service.WaitFor(" - bernd  (Bernd Berger)"));
            service.Type("msg Feierabend");
            Assert.Equal("Message Feierabend", callback.Next("Message"));
            service.Type("kick all");
            Assert.Equal("Kick disconnected by admin", callback.Next("Kick"));
        }
    

        static bool Online(string user) =>
            (bool)((JArray)RunningService.Post("configusers", "")["Content"]).Single(u => (string)u["userGuid"] == user)["Online"];

        [Fact]
        public void PushSocketMessagesSetAUserOnlineAndOffline()
        {
            Assert.Equal("open", (string)RunningService.Post("socketStatus", "")["Content"]);
            using (var socket = new WebSocketSharp.WebSocket("ws://localhost:9700/"))
            {
                socket.Connect();
                socket.Send(Maria + "ADD_USER");
                Assert.NotNull(service.WaitFor("Maria Muster trying logging IN"));
                Assert.True(Online(Maria));
                socket.Send(Maria + "DEL_USER");
                Assert.NotNull(service.WaitFor("Maria Muster trying logging OUT"));
                Assert.False(Online(Maria));
            }
        }
    

        [Fact]
        public void StartingAWorkflowWritesTheTriggerForTheEngine()
        {
            RunningService.Post("startworkflow?type=" + RunningService.B64("Rechnung") + "&wfid=" + Guid.Empty, "", Maria);
            string trigger = File.ReadAllText(Directory.GetFiles(Path.Combine(service.Folder, "jobs/New"), "*.txt").Single());
            Assert.Equal(new[] { "Rechnung", "maria", "Sachbearbeitung", Guid.Empty.ToString() }, trigger.TrimStart('\uFEFF').Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }
    

        [Fact]
        public void CaptureEngineBuildsPublishesFindsAndFinishesATaskOverDpc()
        {
            ServiceConsole.IDPCWcf dpc = Dpc();
            var task = new GalveRixLib.Job()
            {
                ID = Guid.NewGuid(), Caption = "Lieferschein 17", WorkFlowType = "Lieferung", TotalTimeoutDate = DateTime.MaxValue, EscalationDate = DateTime.MaxValue,
                Users = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = new Guid(Maria) } },
                Groups = new List<GalveRixLib.EString>(), Attributes = new List<GalveRixLib.WFAttribute>(), Actions = new List<GalveRixLib.ActionDef>(),
            };
            Guid id = dpc.AddJob(task);
            dpc.AddAttributeToJob(id, new GalveRixLib.WFAttribute() { Caption = "Lieferant", Type = GalveRixLib.WFAttribute.AttributeType.STRING, valString = "Nord GmbH" });
            dpc.AddAttributeToJob(id, new GalveRixLib.WFAttribute() { Caption = "Lager", Type = GalveRixLib.WFAttribute.AttributeType.STRINGLIST, valString = "Nord", valListString = "Nord#Süd" });
            dpc.AddActionToTask(id, new GalveRixLib.ActionDef() { Caption = "Erledigt", GroupNames = new List<GalveRixLib.EString>() });
            dpc.PublishJob(id);

            Assert.Equal("Lieferschein 17", dpc.GetTask(id).Caption);
            Assert.Equal("Nord#Süd", dpc.GetTask(id).Attributes.Single(a => a.Caption == "Lager").valListString);
            var search = new GalveRixLib.SearchModel() { WorkflowType = new List<GalveRixLib.EString> { new GalveRixLib.EString() { str = "lieferung" } } };
            Assert.Equal(new[] { id }, dpc.SearchTasksAdvanced(search));
            Assert.Contains(dpc.SearchTasks("Nord", true), j => j.ID == id);

            dpc.FinishTask(id, new Guid(Maria), "Erledigt", "geprüft");
            Assert.Contains(Directory.GetFiles(Path.Combine(service.Folder, "jobs/done")), f => File.ReadAllText(f).Contains("<Action>Erledigt</Action>"));
            Assert.Equal(new[] { id }, dpc.SearchTasksAdvanced(new GalveRixLib.SearchModel() { JobStatus = 2, TaskID = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = id } } }));
            Assert.Empty(dpc.SearchTasksAdvanced(new GalveRixLib.SearchModel() { JobStatus = 1, TaskID = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = id } } }));
            Assert.True(dpc.RemoveTask(id));
            Assert.Empty(dpc.SearchTasksAdvanced(new GalveRixLib.SearchModel() { TaskID = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = id } } }));
            List<GalveRixLib.UserSession> users = dpc.GetUserStats();
            Assert.NotEmpty(users);
            Assert.All(users, u => Assert.Null(u.PasswordHash));

            // A task the engine sends without relations gets its first one; still unpublished, it is removed.
            Guid position = Guid.NewGuid(), file = Guid.NewGuid();
            task.ID = Guid.NewGuid();
            task.Positions = new List<GalveRixLib.ItemSet> { new GalveRixLib.ItemSet() { ID = position } };
            task.files = new List<GalveRixLib.DocumentInfo> { new GalveRixLib.DocumentInfo("lieferschein.pdf") { FileID = file } };
            task.FilePositionRelations = null;
            Guid draft = dpc.AddJob(task);
            Assert.True(dpc.AddFilePositionRelation(draft, file, position));
            Assert.True(dpc.RemoveTask(draft));
        }
    

        [Fact]
        public void UploadedTaskFileIsHeldToItsDocumentTypesSizeLimitInKilobytes()
        {
            Guid id = Dpc().AddJob(new GalveRixLib.Job()
            {
                ID = Guid.NewGuid(), Caption = "Angebot", WorkFlowType = "Angebot", TotalTimeoutDate = DateTime.MaxValue, EscalationDate = DateTime.MaxValue,
                Users = new List<GalveRixLib.EGUID> { new GalveRixLib.EGUID() { guid = new Guid(Maria) } }, Groups = new List<GalveRixLib.EString>(),
                Attributes = new List<GalveRixLib.WFAttribute>(), Actions = new List<GalveRixLib.ActionDef>(), files = new List<GalveRixLib.DocumentInfo>(), DeleteUserFiles = true,
                MandatoryDocuments = new List<GalveRixLib.MandatoryDocumentsDescription> { new GalveRixLib.MandatoryDocumentsDescription() { DocumentType = "Anlage", Max = 5, MaxFileSize = 100 } },
            });
            Dpc().PublishJob(id);
            Func<string, int, JArray> upload = (name, size) => (JArray)RunningService.Post("addtaskfile?id=" + id + "&filename=" + RunningService.B64(name) + "&doctype=" + RunningService.B64("Anlage") + "&filetype=pdf&filesize=" + size, "", Maria)["Content"]["Anlage"]["Docs"];
            Assert.Empty(upload("gross.pdf", 512000));
            JToken small = upload("klein.pdf", 51200).Single();
            Assert.Equal(51200, (int)small["FileSize"]);

            Func<string, JObject> delete = file => RunningService.Post("deltaskfile?id=" + id + "&fileid=" + file, "", Maria);
            Assert.Equal("EA_DBO_FILE_NOT_EXIST", (string)delete(Guid.NewGuid().ToString())["Result"]);
            JObject deleted = delete((string)small["FileID"]);
            Assert.Equal("EA_SUCCESS", (string)deleted["Result"]);
            Assert.Empty((JArray)deleted["Content"]["Anlage"]["Docs"]);
        }
    

        [Fact]
        public void FileServerSendsThePagesAndThePackageWithThisServersAddresses()
        {
            foreach (string page in new[] { "/WorkFlow.html", "/LogOff.html", "/clientaccesspolicy.xml", "/SplashScreen.xaml" })
                Assert.NotEqual("", RunningService.Get(page, 8081));
            Assert.Contains("cross-domain-access", RunningService.Get("/clientaccesspolicy.xml", 8082));
            using (var web = new System.Net.WebClient())
            using (var xap = new ICSharpCode.SharpZipLib.Zip.ZipFile(new MemoryStream(web.DownloadData("http://127.0.0.1:8081/EWorkFlow.xap"))))
            using (var config = new StreamReader(xap.GetInputStream(xap.GetEntry("ServiceReferences.ClientConfig"))))
                Assert.Contains("net.tcp://127.0.0.1:4530/", config.ReadToEnd());
        }
    

        [Fact]
        public void CaptureEngineKeepsStampsAndAnnotationsPerWorkflowFile()
        {
            ServiceConsole.IDPCWcf dpc = Dpc();
            const string pixel = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
            Assert.False(dpc.AddStampDPC(new GalveRixLib.Models.StampFileModel() { Name = "Geprüft", FileName = "geprueft.png", FileType = "png", BinaryData = pixel }).ErrorOccurred);
            Assert.True(dpc.AddStampDPC(new GalveRixLib.Models.StampFileModel() { Name = "Text", FileName = "text.txt", FileType = "txt", BinaryData = pixel }).ErrorOccurred);
            GalveRixLib.Models.StampFileModel stored = dpc.GetStampsDPC().Stamps.Single(s => s.Name == "Geprüft");
            Assert.Equal(pixel, stored.BinaryData);
            Assert.True(dpc.DeleteStampDPC("").ErrorOccurred);
            Assert.Contains(dpc.GetStampsDPC().Stamps, s => s.ID == stored.ID);

            var note = new GalveRixLib.Models.AnnotationModel()
            {
                Author = "maria", Content = "bitte prüfen", Position = new GalveRixLib.Models.AnnotationPositionModel() { PdfPoints = new float[] { 10, 20, 30, 40 } },
                DateTime = new DateTime(2026, 7, 1, 15, 30, 0), PageIndex = 3, zIndex = 150, LastScale = "1.5",
            };
            string workflow = Guid.NewGuid().ToString(), file = Guid.NewGuid().ToString();
            Assert.False(dpc.AddAnnotation(note, workflow, file).ErrorOccurred);
            Assert.Equal("bitte prüfen", dpc.GetAnnotations(workflow, file).Annotations.Single().Content);
            GalveRixLib.Models.AnnotationModel read = dpc.GetAnnotations(workflow, file).Annotations.Single();
            Assert.Equal(new object[] { new DateTime(2026, 7, 1, 15, 30, 0), 3, 150, "1.5" }, new object[] { read.DateTime, read.PageIndex, read.zIndex, read.LastScale });
            note = new GalveRixLib.Models.AnnotationModel() { Type = "Stamp", StampID = new Guid(stored.ID), StampName = stored.Name, Position = note.Position };
            Assert.False(dpc.AddStampAsAnnotation(note, workflow, file).ErrorOccurred);
            Assert.Equal(stored.ID, dpc.GetAnnotations(workflow, file).Annotations.Single(a => a.Type == "Stamp").StampID.ToString());

            dpc.DeleteStampDPC(stored.ID);
            Assert.DoesNotContain(dpc.GetStampsDPC().Stamps, s => s.Name == "Geprüft");
            Assert.True(dpc.GetAnnotations("../cfg", file).ErrorOccurred);
            Assert.True(dpc.AddAnnotation(new GalveRixLib.Models.AnnotationModel() { Position = new GalveRixLib.Models.AnnotationPositionModel() }, workflow, file).ErrorOccurred);
        }
    

        [Fact]
        public void DataSourceSavedOverRestAnswersTheCaptureEnginesSearchAndAutocomplete()
        {
            RunningService.Post("savedatasource?type=MySQL&delete=false", new { ID = "mysql", DataBaseServer = "127.0.0.1", Port = "3306", UserName = "wf", PW = "wf-2026" }, Admin);
            Assert.Equal("Connection OK", (string)RunningService.Post("testdatasource?type=MySQL", new { ID = "mysql" }, Admin)["Content"]);
            RunningService.Post("savequery?delete=false", new { name = "kundenliste", oldName = "", content = "SELECT name FROM workflow.kunden WHERE name LIKE '#filter#%' ORDER BY nr" }, Admin);

            ServiceConsole.IDPCWcf dpc = Dpc();
            var found = dpc.SearchInDatasource("", new Dictionary<string, string> { { "filter", "Me" } }, "mysql.kundenliste.query");
            Assert.Equal(new[] { "Meyer", "Mertens" }, found.Select(f => f.sqlResult["name"]));

            string args = RunningService.B64("{\"" + RunningService.B64("filter").Replace("=", "_") + "\":\"Sch\"}");
            var completion = RunningService.Post("acr?db=" + RunningService.B64("mysql.kundenliste.query") + "&taskid=" + Guid.Empty, args, Maria)["Content"];
            Assert.Equal("Schulz", (string)completion.Single()["sqlResult"]["name"]);

            // The sample SQL Server source, read from DataSources/ at the start.
            completion = RunningService.Post("acr?db=" + RunningService.B64("sql.sql-kunden.query") + "&taskid=" + Guid.Empty, args, Maria)["Content"];
            Assert.Equal("Schulz", (string)completion.Single()["sqlResult"]["name"]);
            Assert.Empty(RunningService.Post("acr?db=" + RunningService.B64("sql.nix.query") + "&taskid=" + Guid.Empty, args, Maria)["Content"]);

            // The sample CSV source: the rows whose value column starts with the value.
            completion = RunningService.Post("acr?db=" + RunningService.B64("csv.kunden.query") + "&taskid=" + Guid.Empty, args, Maria)["Content"];
            Assert.Equal("3", (string)completion.Single()["sqlResult"]["nr"]);
            string unknown = RunningService.B64("{\"" + RunningService.B64("filter").Replace("=", "_") + "\":\"Zander\"}");
            Assert.Empty(RunningService.Post("acr?db=" + RunningService.B64("csv.kunden.query") + "&taskid=" + Guid.Empty, unknown, Maria)["Content"]);

            // Deleting the only SQL Anywhere source empties its file.
            RunningService.Post("savedatasource?type=SQLAnywhere&delete=true", new { ID = "saw" }, Admin);
            Assert.DoesNotContain("<ID>saw</ID>", File.ReadAllText(Path.Combine(service.Folder, "DataSources/DataSourcesSAW.xml")));
        }
    

        [Fact]
        public void StartLineReachesTheLogService()
        {
            string[] received = File.ReadAllLines(Path.Combine(Path.GetTempPath(), "wf-log-service.log"));
            Assert.Contains(received, line => DateTime.Parse(line.Substring(0, 19)) >= service.Started && line.Contains("Starting WorkFlow Portal v"));
        }
    }
}
