using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using GalveRixLib.DataSources;
using System.Security.Principal;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace GalveRixLib.API
{
    /// <summary>
    /// Represents the GUI configuration for task list data.
    /// </summary>
    public class TaskListData
    {
        // A list of active modules
        public List<string> ActiveModuls;

        // Base URL
        public string baseURL;

        // A dictionary of settings
        public Dictionary<string, string> sets;

        // A dictionary of system users
        public Dictionary<Guid, string> SystemUsers;

        // A list of groups
        public List<string> Groups;

        // A dictionary of user groups
        public Dictionary<string, Dictionary<Guid, string>> userGroups;

        // A list of visible attributes
        public List<AttributesTemplate> VisibleAttributes;

        // A list of visible positions
        public List<ItemTemplate> VisiblePositions;

        // A list of job permissions
        public List<NewJobPermissions> JobPermissions;

        // A list of admin modes
        public List<AdminModeOptions> AdminModes;

    }

}
