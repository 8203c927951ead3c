/*
 * Serves a WCF REST API for sign-in and for deputy management, in which one user can stand in for
 * another. Login requests can arrive as SSO content, as user/password with an optional domain
 * prefix, or as Entra ID data. Deputy endpoints assign deputy users or groups, set a deputy
 * period, toggle activation, and read settings and candidates. NewTasks polls for changes. Most
 * endpoints read an ApiCall from the request stream, set a JSON content type on the current
 * WebOperationContext and return the ApiResp.Post string as a UTF-8 stream. Deputy state lives in
 * the UserManagement.WFUser sessions, is mirrored into UserInfo.GetAllUserInfo, and is saved by
 * serializing the whole WFUser list into users.usr.
 */
using DBManager;
using GalveRixAdministration;
using GalveRixLib;
using GalveRixLib.API;
using GalveRixLib.DataSources;
using GalveRixLib.Models;
using LDAP;
using UserSession = GalveRixLib.UserSession;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.Text;
using System.Web.Http;


namespace ServiceConsole
{
    public partial class API : IAPI
    {
        public Stream SsoAuth(Stream post)
        {
            Console.WriteLine(DateTime.Now.ToString() +" ApiCall SsoAuth");
            string response = "";
            try
            {
                ApiCall apicall = ApiCall.Get(post);                
                // The content is passed unparsed as one string to PerformAXLogin; any structure is
                // interpreted there.
                string loginInfo = apicall.Content.ToString();
                response = ""; //reset old results
                // The content type is set before the login call, so both the success and the
                // failure branch return JSON.
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";

                EpicResponse eresponse = fec.PerformAXLogin(loginInfo);//check if allowed with ldap
                
                // Success is recognised only by ErrorMsg equal to "success" in any letter case;
                // any other text goes back to the caller as the failure message, and a null
                // ErrorMsg throws here and ends in the catch below.
                if (eresponse.ErrorMsg.ToLower() != "success")
                {
                    response = ApiResp.Post(eresponse.ErrorMsg, null, ApiResult.Failed);
                }
                else
                {
                    response = ApiResp.Post("", eresponse.RequestUser, ApiResult.Success);
                }
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                // The exception text is only written to the console; the caller receives a failure
                // with an empty message.
                response = ApiResp.Post("", null, ApiResult.Failed);
            }

            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream Auth(Stream post)
        {
            Console.WriteLine(DateTime.Now.ToString() + " ApiCall AUTH");
            ApiCall apicall = ApiCall.Get(post);                                    
            // The content is parsed before the try block, so malformed JSON or a missing "user"
            // key leaves the method with an exception instead of returning a Failed response.
            dynamic parts = JsonConvert.DeserializeObject(((Object)apicall.Content).ToString());
            string user = parts["user"];            
            string pw = parts["pw"];
            
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";       
            EpicResponse eresponse;
            string response;
            try
            {                
                // A domain-qualified name is split at the backslash: "DOM\name" gives container
                // "dom" and user "name". Only the first two segments are used, so "a\b\c" logs in
                // "b" against "a".
                if (user.Contains(@"\"))
                {
                    string checkContainer = user.Split('\\')[0].ToLower();
                    user = user.Split('\\')[1];
                    eresponse = fec.Login(user, pw, checkContainer);//check if allowed with ldap
                }
                else
                {
                    // An empty container string is passed when the name has no domain prefix.
                    eresponse = fec.Login(user, pw, "");//check if allowed with ldap
                }
                if (eresponse.ErrorMsg.ToLower() != "success")
                {
                    response = ApiResp.Post(eresponse.ErrorMsg, null, ApiResult.Failed);
                }
                else
                {
                    response = ApiResp.Post("", eresponse.RequestUser, ApiResult.Success);
                    // The response string is already serialized at this point, so if
                    // CheckDeputyDuration clears an expired deputy period, the returned user data
                    // still shows the period as it was before the clear.
                    CheckDeputyDuration(eresponse.RequestUser);
                }
            }
            catch(Exception e)
            {                
                // Unlike SsoAuth, the full exception text is returned as the failure message.
                response = ApiResp.Post(e.ToString(), null, ApiResult.Failed);
            }
            
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream AuthEntraID(Stream post)
        {
            Console.WriteLine(DateTime.Now.ToString() + " ApiCall Entra ID authentication");
            ApiCall apicall = ApiCall.Get(post);
            // The body is deserialized outside the try block, so invalid JSON is not turned into a
            // Failed response.
            EntraUser requestingUser = JsonConvert.DeserializeObject<EntraUser>(apicall.Content.ToString());
            
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            // The response defaults to Failed with an empty message, so a non-success ErrorMsg is
            // not passed back to the caller, unlike in Auth.
            string response = ApiResp.Post("", null, ApiResult.Failed);
            try
            {
                // Login with Entra ID
                EpicResponse eresponse = fec.EntraIDLogin(requestingUser);
                if (eresponse.ErrorMsg.ToLower() == "success")
                {
                    // Once success, the user information, including user GUID is available
                    response = ApiResp.Post("", eresponse.RequestUser, ApiResult.Success);
                }
            }
            catch (Exception e)
            {
                response = ApiResp.Post(e.ToString(), null, ApiResult.Failed);
            }

            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        // Function to change deputy of user
        public Stream DeputyChange(Stream post, string deputy)
        {
            ApiCall apicall = ApiCall.Get(post);
            // The response turns to Success only when the change call returns true; the
            // propagation loops below run even when it returns false.
            string respond = ApiResp.Post("", null, ApiResult.Failed);

            // Try to parse as Guid to determine if deputy is single or multiple
            bool isSingleDeputy = Guid.TryParse(deputy, out Guid userGuid);

            // The requester comes from the call's USID and is looked up outside the try block, so
            // a USID that is not a Guid throws out of the method.
            UserSession requestingUser = UserManagement.GetWFUserByGuid(Guid.Parse(apicall.USID));
            UserSession assignedUser;           
            // This counter is used only for the console log at the end.
            int affectedEntries = 0;

            try
            {
                // The deputy path segment is read as a single deputy user's Guid if it parses; any
                // other value is treated as Base64 text, decoded and handed to ChangeDeputyGroup.
                if (!isSingleDeputy) // Authorize for a assigned deputy groups
                {
                    deputy = DataSource.DecodeFrom64(deputy);
                    // Change deputy of requesting user
                    if (fec.ChangeDeputyGroup(Guid.Parse(apicall.USID), deputy))
                    {
                        respond = ApiResp.Post("", null, ApiResult.Success);
                    }
                    // Add which other users have the requesting user set as deputy
                    foreach (string deputyGroup in requestingUser.AssignedDeputyGroups)
                    {
                        // For each of the requester's assigned deputy groups, which are read after
                        // the change call, every known user who is a member gets the requester
                        // added to their deputy-for list and all of their own groups added as
                        // deputy groups. A user in two of these groups is processed and counted
                        // twice.
                        foreach (UserSession user in UserManagement.WFUser)
                        {
                            // If there is no deputy group name that is equal to the user's deputy group, continue
                            int found = user.Groups.FindIndex(element => element.Equals(deputyGroup));
                            if (found == -1)
                            {
                                continue;
                            }
                            affectedEntries++;
                            assignedUser = UserManagement.GetWFUserByGuid(user.userGuid);
                            assignedUser.AddUserToDeputyForUsers(Guid.Parse(apicall.USID));
                            foreach (string userDeputyGroup in user.Groups) 
                            { 
                                assignedUser.AddGroupToDeputyGroups(userDeputyGroup);
                            }
                        }
                    }
                }
                else // Authorize for single deputy user
                {
                    // Change deputy of requesting user
                    if (fec.ChangeDeputy(Guid.Parse(apicall.USID), userGuid))
                    {
                        respond = ApiResp.Post("", null, ApiResult.Success);
                    }
                    // Add which other users have the requesting user set as deputy
                    foreach (UserSession user in UserManagement.WFUser)
                    {
                        // This branch rebuilds the links for every user, not only the requester:
                        // each deputy listed by any user gets that user's Guid and that user's
                        // groups. A stored entry that is not a Guid throws at Guid.Parse and ends
                        // the loop in the catch.
                        foreach (string userGuidDeputy in user.AssignedDeputyUsers) 
                        {
                            affectedEntries++;
                            assignedUser = UserManagement.GetWFUserByGuid(Guid.Parse(userGuidDeputy));
                            assignedUser.AddUserToDeputyForUsers(user.userGuid);
                            foreach (string userDeputyGroup in user.Groups) 
                            {
                                assignedUser.AddGroupToDeputyGroups(userDeputyGroup);
                            }
                        }                
                    }
                }                
            }
            catch (Exception e) 
            {
                // Exceptions are only logged; the response keeps whatever was set before, so it
                // can report Success even when propagation stopped partway.
                Console.WriteLine(e.ToString());
            }

            // Also update UserInfo so that the NewTask call isn't overwriting the change in case something was updated 
            // while the authorization happened at the same time 
            int index = UserInfo.GetAllUserInfo.FindIndex(x => x.ID == requestingUser.userGuid.ToString());
            // The UserInfo entry is found by comparing its ID with the requester's Guid in default
            // string form.
            UserInfo.GetAllUserInfo[index].DeputyUsers = requestingUser.AssignedDeputyUsers;
            UserInfo.GetAllUserInfo[index].DeputyGroups = requestingUser.AssignedDeputyGroups;

            // Log the process for console output
            Console.WriteLine("Updated deputy entrys to: " + affectedEntries.ToString());

            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(respond));
        }

        // Function to handle deputy duration of requesting user
        public Stream HandleDeputyDuration(Stream post, string deputy)
        {
            ApiCall apicall = ApiCall.Get(post);
            // The user to edit comes from the URL segment, while the caller comes from the call's
            // UserInfo; MayEditDeputy is checked before anything changes.
            UserSession requestingUser = UserManagement.GetWFUserByGuid(Guid.Parse(deputy));
            if (!MayEditDeputy(apicall.UserInfo, requestingUser)) return Denied();

            // The body must carry "from" and "to" values; their string forms are stored as given.
            dynamic parts = JsonConvert.DeserializeObject<dynamic>(apicall.Content.ToString());
            string startPeriod = parts.from.ToString();         
            string endPeriod = parts.to.ToString();

            // Both bounds are overwritten together whenever either one differs from the stored
            // value.
            if (requestingUser.DeputyStart != startPeriod || requestingUser.DeputyEnd != endPeriod)
            {
                requestingUser.DeputyEnd = endPeriod;
                requestingUser.DeputyStart = startPeriod;
            }
            if(startPeriod == "" && endPeriod == "")
            {
                requestingUser.DeputyEnd = "";
                requestingUser.DeputyStart = "";
            }

            int index = UserInfo.GetAllUserInfo.FindIndex(x => x.ID == requestingUser.userGuid.ToString());

            // A missing bound is recorded in UserInfo as DateTime.MinValue for both. Otherwise
            // both strings are parsed with DateTime.Parse, and unparsable text throws after the
            // session strings have already been changed.
            if (requestingUser.DeputyEnd == "" || requestingUser.DeputyStart == "")
            {
                UserInfo.GetAllUserInfo[index].DeputyPeriodStart = DateTime.MinValue;
                UserInfo.GetAllUserInfo[index].DeputyPeriodEnd = DateTime.MinValue;
            }
            else
            {
                UserInfo.GetAllUserInfo[index].DeputyPeriodStart = DateTime.Parse(requestingUser.DeputyStart);
                UserInfo.GetAllUserInfo[index].DeputyPeriodEnd = DateTime.Parse(requestingUser.DeputyEnd);
            }

            // Only a start in the future deactivates the deputy. For example, a start tomorrow
            // makes Compare negative and clears the flag. A cleared period (MinValue) or one
            // already begun leaves activation as it was.
            if (DateTime.Compare(DateTime.Now, UserInfo.GetAllUserInfo[index].DeputyPeriodStart) < 0)
            {
                requestingUser.DeputyActivated = false;
                UserInfo.GetAllUserInfo[index].DeputyActive = false;
            }


            Console.WriteLine(UserInfo.GetAllUserInfo[index].DeputyActive);
     
            // Save it
            string xfile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);
            // The whole WFUser list is serialized and handed to FileAction.Add as a new users.usr
            // under the userManagers folder, rather than written directly here.
            FileAction fa = FileAction.CreateNewFile(Path.Combine(Settings.settings.userManagers, "users.usr"), xfile);
            FileAction.Add(fa);   
            
            // Return a answer            
            string respond = ApiResp.Post("", null, ApiResult.Success);
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";            
            return new MemoryStream(Encoding.UTF8.GetBytes(respond));
        }

        public Stream DeputyActivation(Stream post, string deputy)
        {
            ApiCall apicall = ApiCall.Get(post);
            UserSession requestingUser = UserManagement.GetWFUserByGuid(Guid.Parse(deputy));
            if (!MayEditDeputy(apicall.UserInfo, requestingUser)) return Denied();

            dynamic parts = JsonConvert.DeserializeObject<dynamic>(apicall.Content.ToString());
            // The body must be a bare JSON boolean; the dynamic conversion to bool fails at
            // runtime for an object or a string.
            bool setActive = parts;

            requestingUser.DeputyActivated = setActive;

            int index = UserInfo.GetAllUserInfo.FindIndex(x => x.ID == requestingUser.userGuid.ToString());
            // The flag is mirrored into the matching UserInfo entry so both stores agree.
            UserInfo.GetAllUserInfo[index].DeputyActive = requestingUser.DeputyActivated;

            // Save it
            string xfile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);
            // The file is saved the same way as in HandleDeputyDuration, through the FileAction
            // queue.
            FileAction fa = FileAction.CreateNewFile(Path.Combine(Settings.settings.userManagers, "users.usr"), xfile);
            FileAction.Add(fa);

            // Return a answer            
            string respond = ApiResp.Post("", null, ApiResult.Success);
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";            
            return new MemoryStream(Encoding.UTF8.GetBytes(respond));
        }

        /// <summary>
        /// A user changes their own deputy settings; an admin, or a superuser where
        /// SuperUserEditDeputy is set, those of any user.
        /// </summary>
        static bool MayEditDeputy(UserSession caller, UserSession user) =>
            caller != null && user != null && (caller.userGuid == user.userGuid || caller.UserLvl == "admin" || (caller.UserLvl == "superuser" && Settings.settings.superUserEditDeputy));

        /// <summary>
        /// Returns a JSON Denied result with no message and no user data.
        /// </summary>
        static Stream Denied()
        {
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(ApiResp.Post("", null, ApiResult.Denied)));
        }

        // Function to get the deputy Settings for a requesting user
        public Stream GetDeputySettings(string deputy)
        {
            // The complete UserSession is returned as the response data; a segment that is not a
            // Guid throws here.
            UserSession requestingUser = UserManagement.GetWFUserByGuid(Guid.Parse(deputy));
            
            // Return the deputy settings requested
            string respond = ApiResp.Post(requestingUser, null, ApiResult.Success);

            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";            
            return new MemoryStream(Encoding.UTF8.GetBytes(respond));
        }

        // Function to retrieve a list of all available users
        public Stream GetAvailableDeputies()
        {
            // Maps each available user's Guid to a string and returns the dictionary as response
            // data.
            Dictionary<System.Guid, string> users = UserManagement.GetAvailableUsers();

            // Return the available users
            string respond = ApiResp.Post(users, null, ApiResult.Success);

            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";            
            return new MemoryStream(Encoding.UTF8.GetBytes(respond));
        }

        #region Background checkups

        // Helpfunction for automated deputy planning
        public static void CheckDeputyDuration(UserSession user)
        {           
           
            // Only the end date decides expiry; null or empty means no period is set, and the
            // start date is not checked.
            if (user.DeputyEnd != null && user.DeputyEnd != "") 
            {
                string endDate = user.DeputyEnd;
                // Read as HandleDeputyDuration reads the dates it stores.
                if (DateTime.Now >= DateTime.Parse(endDate)) 
                {                   
                    user.DeputyEnd = null;
                    user.DeputyStart = null;
                    user.DeputyActivated = false;
                    // The full WFUser list is serialized, including this user's cleared fields.
                    string xfile = XSerializer.Serialize(typeof(List<UserSession>), UserManagement.WFUser);
                    // The old file is copied aside, over a backup of the same second, so the new one is always written.
                    if (File.Exists(System.IO.Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users.usr")))
                    {
                        // The backup name carries the current time as fourteen digits (year to
                        // second) inside brackets before ".usr".
                        File.Copy(System.IO.Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users.usr"), System.IO.Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users["+ DateTime.Now.ToString("yyyyMMddHHmmss")+ "].usr"), true);
                    }
                    // Unlike the handlers, this writes synchronously and builds the path from
                    // RootFolder plus userManagers.
                    File.WriteAllText(System.IO.Path.Combine(Settings.settings.RootFolder, Settings.settings.userManagers, "users.usr"), xfile);
                }
            } 
        }
        #endregion

        public Stream NewTasks(Stream post)
        {
            ApiCall apicall = ApiCall.Get(post);            
            string response = ApiResp.Post("", null, ApiResult.Failed); //prestump, its not successful at the moment
            // Without a caller session the response stays Failed.
            if(apicall.UserInfo != null)
            {                                
                try
                {
                    // The caller's changes are the response data, and the caller's session is
                    // attached as the user.
                    response = ApiResp.Post(Core.GetChanges(apicall.UserInfo.userGuid), apicall.UserInfo, ApiResult.Success);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    // A failure while collecting changes is logged and reported as InvalidContent
                    // rather than Failed.
                    response = ApiResp.Post("", null,  ApiResult.InvalidContent);
                }                
            }
                                    
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }
    }
}
