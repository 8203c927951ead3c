/*
 * Web endpoints in the partial API class, each following one pattern: read the posted stream into
 * an ApiCall, check the caller's UserInfo, build a JSON reply with ApiResp.Post, and return it as
 * a UTF-8 MemoryStream. Every handler first sets a failure result and overwrites it only when the
 * work succeeds. The work itself covers replacing the item templates and writing them to an XML
 * file, changing a file's document type or name inside an open job from Core.OpenJobs, listing
 * user groups and socket status, and listing data sources with their passwords blanked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using GalveRixLib.API;
using GalveRixLib;
using DataSources = GalveRixLib.DataSources;
using System.ServiceModel.Web;
using Newtonsoft.Json;
namespace ServiceConsole
{
    public partial class API : IAPI
    {
        /// <summary>
        /// Reads obj[param] as an int and falls back to def on any exception, such as a missing key
        /// or a bad format. For example, a value of "12" gives 12, while "abc" gives def.
        /// </summary>
        private static int GetParamInt(dynamic obj, string param, int def)
        {
            int ret = def;
            try
            {
                ret = Convert.ToInt32(obj[param]);
            }
            catch { }
            return ret;
        }
        /// <summary>
        /// Returns def whenever indexing obj or converting the result to string throws; a present
        /// but null value comes back as null, not as def.
        /// </summary>
        private static string GetParamString(dynamic obj, string param, string def)
        {
            string ret = def;
            try
            {
                ret = obj[param];
            }
            catch { }
            return ret;
        }
        /// <summary>
        /// Parses obj[param] with bool.Parse, so only text like "true" or "False" succeeds;
        /// anything else, including a missing key, yields def.
        /// </summary>
        private static bool GetParamBool(dynamic obj, string param, bool def)
        {
            bool ret = def;
            try
            {
                ret = bool.Parse(obj[param]);
            }
            catch { }
            return ret;
        }
        /// <summary>
        /// Replaces the whole template list from a JSON object posted by an admin, then writes the
        /// list to VisiblePositions.xml in the config folder.
        /// </summary>
        public Stream UpdateItemTemplates(Stream post)
        {
            
            GalveRixLib.ApiCall apiCall = GalveRixLib.ApiCall.Get(post);

            // A caller who is not an admin is denied, and a failed parse or save answers the error;
            // in those cases nothing is changed.
            string result = GalveRixLib.ApiResp.Post(
                "", 
                apiCall.UserInfo, 
                ApiResult.Denied);
            // The path is built before the permission check, but the file is only written inside
            // the admin branch.
            string path = Path.Combine(Settings.settings.cfgFolder, @"VisiblePositions.xml");
            if(apiCall.UserInfo != null && apiCall.UserInfo.UserLvl == "admin")
            {
                try
                {
                    List<ItemTemplate> oldTemplates = new List<ItemTemplate>();            
                    // The content must be a JSON object; a top-level array fails the cast and ends
                    // up in the Error reply.
                    Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(apiCall.Content.ToString(), typeof(Newtonsoft.Json.Linq.JObject));

                    // The value of each top-level property becomes one template, taken in document
                    // order; the property names themselves are thrown away.
                    foreach (Newtonsoft.Json.Linq.JProperty p in o.Children())
                    {
                        string json = p.First.ToString();
                        // The text is rewritten before deserializing, so "Type": "Decimal" becomes
                        // "Type": "Double". The match needs that exact spacing, so
                        // "Type":"Decimal" with no space is left unchanged.
                        ItemTemplate it = (ItemTemplate)JsonConvert.DeserializeObject(json.Replace("\"Type\": \"Decimal\"", "\"Type\": \"Double\""), typeof(GalveRixLib.ItemTemplate));
                        oldTemplates.Add(it);
                    }
                    // The same new list is handed to both ItemTemplates.Templates and
                    // Settings.settings.VisiblePositions, and the file is then serialized from
                    // ItemTemplates.Templates.
                    ItemTemplates.Templates = oldTemplates;
                    Settings.settings.VisiblePositions = oldTemplates;
                    string fileString = XSerializer.Serialize(typeof(List<GalveRixLib.ItemTemplate>), ItemTemplates.Templates);
                    File.WriteAllText(path, fileString);
                    result = ApiResp.Post(
                        "",
                        apiCall.UserInfo,
                        ApiResult.Success);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    result = ApiResp.Post(e.Message, apiCall.UserInfo, ApiResult.Error);
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
        /// <summary>
        /// Sets the document type of one file in an open job and replies with the job's virtual
        /// folders as the caller sees them.
        /// </summary>
        public Stream ChangeDocType(Stream post,string id,string fID, string newDt)
        {

            GalveRixLib.ApiCall apiCall = GalveRixLib.ApiCall.Get(post);

            string result = GalveRixLib.ApiResp.Post(
                "",
                null,
                ApiResult.NoLogin);
            if (apiCall.UserInfo != null)
            {
                try
                {
                    
                    
                    // A bad GUID, or a task id that is missing from Core.OpenJobs, throws here and
                    // produces the Error reply.
                    Guid guid = Guid.Parse(id);
                    Guid guidF = Guid.Parse(fID);
                    Job job = Core.OpenJobs[guid];
                    var history = FrontEndWCF.GetHistory(job.WorkFlowID);
                    TaskPermission Permission = job.GetPermission(apiCall.UserInfo, false);
                    // Below permission level 20 nothing changes, but the reply is still Success
                    // with the current folders.
                    if(Permission.PermissionLvl >= 20){
                        foreach (DocumentInfo doc in job.files)
                        {
                            // Only the first file with a matching id is changed, and only when
                            // UserCanChangeType is set on it. newDt arrives Base64-encoded.
                            if (doc.UserCanChangeType && doc.FileID == guidF)
                            {
                                doc.DocumentType = GalveRixLib.Encryption.B64Decode(newDt);
                                break;
                            }
                        }
                    }
                    result = ApiResp.Post(job.GetVFolders(apiCall.UserInfo), apiCall.UserInfo, ApiResult.Success);
                    
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error generating history " + id);
                    Console.WriteLine(ex.ToString());
                    result = ApiResp.Post(
                       "",
                       null,
                       ApiResult.Error);
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
        /// <summary>
        /// Renames one file in an open job, saves the job, and replies with its virtual folders.
        /// </summary>
        public Stream RenameTaskFile(Stream post, string taskID, string fileID, string fileName)
        {

            GalveRixLib.ApiCall apiCall = GalveRixLib.ApiCall.Get(post);

            // The reply stays NoFile if the level is below 20, if the setting forbids renaming, or
            // if no file id matches.
            string result = GalveRixLib.ApiResp.Post(
                "",
                null,
                ApiResult.NoFile);
            if (apiCall.UserInfo != null)
            {
                try
                {
                    // A missing FileNameCanBeChanged key or a value that will not convert throws
                    // here and gives the Error reply, even before any id is parsed.
                    bool allowFileNameChanges = Convert.ToBoolean(Settings.SetDict["FileNameCanBeChanged"]);
                    Guid guid = Guid.Parse(taskID);
                    Guid guidF = Guid.Parse(fileID);
                    Job job = Core.OpenJobs[guid];
                    TaskPermission Permission = job.GetPermission(apiCall.UserInfo, false);
                    if (Permission.PermissionLvl >= 20)
                    {
                        foreach (DocumentInfo doc in job.files)
                        {
                            // The setting is checked on each file, so when it is false the loop
                            // runs through every file without changing any.
                            if (allowFileNameChanges && doc.FileID == guidF)
                            {
                                // fileName arrives Base64-encoded; the job is saved right after
                                // the rename and before the success reply is built.
                                doc.FileName = GalveRixLib.Encryption.B64Decode(fileName);
                                job.Save("",false);
                                result = ApiResp.Post(job.GetVFolders(apiCall.UserInfo), apiCall.UserInfo, ApiResult.Success);
                                break;
                            }
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    result = ApiResp.Post(
                       "",
                       null,
                       ApiResult.Error);
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
        /// <summary>
        /// Returns UserRegistResponse.UserGroups to any logged-in caller; callers without UserInfo
        /// get NoLogin.
        /// </summary>
        public Stream UserGroups(Stream post)
        {
            ApiCall apiCall = ApiCall.Get(post);
            string result = ApiResp.Post(
                    "",
                    null,
                    ApiResult.NoLogin);

            if (apiCall.UserInfo != null)
            {
                try
                {
                    result = ApiResp.Post(
                    UserRegistResponse.UserGroups,
                    apiCall.UserInfo,
                    ApiResult.Success);
                    
                }
                catch (Exception ex)
                {
                    // Errors are sent through logme.SendLogAsync with "UserGroups" as the source
                    // label instead of being written to the console.
                    logme.SendLogAsync(ex.ToString(),"UserGroups");
                    result = ApiResp.Post("",null,ApiResult.Error);
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
        /// <summary>
        /// Takes no posted body and does no user check, so the reply carries null user info
        /// together with the socket status string.
        /// </summary>
        public Stream GetSocketStatus()
        {
            string SocketStatus =  wsCallback.GetSocketStatus();
            string result = ApiResp.Post(
                    SocketStatus,
                    null,
                    ApiResult.Success);
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
        /// <summary>
        /// Lists every configured data source as a copy with PW set to empty; callers without
        /// UserInfo get BadRequest.
        /// </summary>
        public Stream GetDataSources(Stream post)
        {
            GalveRixLib.ApiCall apiCall = GalveRixLib.ApiCall.Get(post);
            string result = ApiResp.Post(
                    null,
                    null,
                    ApiResult.BadRequest);
            if(apiCall.UserInfo != null)
            {
                Dictionary<string, DataSources.DataSource> sources = DataSources.DataSource.Sources;
                // The copies are collected in a separate dictionary keyed by each copy's ID, so
                // DataSource.Sources itself is left as it is.
                Dictionary<string, DataSources.DataSource> tSources = new Dictionary<string, DataSources.DataSource>();
                foreach (KeyValuePair<string, DataSources.DataSource> kP in sources)
                {
                    bool done = false;
                    int p = 0;
                    // Tries the source types in order: SQL, SAW, Oracle, then MySQL. For example,
                    // an Oracle source fails the casts at p=0 and p=1 and is copied at p=2. A
                    // source that matches none of them reaches the default case and is left out of
                    // the reply.
                    while (!done)
                    {
                        try
                        {
                            switch (p)
                            {
                                case 0:
                                    DataSources.DataSourceSQL sSource = (DataSources.DataSourceSQL)kP.Value;
                                    // Only the fields listed here are copied, so any other field
                                    // of the source does not appear in the reply.
                                    DataSources.DataSourceSQL tSource = new DataSources.DataSourceSQL()
                                    {
                                        ID = sSource.ID,
                                        Type = sSource.Type,
                                        DataBaseName = sSource.DataBaseName,
                                        DataBaseServer = sSource.DataBaseServer,
                                        UserName = sSource.UserName,
                                        PW = ""
                                    };
                                    tSources.Add(tSource.ID, tSource);
                                    done = true;
                                    break;
                                case 1:
                                    DataSources.DataSourceSAW sourceSAW = (DataSources.DataSourceSAW)kP.Value;
                                    DataSources.DataSourceSAW tSAW = new DataSources.DataSourceSAW()
                                    {
                                        ID = sourceSAW.ID,
                                        DataBaseName = sourceSAW.DataBaseName,
                                        DataBaseServer = sourceSAW.DataBaseServer,
                                        UserName = sourceSAW.UserName,
                                        Host = sourceSAW.Host,
                                        Type = sourceSAW.Type,
                                        PW = ""
                                    };
                                    tSources.Add(tSAW.ID, tSAW);
                                    done = true;
                                    break;
                                case 2:
                                    DataSources.DataSourceOracle sourceOracle = (DataSources.DataSourceOracle)kP.Value;
                                    DataSources.DataSourceOracle tOracle = new DataSources.DataSourceOracle()
                                    {
                                        ID = sourceOracle.ID,
                                        DataBaseServer = sourceOracle.DataBaseServer,
                                        Type = sourceOracle.Type,
                                        UserName = sourceOracle.UserName,
                                        PW = ""
                                    };
                                    done = true;
                                    if (done)
                                    {
                                        tSources.Add(tOracle.ID, tOracle);
                                    }
                                    break;
                                case 3:
                                    DataSources.DataSourceMySQL sourceMySQL = (DataSources.DataSourceMySQL)kP.Value;
                                    // The MySQL copy takes Port in addition to the server and user
                                    // name.
                                    DataSources.DataSourceMySQL tMySQL = new DataSources.DataSourceMySQL()
                                    {
                                        ID = sourceMySQL.ID,
                                        DataBaseServer = sourceMySQL.DataBaseServer,
                                        Port = sourceMySQL.Port,
                                        UserName = sourceMySQL.UserName,
                                        PW = ""
                                    };
                                    tSources.Add(tMySQL.ID, tMySQL);
                                    done = true;
                                    break;
                                default:
                                    done = true;
                                    break;
                            }
        
                        }
                        catch(Exception)
                        {
                            // Any exception moves on to the next type, including one thrown by
                            // tSources.Add when an ID is a duplicate, not only a failed cast.
                            p++;
                        }
                    }
                }
                // Sources that matched none of the tried types are left out without any sign in
                // the reply, which still reports Success.
                result = ApiResp.Post(
                   tSources,
                    apiCall.UserInfo,
                    ApiResult.Success);
                
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
    }
}
