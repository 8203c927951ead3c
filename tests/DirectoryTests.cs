using LDAP;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The directory sync that update and WorkFlowUserSync share, against the Active Directory
    /// stand-in of stubs/ldap (started by stubs/start.sh).
    /// </summary>
    [Collection("service")]
    public class DirectoryTests
    {
        const string Groups = "LDAP://127.0.0.1:3890/OU=Gruppen,DC=wf,DC=local";

        /// <summary>Runs update.exe in a fresh folder holding the template; its console output.</summary>
        internal static string RunUpdate(string folder, string arguments)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "template.xml"), XS.Serialize(typeof(List<GroupMapping>), Template()));
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(RunningService.Root, "006_update/bin/Debug/update.exe") + "\" -t template.xml -nolog " + arguments)
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process update = Process.Start(start))
            {
                update.StandardInput.Close();
                string output = update.StandardOutput.ReadToEnd();
                update.WaitForExit();
                return output;
            }
        }

        static List<GroupMapping> Template()
        {
            var admins = new GroupMapping("Verwaltung", "LDAP://127.0.0.1:3890/CN=WF-Admins,OU=Gruppen,DC=wf,DC=local");
            admins.LdapPaths[admins.LdapPaths.Keys.First()] = "admin";
            var staff = new GroupMapping("Sachbearbeitung", "LDAP://127.0.0.1:3890/CN=WF-Benutzer,OU=Gruppen,DC=wf,DC=local");
            string xml = XS.Serialize(typeof(List<GroupMapping>), new List<GroupMapping> { admins, staff });
            return (List<GroupMapping>)XS.DeSerialize(typeof(List<GroupMapping>), xml);
        }

        [Fact]
        public void SyncMergesLevelsOverNestedGroupsAndKeepsDisabledUsersOnlyWhenAsked()
        {
            List<UserSession> users = LdapReader.GenerateFinalUsers(Template(), true);

            Assert.Equal(new[] { "Anna Admin", "Bernd Berger", "Carla Closed" }, users.Select(u => u.UserFullName));
            UserSession anna = users[0];
            Assert.Equal("admin", anna.UserLvl);
            Assert.Equal(new Guid("a1a1a1a1-0000-4000-8000-000000000001"), anna.userGuid);
            Assert.Equal(new[] { "Sachbearbeitung", "Verwaltung" }, anna.GroupsH.OrderBy(g => g));
            Assert.Equal("user", users[1].UserLvl);
            Assert.Equal("disabled", users[2].UserLvl);

            var file = (List<UserSession>)XS.DeSerialize(typeof(List<UserSession>), XS.Serialize(typeof(List<UserSession>), users));
            Assert.Equal(anna.userGuid, file[0].userGuid);
            Assert.Equal("bernd", file[1].sAMAccountName);

            Assert.DoesNotContain(LdapReader.GenerateFinalUsers(Template(), false), u => u.sAMAccountName == "carla");
        }

        [Fact]
        public void PathWithoutServerOrEntryReachesTheUsersBelowTheDirectoryRoot()
        {
            List<UserSession> users = LdapReader.GenerateFinalUsers(new List<GroupMapping> { new GroupMapping("Alle", "LDAP://") }, false);
            Assert.Equal(new[] { "anna", "bernd", "wfsync" }, users.Select(u => u.sAMAccountName).OrderBy(n => n));
        }

        [Fact]
        public void UpdateWritesTheUsersFileAndKeepsTheOldOneAsBackup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wf-update-" + Guid.NewGuid().ToString("N"));
            RunUpdate(folder, "-o users.usr");
            RunUpdate(folder, "-o users.usr -backup -d");

            // Read by the server's own start path, as users/users.usr; users without a deputy carry none.
            GalveRixLib.Settings.settings = new GalveRixLib.Settings() { RootFolder = folder + Path.DirectorySeparatorChar, userManagers = "" };
            GalveRixLib.UserManagement.ReadWFUser();
            List<GalveRixLib.UserSession> users = GalveRixLib.UserManagement.WFUser;
            Assert.Equal("disabled", users.Single(u => u.sAMAccountName == "carla").UserLvl);
            Assert.Equal(new[] { "Sachbearbeitung", "Verwaltung" }, users.Single(u => u.sAMAccountName == "anna").Groups.OrderBy(g => g));
            Assert.Empty(users.Single(u => u.sAMAccountName == "anna").AssignedDeputyUsers);
            // A deputy who is no longer among the users is passed over.
            users.Single(u => u.sAMAccountName == "anna").AssignedDeputyUsers.Add(Guid.NewGuid().ToString());
            File.WriteAllText(Path.Combine(folder, "users.usr"), GalveRixLib.XSerializer.Serialize(typeof(List<GalveRixLib.UserSession>), users));
            GalveRixLib.UserManagement.ReadWFUser();
            Assert.Empty(GalveRixLib.UserInfo.GetAllUserInfo.Last(i => i.LoginName == "anna").DeputyUsers);
            string backup = Directory.GetFiles(Path.Combine(folder, "backup")).Single();
            Assert.DoesNotContain("carla", File.ReadAllText(backup));
            Assert.Contains("-t           TemplateFilePath", RunUpdate(folder, "-o"));
        }

        [Fact]
        public void DirectoryTreeListsTheChildrenOfAnEntryWithTheirClass()
        {
            var element = (Dictionary<string, object>)LdapManager.LdapRootElement(Groups, "WF\\wfsync", "Sync-2026");
            var children = (List<Dictionary<string, string>>)element["Children"];
            Assert.Equal("group", children.Single(c => c["Name"] == "Team Nord")["Type"]);
            Assert.Throws<System.DirectoryServices.DirectoryServicesCOMException>(() => LdapManager.LdapRootElement(Groups, "WF\\wfsync", "falsch"));
        }
    }
}
