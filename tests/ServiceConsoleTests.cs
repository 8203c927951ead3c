using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>Tests that start the server share its ports, so they run one after another.</summary>
    [CollectionDefinition("service", DisableParallelization = true)]
    public class ServiceCollection { }

    [Collection("service")]
    public class ServiceConsoleTests
    {
        [Fact]
        public void TypedCommandsAnswerRestartAndShutDownTheServer()
        {
            using (var service = new RunningService())
            {
                Assert.Contains("Running", RunningService.Get("/api/status"));
                Assert.Contains("Running", RunningService.Get("/status.html", 8081));

                service.Type("help");
                Assert.NotNull(service.WaitFor("kick all                  - disconnect all users"));
                service.Type("kick nobody");
                Assert.NotNull(service.WaitFor("user not found or not connected"));
                service.Type("hepl");
                Assert.NotNull(service.WaitFor("syntax error - typ help"));

                // Saved item templates are what the front end gets, at once and after the restart.
                const string admin = "0a000000-0000-4000-8000-000000000001";
                RunningService.Post("updateItemTemplate", "{\"a\":{\"TemplateName\":\"Rechnungspositionen\",\"ItemDefinitions\":[]}}", admin);
                Func<IEnumerable<string>> templates = () => RunningService.Post("tasks/meta", "", admin)["Content"]["VisiblePositions"].Select(t => (string)t["TemplateName"]);
                Assert.Equal(new[] { "Rechnungspositionen" }, templates());

                service.Type("restart");
                Assert.NotNull(service.WaitFor("Starting WorkFlow Portal"));
                Assert.NotNull(service.WaitFor("max file l"));
                Assert.Contains("Running", RunningService.Get("/api/status"));
                Assert.Equal(new[] { "Rechnungspositionen" }, templates());

                service.Type("shutdown");
                Assert.True(service.Exited(30));
            }
        }

        [Fact]
        public void FirstDirectoryLogonOnAnEmptyUserListNeedsThePasswordAndGivesAnAdmin()
        {
            using (new RunningService(folder => File.WriteAllText(Path.Combine(folder, "users/users.usr"), "<ArrayOfUserSession />")))
            {
                var client = new WorkFlowUserSync.wfRef.FrontEndWCFClient(new System.ServiceModel.InstanceContext(new LDAP.CallbackDummy()),
                    new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None), new System.ServiceModel.EndpointAddress("net.tcp://localhost:4530/"));
                Assert.Equal("wrong credentials", client.Login("bernd", RunningService.B64("falsch"), "").ErrorMsg);
                Assert.Equal("admin", client.Login("bernd", RunningService.B64("Bernd-2026"), "").RequestUser.UserLvl);
            }
        }

        [Fact]
        public void NightlyBackupCopiesTheLiveConfigurationAndRemovesBackupsOlderThanThirtyDays()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N")), current = Directory.GetCurrentDirectory();
            string live = Path.Combine(folder, "web/html/data/WorkFlow Configuration"), backup = Path.Combine(live, "backup");
            Directory.CreateDirectory(backup);
            foreach (string name in new[] { "WorkFlowLists.json", "DisplayNames.json", "WorkFlowTables.json", "WorkFlowSettings.json" })
                File.WriteAllText(Path.Combine(live, name), "{\"name\":\"" + name + "\"}");
            string old = Path.Combine(backup, DateTime.Now.AddDays(-31).ToString("yyyyMMdd") + "_WorkFlowLists.json");
            File.WriteAllText(old, "{}");
            try
            {
                // The backup works on the live folder below the working folder; the service
                // collection runs alone, so changing it here touches no other test.
                Directory.SetCurrentDirectory(folder);
                GalveRixLib.Settings.CheckBackup(null);
            }
            finally { Directory.SetCurrentDirectory(current); }
            Assert.Equal("{\"name\":\"WorkFlowTables.json\"}", File.ReadAllText(Path.Combine(backup, DateTime.Now.ToString("yyyyMMdd") + "_WorkFlowTables.json")));
            Assert.Equal(4, Directory.GetFiles(backup).Length);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AdminModesAreReadFromTheirFileWhenNoneAreToBeCreated()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N"))).FullName, current = Directory.GetCurrentDirectory();
            var modes = new List<GalveRixLib.AdminModeOptions> { new GalveRixLib.AdminModeOptions() { Name = "Prüfung", Users = { "maria" } } };
            File.WriteAllText(Path.Combine(folder, "AdminMode.xml"), GalveRixLib.XSerializer.Serialize(modes.GetType(), modes));
            GalveRixLib.Settings.SetDict["CreateAdminMode"] = "false";
            try
            {
                Directory.SetCurrentDirectory(folder);
                GalveRixLib.AdminModeOptions.ReadFromFiles("AdminMode.xml");
            }
            finally { Directory.SetCurrentDirectory(current); GalveRixLib.Settings.SetDict.Remove("CreateAdminMode"); }
            Assert.Equal("Prüfung", GalveRixLib.AdminModeOptions.GetModes(new GalveRixLib.UserSession() { sAMAccountName = "maria" }).Single().Name);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DeletedTasksAndDoneFilesAreBelowTheRootFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Guid id = Guid.NewGuid();
            Directory.CreateDirectory(root + "jobs");
            File.WriteAllText(root + "jobs/" + id + ".job", "");
            GalveRixLib.Settings.settings = new GalveRixLib.Settings() { RootFolder = root, jobFolder = "jobs/" };
            GalveRixLib.DataSources.SystemDataSource.UseSQL = false;

            GalveRixLib.FileWorker.DeleteJob(id);
            Assert.False(File.Exists(root + "jobs/" + id + ".job"));
            GalveRixLib.FileWorker.SaveFile("", "<Action>Ok</Action>", GalveRixLib.FileWorker.FileType.JobDone, "sonder/");
            Assert.Single(Directory.GetFiles(root + "sonder"));
            Directory.Delete(root, true);
        }
    }
}
