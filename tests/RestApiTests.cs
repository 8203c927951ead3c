using System;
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
        const string Admin = "0a000000-0000-4000-8000-000000000001";
        const string Maria = "0a000000-0000-4000-8000-000000000002";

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
    }
}
