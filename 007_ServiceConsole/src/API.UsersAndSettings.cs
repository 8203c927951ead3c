/*
 * Handles web API calls for per-user settings, manually maintained user accounts, core
 * configuration and LDAP import. Each public method reads the request with ApiCall.Get and builds
 * a JSON string with ApiResp.Post. On its normal path it then sets the UTF-8 JSON content type and
 * returns the bytes as a MemoryStream. Per-user JSON files live under Settings.settings.cfgFolder.
 * Writes to those files, and the user config read, sit between WaitOne and Set on the shared
 * waitHandle, which WriteUserConfigFile also uses. Account changes go through
 * UserManagement.WFUser and are stored with fec.Inject, and the LDAP calls draw on Core.LDAPPaths,
 * loading it with Core.ReadLDAPPaths when the list is empty.
 */
using DBManager;
using GalveRixLib;
using GalveRixLib.API;
using GalveRixLib.Models;
using LDAP;
using UserLevel = GalveRixLib.UserLevel;
using UserSession = GalveRixLib.UserSession;
using LDAP.Models;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.Text;

namespace ServiceConsole {
    public partial class API : GalveRixLib.API.IAPI {

        /// <summary>
        /// Returns the stored settings of the user whose GUID is in UserID, creating the file with
        /// defaults when it is missing. Guid.Parse throws on a malformed UserID before any folder
        /// or file is touched. For UserID "abc" and cfgFolder "C:/cfg", the file is
        /// C:/cfg/UserConfig/abc.json.
        /// </summary>
        public Stream GetUserConfig(Stream post, string UserID) {
            ApiCall co = ApiCall.Get(post);
            string result;

            UserSession session = UserManagement.GetWFUserByGuid(Guid.Parse(UserID));

            string cfgFolder = Settings.settings.cfgFolder;
            string UserCFGPath = cfgFolder + "/UserConfig/" + UserID + ".json";

            // if cfg folder not exist yet, create it
            if ( !Directory.Exists( cfgFolder + "/UserConfig" ) ) { Directory.CreateDirectory( cfgFolder + "/UserConfig" ); }

            UserConfigModel userConfig;

            // Only the read and parse sit between WaitOne and Set. Set is called first in both
            // branches, because WriteUserConfigFile waits on the same handle again.
            if ( File.Exists( UserCFGPath ) ) {
                waitHandle.WaitOne();
                try {
                    userConfig = JsonConvert.DeserializeObject<UserConfigModel>( File.ReadAllText( UserCFGPath ) );
                    waitHandle.Set();
                } catch ( Exception ex ) {
                    waitHandle.Set();
                    Console.WriteLine( ex.Message );
                    // A file that fails to parse is kept as the UserID plus _CORRUPTED_ and the
                    // yyyy-MM-dd date. The overwrite flag is true, so a second failure on the same
                    // day replaces that copy. The file itself is then rewritten with defaults.
                    File.Copy( UserCFGPath, cfgFolder + "/UserConfig/" + UserID + "_CORRUPTED_" + DateTime.Now.ToString( "yyyy-MM-dd" ) + ".json", true );

                    // This default also sets showHintContainer to false; the default for a missing
                    // file leaves it at the model's own default.
                    userConfig = new UserConfigModel() {
                        showEmptyTabs = true,
                        includeOwn = true,
                        includeDeputy = true,
                        showHintContainer = false
                    };

                    WriteUserConfigFile( userConfig, UserCFGPath );
                }
            } else {
                userConfig = new UserConfigModel() {
                    showEmptyTabs = true,
                    includeOwn = true,
                    includeDeputy = true
                };

                WriteUserConfigFile( userConfig, UserCFGPath );
            }

            // The response carries the session looked up from UserID, not the caller's session
            // from the request.
            result = ApiResp.Post( userConfig, session );

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Lists the user level names: the four fixed names first, then each name from
        /// UserLevel.levels in order. Duplicates are not removed, so a custom level named "admin"
        /// would appear twice.
        /// </summary>
        public Stream GetUserLevel(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result;

            List<string> userLevels = new List<string>() { "disabled", "admin", "user", "superuser" };

            userLevels.AddRange( UserLevel.levels.Select( x => x.name ) );

            result = ApiResp.Post( userLevels );

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Creates or updates a manually maintained user from a ManualUserModel. An existing user
        /// gets a new password only when updatePW is true, while a new user always gets one.
        /// </summary>
        public Stream SaveManualUser(Stream post, bool updatePW) {
            ApiCall co = ApiCall.Get(post);
            ManualUserModel data = JsonConvert.DeserializeObject<ManualUserModel>(co.Content.ToString());
            string result = ApiResp.Post();
            UserSession user;

            // Only an admin creates users or sets their passwords here.
            if (co.UserInfo == null || co.UserInfo.UserLvl != "admin") {
                return Denied();
            }

            try {
                string Login = data.Login.ToLower();
                // The match ignores case, because the lowered login is compared with each lowered
                // sAMAccountName; the first match wins.
                user = UserManagement.WFUser.FirstOrDefault( x => x.sAMAccountName.ToLower() == Login );



                if (user != null) {
                    if (updatePW) {
                        // The hash is built from the lowered login and the Base64-decoded
                        // password. ChangeUserPassword uses the same recipe to check and set
                        // passwords, so the two must stay in step or stored hashes stop matching.
                        user.PasswordHash = Encryption.CreateSHAHash(Encryption.Create_SHA1_String(Login, Encryption.B64Decode(data.Password)));
                    }
                } else {
                    // Groups defaults to an empty list for a new user, who also always gets a
                    // fresh GUID and a hash of the given password.
                    data.Groups = data.Groups ?? new List<string>();
                    user = new UserSession() {
                        PasswordHash = Encryption.CreateSHAHash(Encryption.Create_SHA1_String(Login, Encryption.B64Decode(data.Password))),
                        userGuid = Guid.NewGuid()
                    };
                }


                // Profile fields are copied for new and existing users alike, and the login is
                // stored in lower case.
                user.Groups = data.Groups;
                user.UserLvl = data.UserLvl;
                user.sAMAccountName = Login;
                user.Mail = data.EMail;
                user.UserFullName = data.FullName;


                // Persists the single user. The response stays the default success one set at the
                // start unless a step in this try block throws.
                fec.Inject( new List<UserSession>() { user }, false );
            } catch (Exception ex) {
                // Errors go to the Windows event log under the source WorkFlowPortal with event id
                // 1000, and the caller sees only a generic message.
                EventLog.WriteEntry( "WorkFlowPortal", ex.ToString(), EventLogEntryType.Error, 1000 );
                result = ApiResp.Post( "Error injecting manual User", null, ApiResult.internalERR );
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Changes a user's password after checking the current one. CurrentPassword is hashed the
        /// same way as stored hashes and compared, and only on a match is the hash of the new
        /// Password stored and injected.
        /// </summary>
        public Stream ChangeUserPassword(Stream post) {
            ApiCall co = ApiCall.Get(post);
            ManualUserModel data = JsonConvert.DeserializeObject<ManualUserModel>(co.Content.ToString());
            string result = ApiResp.Post();

            try {
                // Logins are stored and hashed in lower case.
                string Login = data.Login.ToLower();
                string pwHash = Encryption.CreateSHAHash(Encryption.Create_SHA1_String(Login, Encryption.B64Decode(data.CurrentPassword)));

                UserSession user = UserManagement.WFUser.Find(x => x.sAMAccountName.ToLower() == Login);

                // An unknown login and a wrong password each return at once with an internalERR
                // message, skipping the inject and the content type line.
                if (user == null) {
                    result = ApiResp.Post("Error User not found", null, ApiResult.internalERR);

                    return new MemoryStream(Encoding.UTF8.GetBytes(result));
                } else {
                    if (user.PasswordHash != pwHash) {
                        result = ApiResp.Post("Error wrong Password", null, ApiResult.internalERR);

                        return new MemoryStream(Encoding.UTF8.GetBytes(result));
                    } else {
                        user.PasswordHash = Encryption.CreateSHAHash(Encryption.Create_SHA1_String( Login, Encryption.B64Decode( data.Password )));
                    }
                }


                fec.Inject( new List<UserSession>() { user }, false );
            } catch (Exception ex) {
                EventLog.WriteEntry( "WorkFlowPortal", ex.ToString(), EventLogEntryType.Error, 1000 );
                result = ApiResp.Post( "Error injecting new Password", null, ApiResult.internalERR );
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Serializes the config and writes it while holding waitHandle. The finally sets the
        /// handle even if the write throws, so the next caller waiting on it is not blocked.
        /// </summary>
        private void WriteUserConfigFile(UserConfigModel userConfig, string UserCFGPath) {
            string save = JsonConvert.SerializeObject( userConfig );

            waitHandle.WaitOne();
            try { File.WriteAllText( UserCFGPath, save ); } finally { waitHandle.Set(); }
        }

        /// <summary>
        /// Saves the request body unchanged as the caller's filter template, one file per user GUID
        /// under FilterTemplates. Without a user, the default invalidData response is returned and
        /// nothing is written.
        /// </summary>
        public Stream SetTemplate(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.invalidData);

            if (co.UserInfo != null) {
                UserSession session = co.UserInfo;
                string cfgFolder = Settings.settings.cfgFolder;

                string UserFltrPath = cfgFolder + "/FilterTemplates/" + session.userGuid.ToString() + ".json";

                if ( !Directory.Exists( cfgFolder + "/FilterTemplates" ) ) { Directory.CreateDirectory( cfgFolder + "/FilterTemplates" ); }

                waitHandle.WaitOne();
                try { File.WriteAllText( UserFltrPath, co.Content.ToString() ); } finally { waitHandle.Set(); }

                result = ApiResp.Post( null, session );
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        public Stream GetTemplate(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.invalidData);

            if (co.UserInfo != null) {
                UserSession session = co.UserInfo;
                string cfgFolder = Settings.settings.cfgFolder;

                string UserFltrPath = cfgFolder + "/FilterTemplates/" + session.userGuid.ToString() + ".json";

                if (!Directory.Exists(cfgFolder + "/FilterTemplates")) { Directory.CreateDirectory(cfgFolder + "/FilterTemplates"); }

                dynamic obj;

                // The file text is passed on as a string, and a user with no saved template gets
                // "{}". The folder is created even on this read path.
                if (File.Exists(UserFltrPath)) {
                    obj = File.ReadAllText(UserFltrPath);
                } else {
                    obj = "{}";
                }

                result = ApiResp.Post(obj, session);
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Stores the list of deviating paths for done and new cases in the global deviating paths file.
        /// If no content is provided empty lists are stored.
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public Stream SetPaths(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.invalidData);

            if (co.UserInfo != null) {
                UserSession session = co.UserInfo;
                string cfgFolder = Settings.settings.cfgFolder;

                // The file name is appended with no separator, so this relies on cfgFolder ending
                // in one, as ChangeCoreConfig adds for settings whose names contain "Folder".
                string DeviatingPath = cfgFolder + "DeviatingFolderPaths.json";

                DeviatingPaths deviatingFolder = new DeviatingPaths();

                // Without content a fresh DeviatingPaths is used. Any list still null is replaced
                // below with an empty one, so the stored file always has both lists.
                if (co.Content != null) {
                    deviatingFolder = JsonConvert.DeserializeObject<DeviatingPaths>( co.Content.ToString() );
                }

                //turn everything directly stored in done folder back to normal text
                if (deviatingFolder.doneFolder != null) {
                    foreach ( DeviatingFolder item in deviatingFolder.doneFolder ) {
                        // Paths arrive Base64 encoded and are stored decoded in the same objects,
                        // so the serialized file holds plain paths.
                        item.path = Encryption.B64Decode(item.path);
                    }
                } else {
                    deviatingFolder.doneFolder = new List<DeviatingFolder>();
                }

                //dito for the new ones
                if (deviatingFolder.newFolder != null) {
                    foreach ( DeviatingFolder item in deviatingFolder.newFolder ) {
                        item.path = Encryption.B64Decode( item.path );
                    }
                } else {
                    deviatingFolder.newFolder = new List<DeviatingFolder>();
                }

                waitHandle.WaitOne();
                // The file is written indented and replaces the previous one whole, so a list left
                // out of the request is stored as empty.
                try { File.WriteAllText( DeviatingPath, JsonConvert.SerializeObject( deviatingFolder, Formatting.Indented ) ); } finally { waitHandle.Set(); }


                result = ApiResp.Post( null, session );
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Lets an admin change one core setting sent as a JSON object with name and value.
        /// Non-admins get invalidData, which is the same reply as for a request without a user.
        /// </summary>
        public Stream ChangeCoreConfig(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.invalidData);

            if (co.UserInfo != null) {
                if (co.UserInfo.UserLvl == "admin") {
                    dynamic obj = JsonConvert.DeserializeObject(co.Content.ToString());
                    string name = obj["name"];
                    string value = obj["value"];
                    

                    // Any setting whose name contains "Folder" is made to end in a separator.
                    // "C:\data" gets Path.DirectorySeparatorChar appended, while "C:\data\" or
                    // "/srv/data/" is left unchanged.
                    if (name.Contains("Folder")) {
                        string last = value.Substring(value.Length - 1);

                        if (last != @"\" && last != "/") {
                            value += Path.DirectorySeparatorChar;
                        }
                    }

                    // The two secrets are encrypted with EntraIDHandler.EncryptSecret before
                    // storage. The reply for them is an empty string rather than the result of
                    // ChangeSettings.
                    if (name == "ClientSecret" || name == "LDAPPassword") {
                        value = GalveRixLib.EntraIDHandler.EncryptSecret(value);
                        Core.ChangeSettings(name, value);
                        result = ApiResp.Post("", co.UserInfo);
                    } else {
                        result = ApiResp.Post(Core.ChangeSettings(name, value), co.UserInfo);
                    }
                } else {
                    result = ApiResp.Post("", null, ApiResult.invalidData);
                }
            }


            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Returns the configured user management mode. No user is required, and co.UserInfo is
        /// passed on as it is, null included.
        /// </summary>
        public Stream GetUserManagementType(Stream post) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post(Settings.settings.UserManagement, co.UserInfo);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }

        /// <summary>
        /// Gets the Core configuration entries, or a single entry if a name is given.
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public Stream Cfg(Stream post, string Name) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.invalidData);

            if (co.UserInfo != null) {
                // refresh all Entrys because they are static
                Settings.GenerateCfgEntrys();

                // An empty or null Name returns every entry; otherwise the entry stored under that
                // name is returned.
                if (string.IsNullOrEmpty(Name)) {
                    result = ApiResp.Post(CfgEntry.CfgEntrys, co.UserInfo);
                } else {
                    CfgEntry thisEntry = CfgEntry.CfgEntrys[Name];
                    result = ApiResp.Post(thisEntry, co.UserInfo);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Browses a directory with the credentials of a stored LDAP configuration. The body holds
        /// the configuration name, and ldapPath holds the Base64-encoded directory path.
        /// </summary>
        public Stream GetLDAPPathInfo(Stream post, string ldapPath) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", (UserSession)null, ApiResult.invalidData);
            string Name;

            // The stored directory credentials are used with the path given, so only an admin browses.
            if (co.UserInfo != null && co.UserInfo.UserLvl == "admin") {
                Name = co.Content.ToString();

                LDAPPaths ldapUser = new LDAPPaths();

                try {
                    if (Name != "") {
                        ldapPath = Encryption.B64Decode(ldapPath);

                        // The stored password is decrypted with EntraIDHandler.DecryptSecret only
                        // when it is not empty; an empty one is passed on empty.
                        ldapUser = Core.LDAPPaths.Find(x => x.LDAPName == Name);
                        string decodedLDAPPassword = ldapUser.LDAPPassword;
                        if ( decodedLDAPPassword != "" ) {
                            decodedLDAPPassword = GalveRixLib.EntraIDHandler.DecryptSecret( decodedLDAPPassword );
                        }


                        // With no path given, the configuration's own root path is read. A
                        // configuration whose path is empty instead returns the
                        // __LDAP_NEW_CONFIG__ marker as an internalERR result.
                        if (string.IsNullOrEmpty(ldapPath)) {
                            if (ldapUser.LDAPPath == "") {
                                result = ApiResp.Post( "__LDAP_NEW_CONFIG__", co.UserInfo, ApiResult.internalERR );
                            } else {
                                result = ApiResp.Post( LdapManager.LdapRootElement( ldapUser.LDAPPath, ldapUser.LDAPUsername, decodedLDAPPassword ), co.UserInfo );
                            }
                        } else {
                            result = ApiResp.Post( LdapManager.LdapRootElement( ldapPath, ldapUser.LDAPUsername, decodedLDAPPassword ), co.UserInfo );
                        }
                    } else {
                        Console.WriteLine("nope");
                        result = ApiResp.Post("invalid_Name", co.UserInfo, ApiResult.invalidData);
                    }
                } catch (Exception ex) {
                    // Any failure, including a name that matches no stored configuration and so
                    // leaves ldapUser null, is logged to the console and the event log, and its
                    // message is returned.
                    Console.WriteLine(ex.ToString());
                    EventLog.WriteEntry("WorkFlowPortal", ex.ToString(), EventLogEntryType.Error, 1000);

                    result = ApiResp.Post(ex.Message, null, ApiResult.internalERR);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }

        /// <summary>
        /// Saves and returns the LDAP import template under Settings.settings.userManagers,
        /// optionally injecting the users it yields. inject and addDisabled are strings read with
        /// Convert.ToBoolean, so "true" in any case is true, null is false and other text throws
        /// into the catch.
        /// </summary>
        public Stream GetLDAPTemplateInfo(Stream post, string inject, string addDisabled) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", null, ApiResult.internalERR);

            string path = Path.Combine(Settings.settings.userManagers, "LdapImportTemplate.xml");

            // Saving the template and injecting its users is an admin's task.
            if (co.UserInfo != null && co.UserInfo.UserLvl == "admin") {
                try {
                    if (co.HasContent) {
                        // An existing template is first copied to a backup whose name carries a
                        // yyyyMMddHHmmss timestamp in brackets. It is then replaced by the
                        // template built from the request body.
                        if (File.Exists(path)) {
                            File.Copy(path, Path.Combine(Settings.settings.userManagers, "LdapImportTemplate[" + DateTime.Now.ToString("yyyyMMddHHmmss") + "].xml"));
                        }

                        File.WriteAllText(path, LdapReader.CreateTemplate(co.Content.ToString() ));

                        //if inject then inject 
                        if (Convert.ToBoolean(inject)) {
                            //in case paths are not ready
                            if (!(Core.LDAPPaths.Count > 0)) {
                                Core.ReadLDAPPaths();
                            }

                            // Users are generated from GroupMapping.Mappings and the LDAP paths,
                            // converted to sessions and injected with the flag true;
                            // SaveManualUser passes false.
                            fec.Inject(Helper.ConvertUserSessionList(LdapReader.GenerateFinalUsers(GroupMapping.Mappings, Convert.ToBoolean(addDisabled), Core.LDAPPaths)), true);
                        }
                    }

                    // Without a saved template, one is serialized from the current group mappings,
                    // so the read below always finds a file.
                    if (!File.Exists(path)) {
                        File.WriteAllText(path, XS.Serialize(typeof(List<GroupMapping>), GroupMapping.Mappings));
                    }

                    string template = File.ReadAllText(path);


                    result = ApiResp.Post(LdapReader.LoadTemplate(template), co.UserInfo);
                } catch (Exception ex) {

                    Console.WriteLine(ex);
                    EventLog.WriteEntry("WorkFlowPortal", ex.ToString(), EventLogEntryType.Error, 1000);
                    Console.WriteLine(LdapReader.ErrUser);

                    // LdapReader.ErrUser is appended to the message and then cleared, so the next
                    // failure does not report a stale value.
                    string err = ex.Message + " (" + LdapReader.ErrUser + ")";

                    result = ApiResp.Post(err, null, ApiResult.internalERR);

                    LdapReader.ErrUser = "";
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

        /// <summary>
        /// Builds a preview of the users the request's template would yield, for any signed-in
        /// user. This method itself writes no file and calls no inject.
        /// </summary>
        public Stream GetLDAPPreview(Stream post, string addDisabled) {
            ApiCall co = ApiCall.Get(post);
            string result = ApiResp.Post("", (UserSession)null, ApiResult.invalidData);


            if (co.UserInfo != null) {
                try {

                    //in case paths are not ready
                    if (!(Core.LDAPPaths.Count > 0)) {
                        Core.ReadLDAPPaths();
                    }

                    string preview = LdapReader.CreatePreview(co.Content.ToString(), Convert.ToBoolean(addDisabled), Core.LDAPPaths);

                    result = ApiResp.Post(preview, co.UserInfo);
                } catch (Exception ex) {

                    Console.WriteLine(ex);
                    EventLog.WriteEntry("WorkFlowPortal", ex.ToString(), EventLogEntryType.Error, 1000);

                    result = ApiResp.Post(ex.Message, null, ApiResult.internalERR);
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return new MemoryStream( Encoding.UTF8.GetBytes( result ) );
        }

    }
}
