/*
 * Holds a user's saved layout: list sizes, tab flags, the last tab, per-type map column orders and
 * per-tab sorting. UserManagement.Save writes it as XML.
 */
using System.Collections.Generic;

namespace GalveRixLib
{
    public class UserSortDefinition
    {
        public bool AutoOpenNextTask = false;
        public double AttriubtesListWidth = 200;
        public double FileListWidth = 200;
        public bool showEmptyTabs = true;
        public string LastTab = "";
        public double MapListHeight = 400;
        public List<UserTypDef> MapOrder = new List<UserTypDef>();
        public List<TabSort> Tabs = new List<TabSort>();
    }
}
