/*
 * Web operations for the API service that manage the stored LDAP connection list, the LDAP sync
 * schedule, the Entra ID group template and user import, and that return user, lock, autocomplete
 * and status data. Most handlers follow one pattern: parse the posted body with ApiCall.Get,
 * preset the JSON reply to Invalid or Denied, replace it only when the caller has a session and
 * the work succeeds, then return it as a UTF-8 JSON stream. The LDAP config helpers share
 * Core.LDAPPaths in memory and rewrite cfg/LDAPPaths.json after each change, so the file follows
 * the list rather than the other way round.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LDAP;
using LDAP.Models;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using GalveRixLib.API;
using GalveRixLib.DataSources;
using GalveRixLib;
using System.ServiceProcess;
using System.Diagnostics.Eventing.Reader;
using UserRegistResponse = GalveRixLib.UserRegistResponse;
using UserSession = GalveRixLib.UserSession;
using WorkFlowService;

namespace ServiceConsole
{
    public partial class API : IAPI
    {
        /// <summary>
        /// Replaces the LDAP schedule with the posted model. A bad body or a failing update is only
        /// logged, so the caller then gets the preset Invalid reply.
        /// </summary>
        public Stream UpdateLDAPSchedule(Stream post)
        {
            ApiCall apicall = ApiCall.Get(post);
            string json =     ApiResp.Post(result: ApiResult.Invalid);

            if (apicall.UserInfo != null)
            {
                try
                {
                    var model = JsonConvert.DeserializeObject<WorkFlowService.LDAPSchedule.LDAPScheduleModel>(apicall.Content.ToString());
                    // The scheduler's result is sent as its ToString() text rather than as a
                    // serialized object.
                    json = ApiResp.Post(WorkFlowService.LDAPSchedule.LDAPScheduler.UpdateSchedule(model).ToString(), apicall.UserInfo);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Returns the current LDAP schedule to a signed-in caller; without a session, or if
        /// reading throws, the reply stays Invalid.
        /// </summary>
        public Stream GetLDAPSchedule(Stream post)
        {
            ApiCall apicall = ApiCall.Get(post);
            string json =     ApiResp.Post(result: ApiResult.Invalid);

            if (apicall.UserInfo != null)
            {               
                try
                {
                    var model = WorkFlowService.LDAPSchedule.LDAPScheduler.GetLDAPSchedule();
                    json = ApiResp.Post(model, apicall.UserInfo);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Routes the "get", "set" and "delete" actions to the private helpers below. Any other
        /// action, or a missing session, gives Invalid. Exceptions thrown by the helpers, such as
        /// malformed JSON in a set request, are not caught here.
        /// </summary>
        public Stream LDAPConfigHandler(Stream post, string action)
        {
                ApiCall apicall = ApiCall.Get(post);
                string json =     ApiResp.Post(result: ApiResult.Invalid);

                if (apicall.UserInfo != null)
                {                    
                    switch (action)
                    {
                        case "get": json = GetLDAPConfig(apicall.UserInfo); break;
                        case "set": json = SetLDAPConfig(apicall.Content.ToString(), apicall.UserInfo); break;
                        case "delete": json = DeleteLDAPConfig(apicall.Content.ToString(), apicall.UserInfo); break;
                        default: json = ApiResp.Post(result: ApiResult.Invalid); break;
                    }
                }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Changes one field of a named LDAP entry, or creates the entry, then saves the whole
        /// list. The body must hold Name, Type and Value. For example,
        /// {"Name":"corp","Type":"LDAPDomain","Value":"ABC"} on an existing "corp" entry stores
        /// "abc" as its domain.
        /// </summary>
        private string SetLDAPConfig(string content, UserSession UserInfo)
        {
            string json;
            dynamic LDAPConfig = JsonConvert.DeserializeObject(content);
            string Type = LDAPConfig["Type"];
            string Value = LDAPConfig["Value"];
            string Name = LDAPConfig["Name"];

            // An empty name is rejected before the list is touched.
            if(Name == "")
            {
                json = ApiResp.Post("__LDAP_NAME_EMPTY__", UserInfo, ApiResult.Denied);
                return json;
            }

            // An empty list is taken to mean the list isn't loaded yet, so it is read from disk
            // before the lookup.
            if(Core.LDAPPaths.Count == 0)
            {
                Core.ReadLDAPPaths();
            }

            int index = Core.LDAPPaths.FindIndex(x => x.LDAPName == Name);

            if (index != -1)
            {
                // A Type that matches no case changes nothing, yet the list is still saved and
                // returned.
                switch(Type)
                {
                    case "LDAPPath":
                        {
                            Core.LDAPPaths[index].LDAPPath = Value;
                            break;
                        }

                    case "LDAPUsername":
                        {
                            Core.LDAPPaths[index].LDAPUsername = Value;
                            break;
                        }

                    case "LDAPPassword":
                        {
                            // A non-empty password is stored only in encrypted form; an empty
                            // Value clears the stored password.
                            if (Value != "")
                            {
                                Core.LDAPPaths[index].LDAPPassword = GalveRixLib.EntraIDHandler.EncryptSecret(Value);
                                break;
                            }

                            Core.LDAPPaths[index].LDAPPassword = "";
                            break;
                        }

                    // Renaming only changes the name; the entry keeps its position and its other
                    // fields.
                    case "LDAPName":
                        {
                            Core.LDAPPaths[index].LDAPName = Value;
                            break;
                        }

                    case "LDAPDomain":
                        {
                            // Domains are stored in lower case so later comparisons don't depend
                            // on how the caller typed them.
                            Core.LDAPPaths[index].LDAPDomain = Value.ToLower();                                                       
                            break;
                        }
                }
            }
            else
            {
                // An unknown name creates an entry only when Type is "LDAPName". The new entry
                // takes Name, Value is ignored, and every other field starts empty, so it can be
                // filled in by later set calls.
                if(Type == "LDAPName")
                {
                    Core.LDAPPaths.Add(new LDAPPaths()
                    {
                        LDAPName = Name,
                        LDAPPath = string.Empty,
                        LDAPUsername = string.Empty,
                        LDAPPassword = string.Empty,
                        LDAPDomain = string.Empty
                    });
                }
                else
                {
                    json = ApiResp.Post("LDAP_specify_Name", UserInfo, ApiResult.Denied);
                    return json;
                }
            }

            try
            {
                // A failed write is only logged, and the in-memory list is still returned. Memory
                // and cfg/LDAPPaths.json can then differ until the next successful save.
                File.WriteAllText("cfg/LDAPPaths.json", JsonConvert.SerializeObject(Core.LDAPPaths, Formatting.Indented));
            }
            catch (Exception e) { Console.WriteLine(e.ToString()); }

            json = ApiResp.Post(Core.LDAPPaths, UserInfo);

            return json;
        }

        /// <summary>
        /// Returns the cached list, reading it from disk first when it is empty. An empty file
        /// still yields an empty list.
        /// </summary>
        private string GetLDAPConfig(UserSession UserInfo)
        {
            if(Core.LDAPPaths.Count > 0)
            {
                return ApiResp.Post(Core.LDAPPaths, UserInfo);
            }

            Core.ReadLDAPPaths();            
            return ApiResp.Post(Core.LDAPPaths, UserInfo);
        }

        /// <summary>
        /// The whole request body is used as the entry name and compared exactly with LDAPName.
        /// Unlike the get and set paths, this one does not load the list from disk when it is
        /// empty, so in that state any name is reported as not found.
        /// </summary>
        private string DeleteLDAPConfig(string Name, UserSession UserInfo)
        {
            string json;

            LDAPPaths deleteLDAPPath = Core.LDAPPaths.Find(x => x.LDAPName == Name);

            if(deleteLDAPPath == null)
            {
                json = ApiResp.Post("__LDAP_NAME_NOT_FOUND__", UserInfo, ApiResult.Denied);
                return json;
            }

            try
            {
                // The entry is removed from memory before the file write. If the write throws, the
                // caller gets Denied with the message while the entry stays removed in memory.
                Core.LDAPPaths.Remove(deleteLDAPPath);

                File.WriteAllText("cfg/LDAPPaths.json", JsonConvert.SerializeObject(Core.LDAPPaths, Formatting.Indented));
            }
            catch(Exception e)
            {
                json = ApiResp.Post(e.Message, UserInfo, ApiResult.Denied);
                return json;
            }

            json = ApiResp.Post(Core.LDAPPaths, UserInfo);

            return json;
        }

        /// <summary>
        /// "Groups" returns all Entra groups. "Sync" saves a posted template and can import users.
        /// Any exception is written to the console and to the Windows event log, and the reply
        /// becomes Denied carrying the message.
        /// </summary>
        public Stream EntraIDHandler(Stream post, string type, string inject)
        {
            ApiCall apicall = ApiCall.Get(post);
                string json =     ApiResp.Post(result: ApiResult.Denied);

                try
                {
                    if (apicall.UserInfo != null)
                    {                    
                        switch (type)
                        {
                            case "Groups": 
                                {
                                    // Blocks on the asynchronous group query, so the request
                                    // thread waits for the whole lookup.
                                    var entra = GalveRixLib.EntraIDHandler.GetAllEntraGroups().Result;
                                    json = ApiResp.Post(entra);
                                    break;
                                }
                            case "Sync":
                                {
                                    // The template lives in the userManagers folder under a fixed
                                    // file name, so each sync overwrites the previous one.
                                    string path = Path.Combine(Settings.settings.userManagers, "EntraImportTemplate.xml");
                                    bool okay = true;
                                    // Without content, no file is written and no import runs; the
                                    // stored template is simply read back and returned.
                                    if (apicall.HasContent)
                                    {
                                        File.WriteAllText(path, GalveRixLib.EntraIDHandler.SaveEntraTemplate(apicall.Content.ToString()));

                                        // The inject flag goes through Convert.ToBoolean. "true"
                                        // and "false" are accepted in any case, and a null value
                                        // counts as false. Any other text throws, which the outer
                                        // catch turns into Denied after the template has already
                                        // been written.
                                        if(Convert.ToBoolean(inject))
                                        {
                                            // Users are synced through the current group mappings.
                                            // A non-null result is converted and injected, and
                                            // null stops the read-back so the Denied reply is
                                            // kept.
                                            var Users = GalveRixLib.EntraIDHandler.SyncEntraUsers(EntraGroupMapping.Mappings);
                                            if(Users != null)
                                            {
                                                fec.Inject(Helper.ConvertUserSessionList(Users), true);                                                
                                            }
                                            else
                                            {
                                                okay = false;
                                                json = ApiResp.Post(null, apicall.UserInfo, ApiResult.Denied);
                                            }
                                        }
                                    }
                                    if(okay)
                                    {
                                        // The template is read back from the file rather than
                                        // echoed from the request, so the reply shows what was
                                        // actually saved. A missing file throws and ends in
                                        // Denied.
                                        string XML = File.ReadAllText(path);
                                        json = ApiResp.Post(GalveRixLib.EntraIDHandler.LoadEntraTemplate(XML), apicall.UserInfo);
                                    }
                                    break;
                                }
                                default: json = ApiResp.Post("invalid 'type' parameter", null, ApiResult.Denied); break;
                        }
                    }
                    else
                    {
                        json = ApiResp.Post("invalid user", null, ApiResult.Denied);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    EventLog.WriteEntry("WorkFlowPortal", e.ToString(), EventLogEntryType.Error, 1000);
                json = ApiResp.Post(e.Message, null, ApiResult.Denied);
                }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Returns the Entra sign-in parameters without requiring a session. The session, which may
        /// be null, is only used to decide whether the decrypted client secret is included.
        /// </summary>
        public Stream GetEntraParams(Stream post)
        {
                ApiCall apicall = ApiCall.Get(post);

                var EntraSettings = new Dictionary<string, string>
                {
                    { "ClientID", Settings.settings.ClientID },
                    // The sign-in page reads these before a logon; the secret goes to an admin only.
                    { "ClientSecret", apicall.UserInfo?.UserLvl == "admin" ? GalveRixLib.EntraIDHandler.DecryptSecret(Settings.settings.ClientSecret) : "" },
                    { "TenantID", Settings.settings.TenantID },
                    { "LoginRedirect", Settings.settings.LoginRedirect },
                    { "LogoutRedirect", Settings.settings.LogoutRedirect }
                };

                string json = ApiResp.Post(EntraSettings, apicall.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Serializes the user list with the Online flag taken from wsCallback.OnlineUsers. Only
        /// users matched by userGuid are updated. Others keep whatever Online value they already
        /// had, and the flag is set on the entries found in the list taken from
        /// UserManagement.WFUser.
        /// </summary>
        public Stream GetUserList()
        {
                var users  = UserManagement.WFUser;

                foreach (var onlineUser in wsCallback.OnlineUsers)
                {
                    var user = users.Find(x => x.userGuid == onlineUser.userGuid);

                    if (user != null)
                    {
                        user.Online = onlineUser.Online;
                    }
                }

                string json = ApiResp.Post(users);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Serializes FileWorker.PublicStatus as-is; unlike the other handlers, it sets no content
        /// type.
        /// </summary>
        public Stream GetFileWorkerJobStatus()
        {
            string json = ApiResp.Post(FileWorker.PublicStatus);
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Runs an autocomplete search against the SQL data source named by the base64 database
        /// argument. The body is base64 text that decodes to a JSON object whose properties become
        /// search arguments. Malformed input, a bad task ID or any search failure is caught and
        /// returns Error.
        /// </summary>
        public Stream AutoCompleteRequest(Stream post, string database, string taskID)
        {
            ApiCall apicall = ApiCall.Get(post);
            dynamic content = apicall.Content.ToString();
            string json =    ApiResp.Post(result:ApiResult.Invalid);
            if (apicall.UserInfo != null)
            {
                try
                {
                    Dictionary<string, string> args = new Dictionary<string, string>();
                    var jsonTree = (JObject)JsonConvert.DeserializeObject<JObject>(Encryption.B64Decode(content));

                    // A duplicate key makes args.Add throw, for example a _POSITIONS child named
                    // "UserLanguage" together with _USERLANG_, and that ends in the Error reply.
                    foreach (var element in jsonTree.Root)
                    {
                        string key;
                        switch (element.Path)
                        {
                            // Each child property of _POSITIONS is copied under its own name,
                            // without decoding.
                            case "_POSITIONS":
                                {
                                    foreach (var child in element.First)
                                    {
                                        key = child.ToObject<JProperty>().Name;
                                        args.Add(key, child.First.ToString());
                                    }
                                    break;
                                }
                            case "_USERLANG_":
                                {
                                    // The three marker keys are mapped to fixed argument names the
                                    // search uses.
                                    args.Add("UserLanguage", element.First.ToString());
                                    break;
                                }
                            case "_NAME_":
                                {
                                    args.Add("AttributeName", element.First.ToString());
                                    break;
                                }
                            case "_VALUE_":
                                {
                                    args.Add("AttributeValue", element.First.ToString());
                                    break;
                                }
                            default:
                                {
                                    // Other keys are base64 names with "=" padding written as "_".
                                    // For example, a key "QQ__" becomes "QQ==" before it is
                                    // decoded into the argument name.
                                    key = DataSource.DecodeFrom64(element.Path.Replace("_", "="));
                                    args.Add(key, element.First.ToString());
                                    break;
                                }
                        }
                    }
                    Job job = null;
                    // An unparsable taskID throws here. A valid ID with no open job passes null as
                    // the job to the search.
                    Guid taskId = Guid.Parse(taskID);
                    if (Core.OpenJobs.ContainsKey(taskId))
                    {
                        job = Core.OpenJobs[taskId];
                    }
                    json = ApiResp.Post(fec.SearchInSQLDatasource("", args, DataSource.DecodeFrom64(database),job), apicall.UserInfo);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error on autocomplete");
                    Console.WriteLine(e.ToString());
                    json = ApiResp.Post(result: ApiResult.Error);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Refreshes the caller's lock on the task. A refused refresh gives Error, as does an
        /// unparsable task ID.
        /// </summary>
        public Stream LockObject(Stream post, string taskId)
        {
            ApiCall apicall = ApiCall.Get(post);
                string json =    ApiResp.Post(result:ApiResult.Invalid); ;
                if (apicall.UserInfo != null)
                {
                    try
                    {
                        // The lock is keyed by the caller's userGuid, so only that user's lock on
                        // the task is refreshed.
                        if (LockService.RefreshLock(apicall.UserInfo.userGuid, Guid.Parse(taskId)))
                        {
                            json = ApiResp.Post("", apicall.UserInfo, ApiResult.OK);
                        }
                        else
                        {
                            json = ApiResp.Post("", apicall.UserInfo, ApiResult.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        json = ApiResp.Post(result: ApiResult.Error);
                    }
                }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Returns a map of userGuid to full name, plus the user groups, for a signed-in caller.
        /// </summary>
        public Stream Users(Stream post)
        {
                ApiCall apicall = ApiCall.Get(post);
                string json =    ApiResp.Post(result:ApiResult.Invalid);
                if (apicall.UserInfo != null)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();

                    Dictionary<Guid, string> dictUsers = new Dictionary<Guid, string>();

                    // A duplicate userGuid in WFUser would make Add throw, and this method doesn't
                    // catch it.
                    foreach (UserSession user in UserManagement.WFUser)
                    {
                        // Disabled users are kept in the map with their name prefixed by a marker
                        // string, so the reply still covers every user.
                        if(user.UserLvl == "disabled")
                        {
                            dictUsers.Add(user.userGuid, "[__USR__DSBL__]" + user.UserFullName);
                            continue;
                        }

                        dictUsers.Add(user.userGuid, user.UserFullName);
                    }

                    dict.Add("allUsers", dictUsers);
                    dict.Add("userGroups", UserRegistResponse.UserGroups);
                json = ApiResp.Post(dict, apicall.UserInfo);
                }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Liveness probe: it takes no input, needs no session, and always returns the same small
        /// HTML page.
        /// </summary>
        public Stream StatusTest()
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html; charset=utf-8";
            return new MemoryStream(Encoding.UTF8.GetBytes("<html><body>-- Running --</body></html>"));
        }
    }
}
