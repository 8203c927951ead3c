using LDAP;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The directory sync that update and WorkFlowUserSync share, against the Active Directory
    /// stand-in of stubs/ldap (started by stubs/start.sh).
    /// </summary>
    public class DirectoryTests
    {
        const string Groups = "LDAP://127.0.0.1:3890/OU=Gruppen,DC=wf,DC=local";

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
            List<UserSession> users = LdapReader.GenerateFinalUseres(Template(), true);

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

            Assert.DoesNotContain(LdapReader.GenerateFinalUseres(Template(), false), u => u.sAMAccountName == "carla");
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
