namespace WorkFlowUserSync.wfRef {
    using System;
    using GalveRixLib;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="wfRef.IFrontEndWCF", CallbackContract=typeof(IFrontEndWCFCallback))]
    public interface IFrontEndWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddAttributeToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddAttributeToJobResponse")]
        EpicResponse AddAttributeToJob(System.Guid jobId, GalveRixLib.WFAttribute attribute, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddAttributeToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddAttributeToJobResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> AddAttributeToJobAsync(System.Guid jobId, GalveRixLib.WFAttribute attribute, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddFileToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddFileToJobResponse")]
        EpicResponse AddFileToJob(System.Guid jobId, string fileName, string Base64String, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddFileToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddFileToJobResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> AddFileToJobAsync(System.Guid jobId, string fileName, string Base64String, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddJobResponse")]
        TaskOperationResponse AddJob(GalveRixLib.Job j, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddJobResponse")]
        System.Threading.Tasks.Task<GalveRixLib.TaskOperationResponse> AddJobAsync(GalveRixLib.Job j, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateJob", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateJobResponse")]
        EpicResponse CreateJob(System.Collections.Generic.List<string> wfTypes, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateJob", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateJobResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> CreateJobAsync(System.Collections.Generic.List<string> wfTypes, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeDeputy", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeDeputyResponse")]
        EpicResponse ChangeDeputy(System.Guid user, System.Guid deputy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeDeputy", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeDeputyResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> ChangeDeputyAsync(System.Guid user, System.Guid deputy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeAutoOpen", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeAutoOpenResponse")]
        EpicResponse ChangeAutoOpen(System.Guid user, bool AutoOpen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeAutoOpen", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeAutoOpenResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> ChangeAutoOpenAsync(System.Guid user, bool AutoOpen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DebugWrite", ReplyAction="http://tempuri.org/IFrontEndWCF/DebugWriteResponse")]
        string DebugWrite(string write);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DebugWrite", ReplyAction="http://tempuri.org/IFrontEndWCF/DebugWriteResponse")]
        System.Threading.Tasks.Task<string> DebugWriteAsync(string write);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/EditTask", ReplyAction="http://tempuri.org/IFrontEndWCF/EditTaskResponse")]
        TaskResponse EditTask([System.ServiceModel.MessageParameterAttribute(Name="providedUserSession")] GalveRixLib.UserSession userSession, System.Guid TaskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/EditTask", ReplyAction="http://tempuri.org/IFrontEndWCF/EditTaskResponse")]
        System.Threading.Tasks.Task<GalveRixLib.TaskResponse> EditTaskAsync([System.ServiceModel.MessageParameterAttribute(Name="providedUserSession")] GalveRixLib.UserSession userSession, System.Guid TaskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ForceSend", ReplyAction="http://tempuri.org/IFrontEndWCF/ForceSendResponse")]
        bool ForceSend(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ForceSend", ReplyAction="http://tempuri.org/IFrontEndWCF/ForceSendResponse")]
        System.Threading.Tasks.Task<bool> ForceSendAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetADUsers", ReplyAction="http://tempuri.org/IFrontEndWCF/GetADUsersResponse")]
        UserSessionsResponse GetADUsers(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetADUsers", ReplyAction="http://tempuri.org/IFrontEndWCF/GetADUsersResponse")]
        System.Threading.Tasks.Task<GalveRixLib.UserSessionsResponse> GetADUsersAsync(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetDownloadTicket", ReplyAction="http://tempuri.org/IFrontEndWCF/GetDownloadTicketResponse")]
        DownloadTicket GetDownloadTicket(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetDownloadTicket", ReplyAction="http://tempuri.org/IFrontEndWCF/GetDownloadTicketResponse")]
        System.Threading.Tasks.Task<GalveRixLib.DownloadTicket> GetDownloadTicketAsync(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetJobs", ReplyAction="http://tempuri.org/IFrontEndWCF/GetJobsResponse")]
        EpicResponse GetJobs(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetJobs", ReplyAction="http://tempuri.org/IFrontEndWCF/GetJobsResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> GetJobsAsync(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetNext", ReplyAction="http://tempuri.org/IFrontEndWCF/GetNextResponse")]
        System.Collections.Generic.List<GalveRixLib.FJob> GetNext(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetNext", ReplyAction="http://tempuri.org/IFrontEndWCF/GetNextResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<GalveRixLib.FJob>> GetNextAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTaskAttributes", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskAttributesResponse")]
        AttributeResponse GetTaskAttributes(System.Guid TaskID, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTaskAttributes", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskAttributesResponse")]
        System.Threading.Tasks.Task<GalveRixLib.AttributeResponse> GetTaskAttributesAsync(System.Guid TaskID, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUser", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserResponse")]
        UserRegistResponse GetUser(System.Guid userGuid, System.Guid Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUser", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserResponse")]
        System.Threading.Tasks.Task<GalveRixLib.UserRegistResponse> GetUserAsync(System.Guid userGuid, System.Guid Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUserStats", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserStatsResponse")]
        UserSessionsResponse GetUserStats(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUserStats", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserStatsResponse")]
        System.Threading.Tasks.Task<GalveRixLib.UserSessionsResponse> GetUserStatsAsync(GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Inject", ReplyAction="http://tempuri.org/IFrontEndWCF/InjectResponse")]
        bool Inject(System.Collections.Generic.List<GalveRixLib.UserSession> injectUsers, bool isLDAP);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Inject", ReplyAction="http://tempuri.org/IFrontEndWCF/InjectResponse")]
        System.Threading.Tasks.Task<bool> InjectAsync(System.Collections.Generic.List<GalveRixLib.UserSession> injectUsers, bool isLDAP);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/IsInUse", ReplyAction="http://tempuri.org/IFrontEndWCF/IsInUseResponse")]
        UserInformationResponse IsInUse(System.Guid task, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/IsInUse", ReplyAction="http://tempuri.org/IFrontEndWCF/IsInUseResponse")]
        System.Threading.Tasks.Task<GalveRixLib.UserInformationResponse> IsInUseAsync(System.Guid task, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KeepAlive", ReplyAction="http://tempuri.org/IFrontEndWCF/KeepAliveResponse")]
        void KeepAlive(GalveRixLib.UserSession us);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KeepAlive", ReplyAction="http://tempuri.org/IFrontEndWCF/KeepAliveResponse")]
        System.Threading.Tasks.Task KeepAliveAsync(GalveRixLib.UserSession us);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KickMe", ReplyAction="http://tempuri.org/IFrontEndWCF/KickMeResponse")]
        void KickMe(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KickMe", ReplyAction="http://tempuri.org/IFrontEndWCF/KickMeResponse")]
        System.Threading.Tasks.Task KickMeAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Login", ReplyAction="http://tempuri.org/IFrontEndWCF/LoginResponse")]
        EpicResponse Login([System.ServiceModel.MessageParameterAttribute(Name="name")] string Username, [System.ServiceModel.MessageParameterAttribute(Name="password")] string PasswordCrypted, string DomainServerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Login", ReplyAction="http://tempuri.org/IFrontEndWCF/LoginResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> LoginAsync([System.ServiceModel.MessageParameterAttribute(Name="name")] string Username, [System.ServiceModel.MessageParameterAttribute(Name="password")] string PasswordCrypted, string DomainServerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/PerformAXLogin", ReplyAction="http://tempuri.org/IFrontEndWCF/PerformAXLoginResponse")]
        EpicResponse PerformAXLogin(string userLoginName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/PerformAXLogin", ReplyAction="http://tempuri.org/IFrontEndWCF/PerformAXLoginResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> PerformAXLoginAsync(string userLoginName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RemoveFileFromJob", ReplyAction="http://tempuri.org/IFrontEndWCF/RemoveFileFromJobResponse")]
        bool RemoveFileFromJob(System.Guid WfId, System.Guid JiD, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RemoveFileFromJob", ReplyAction="http://tempuri.org/IFrontEndWCF/RemoveFileFromJobResponse")]
        System.Threading.Tasks.Task<bool> RemoveFileFromJobAsync(System.Guid WfId, System.Guid JiD, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveImageStream", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveImageStreamResponse")]
        bool SaveImageStream(System.Collections.Generic.List<byte> filetransport, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveImageStream", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveImageStreamResponse")]
        System.Threading.Tasks.Task<bool> SaveImageStreamAsync(System.Collections.Generic.List<byte> filetransport, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveLastTab", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveLastTabResponse")]
        EpicResponse SaveLastTab(GalveRixLib.UserSession userSession, string lastTab);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveLastTab", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveLastTabResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveLastTabAsync(GalveRixLib.UserSession userSession, string lastTab);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveTask", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveTaskResponse")]
        EpicResponse SaveTask(GalveRixLib.Job jobToSave, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveTask", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveTaskResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveTaskAsync(GalveRixLib.Job jobToSave, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveUserOrder", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveUserOrderResponse")]
        EpicResponse SaveUserOrder(GalveRixLib.UserSortDefinition userSort, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveUserOrder", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveUserOrderResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveUserOrderAsync(GalveRixLib.UserSortDefinition userSort, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasourceResponse")]
        System.Collections.Generic.List<GalveRixLib.AutoCompleteItem> SearchInSQLDatasource(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasourceResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<GalveRixLib.AutoCompleteItem>> SearchInSQLDatasourceAsync(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SendJobToUser", ReplyAction="http://tempuri.org/IFrontEndWCF/SendJobToUserResponse")]
        EpicResponse SendJobToUser(System.Guid newUseId, System.Guid jobId, GalveRixLib.UserSession userSessin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SendJobToUser", ReplyAction="http://tempuri.org/IFrontEndWCF/SendJobToUserResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SendJobToUserAsync(System.Guid newUseId, System.Guid jobId, GalveRixLib.UserSession userSessin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetTaskFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetTaskFreeResponse")]
        EpicResponse SetTaskFree(System.Guid JobID, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetTaskFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetTaskFreeResponse")]
        System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SetTaskFreeAsync(System.Guid JobID, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/TaskExists", ReplyAction="http://tempuri.org/IFrontEndWCF/TaskExistsResponse")]
        CheckResponse TaskExists(string UniqueIdentifier, GalveRixLib.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/TaskExists", ReplyAction="http://tempuri.org/IFrontEndWCF/TaskExistsResponse")]
        System.Threading.Tasks.Task<CheckResponse> TaskExistsAsync(string UniqueIdentifier, GalveRixLib.UserSession userSession);
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IFrontEndWCFCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/Kick")]
        void Kick(string msg);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/Message")]
        void Message([System.ServiceModel.MessageParameterAttribute(Name="Message")] string Message1);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/ping")]
        void ping();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/NextTaksID")]
        void NextTaksID(System.Guid ntID);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/PushJobsToUser")]
        void PushJobsToUser(System.Collections.Generic.List<GalveRixLib.FJob> jobs);
        
    }
}
