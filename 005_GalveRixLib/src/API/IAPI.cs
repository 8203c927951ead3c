/*
 * Defines the WCF web service contract for the HTTP API: each operation maps a URL under /api/ to
 * a method that returns a raw Stream, so the implementing class writes the response body and its
 * content type itself. Operations with a Stream parameter receive the unparsed request body and
 * must read and interpret it, while the other arguments are bound by name from path segments or
 * query-string variables in the UriTemplate. Every operation except StatusTest uses POST, since
 * WebInvoke without a Method defaults to POST; StatusTest alone answers GET.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GalveRixLib.API
{
    [ServiceContract]
    public interface IAPI
    {
        /// <summary>
        /// WebInvoke with no Method means POST, so this route, like newtasks, users, tasks/meta and
        /// the two deputy lookups, accepts only POST even though it reads like a query.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/api/tasks")]
        Stream Tasks(Stream post);

        /// <summary>
        /// There is no body parameter, so any body the client sends is not passed to the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/jobStatus")]
        Stream GetFileWorkerJobStatus();

        /// <summary>
        /// This is the only GET route; it takes no arguments, so it can be called from a browser
        /// without a request body.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/api/status")]
        Stream StatusTest();

        [OperationContract]
        [WebInvoke(UriTemplate = "/api/newtasks")]
        Stream NewTasks(Stream post);

        [OperationContract]
        [WebInvoke(UriTemplate = "/api/users")]
        Stream Users(Stream post);

        [OperationContract]
        [WebInvoke(UriTemplate = "/api/tasks/meta")]
        Stream TasksMetaData(Stream post);

        /// <summary>
        /// id comes from the path, and action and param come from the query string; WCF binds each
        /// template variable to the parameter of the same name, and a query variable left out of
        /// the URL arrives as null.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/task/{id}?action={action}&param={param}")]
        Stream FinishTask(Stream post, string id, string action, string param);

        /// <summary>
        /// Unlike the FinishTask route, this one has no query variables and ends with a slash after
        /// the id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/task/{id}/")]
        Stream Task(Stream post, string id);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/setcfg")]
        Stream ChangeCoreConfig(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/auth")]
        Stream Auth(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/ssoauth")]
        Stream SsoAuth(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/cfg?name={name}")]
        Stream Cfg(Stream post, string Name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/usersdata")]
        Stream UserGroups(Stream post);

        /// <summary>
        /// The query key id is bound through the template variable task, so the parameter must be
        /// named task, not id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/lockobject?id={task}")]
        Stream LockObject(Stream post, string task);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/startworkflow?type={wftype}&wfid={wfid}")]
        Stream StartNewWorkFlow(Stream post, string wftype, string wfid);

        /// <summary>
        /// filesize is declared int, so WCF converts the query text before the call; a value that
        /// is not a whole number within Int32 range makes the request fail before AddFileToTask
        /// runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/addtaskfile?id={id}&filename={filename}&doctype={doctype}&filetype={filetype}&filesize={filesize}")]
        Stream AddFileToTask(Stream post, string id, string filename, string doctype, string filetype, int filesize);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/deltaskfile?id={id}&fileid={fileid}")]
        Stream DeleteFileFromTask(Stream post, string id, string fileid);

        /// <summary>
        /// The query key newDocType is bound through the template variable newDt, so the URL uses
        /// one name and the parameter the other; the parameter must keep the variable's name, not
        /// the key's.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/changedoctype?id={id}&fileid={fileid}&newDocType={newDt}")]
        Stream ChangeDocType(Stream post, string id, string fileid, string newDt);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/renametaskfile?taskid={taskid}&fileid={fileid}&newFileName={fileName}")]
        Stream RenameTaskFile(Stream post, string taskid, string fileid, string fileName);

        /// <summary>
        /// The keys db and taskid feed the parameters database and taskID through their template
        /// variables.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/acr?db={database}&taskid={taskID}")]
        Stream AutoCompleteRequest(Stream post, string database, string taskID);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/updateItemTemplate")]
        Stream UpdateItemTemplates(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/socketStatus")]
        Stream GetSocketStatus();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/datasources")]
        Stream GetDataSources(Stream post);

        /// <summary>
        /// delete arrives as a string, not a bool, so the implementation decides which text counts
        /// as a delete request; the same holds for SaveQuery and the ImportConfig flags.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/savedatasource?type={type}&delete={delete}")]
        Stream SaveDataSources(Stream post, string type, string delete);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/testdatasource?type={type}")]
        Stream TestDataSourceConnection(Stream post, string type);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/query?name={name}")]
        Stream GetQuery(Stream post, string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/savequery?delete={delete}")]
        Stream SaveQuery(Stream post, string delete);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/extendsession")]
        Stream ExtendSession(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/changedeputy?deputyid={deputyid}")]
        Stream DeputyChange(Stream post, string deputyid);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/deputyduration?deputyid={deputyid}")]
        Stream HandleDeputyDuration(Stream post, string deputyid);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/activatedeputy?deputyid={deputyid}")]
        Stream DeputyActivation(Stream post, string deputyid);

        /// <summary>
        /// Both deputy lookups are POST routes despite their names, because no Method is given, and
        /// neither takes a request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/api/getdeputysettings?deputyid={deputyid}")]
        Stream GetDeputySettings(string deputyid);

        [OperationContract]
        [WebInvoke(UriTemplate = "/api/getavailabledeputies")]
        Stream GetAvailableDeputies();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getlayouts")]
        Stream GetLayouts(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/setuserconfig?userid={userid}")]
        Stream SetUserConfig(Stream post, string userid);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getuserconfig?userid={userid}")]
        Stream GetUserConfig(Stream post, string userid);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getuserlvls")]
        Stream GetUserLevel(Stream post);

        /// <summary>
        /// update is a bool, so WCF converts the query text before the call; a value it cannot
        /// parse as true or false makes the request fail instead of reaching SaveManualUser.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/savemanualuser?update={update}")]
        Stream SaveManualUser(Stream post, bool update);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/changepassword")]
        Stream ChangeUserPassword(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/setusertemplates")]
        Stream SetTemplate(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getusertemplates")]
        Stream GetTemplate(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/setdeviatingfolders")]
        Stream SetPaths(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/usermanagement")]
        Stream GetUserManagementType(Stream post);

        /// <summary>
        /// This operation has no body parameter, unlike ExportConfig below, so only type from the
        /// query string reaches the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/configdecomposer?type={type}")]
        Stream DecomposeExportConfig(string type);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/configexport?type={type}")]
        Stream ExportConfig(Stream post, string type);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/importconfigdecomposer?type={type}")]
        Stream DecomposeImportConfig(Stream post, string type);

        /// <summary>
        /// Four query keys bind to differently named variables (mergeareas to merge, replacelists
        /// to replace, pathkeep to pathKeep, newwflkeep to newWFLKeep); all arrive as strings, and
        /// the parameters must keep the variable names.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/configimport?type={type}&mergeareas={merge}&replacelists={replace}&pathkeep={pathKeep}&newwflkeep={newWFLKeep}")]
        Stream ImportConfig(Stream post, string type, string merge, string replace, string pathKeep, string newWFLKeep);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getStamps")]
        Stream GetStamps(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/addStamp")]
        Stream AddStamp(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/updateStamp")]
        Stream UpdateStamp(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/deleteStamp?stampid={stampid}")]
        Stream DeleteStamp(Stream post, string stampid);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/ldap?path={ldapPath}")]
        Stream GetLDAPPathInfo(Stream post, string ldapPath);

        /// <summary>
        /// The key addDisabled binds to disable here and in ldapPreview below.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/ldapTemplate?inject={inject}&addDisabled={disable}")]
        Stream GetLDAPTemplateInfo(Stream post, string inject, string disable);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/ldapPreview?addDisabled={disable}")]
        Stream GetLDAPPreview(Stream post, string disable);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/ldapSchedule")]
        Stream UpdateLDAPSchedule(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getLDAPSchedule")]
        Stream GetLDAPSchedule(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/LDAPConfig?action={action}")]
        Stream LDAPConfigHandler(Stream post, string action);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/authentra")]
        Stream AuthEntraID(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/entra?type={type}&inject={inject}")]
        Stream EntraIDHandler(Stream post, string type, string inject);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/entraparams")]
        Stream GetEntraParams(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/configusers")]
        Stream GetUserList();

        /// <summary>
        /// The route is spelled maintanance in both the get and set URLs, so clients must use that
        /// spelling even though the method names say Maintenance.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/getmaintanance")]
        Stream GetMaintenance(Stream post);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/api/setmaintanance")]
        Stream SetMaintenance(Stream post);
    }
}
