/*
 * Serves the service's JSON web operations for testing database connections, reading and saving
 * stored query text, computing a session end time, importing and exporting configuration, and
 * listing layouts, stamps and the maintenance message. Most methods parse the posted body with
 * ApiCall.Get, build a JSON string with ApiResp.Post, set the outgoing content type and return the
 * UTF-8 bytes in a MemoryStream. Queries live both in the shared DataSource.querys dictionary,
 * keyed by name plus ".query", and as files under querys/, so SaveQuery changes the two together.
 * Configuration work is handed to ConfigActions, stamp work to DPCWcf, and the maintenance message
 * is kept in Core.maintenanceMessage and in cfg/maintanance.json.
 */
using DBManager;
using GalveRixLib;
using GalveRixLib.API;
using GalveRixLib.DataSources;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;
using System.Text;
using System.ServiceModel.Web;
using System;
using GalveRixAdministration;
using System.Threading;
using System.Collections.ObjectModel;

namespace ServiceConsole
{ 
    public partial class API : IAPI
    {
        FrontEndWCF fec = new FrontEndWCF();
        /// <summary>
        /// Named event created signaled and auto-reset; because it is named, any process that opens
        /// the same name gets the same system-wide event.
        /// </summary>
        EventWaitHandle waitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, "SHARED_BY_ALL_PROCESSES");

