/*
 * Holds the response objects a service layer returns. Each one extends EpicResponse, which carries
 * an error message and the requesting user's session, and most are plain field holders.
 * UserRegistResponse also builds a static map from lowercased group name to the enabled users in
 * that group. It rebuilds this map on every read of UserGroups, stores it in the static
 * UserGroupCache and returns it.
 */
using GalveRixLib;
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using static GalveRixLib.TaskOperationResponse;

namespace GalveRixLib
{
    public class AttributeResponse : EpicResponse {
        public List<WFAttribute> Attributes;
    }
   
    public class CheckResponse : EpicResponse
    {
        public bool isTrue;
    }

    public class ColumnResponse : EpicResponse {
        public List<string> Columns;
        public List<string> HiddenItems;
    }

    /// <summary>
    /// Base of every response type in this file, so ErrorMsg and RequestUser are present on all of
    /// them.
    /// </summary>
    public class EpicResponse {
        public string ErrorMsg;
        public UserSession RequestUser;
    }

    public class TaskOperationResponse : EpicResponse
    {
        public Guid JobGUID;
    }

    public class TaskResponse : EpicResponse {
        public List<Dictionary<string, object>> History;
        public Job job;
        public bool OverrideAttribues = false;
        public bool OverrideItems = false;
        public bool OverrideFiles = false;
    }

    public class UserInformationResponse : EpicResponse {
        public UserSession userSession;
    }

    public class UserRegistResponse : EpicResponse {
        public List<string> ActiveModuls;
        public string baseURL;
        public List<FJob> CurrentUserJobs;
        public List<string> DomainServerNames;
        public List<string> Groups;
        public Dictionary<string, string> sets;
        public Dictionary<Guid, string> SystemUsers;
        /// <summary>
        /// Only the UserGroups getter writes this field, and it replaces the whole dictionary with
        /// a freshly built one rather than editing the existing one.
        /// </summary>
        public static Dictionary<string, Dictionary<Guid, string>> UserGroupCache = new Dictionary<string, Dictionary<Guid, string>>();
        public Dictionary<string, Dictionary<Guid, string>> userGroups;
        public List<AttributesTemplate> VisibleAttributes;
        public List<ItemTemplate> VisiblePositions;
        public List<NewJobPermissions> JobPermissions;
        public List<AdminModeOptions> AdminModes;

        /// <summary>
        /// Rebuilt from UserManagement.WFUser on every read and never served from UserGroupCache.
        /// Users whose UserLvl is "disabled" are skipped, and group names are lowercased so "Sales"
        /// and "sales" share one entry. Example: Zoe in ["Sales"] and Adam in ["sales","IT"] give
        /// "sales" → {Adam, Zoe} and "it" → {Adam}.
        /// </summary>
        public static Dictionary<string, Dictionary<Guid, string>> UserGroups
        {
            get
            {
                Dictionary<string, Dictionary<Guid, string>> tmp = new Dictionary<string, Dictionary<Guid, string>>();
                foreach (var usr in UserManagement.WFUser)
                {
                    if (usr.UserLvl != "disabled")
                    {
                        foreach (var gr in usr.Groups)
                        {
                            var grr = gr.ToLower();
                            //alle kleingeschrieben damit keine doppelungen
                            if (!tmp.ContainsKey(grr))
                            {
                                tmp.Add(grr, new Dictionary<Guid, string>());
                                tmp[grr].Add(usr.userGuid, usr.UserFullName);
                            }
                            else
                            {
                                tmp[grr].Add(usr.userGuid, usr.UserFullName);
                            }
                        }
                    }
                }
                // Each group's inner dictionary is cleared and refilled in ascending full-name
                // order, so enumeration follows that order. Only the inner dictionaries change,
                // not tmp's key collection, so iterating tmp.Keys here is allowed.
                foreach (var key in tmp.Keys)
                {
                    //Sortieren
                    var Sortiert = tmp[key].OrderBy(kv => kv.Value).ToList();
                    tmp[key].Clear();
                    foreach(var item in Sortiert)
                    {
                        tmp[key].Add(item.Key, item.Value);
                    }
                }
                // Publishes the map just built as the shared cache; the caller receives the same
                // instance.
                lock (UserGroupCache)
                {
                    UserGroupCache = tmp;
                }
                return tmp;
            }
        }

        public int FileLength = 12;
    }


    public class UserSessionsResponse : EpicResponse
    {
        public List<UserSession> Users;
    }
    public class AnnotationResponse : EpicResponse
    {
        public List<AnnotationModel> Annotations;
        public bool ErrorOccurred = false;
    }
    public class StampAsFile : EpicResponse
    {
        public List<StampFileModel> Stamps;
        public bool ErrorOccurred = false;
    }
    public class TaskPropertiesResponse : EpicResponse
    {
        public bool ErrorOccurred = false;
    }
}
