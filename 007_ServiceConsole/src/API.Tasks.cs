/*
 * Serves task-related web API calls. Each one reads the posted request through ApiCall.Get and
 * answers with a UTF-8 JSON stream built by ApiResp.Post. Each method starts from an Init response
 * body and replaces it only when the caller resolves to a user, so calls without UserInfo get that
 * Init body back. Tasks lists jobs filtered for the user, TasksMetaData gathers lookup data for a
 * task list, StartNewWorkFlow creates a job, and Task forwards to FinishTask. FinishTask works on
 * a job in Core.OpenJobs: it locks it for the user, may save attributes or apply an action, then
 * replies according to the user's permission.
 */
using GalveRixLib;
using GalveRixLib.API;
using GalveRixLib.DataSources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.ServiceModel.Web;
using System.Web;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Text;

namespace ServiceConsole
{
    public partial class API : IAPI
    {
        #region Tasks

        public Stream Tasks(Stream post)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            ApiCall api = ApiCall.Get(post);
            string body = ApiResp.Post("", null, ApiResult.Init);

            dynamic content = JsonConvert.DeserializeObject(api.Content.ToString());
            // The types string is lowercased and later split on commas, so "Open,Done" becomes the
            // filter list ["open", "done"]; an empty value splits into one empty entry.
            string types = GetParamString(content, "types", "").ToLower();
            int level = GetParamInt(content, "updatelvl", 0);

