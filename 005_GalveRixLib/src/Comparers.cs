/*
 * Provides comparers that sort user sessions by full name and jobs by last action time. It also
 * matches EGUID values by guid and EString values by their lowercased text, ignoring case, in
 * hashed collections.
 */
using LDAP;
using System;
using System.Collections.Generic;

namespace GalveRixLib
{

    internal class UserCompare : IComparer<UserSession>
    {
        public int Compare(UserSession x, UserSession y) {
            // Uses the current culture's case-sensitive order; a null name sorts before any
            // non-null name.
            return string.Compare(x.UserFullName, y.UserFullName);
        }
    }

    public class EGUIDComparer : IEqualityComparer<EGUID>
    {
        public bool Equals(EGUID x, EGUID y) {
            if (x.guid == y.guid) {
                return true;
            }
            return false;
        }

        public int GetHashCode(EGUID obj) {
            return (obj?.guid)?.GetHashCode() ?? 0;
        }
    }

    public class EStringComparer : IEqualityComparer<EString>
    {
        public bool Equals(EString x, EString y) {
            if (x.str.ToLower() == y.str.ToLower()) {
                return true;
            }
            return false;
        }

        public int GetHashCode(EString obj) {
            // Hashes the lowercased text so values that Equals treats as equal, such as "Admin"
            // and "ADMIN", hash alike; a null value or null text hashes to 0.
            return obj?.str?.ToLower().GetHashCode() ?? 0;
        }
    }

    public class JobByDateCompare : IComparer<Job>
    {
        public int Compare(Job x, Job y) {
            // The earlier LastAction sorts first.
            return DateTime.Compare(x.LastAction, y.LastAction);
        }
    }
}
