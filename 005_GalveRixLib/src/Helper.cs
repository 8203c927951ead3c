using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Web.Services.Description;
using System.Xml.Serialization;

namespace GalveRixLib
{
    public static class Helper
    {
        /// <summary>
        /// Output keeps input order, one record per user. A null list throws.
        /// </summary>
        public static List<UserSession> ConvertUserSessionList(List<LDAP.UserSession> lUsers) {

            List<UserSession> result = new List<UserSession>();

            foreach (LDAP.UserSession u in lUsers) {
                UserSession us = new UserSession()
                {
                    UserFullName = u.UserFullName,
                    sAMAccountName = u.sAMAccountName,
                    userGuid = u.userGuid,
                    UserLvl = u.UserLvl.ToString(),
                    Groups = u.GroupsH.ToList(),
                    Mail = u.Mail,
                    AssignedDeputyUsers = new List<string>(),

                };

                // Domain is stored lower-cased. When it is null, LDAPDomain keeps its default.
                if (u.Domain != null) {
                    us.LDAPDomain = u.Domain.ToLower();
                } 
                
                // The deputy entry is taken from deputySid; none when it holds no real deputy.
                if (u.deputySid != Guid.Empty && u.deputySid != Guid.Parse("00000000-1337-0000-0000-000000000000")) {
                    us.AssignedDeputyUsers.Add(u.deputySid.ToString());
                }

                result.Add(us);
            }

            return result;

        }

        /// <summary>
        /// True as soon as one of the groups matches an entry of jobList under EStringComparer. A
        /// null jobList gives false, but a null groups with a non-null jobList throws.
        /// </summary>
        public static bool JobGroupContainsGroup(List<EString> jobList, List<string> groups)
        {

            if (jobList != null)
            {

                foreach (string group in groups)
                {
                    if (jobList.Contains(new EString(group), new EStringComparer()))
                    {
                        return true;
                    }
                }

            }

            return false;
        }
    }
}
