/*
 * Parses an incoming API request from a JSON stream. When USID looks like a GUID, it attaches the
 * matching user session. Any error during that lookup is printed to the console and leaves
 * UserInfo null.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace GalveRixLib
{
    public class ApiCall
    {
        public string USID;
        public object Content;
        public UserSession UserInfo;
        public string deviatingFolder;
        /// <summary>
        /// True only when Content is non-null and its string form is non-empty.
        /// </summary>
        public bool HasContent { get { return !String.IsNullOrEmpty(Content?.ToString()); } }

        public static ApiCall Get(Stream json)
        {
            var ac = JsonConvert.DeserializeObject<ApiCall>(new StreamReader(json).ReadToEnd());
            try
            {
                // 36 characters is the length of a hyphenated GUID string; other lengths skip the
                // lookup and leave UserInfo unset.
                if (ac.USID != null && ac.USID.Length == 36)
                {
                    ac.UserInfo = UserManagement.GetWFUserByGuid(Guid.Parse(ac.USID));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                ac.UserInfo = null;
            }

            return ac;
        }
    }
}