        public Stream TestDataSourceConnection(Stream post, string type)
        {
            ApiCall call = ApiCall.Get(post);
            // Default reply is an error with no payload, and it is what a caller without UserInfo
            // receives.
            string Result = ApiResp.Post(null, null, ApiResult.Error);

            if (call.UserInfo != null)
            {
                // Relative path, so the folder is created under the process's current working
                // directory.
                string path = "DataSources";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                ObservableCollection<DataSourceSQL> datasourSQLCollection = new ObservableCollection<DataSourceSQL>();
                ObservableCollection<DataSourceMySQL> datasourMySQLCollection = new ObservableCollection<DataSourceMySQL>();
                ObservableCollection<DataSourceSAW> datasourSQLACollection = new ObservableCollection<DataSourceSAW>();
                ObservableCollection<DataSourceOracle> datasourOracleCollection = new ObservableCollection<DataSourceOracle>();

                // Sorts the registered sources by exact runtime type, so an instance of a subclass
                // of one of these types lands in none of the lists.
                foreach (DataSource ds in DataSource.Sources.Values)
                {
                    if (ds.GetType() == typeof(DataSourceSQL))
                    {
                        datasourSQLCollection.Add((DataSourceSQL)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceSAW))
                    {
                        datasourSQLACollection.Add((DataSourceSAW)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceOracle))
                    {
                        datasourOracleCollection.Add((DataSourceOracle)ds);
                    }
                    if (ds.GetType() == typeof(DataSourceMySQL))
                    {
                        datasourMySQLCollection.Add((DataSourceMySQL)ds);
                    }
                }

                switch (type)
                {
                    case "SQL":
                        // The posted object is only used for its ID; the test runs against the
                        // registered source with that ID, not against the posted settings.
                        DataSourceSQL datasourceSelectedSQL = JsonConvert.DeserializeObject<DataSourceSQL>(call.Content.ToString());
                        // First() throws InvalidOperationException when no registered SQL source
                        // has the posted ID.
                        DataSourceSQL datasourSQL = datasourSQLCollection.Where(x => x.ID == datasourceSelectedSQL.ID).First();
                        var sqlRes = DataSourceSQL.TestSQLCon(datasourSQL);
                        // The test result pairs a success flag (Item1) with a message (Item2) that
                        // is sent back as the error text on failure.
                        if (sqlRes.Item1)
                        {
                            Result = ApiResp.Post("Connection OK", call.UserInfo);
                        }
                        else
                        {
                            Result = ApiResp.Post(sqlRes.Item2, call.UserInfo, ApiResult.Error);
                        }

                        break;
                    case "SQLAnywhere":
                        DataSourceSAW datasourceSelectedSQLAnywhere = JsonConvert.DeserializeObject<DataSourceSAW>(call.Content.ToString());
                        DataSourceSAW datasourSQLAnywhere = datasourSQLACollection.Where(x => x.ID == datasourceSelectedSQLAnywhere.ID).First();
                        var sqlARes = DataSourceSAW.TestSQLAnywhereCon(datasourSQLAnywhere);
                        if (sqlARes.Item1)
                        {
                            Result = ApiResp.Post("Connection OK", call.UserInfo);
                        }
                        else
                        {
                            Result = ApiResp.Post(sqlARes.Item2, call.UserInfo, ApiResult.Error);
                        }
                        break;
                    case "Oracle":
                        DataSourceOracle datasourceSelectedOracle = JsonConvert.DeserializeObject<DataSourceOracle>(call.Content.ToString());
                        DataSourceOracle datasourOracle = datasourOracleCollection.Where(x => x.ID == datasourceSelectedOracle.ID).First();
                        var oracleRes = DataSourceOracle.TestOracleCon(datasourOracle);
                        if (oracleRes.Item1)
                        {
                            Result = ApiResp.Post("Connection OK", call.UserInfo);
                        }
                        else
                        {
                            Result = ApiResp.Post(oracleRes.Item2, call.UserInfo, ApiResult.Error);
                        }

                        break;
                    case "MySQL":
                        DataSourceMySQL datasourceSelectedMySQL = JsonConvert.DeserializeObject<DataSourceMySQL>(call.Content.ToString());
                        DataSourceMySQL datasourMySQL = datasourMySQLCollection.Where(x => x.ID == datasourceSelectedMySQL.ID).First();
                        var mySQLRes = DataSourceMySQL.TestMySQLCon(datasourMySQL);
                        if (mySQLRes.Item1)
                        {
                            Result = ApiResp.Post("Connection OK", call.UserInfo);
                        }
                        else
                        {
                            Result = ApiResp.Post(mySQLRes.Item2, call.UserInfo, ApiResult.Error);
                        }

                        break;
                    default:
                        // For example, a type of "Foo" answers with "Error: Foo not implemented!".
                        Result = ApiResp.Post("Error: " + type + " not implemented!", call.UserInfo, ApiResult.Error);
                        break;
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(Result));
        }

        public Stream GetQuery(Stream post, string name)
        {
            ApiCall call = ApiCall.Get(post);
            string Result = ApiResp.Post(null, null, ApiResult.Error);

            if (call.UserInfo != null)
            {
                // An empty decoded name means the caller wants the list of stored query names
                // rather than one query's text.
                name = DataSource.DecodeFrom64(name);
                if (name != "")
                {
                    name = name + ".query";
                    String query;
                    try
                    {
                        // Keys carry the ".query" suffix, so the decoded name "sales" is looked up
                        // as "sales.query".
                        query = DataSource.querys[name];
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        // A failed lookup is logged and answered with an empty query string inside
                        // a normal response, not with an error result.
                        query = "";
                    }

                    Result = ApiResp.Post(query, call.UserInfo);
                }
                else
                {
                    //Genererate QueryList for response Request return Querys without extenstion!
                    List<String> querylist = DataSource.querys.Keys.Select(x => x.Replace(".query", "")).ToList();
                    Result = ApiResp.Post(querylist, call.UserInfo);
                }
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(Result));
        }
        public Stream SaveQuery(Stream post, String strDelete)
        {
            ApiCall call = ApiCall.Get(post);
            String Result = ApiResp.Post(null, null, ApiResult.Error);
            // Parsed before the login check, so a value other than "true" or "false" throws
            // FormatException even for a caller without UserInfo.
            bool delete = bool.Parse(strDelete);
            String path = "querys/";

            if (call.UserInfo != null)
            {
                // Creating querys/backup also creates querys/, so the later writes and deletes in
                // querys/ have their folder.
                if (!Directory.Exists(path + "backup"))
                {
                    Directory.CreateDirectory(path + "backup");
                }

                GalveRixLib.Models.QueryModel qm = JsonConvert.DeserializeObject<GalveRixLib.Models.QueryModel>(call.Content.ToString());
                // A query name names a file in querys/; one that holds a folder is refused.
                if ((qm.name + qm.oldName).IndexOfAny(new[] { '/', '\\', ':' }) != -1)
                {
                    // A refused name gets the default error reply with no payload.
                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
                    return new MemoryStream(Encoding.UTF8.GetBytes(Result));
                }
                //delete or save (query may not exist)
                if (delete)
                {
                    DataSource.querys.Remove(qm.name + ".query");
                    // Dictionary entry and file are removed together so memory and disk stay in
                    // step.
                    File.Delete("querys/" + qm.name + ".query");
                }
                else
                {
                    //new query
                    if (string.IsNullOrEmpty(qm.oldName))
                    {
                        DataSource.querys.Add(qm.name + ".query", qm.content);
                        File.WriteAllText("querys/" + qm.name + ".query", qm.content);
                    }
                    else
                    {
                        // An existing file is copied to backup before anything is overwritten or
                        // deleted, so the old text survives a rename or an edit.
                        String sourcePath = path + qm.oldName + ".query";
                        bool rename = qm.name != qm.oldName;
                        if (File.Exists(sourcePath))
                        {
                            if (rename)
                            {
                                // For oldName "a" renamed to "b", the copy is named like
                                // "yyyyMMdd_HHmmss (Rename from a) b.query" in querys/backup.
                                File.Copy(sourcePath, path + "backup/" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + " (Rename from " + qm.oldName + ") " + qm.name + ".query");
                            }
                            else
                            {
                                // Without a rename the copy is named like
                                // "yyyyMMdd_HHmmss_a.query".
                                File.Copy(sourcePath, path + "backup/" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + qm.oldName + ".query");
                            }
                        }
                        //rename 
                        if (rename)
                        {
                            // The old key and file go only after the backup copy, so deleting
                            // first would lose the source of the backup.
                            DataSource.querys.Remove(qm.oldName + ".query");
                            File.Delete(sourcePath);
                        }
                        // Indexer assignment adds the key when it is new and replaces the text
                        // when it exists, covering both rename and edit.
                        DataSource.querys[qm.name + ".query"] = qm.content;
                        File.WriteAllText("querys/" + qm.name + ".query", qm.content);
                    }
                }

                // Every successful save or delete answers with the full, suffix-free list of query
                // names.
                List<String> querylist = DataSource.querys.Keys.Select(x => x.Replace(".query", "")).ToList();
                Result = ApiResp.Post(querylist, call.UserInfo);
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(Result));
        }

        public Stream ExtendSession(Stream post)
        {
            ApiCall call = ApiCall.Get(post);
            // No login check here; the body is parsed as a number of minutes using the current
            // culture, and a non-numeric body throws FormatException.
            double minutesFromStart = double.Parse(call.Content.ToString());
            DateTime now = DateTime.Now;
            now = now.AddMinutes(minutesFromStart);
            // For example, a body of "30" at 14:10:00 returns the same date at 14:40:00 in
            // dd.MM.yyyy HH:mm:ss form.
            string result = now.ToString("dd.MM.yyyy HH:mm:ss");
            string response = ApiResp.Post(result, null);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream DecomposeExportConfig(string type)
        {
            string response = ConfigActions.DecomposeExportConfigLogic(type);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream DecomposeImportConfig(Stream post, string type)
        {
            string response = ConfigActions.DecomposeImportConfigLogic(post, type);
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream ExportConfig(Stream post, string type)
        {
            string response = ConfigActions.ExportConfigLogic(post, type);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream ImportConfig(Stream post, string type, string mergeAreas, string replace, string pathKeep, string newWFLKeep)
        {
            // Convert the keep flags into bool, defaulting to false if the string is empty
            bool newWFLKeepBool = !string.IsNullOrEmpty(newWFLKeep) && Convert.ToBoolean(newWFLKeep);
            bool pathKeepBool = !string.IsNullOrEmpty(pathKeep) && Convert.ToBoolean(pathKeep);

            // mergeAreas and replace go straight to Convert.ToBoolean, so null gives false but an
            // empty string throws FormatException; note that newWFLKeep is passed before pathKeep,
            // the reverse of this method's parameter order.
            string response = ConfigActions.ImportConfigLogic(post, type, Convert.ToBoolean(mergeAreas), Convert.ToBoolean(replace), newWFLKeepBool, pathKeepBool);
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }

        public Stream GetLayouts(Stream post)
        {
            // Layouts are read before the body is parsed and are returned whether or not the call
            // carries UserInfo.
            List<Layout> list = Layout.GetLayouts();
            ApiCall call = ApiCall.Get(post);
            string response = ApiResp.Post(list, call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream GetStamps(Stream post)
        {
            ApiCall call = ApiCall.Get(post);
            // UserInfo is passed on as it is, including when it is null.
            StampAsFile stampList = DPCWcf.GetStampFiles(call.UserInfo);

            string response = ApiResp.Post(stampList, call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream AddStamp(Stream post)
        {
            ApiCall call = ApiCall.Get(post);
            // The body is deserialized before the login check, so malformed JSON throws even for a
            // caller without UserInfo.
            GalveRixLib.Models.StampFileModel stampInfo = JsonConvert.DeserializeObject<GalveRixLib.Models.StampFileModel>(call.Content.ToString());
            // Stamps are changed by a logged-on user only.
            string response = ApiResp.Post("", null, ApiResult.NoLogin);
            if (call.UserInfo != null)
                response = ApiResp.Post(DPCWcf.AddNewStamp(stampInfo), call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream UpdateStamp(Stream post)
        {
            ApiCall call = ApiCall.Get(post);
            GalveRixLib.Models.StampFileModel stampInfo = JsonConvert.DeserializeObject<GalveRixLib.Models.StampFileModel>(call.Content.ToString());


            // Same pattern as AddStamp: a NoLogin reply unless the call carries UserInfo.
            string response = ApiResp.Post("", null, ApiResult.NoLogin);
            if (call.UserInfo != null)
                response = ApiResp.Post(DPCWcf.UpdateStamp(stampInfo), call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream DeleteStamp(Stream post, String stampID)
        {
            ApiCall call = ApiCall.Get(post);
            string response = ApiResp.Post("", null, ApiResult.NoLogin);
            // stampID comes from the request URI, not from the posted body.
            if (call.UserInfo != null)
                response = ApiResp.Post(DPCWcf.DeleteStampFile(stampID), call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream GetMaintenance(Stream post)
        {
            ApiCall call = ApiCall.Get(post);
            // With no active message the reply is this plain sentence, not an ApiResp envelope,
            // although the content type still says JSON.
            string response = "No current maintanance message active.";
            GalveRixLib.Models.Maintenance maintenanceMessage = Core.maintenanceMessage;
            if (maintenanceMessage != null)
                response = ApiResp.Post(maintenanceMessage, call.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response));

            return s;
        }

        public Stream SetMaintenance(Stream post)
        {
            ApiCall call = ApiCall.Get(post);

            // Set before the admin check so that the denial reply also goes out with the JSON
            // content type.
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            // The maintenance message is set by an admin only.
            if (call.UserInfo == null || call.UserInfo.UserLvl != "admin")
                return Denied();

            String maintenanceFile = "cfg/maintanance.json";
            GalveRixLib.Models.Maintenance maintenanceMessage = JsonConvert.DeserializeObject<GalveRixLib.Models.Maintenance>(call.Content.ToString());
            // A fresh ID on every save means each stored message counts as new, whatever ID the
            // client sent.
            maintenanceMessage.Id = Guid.NewGuid().ToString(); //Makes sure first message replaces everything else.
            // The reply is built before the file work, so on success it echoes the message with
            // its new ID.
            string response = ApiResp.Post(maintenanceMessage, call.UserInfo);
            if (!File.Exists(maintenanceFile))
            {
                try
                {
                    // Dispose releases the handle from File.Create at once, so the later
                    // WriteAllText is not blocked by an open stream.
                    File.Create(maintenanceFile).Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    response = e.ToString();
                    // If the file cannot be created, the exception text is returned as the reply
                    // and the in-memory message stays unchanged.
                    return new MemoryStream(Encoding.UTF8.GetBytes(response));
                }
            }

            try
            {
                String mm = "";
                mm = JsonConvert.SerializeObject(maintenanceMessage, Formatting.Indented);
                File.WriteAllText(maintenanceFile, mm);
                // Updated only after the write succeeds, so the in-memory message and the file
                // agree; a write failure leaves the old message active and returns the exception
                // text.
                Core.maintenanceMessage = maintenanceMessage;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response = e.ToString();
            }

            return new MemoryStream(Encoding.UTF8.GetBytes(response));
        }
    }
}
