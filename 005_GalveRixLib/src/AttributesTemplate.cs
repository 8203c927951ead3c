/*
 * Decides whether an attribute template applies to a user. An empty or null audience list means
 * everyone; otherwise one of the user's groups or the account name must appear in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalveRixLib
{
    public class AttributesTemplate
    {
        public string Name = "Default";
        public List<string> VisibleAttributes = new List<string>();
        public List<string> WorkFlowTypes  = new List<string>();
        public List<string> VisibleForUsersAndGroups = new List<string>();

        public bool VisibleForUser(UserSession us)
        {
            if(VisibleForUsersAndGroups == null || VisibleForUsersAndGroups.Count == 0)
            {
                return true;
            }

            // Comparison is ordinal and ignores case, so a listed "Sales" matches a user group
            // "sales".
            if (VisibleForUsersAndGroups.Intersect(us.Groups, StringComparer.OrdinalIgnoreCase).Any())
            {
                return true;
            }

            if (VisibleForUsersAndGroups.Contains(us.sAMAccountName, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
