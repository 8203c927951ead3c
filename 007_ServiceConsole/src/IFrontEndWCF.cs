using GalveRixLib;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GalveRixLib.WAPI
{
    /// <summary>
    /// The duplex service of the desktop and Silverlight clients (FrontEndWCF); its calls back to
    /// a client go through IClient.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ServiceConsole.IClient))]
    public interface IFrontEndWCF
    {
        [OperationContract]
        EpicResponse AddAttributeToJob(Guid jobId,WFAttribute attribute, UserSession userSession);

        [OperationContract]
        EpicResponse ChangeAttributeInJob(Guid jobId, string attributeCaption, string value, UserSession userSession);

        [OperationContract]
        EpicResponse AddFileToJob(Guid jobId, string fileName, string Base64String, UserSession userSession);

        [OperationContract]
        TaskOperationResponse AddJob(Job job, UserSession userSession);

        [OperationContract]
        EpicResponse ChangeAutoOpen(Guid user, bool AutoOpen, bool Empty);

        [OperationContract]
        bool ChangeDeputy(Guid user, Guid deputy);

        [OperationContract]
        bool ChangeDeputyGroup(Guid user, string deputy);

        [OperationContract]
        string DebugWrite(string write);

        [OperationContract]
        TaskResponse EditTask(UserSession providedUserSession, Guid TaskID);

        [OperationContract]
        bool ForceSend(Guid userID);

        [OperationContract]
        UserSessionsResponse GetADUsers(UserSession userSession);

        [OperationContract]
        DownloadTicket GetDownloadTicket(System.Guid id);

        [OperationContract]
        EpicResponse GetJobs(GalveRixLib.UserSession userSession);

        [OperationContract]
        List<FJob> GetNext(Guid userID);

        [OperationContract]
        AttributeResponse GetTaskAttributes(Guid TaskID, UserSession userSession);

        [OperationContract]
        void CreateJob(string type, UserSession userSession, Guid wfId);

        [OperationContract]
        UserRegistResponse GetUser(Guid userGuid, Guid Request);

        [OperationContract]
        UserRegistResponse RefreshUser(Guid userGuid, Guid Request, string newUserUpdatelvl);

        [OperationContract]
        string ReRegistUser(Guid g);

        [OperationContract]
        UserSessionsResponse GetUserStats(UserSession userSession);

        [OperationContract]
        bool Inject(List<UserSession> injectUsers, bool isLDAP = true);

        [OperationContract]
        UserInformationResponse IsInUse(Guid task, UserSession userSession);

        [OperationContract]
        void KeepAlive(UserSession us);

        [OperationContract]
        void KickMe(Guid user);

        [OperationContract]
        EpicResponse Login(string name, string password, string DomainServerName);

        [OperationContract]
        EpicResponse EntraIDLogin(GalveRixLib.Models.EntraUser Logindata);

        [OperationContract]
        EpicResponse PerformAXLogin(string userLoginName);

        [OperationContract]
        bool RemoveFileFromJob(Guid WfId, Guid JiD, string FileName);

        [OperationContract]
        bool SaveImageStream(List<byte> filetransport, Guid ID);

        [OperationContract]
        EpicResponse SaveLastTab(UserSession userSession, string lastTab);

        [OperationContract]
        EpicResponse SaveTask(Job jobToSave, UserSession userSession);

        [OperationContract]
        EpicResponse SaveUserOrder(UserSortDefinition userSort, UserSession userSession);

        [OperationContract]
        List<FJob> GetChangedJobs(Guid userID);

        [OperationContract]
        List<AutoCompleteItem> SearchInSQLDatasource(string filter, Dictionary<string, string> args, string ID, Job task);

        [OperationContract]
        EpicResponse SendJobToUser(Guid newUseId, Guid jobId, UserSession userSessin);

        [OperationContract]
        EpicResponse SetTaskFree(Guid JobID, UserSession userSession);

        [OperationContract]
        CheckResponse TaskExists(string UniqueIdentifier, UserSession userSession);
    }
}

namespace ServiceConsole
{
    /// <summary>
    /// What the server calls on a connected client.
    /// </summary>
    public interface IClient
    {
        [OperationContract(IsOneWay = true)]
        void Kick(string msg);

        [OperationContract(IsOneWay = true)]
        void Message(string Message);

        [OperationContract(IsOneWay = true)]
        void ping();

        [OperationContract(IsOneWay = true)]
        void PushJobsToUser();
    }
}
