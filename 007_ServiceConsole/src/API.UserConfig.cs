using Newtonsoft.Json;
using GalveRixLib;
using GalveRixLib.API;
using GalveRixLib.Models;
using System.Collections.Generic;
using System.IO;
using System;
using System.ServiceModel.Web;
using System.Text;

namespace ServiceConsole
{
    public partial class API : IAPI
    {
        /// <summary>
        /// Applies one setting from the posted body to the per-user JSON config and returns the
        /// whole updated model. The body's type picks the setting and its value carries the new
        /// value. The stored file is loaded, or defaults are used, then one field is changed, and
        /// the model is written back to the same file.
        /// </summary>
        public Stream SetUserConfig(Stream post, string UserID)
        {
            ApiCall api = ApiCall.Get(post);
            dynamic data = JsonConvert.DeserializeObject(api.Content.ToString());
            // Guid.Parse throws for a UserID that is not a GUID, and this happens before the try,
            // so that case does not become an InvalidContent reply; user is only used to build the
            // responses.
            UserSession user = UserManagement.GetWFUserByGuid(Guid.Parse(UserID));
            string cfg = Settings.settings.cfgFolder;
            // Each user has one file named after the raw UserID string under the configured
            // folder's UserConfig subfolder.
            string file = cfg + "/UserConfig/" + UserID + ".json";
            // Defaults apply only when no file exists yet; properties not set here keep their type
            // defaults.
            UserConfigModel UCM = new UserConfigModel
            {
                AutoOpenNextTask = true,
                includeDeputy = true,
                includeOwn = true,
                showEmptyTabs = true,
                showHintContainer = false,
                latestRestriction = 0
            };
            // A stored file replaces the defaults entirely, so nothing is merged from the
            // initializer above.
            if(System.IO.File.Exists(file)) {
                // The class's shared waitHandle is taken around every read and write of the file,
                // and Set in finally releases it even when the read or parse throws.
                waitHandle.WaitOne();
                try { UCM = JsonConvert.DeserializeObject<UserConfigModel>(System.IO.File.ReadAllText(file)); } finally { waitHandle.Set(); }
            }
            // Created here so the write near the end cannot fail for a missing folder.
            if (!Directory.Exists(cfg + "/UserConfig"))
            {
                Directory.CreateDirectory(cfg + "/UserConfig");
            }

            try
            {
                // Table settings use the form "table#<setting>#<TableName>", for example
                // "table#columnSorting#Orders" splits into ["table", "columnSorting", "Orders"];
                // fewer than three parts throws inside the try and yields InvalidContent.
                if (data.type.Value.ToLower().Contains("table#"))
                {
                    string[] content = data.type.Value.Split('#');
                    string setting = content[1];
                    string TableName = content[2];
                    // Stays -1 both when no list exists yet and when no entry matches the table
                    // name exactly.
                    int IndexOldSetting = -1;
                    if(UCM.tableSettings != null)
                    {
                        IndexOldSetting = UCM.tableSettings.FindIndex(entry => entry.TableName == TableName);
                    }
                    // A new entry is added even when the setting name matches no case, so it then
                    // carries only TableName.
                    if(IndexOldSetting == -1)
                    {
                        TableSettings set = new TableSettings
                        {
                            TableName = TableName
                        };
                        
                        // Setting names are compared lowercased, and the value is itself a JSON
                        // string that is deserialized into the field's type.
                        switch (setting.ToLower())
                        {
                            case "columnsorting":
                                set.columnSorting = JsonConvert.DeserializeObject<columnSorting>(data.value.Value);
                                break;
                            case "manualcolumnwidths":
                                set.manualColumnWidths = JsonConvert.DeserializeObject<object[]>(data.value.Value);
                                break;
                            case "persistentstatekeys":
                                set.persistentStateKeys = JsonConvert.DeserializeObject<string[]>(data.value.Value);
                                break;
                            case "manualcolumnmove":
                                set.manualColumnMove = JsonConvert.DeserializeObject<int[]>(data.value.Value);
                                break;
                        }
                        if(UCM.tableSettings == null)
                        {
                            UCM.tableSettings = new List<TableSettings>();
                        }
                        UCM.tableSettings.Add(set);
                    }
                    else
                    {
                        // The existing entry is changed in place; an unknown setting name leaves
                        // it as it was, yet the file is still rewritten and Success returned.
                        switch (setting.ToLower())
                        {
                            case "columnsorting":
                                UCM.tableSettings[IndexOldSetting].columnSorting = JsonConvert.DeserializeObject<columnSorting>(data.value.Value);
                                break;
                            case "manualcolumnwidths":
                                UCM.tableSettings[IndexOldSetting].manualColumnWidths = JsonConvert.DeserializeObject<object[]>(data.value.Value);
                                break;
                            case "persistentstatekeys":
                                UCM.tableSettings[IndexOldSetting].persistentStateKeys = JsonConvert.DeserializeObject<string[]>(data.value.Value);
                                break;
                            case "manualcolumnmove":
                                UCM.tableSettings[IndexOldSetting].manualColumnMove = JsonConvert.DeserializeObject<int[]>(data.value.Value);
                                break;
                        }
                    }
                }
                else
                {
                    // Any type without a matching case leaves the model unchanged, but it is still
                    // saved and reported as Success.
                    string type = data.type.Value;
                    switch (type.ToLower())
                    {
                        case "autoopennexttask":
                            // bool.Parse accepts "true" or "False" in any case and throws on
                            // anything else, which the catch turns into InvalidContent.
                            UCM.AutoOpenNextTask = bool.Parse(data.value.Value);
                            break;
                        case "showemptytabs":
                            UCM.showEmptyTabs = bool.Parse(data.value.Value);
                            break;
                        case "includedeputy":
                            UCM.includeDeputy =  bool.Parse(data.value.Value);
                            break;
                        case "includeown":
                            UCM.includeOwn = bool.Parse(data.value.Value);
                            break;
                        case "showhintcontainer":
                            UCM.showHintContainer =  bool.Parse(data.value.Value);
                            break;
                        case "userconfig":
                            // Lists and nested models replace the stored value wholesale rather
                            // than being merged with it.
                            List<UserConfig> config = JsonConvert.DeserializeObject<List<UserConfig>>(data.value.Value);
                            UCM.userConfig = config;
                            break;
                        case "tasksettings":
                            TaskSettingsModel settings = JsonConvert.DeserializeObject<TaskSettingsModel>(data.value.Value);
                            UCM.taskSettings = settings;
                            break;
                        case "areavisibility":
                            List<AreaVisibility> AV = JsonConvert.DeserializeObject<List<AreaVisibility>>(data.value.Value);
                            UCM.areaVisibility = AV;
                            break;
                        case "favoritetab":
                            // Text settings take the posted string as it is, without parsing.
                            UCM.favoriteTab = data.value.Value;
                            break;
                        case "viewofhistory":
                            UCM.viewOfHistory = data.value.Value;
                            break;
                        case "fileview":
                            UCM.fileView = data.value.Value;
                            break;
                        case "zoomlevel":
                            UCM.ZoomLevel = data.value.Value;
                            break;
                        case "latesttab":
                            UCM.latestTab = data.value.Value;
                            break;
                        case "maintanance":
                            UCM.maintanance = data.value.Value;
                            break;
                        case "latestrestriction":
                            // The value must be an integer string, for example "3" gives 3;
                            // anything else throws into the catch.
                            UCM.latestRestriction = int.Parse(data.value.Value);
                            break;
                        case "settingsorder":
                            UCM.settingsOrder = JsonConvert.DeserializeObject<string[]>(data.value.Value);
                            break;
                        case "actionsettingsorder":
                            UCM.actionSettingsOrder = JsonConvert.DeserializeObject<string[]>(data.value.Value);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure goes both to the console and to the Windows event log under the
                // given source with event id 1000.
                Console.WriteLine(e.ToString());
                System.Diagnostics.EventLog.WriteEntry("WorkFlowPortal", e.ToString(), System.Diagnostics.EventLogEntryType.Error, 1000);
                // The saved config stays as it is, and the caller learns that the value was not taken.
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
                // Returning here skips the write, so a bad value never reaches the file; only the
                // exception message is sent back.
                return new MemoryStream(Encoding.UTF8.GetBytes(ApiResp.Post(e.Message, user, ApiResult.InvalidContent)));
            }
            // Serialized before the handle is taken, so only the write itself is held under it.
            string json = JsonConvert.SerializeObject(UCM);
            waitHandle.WaitOne();
            // Overwrites the whole file with the full model, so concurrent updates for the same
            // user each write their own in-memory copy.
            try { System.IO.File.WriteAllText(file, json); } finally { waitHandle.Set(); }
            // The reply carries the complete updated model, not just the changed setting.
            string res = ApiResp.Post(UCM, user, ApiResult.Success);
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(res));
        }
    }
}
