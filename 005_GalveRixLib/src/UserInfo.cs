/*
 * A comparer that orders user sessions by full name, and a user record with login, role, groups,
 * mandators, deputy period and contact fields. There is also a static shared list of users.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace GalveRixLib
{
    class UserComparer : IComparer<UserSession>
    {
        public int Compare(UserSession x, UserSession y)
        {
            // Uses culture-sensitive string comparison, and a null full name sorts before any
            // string.
            return String.Compare(x.UserFullName, y.UserFullName);
        }
    }

    public class UserInfo
    {
        public static List<UserInfo> GetAllUserInfo = new List<UserInfo>();
        public string LoginName;
        public string FullName;
        public string ID;
        public string Role;
        public bool Online;

        public List<string> Groups;
        public List<string> Mandators;
        public List<string> DeputyGroups;
        public List<string> DeputyUsers;
        public bool DeputyActive;
        public DateTime DeputyPeriodStart;
        public DateTime DeputyPeriodEnd;
        public string Mail;
        public string Domain;
    }
}
