namespace WorkFlowUserSync.wfRef {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="wfRef.IFrontEndWCF", CallbackContract=typeof(IFrontEndWCFCallback))]
    public interface IFrontEndWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddAttributeToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddAttributeToJobResponse")]
        EpicResponse AddAttributeToJob(System.Guid jobId, WorkFlowUserSync.wfRef.WFAttribute attribute, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddAttributeToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddAttributeToJobResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> AddAttributeToJobAsync(System.Guid jobId, WorkFlowUserSync.wfRef.WFAttribute attribute, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddFileToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddFileToJobResponse")]
        EpicResponse AddFileToJob(System.Guid jobId, string fileName, string Base64String, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddFileToJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddFileToJobResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> AddFileToJobAsync(System.Guid jobId, string fileName, string Base64String, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddJobResponse")]
        TaskOperationResponse AddJob(WorkFlowUserSync.wfRef.Job j, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddJob", ReplyAction="http://tempuri.org/IFrontEndWCF/AddJobResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskOperationResponse> AddJobAsync(WorkFlowUserSync.wfRef.Job j, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateJob", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateJobResponse")]
        EpicResponse CreateJob(System.Collections.Generic.List<string> wfTypes, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateJob", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateJobResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> CreateJobAsync(System.Collections.Generic.List<string> wfTypes, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddNewTemplate", ReplyAction="http://tempuri.org/IFrontEndWCF/AddNewTemplateResponse")]
        bool AddNewTemplate(WorkFlowUserSync.wfRef.MapTemplate template);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AddNewTemplate", ReplyAction="http://tempuri.org/IFrontEndWCF/AddNewTemplateResponse")]
        System.Threading.Tasks.Task<bool> AddNewTemplateAsync(WorkFlowUserSync.wfRef.MapTemplate template);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AssingDocToMap", ReplyAction="http://tempuri.org/IFrontEndWCF/AssingDocToMapResponse")]
        bool AssingDocToMap(System.Collections.Generic.List<System.Guid> Docs, System.Guid Map, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AssingDocToMap", ReplyAction="http://tempuri.org/IFrontEndWCF/AssingDocToMapResponse")]
        System.Threading.Tasks.Task<bool> AssingDocToMapAsync(System.Collections.Generic.List<System.Guid> Docs, System.Guid Map, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AssingMapToMap", ReplyAction="http://tempuri.org/IFrontEndWCF/AssingMapToMapResponse")]
        bool AssingMapToMap(System.Guid SubMap, System.Guid ParentMap, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/AssingMapToMap", ReplyAction="http://tempuri.org/IFrontEndWCF/AssingMapToMapResponse")]
        System.Threading.Tasks.Task<bool> AssingMapToMapAsync(System.Guid SubMap, System.Guid ParentMap, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeDeputy", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeDeputyResponse")]
        EpicResponse ChangeDeputy(System.Guid user, System.Guid deputy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeDeputy", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeDeputyResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> ChangeDeputyAsync(System.Guid user, System.Guid deputy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeAutoOpen", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeAutoOpenResponse")]
        EpicResponse ChangeAutoOpen(System.Guid user, bool AutoOpen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ChangeAutoOpen", ReplyAction="http://tempuri.org/IFrontEndWCF/ChangeAutoOpenResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> ChangeAutoOpenAsync(System.Guid user, bool AutoOpen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CopyMap", ReplyAction="http://tempuri.org/IFrontEndWCF/CopyMapResponse")]
        EpicResponse CopyMap(System.Guid mapID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CopyMap", ReplyAction="http://tempuri.org/IFrontEndWCF/CopyMapResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> CopyMapAsync(System.Guid mapID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateMap", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateMapResponse")]
        System.Guid CreateMap(string name, string description, System.DateTime endDate, WorkFlowUserSync.wfRef.UserAssignment users, System.Collections.Generic.List<WorkFlowUserSync.wfRef.MapAttribute> atts, string type, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/CreateMap", ReplyAction="http://tempuri.org/IFrontEndWCF/CreateMapResponse")]
        System.Threading.Tasks.Task<System.Guid> CreateMapAsync(string name, string description, System.DateTime endDate, WorkFlowUserSync.wfRef.UserAssignment users, System.Collections.Generic.List<WorkFlowUserSync.wfRef.MapAttribute> atts, string type, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DebugWrite", ReplyAction="http://tempuri.org/IFrontEndWCF/DebugWriteResponse")]
        string DebugWrite(string write);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DebugWrite", ReplyAction="http://tempuri.org/IFrontEndWCF/DebugWriteResponse")]
        System.Threading.Tasks.Task<string> DebugWriteAsync(string write);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DeleteDocOrMap", ReplyAction="http://tempuri.org/IFrontEndWCF/DeleteDocOrMapResponse")]
        bool DeleteDocOrMap(System.Collections.Generic.List<System.Guid> docOrMap, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/DeleteDocOrMap", ReplyAction="http://tempuri.org/IFrontEndWCF/DeleteDocOrMapResponse")]
        System.Threading.Tasks.Task<bool> DeleteDocOrMapAsync(System.Collections.Generic.List<System.Guid> docOrMap, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/EditTask", ReplyAction="http://tempuri.org/IFrontEndWCF/EditTaskResponse")]
        TaskResponse EditTask(WorkFlowUserSync.wfRef.UserSession userSession, System.Guid TaskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/EditTask", ReplyAction="http://tempuri.org/IFrontEndWCF/EditTaskResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskResponse> EditTaskAsync(WorkFlowUserSync.wfRef.UserSession userSession, System.Guid TaskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/FinishStream", ReplyAction="http://tempuri.org/IFrontEndWCF/FinishStreamResponse")]
        bool FinishStream(System.Guid DownloadID, WorkFlowUserSync.wfRef.MapFile mf, WorkFlowUserSync.wfRef.UserAssignment users);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/FinishStream", ReplyAction="http://tempuri.org/IFrontEndWCF/FinishStreamResponse")]
        System.Threading.Tasks.Task<bool> FinishStreamAsync(System.Guid DownloadID, WorkFlowUserSync.wfRef.MapFile mf, WorkFlowUserSync.wfRef.UserAssignment users);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ForceSend", ReplyAction="http://tempuri.org/IFrontEndWCF/ForceSendResponse")]
        bool ForceSend(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/ForceSend", ReplyAction="http://tempuri.org/IFrontEndWCF/ForceSendResponse")]
        System.Threading.Tasks.Task<bool> ForceSendAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetADUsers", ReplyAction="http://tempuri.org/IFrontEndWCF/GetADUsersResponse")]
        UserSessionsResponse GetADUsers(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetADUsers", ReplyAction="http://tempuri.org/IFrontEndWCF/GetADUsersResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserSessionsResponse> GetADUsersAsync(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetDownloadTicket", ReplyAction="http://tempuri.org/IFrontEndWCF/GetDownloadTicketResponse")]
        DownloadTicket GetDownloadTicket(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetDownloadTicket", ReplyAction="http://tempuri.org/IFrontEndWCF/GetDownloadTicketResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.DownloadTicket> GetDownloadTicketAsync(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetJobs", ReplyAction="http://tempuri.org/IFrontEndWCF/GetJobsResponse")]
        EpicResponse GetJobs(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetJobs", ReplyAction="http://tempuri.org/IFrontEndWCF/GetJobsResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> GetJobsAsync(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetMap", ReplyAction="http://tempuri.org/IFrontEndWCF/GetMapResponse")]
        MapResponse GetMap(System.Guid MapID, string user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetMap", ReplyAction="http://tempuri.org/IFrontEndWCF/GetMapResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.MapResponse> GetMapAsync(System.Guid MapID, string user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetMapFiles", ReplyAction="http://tempuri.org/IFrontEndWCF/GetMapFilesResponse")]
        System.Collections.Generic.List<WorkFlowUserSync.wfRef.FUMFile> GetMapFiles(System.Guid mapID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetMapFiles", ReplyAction="http://tempuri.org/IFrontEndWCF/GetMapFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.FUMFile>> GetMapFilesAsync(System.Guid mapID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetNext", ReplyAction="http://tempuri.org/IFrontEndWCF/GetNextResponse")]
        System.Collections.Generic.List<WorkFlowUserSync.wfRef.FJob> GetNext(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetNext", ReplyAction="http://tempuri.org/IFrontEndWCF/GetNextResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.FJob>> GetNextAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTask", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskResponse")]
        TaskResponse GetTask(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTask", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskResponse> GetTaskAsync(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTaskAttributes", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskAttributesResponse")]
        AttributeResponse GetTaskAttributes(System.Guid TaskID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTaskAttributes", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTaskAttributesResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.AttributeResponse> GetTaskAttributesAsync(System.Guid TaskID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTemplate", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTemplateResponse")]
        WorkFlowUserSync.wfRef.MapTemplate GetTemplate(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetTemplate", ReplyAction="http://tempuri.org/IFrontEndWCF/GetTemplateResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.MapTemplate> GetTemplateAsync(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUser", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserResponse")]
        UserRegistResponse GetUser(System.Guid userGuid, System.Guid Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUser", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserRegistResponse> GetUserAsync(System.Guid userGuid, System.Guid Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUserStats", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserStatsResponse")]
        UserSessionsResponse GetUserStats(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/GetUserStats", ReplyAction="http://tempuri.org/IFrontEndWCF/GetUserStatsResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserSessionsResponse> GetUserStatsAsync(WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Inject", ReplyAction="http://tempuri.org/IFrontEndWCF/InjectResponse")]
        bool Inject(System.Collections.Generic.List<WorkFlowUserSync.wfRef.UserSession> users);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Inject", ReplyAction="http://tempuri.org/IFrontEndWCF/InjectResponse")]
        System.Threading.Tasks.Task<bool> InjectAsync(System.Collections.Generic.List<WorkFlowUserSync.wfRef.UserSession> users);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/IsInUse", ReplyAction="http://tempuri.org/IFrontEndWCF/IsInUseResponse")]
        UserInformationResponse IsInUse(System.Guid task, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/IsInUse", ReplyAction="http://tempuri.org/IFrontEndWCF/IsInUseResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserInformationResponse> IsInUseAsync(System.Guid task, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KeepAlive", ReplyAction="http://tempuri.org/IFrontEndWCF/KeepAliveResponse")]
        void KeepAlive(WorkFlowUserSync.wfRef.UserSession us);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KeepAlive", ReplyAction="http://tempuri.org/IFrontEndWCF/KeepAliveResponse")]
        System.Threading.Tasks.Task KeepAliveAsync(WorkFlowUserSync.wfRef.UserSession us);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KickMe", ReplyAction="http://tempuri.org/IFrontEndWCF/KickMeResponse")]
        void KickMe(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/KickMe", ReplyAction="http://tempuri.org/IFrontEndWCF/KickMeResponse")]
        System.Threading.Tasks.Task KickMeAsync(System.Guid userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Login", ReplyAction="http://tempuri.org/IFrontEndWCF/LoginResponse")]
        EpicResponse Login(string Username, string PasswordCrypted, string DomainServerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/Login", ReplyAction="http://tempuri.org/IFrontEndWCF/LoginResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> LoginAsync(string Username, string PasswordCrypted, string DomainServerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/PerformAXLogin", ReplyAction="http://tempuri.org/IFrontEndWCF/PerformAXLoginResponse")]
        EpicResponse PerformAXLogin(string userLoginName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/PerformAXLogin", ReplyAction="http://tempuri.org/IFrontEndWCF/PerformAXLoginResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> PerformAXLoginAsync(string userLoginName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RemoveFileFromJob", ReplyAction="http://tempuri.org/IFrontEndWCF/RemoveFileFromJobResponse")]
        bool RemoveFileFromJob(System.Guid WfId, System.Guid JiD, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RemoveFileFromJob", ReplyAction="http://tempuri.org/IFrontEndWCF/RemoveFileFromJobResponse")]
        System.Threading.Tasks.Task<bool> RemoveFileFromJobAsync(System.Guid WfId, System.Guid JiD, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RenameFile", ReplyAction="http://tempuri.org/IFrontEndWCF/RenameFileResponse")]
        bool RenameFile(System.Guid ID, string newFileName, System.Guid user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/RenameFile", ReplyAction="http://tempuri.org/IFrontEndWCF/RenameFileResponse")]
        System.Threading.Tasks.Task<bool> RenameFileAsync(System.Guid ID, string newFileName, System.Guid user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveImageStream", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveImageStreamResponse")]
        bool SaveImageStream(System.Collections.Generic.List<byte> filetransport, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveImageStream", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveImageStreamResponse")]
        System.Threading.Tasks.Task<bool> SaveImageStreamAsync(System.Collections.Generic.List<byte> filetransport, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveLastTab", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveLastTabResponse")]
        EpicResponse SaveLastTab(WorkFlowUserSync.wfRef.UserSession userSession, string lastTab);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveLastTab", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveLastTabResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveLastTabAsync(WorkFlowUserSync.wfRef.UserSession userSession, string lastTab);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveMap", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveMapResponse")]
        void SaveMap(WorkFlowUserSync.wfRef.Map mapToSave, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveMap", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveMapResponse")]
        System.Threading.Tasks.Task SaveMapAsync(WorkFlowUserSync.wfRef.Map mapToSave, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveTask", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveTaskResponse")]
        EpicResponse SaveTask(WorkFlowUserSync.wfRef.Job jobToSave, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveTask", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveTaskResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveTaskAsync(WorkFlowUserSync.wfRef.Job jobToSave, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveUserOrder", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveUserOrderResponse")]
        EpicResponse SaveUserOrder(WorkFlowUserSync.wfRef.UserSortDefinition userSort, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SaveUserOrder", ReplyAction="http://tempuri.org/IFrontEndWCF/SaveUserOrderResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveUserOrderAsync(WorkFlowUserSync.wfRef.UserSortDefinition userSort, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasourceResponse")]
        System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem> SearchInSQLDatasource(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInSQLDatasourceResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem>> SearchInSQLDatasourceAsync(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInDatasourceResponse")]
        System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem> SearchInDatasource(string filter, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SearchInDatasource", ReplyAction="http://tempuri.org/IFrontEndWCF/SearchInDatasourceResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem>> SearchInDatasourceAsync(string filter, string ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SendJobToUser", ReplyAction="http://tempuri.org/IFrontEndWCF/SendJobToUserResponse")]
        EpicResponse SendJobToUser(System.Guid newUseId, System.Guid jobId, WorkFlowUserSync.wfRef.UserSession userSessin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SendJobToUser", ReplyAction="http://tempuri.org/IFrontEndWCF/SendJobToUserResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SendJobToUserAsync(System.Guid newUseId, System.Guid jobId, WorkFlowUserSync.wfRef.UserSession userSessin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetMapFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetMapFreeResponse")]
        void SetMapFree(System.Guid mapGuid, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetMapFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetMapFreeResponse")]
        System.Threading.Tasks.Task SetMapFreeAsync(System.Guid mapGuid, System.Guid ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetTaskFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetTaskFreeResponse")]
        EpicResponse SetTaskFree(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/SetTaskFree", ReplyAction="http://tempuri.org/IFrontEndWCF/SetTaskFreeResponse")]
        System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SetTaskFreeAsync(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/TaskExists", ReplyAction="http://tempuri.org/IFrontEndWCF/TaskExistsResponse")]
        CheckResponse TaskExists(string UniqueIdentifier, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/TaskExists", ReplyAction="http://tempuri.org/IFrontEndWCF/TaskExistsResponse")]
        System.Threading.Tasks.Task<CheckResponse> TaskExistsAsync(string UniqueIdentifier, WorkFlowUserSync.wfRef.UserSession userSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/UnleashDoc", ReplyAction="http://tempuri.org/IFrontEndWCF/UnleashDocResponse")]
        bool UnleashDoc(System.Collections.Generic.List<System.Guid> FileID, System.Guid User);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/UnleashDoc", ReplyAction="http://tempuri.org/IFrontEndWCF/UnleashDocResponse")]
        System.Threading.Tasks.Task<bool> UnleashDocAsync(System.Collections.Generic.List<System.Guid> FileID, System.Guid User);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/UnlinkMap", ReplyAction="http://tempuri.org/IFrontEndWCF/UnlinkMapResponse")]
        bool UnlinkMap(System.Collections.Generic.List<System.Guid> ID, System.Guid user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFrontEndWCF/UnlinkMap", ReplyAction="http://tempuri.org/IFrontEndWCF/UnlinkMapResponse")]
        System.Threading.Tasks.Task<bool> UnlinkMapAsync(System.Collections.Generic.List<System.Guid> ID, System.Guid user);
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
        void PushJobsToUser(System.Collections.Generic.List<WorkFlowUserSync.wfRef.FJob> jobs);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/UpdateMaps")]
        void UpdateMaps(System.Collections.Generic.Dictionary<System.Guid, WorkFlowUserSync.wfRef.FMap> maps, System.Guid user);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/UpdateTemplates")]
        void UpdateTemplates(System.Collections.Generic.List<WorkFlowUserSync.wfRef.MapTemplate> templates);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IFrontEndWCF/UpdateUndefinedDocs")]
        void UpdateUndefinedDocs(System.Collections.Generic.List<WorkFlowUserSync.wfRef.FUMFile> maps);
    }
}
