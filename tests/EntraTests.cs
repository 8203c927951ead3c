using GalveRixLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// Entra ID through the server, against the Entra ID / Graph stand-in that stubs/start.sh starts;
    /// its own server, since the sync rewrites the users file.
    /// </summary>
    [Collection("service")]
    public class EntraTests
    {
        const string Admin = "0a000000-0000-4000-8000-000000000001";

        [Fact]
        public void GroupsListTheDirectorysMembersAndSyncBringsMappedUsersInWhoThenLogOn()
        {
            using (var service = new RunningService())
            {
                var groups = (JArray)RunningService.Post("entra?type=Groups&inject=false", "", Admin)["Content"];
                Assert.Equal(new[] { "Einkauf", "WF-Cloud" }, groups.Select(g => (string)g["GroupName"]));
                Assert.Equal(new[] { "eva@wf.local", "frank@wf.local", "gina@wf.local" }, groups[1]["Users"].Select(u => (string)u["SAMAccountName"]));

                var mapping = new EntraGroupMapping() { GroupName = "Cloud" };
                mapping.EntraNamesKvp.Add(new Entralvl() { type = "group", id = "e2000000-0000-4000-8000-000000000001", lvl = "user" });
                mapping.EntraNamesKvp.Add(new Entralvl() { type = "person", id = "e1000000-0000-4000-8000-000000000002", lvl = "superuser" });
                string template = JsonConvert.SerializeObject(new List<EntraGroupMapping> { mapping });
                Assert.Equal(template, (string)RunningService.Post("entra?type=Sync&inject=true", template, Admin)["Content"]);
                Assert.True(File.Exists(Path.Combine(service.Folder, "users/EntraImportTemplate.xml")));

                JObject eva = RunningService.Post("authentra", new { SAMAccountName = "eva@wf.local" });
                Assert.Equal("e1000000-0000-4000-8000-000000000001", (string)eva["UserInfo"]["userGuid"]);
                Assert.Equal("Cloud", (string)eva["UserInfo"]["Groups"].Single());
                Assert.Equal("superuser", (string)RunningService.Post("authentra", new { SAMAccountName = "frank@wf.local" })["UserInfo"]["UserLvl"]);
                Assert.Equal("Failed", (string)RunningService.Post("authentra", new { SAMAccountName = "nobody@wf.local" })["Result"]);

                RunningService.Post("setcfg", new { name = "ClientSecret", value = "falsch" }, Admin);
                JObject refused = RunningService.Post("entra?type=Groups&inject=false", "", Admin);
                Assert.Equal("Denied", (string)refused["Result"]);
                Assert.Contains("ClientSecretCredential authentication failed", (string)refused["Content"]);
            }
        }
    }
}
