/*
 * Builds the JSON reply for API calls: a result name, an optional user session and optional
 * content, serialized without indentation and without type metadata.
 */
using Newtonsoft.Json;
using System;

namespace GalveRixLib
{
    public class ApiResp
    {
        #region Public Methods

        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None // Prevents adding the $type property
        };
        /// <summary>
        /// Every argument is optional, so Post() with no arguments yields Result "Success" with
        /// null user and content.
        /// </summary>
        public static string Post(Object o = null, UserSession us = null, ApiResult result = ApiResult.Success)
        {
            var ar = new ApiResp()
            {
                UserInfo = us,
                Result = result.ToString(),
                Content = o
            };
            return JsonConvert.SerializeObject(ar, Formatting.None,jsonSettings);
        }

        #endregion Public Methods

        public string Result;
        public UserSession UserInfo;
        public Object Content;
    }
}
