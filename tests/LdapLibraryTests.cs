using LDAP;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WorkFlow.Tests
{
    public class LdapLibraryTests
    {
        [Fact]
        public void GroupMappingTemplateKeepsEachPathWithItsLevel()
        {
            var mapping = new GroupMapping("Einkauf", "LDAP://127.0.0.1/OU=Einkauf,DC=corp,DC=example");
            mapping.LdapPaths.Add("LDAP://127.0.0.1/CN=Chefs,DC=corp,DC=example", "superuser");
            string xml = XS.Serialize(typeof(List<GroupMapping>), new List<GroupMapping> { mapping });

            var read = (List<GroupMapping>)XS.DeSerialize(typeof(List<GroupMapping>), xml);
            Assert.Equal("Einkauf", read[0].GroupName);
            Assert.Equal("superuser", read[0].LdapPaths["LDAP://127.0.0.1/CN=Chefs,DC=corp,DC=example"]);
            Assert.Equal("user", read[0].LdapPaths["LDAP://127.0.0.1/OU=Einkauf,DC=corp,DC=example"]);
        }

        [Fact]
        public void CustomUserLevelsAreSavedLoadedAndRanked()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            UserLevel.levels = new List<UserLevel> { new UserLevel() { name = "Buchhaltung" } };
            UserLevel.levels[0].OFilters.Add(new TaskFilter() { PropertyName = "Mandator", Value = "Nord" });
            UserLevel.save(file);
            UserLevel.levels = new List<UserLevel>();

            UserLevel.load(file);
            Assert.Equal("Nord", UserLevel.levels[0].OFilters[0].Value);
            Assert.Equal(10, UserLevel.GetAllUserLvl("buchhaltung"));
            Assert.True(UserLevel.GetAllUserLvl("admin") > UserLevel.GetAllUserLvl("superuser"));
            Assert.Throws<Exception>(() => UserLevel.GetAllUserLvl("Buchhaltung"));
            File.Delete(file);
        }

        [Fact]
        public void DirectoryUsersBecomeWorkflowUsersWithDomainAndDeputy()
        {
            Guid deputy = Guid.NewGuid();
            var user = new UserSession() { sAMAccountName = "amueller", UserFullName = "Anna Müller", userGuid = Guid.NewGuid(), UserLvl = "user", Domain = "CORP", deputySid = deputy };
            user.GroupsH.Add("Einkauf");

            var converted = GalveRixLib.Helper.ConvertUserSessionList(new List<UserSession> { user })[0];
            Assert.Equal("corp", converted.LDAPDomain);
            Assert.Equal(new List<string> { "Einkauf" }, converted.Groups);
            Assert.Equal(deputy.ToString(), converted.AssignedDeputyUsers[0]);
        }
    }
}