            if (api.UserInfo != null)
            {
                // The requested update level is clamped by user level: 2 is kept only for admins
                // and otherwise drops to 1. Level 1 is kept only for superusers and admins and
                // otherwise becomes 100. A plain user asking for 2 therefore ends at 100.
                if (level == 2 && api.UserInfo.UserLvl != "admin")
                    level = 1;
                if (level == 1 && (api.UserInfo.UserLvl != "superuser" && api.UserInfo.UserLvl != "admin"))
                    level = 100;

                // An empty dictionary is passed as the first argument on every call.
                List<FJob> Tasks = Core.FilterJobsForUser(new Dictionary<string, int>(), api.UserInfo, types.Split(','), level);
                body = ApiResp.Post(new { d = Tasks }, api.UserInfo, ApiResult.OK);
            }
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));
        }

        public Stream TasksMetaData(Stream post)
        {
            ApiCall api = ApiCall.Get(post);
            string body = ApiResp.Post("", null, ApiResult.Init);

            if (api.UserInfo != null)
            {
                TaskListData data = new TaskListData();
                data.ActiveModuls = Settings.settings.Moduls;
                data.sets = Settings.SetDict;
                data.Groups = UserManagement.GetUserGroups();
                data.Groups.Sort();
                data.JobPermissions = NewJobPermissions.Permissions;
                data.AdminModes = AdminModeOptions.GetModes(api.UserInfo);
                data.VisiblePositions = Settings.settings.VisiblePositions;
                data.baseURL = Settings.settings.publicUrl + ":" + Settings.settings.FrontEndListenPort.ToString();
                data.VisibleAttributes = new List<AttributesTemplate>();

                // Maps each user's Guid to a display name; Dictionary.Add throws if two users
                // share a Guid.
                Dictionary<Guid, string> sUsers = new Dictionary<Guid, string>();
                foreach (var boo in UserManagement.WFUser)
                {
                    if (boo.UserLvl == "disabled")
                    {
                        // Disabled users keep their entry, but the name is prefixed with a marker
                        // string.
                        sUsers.Add(boo.userGuid, "[__USR__DSBL__]" + boo.UserFullName);
                    }
                    else
                    {
                        sUsers.Add(boo.userGuid, boo.UserFullName);
                    }
                }
                // Guid.Empty gets the "__SYSTEM__" name unless a user already holds that Guid.
                if (!sUsers.ContainsKey(Guid.Empty))
                    sUsers.Add(Guid.Empty, "__SYSTEM__");
                // Only attributes whose VisibleForUser check passes for the caller are sent.
                foreach (var attrib in Settings.settings.VisibleAttributes)
                {
                    if (attrib.VisibleForUser(api.UserInfo))
                        data.VisibleAttributes.Add(attrib);
                }

                data.SystemUsers = sUsers;
                body = ApiResp.Post(data, api.UserInfo, ApiResult.OK);
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));

        }

        public Stream Task(Stream post, string id)
        {
            // Passes no action and no param, so FinishTask takes its attributes-only path.
            return FinishTask(post, id);
        }

        #endregion

        #region New
        /// <summary>
        /// Creates a new Job.
        /// </summary>
        public Stream StartNewWorkFlow(Stream post, string wftype, string wfid)
        {
            ApiCall api = ApiCall.Get(post);
            string body = ApiResp.Post("", null, ApiResult.Init);
            try
            {
                // The workflow type arrives base64-encoded and wfid must parse as a Guid. Any
                // exception from decoding, parsing or CreateJob is discarded, so the response is
                // the Init body whether or not a job was created.
                fec.CreateJob(Encryption.B64Decode(wftype), api.UserInfo, Guid.Parse(wfid));
            }
            catch { };
            
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));
        }
        #endregion

        #region Update

        public Stream FinishTask(Stream post, string id, string action = "", string param = "")
        {
            ApiCall api = ApiCall.Get(post);
            // Holds the raw request content as a string. It is later compared to sentinel values
            // and handed to SaveAttributes.
            dynamic content = api.Content.ToString();
            string body = ApiResp.Post("", null, ApiResult.Init);
            // Stays true unless a save below reports failure. Each later save step checks it, so
            // one failure skips the steps after it.
            bool saved = true;

            // Guid.Parse throws on a malformed id here, before the try block, so that exception is
            // not turned into a Failed response.
            Guid Task = Guid.Parse(id);

            if (api.UserInfo != null)
            {
                try
                {
                    if (Core.OpenJobs.ContainsKey(Task))
                    {
                        Job buffer = Core.OpenJobs[Task];
                            TaskPermission permission = buffer.GetPermission(api.UserInfo, false);
                        // A permission level of at least 10 is needed to lock, change or read the
                        // job; lower levels only get the short status reply further down.
                        if (permission.PermissionLvl >= 10)
                        {


                            // Starts true when no action was sent. By the action-apply step it
                            // means the decoded action is applied as the job's selected action,
                            // which needs a non-empty action.
                            bool attributesonly = action == "" || action == null;
                            string DecodedAction = DataSource.DecodeFrom64(action);
                            // Each permitted request takes the object lock for this user. A close
                            // request frees it again straight away.
                            LockService.SetObjectLock(api.UserInfo.userGuid, Task);
                            if (DecodedAction == "__CLOSE_TASK__")
                            {
                                Console.WriteLine("Unlock " + Task.ToString());
                                LockService.FreeLock(api.UserInfo.userGuid, Task);
                            }

                            // The prefix is 17 characters long, so "__GLOBAL_ACTION__Approve"
                            // becomes "Approve". It is then applied as the selected action without
                            // matching the job's action list.
                            if (DecodedAction.StartsWith("__GLOBAL_ACTION__"))
                            {
                                attributesonly = true;
                                DecodedAction = DecodedAction.Substring(17); //extract the actual action name and update the varialbe, so the App can continue.
                            }

                            // Changes are allowed only with level 20 or more, or when the
                            // permission grants additional actions. Otherwise the request goes
                            // straight to the response.
                            if (permission.PermissionLvl >= 20 || buffer.AdditionalActions(permission).Count > 0)
                            {
                                if (!attributesonly)
                                {
                                    // A decoded action matching one of the job's regular action
                                    // captions is marked for the action-apply step.
                                    foreach (ActionDef action1 in buffer.Actions)
                                    {
                                        if (action1.Caption == DecodedAction)
                                        {
                                            attributesonly = true;
                                            break;
                                        }

                                    }
                                }


                                // Actions that matched no regular caption are looked up among the
                                // additional actions. Only the three special captions in the
                                // switch have an effect; any other match does nothing.
                                if (!attributesonly && buffer.AdditionalActions(permission).Count > 0)
                                {
                                    foreach (ActionDef action1 in buffer.AdditionalActions(permission))
                                    {
                                        if (action1.Caption == DecodedAction)
                                        {
                                            switch (DecodedAction)
                                            {
                                                case "__FREE_TASK__":
                                                    Console.WriteLine("Free Task ID " + Task.ToString());
                                                    buffer.SelectedAction = DecodedAction;
                                                    // Clearing DecodedAction and content means the
                                                    // attribute save below is skipped after a task is
                                                    // freed. The job is saved unfinished.
                                                    DecodedAction = "";
                                                    saved = buffer.Save(api.UserInfo.sAMAccountName, false);
                                                    buffer.IsFinished = false;
                                                    content = "";
                                                    break;
                                                case "__DELETE_TASK__":
                                                    Console.WriteLine("Delete Task ID " + Task.ToString());
                                                    buffer.SelectedAction = DecodedAction;
                                                    // The job is saved with the delete action recorded
                                                    // before Core removes it. Content is not cleared, so
                                                    // attribute saving can still run on the buffer.
                                                    saved = buffer.Save(api.UserInfo.sAMAccountName, false);
                                                    Core.DeleteJob(buffer.ID);
                                                    break;
                                                case "__DELETE_WORKFLOW__":
                                                    Console.WriteLine("Delete Workflow ID " + Task.ToString());
                                                    buffer.SelectedAction = DecodedAction;
                                                    saved = buffer.Save(api.UserInfo.sAMAccountName, false);
                                                    Core.DeleteWorkFlow(buffer.WorkFlowID);
                                                    break; ;
                                            }
                                        }

                                    }
                                }

                                // Attributes are saved only when content is not the literal
                                // "e30=", empty or null, and no earlier save failed.
                                if (content != "e30=" && content != "" && content != null && saved)
                                {
                                    buffer.LastUserEdit = api.UserInfo.sAMAccountName;
                                    // Snapshots every attribute value so a failed SaveAttributes
                                    // can be rolled back.
                                    List<object> oldvals = new List<object>();

                                    foreach (WFAttribute a in  buffer.Attributes)
                                    {
                                        oldvals.Add(a.Value);
                                    }
 

                                    saved = buffer.SaveAttributes(content);

                                    if (!saved)
                                    {
                                        // The rollback restores by index and rebuilds valString
                                        // from the old value, null staying null. It relies on
                                        // SaveAttributes leaving the attribute list's count and
                                        // order unchanged.
                                        for (int i = 0; i < oldvals.Count; i++)
                                        {
                                            buffer.Attributes[i].Value = oldvals[i];
                                            if (oldvals[i] == null)
                                            {
                                                buffer.Attributes[i].valString = null;
                                            }
                                            else
                                            {
                                                buffer.Attributes[i].valString = oldvals[i].ToString();
                                            }
                                        }
                                    }
                                }

                                if (attributesonly && action != "" && action != null && saved)
                                {
                                    buffer.SelectedAction = DecodedAction;

                                    // A decoded param is appended after a pipe, so action
                                    // "Approve" with param "note" gives "Approve|note".
                                    if (param != "" && param != null)
                                        buffer.SelectedAction += "|" + DataSource.DecodeFrom64(param);

                                    buffer.LastUserEdit = api.UserInfo.sAMAccountName;
                                        saved = buffer.Save(api.UserInfo.sAMAccountName, false);
                                    buffer.IsFinished = true;
                                    // Permission is read again because finishing the job can
                                    // change what the user may do. This is the only place it can
                                    // fall below the level of 10 checked above.
                                    permission = buffer.GetPermission(api.UserInfo, false);
                                }
                            }

                            // This branch is reached only after an action was applied and the
                            // user's new permission dropped below 1. The reply then carries no job
                            // data.
                            if (permission.PermissionLvl < 1)
                            {
                                //User has further the last actions, so only save the current attributes and send updated stuff
                                if (attributesonly)
                                {
                                    buffer.UpdateToSocket(false, api.UserInfo.UserLvl == "admin");
                                }
                                body = ApiResp.Post(new { SelectedAction = "", SelectedAction_Target = "", permission = permission.ToString(), saved }, api.UserInfo, ApiResult.OK);
                            }
                            else
                            {
                                Console.WriteLine(api.UserInfo.UserFullName + " is requesting Task: " + Task.ToString());
                                buffer.UpdateToSocket(false, api.UserInfo.UserLvl == "admin");
                                // History is fetched for the whole workflow and sorted by creation
                                // date before being sent with the job.
                                var jobs = FrontEndWCF.GetHistory(buffer.WorkFlowID);
                                jobs = SortHistoryByCreationDate(jobs);

                                body = ApiResp.Post(new { Jobdata = buffer, history = jobs, permission = permission, addactions = buffer.AdditionalActions(permission), vFolders = buffer.GetVFolders(api.UserInfo), saved = saved }, api.UserInfo, ApiResult.OK);
                            }
                        }
                        else //NO USER Permission, but update Infos!
                        {
                            // Users without permission get no job data. AccessDenied is added only
                            // when the job already has a selected action. Saved is always true
                            // here, since nothing on this path changes it.
                            string DecodedAction = buffer.SelectedAction;
                            if (DecodedAction != "")
                            {
                                body = ApiResp.Post(new { SelectedAction = "", SelectedAction_Target = "", permission = permission.ToString(), AccessDenied = true, saved }, api.UserInfo, ApiResult.OK);
                            }
                            else
                            {
                                body = ApiResp.Post(new { SelectedAction = "", SelectedAction_Target = "", permission = permission.ToString(), saved }, api.UserInfo, ApiResult.OK);
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Cannot find Task ID " + Task.ToString());
                        // An id not in Core.OpenJobs still returns an OK result, with
                        // "UNKOWN_TASK" as the payload.
                        body = ApiResp.Post("UNKOWN_TASK", api.UserInfo, ApiResult.OK);
                    }
                }
                catch (Exception ex)
                {     
                    Console.WriteLine("Error find Task ID " + id);
                    Console.WriteLine(ex.ToString());
                    // Any exception while handling the job is logged and answered with a Failed
                    // result that has no user info.
                    body = ApiResp.Post("", null, ApiResult.Failed);
                }
            }




            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));
        }
        #endregion

    }
}
