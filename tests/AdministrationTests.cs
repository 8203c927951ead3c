using GalveRixAdministration;
using GalveRixLib;
using System;
using System.Collections.Generic;
using Xunit;

namespace WorkFlow.Tests
{
    public class AdministrationTests
    {
        [Fact]
        public void UserHashDetectsAChangedLevel()
        {
            Guid id = Guid.NewGuid();
            var users = new List<UserSession> { new UserSession() { userGuid = id, sAMAccountName = "amueller", PasswordHash = "abc", UserLvl = "user" } };
            UserAdministration.init(ref users);
            users[0].UserHash = UserAdministration.Create_SHA1_Hash(UserAdministration.Create_SHA1_String(id.ToString()));
            Assert.True(UserAdministration.validateUSER(id));
            Assert.True(UserAdministration.validatePW(id, "abc"));

            users[0].UserLvl = "admin";
            Assert.False(UserAdministration.validateUSER(id));
        }

        [Fact]
        public void DatabaseWriterGivesUpOnAFileAfterTwentyFailures()
        {
            string file = Guid.NewGuid() + ".job";
            for (int i = 0; i < 20; i++)
            {
                Assert.False(DBManager.DataBaseManager.failedFinally(file));
            }
            Assert.True(DBManager.DataBaseManager.failedFinally(file));
        }
    }
}
