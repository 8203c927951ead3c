namespace WorkFlowUserSync.wfRef
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FrontEndWCFClient : System.ServiceModel.DuplexClientBase<IFrontEndWCF>, IFrontEndWCF
    {

        public FrontEndWCFClient(System.ServiceModel.InstanceContext callbackInstance) :
                base(callbackInstance)
        {
        }

        public FrontEndWCFClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
                base(callbackInstance, endpointConfigurationName)
        {
        }

        public FrontEndWCFClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) :
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }

        public FrontEndWCFClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }

        public FrontEndWCFClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(callbackInstance, binding, remoteAddress)
        {
        }

        public WorkFlowUserSync.wfRef.EpicResponse AddAttributeToJob(System.Guid jobId, WorkFlowUserSync.wfRef.WFAttribute attribute, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddAttributeToJob(jobId, attribute, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> AddAttributeToJobAsync(System.Guid jobId, WorkFlowUserSync.wfRef.WFAttribute attribute, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddAttributeToJobAsync(jobId, attribute, userSession);
        }

        public WorkFlowUserSync.wfRef.EpicResponse AddFileToJob(System.Guid jobId, string fileName, string Base64String, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddFileToJob(jobId, fileName, Base64String, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> AddFileToJobAsync(System.Guid jobId, string fileName, string Base64String, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddFileToJobAsync(jobId, fileName, Base64String, userSession);
        }

        public WorkFlowUserSync.wfRef.TaskOperationResponse AddJob(WorkFlowUserSync.wfRef.Job j, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddJob(j, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskOperationResponse> AddJobAsync(WorkFlowUserSync.wfRef.Job j, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.AddJobAsync(j, userSession);
        }

        public WorkFlowUserSync.wfRef.EpicResponse CreateJob(System.Collections.Generic.List<string> wfTypes, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.CreateJob(wfTypes, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> CreateJobAsync(System.Collections.Generic.List<string> wfTypes, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.CreateJobAsync(wfTypes, userSession);
        }

        public bool AddNewTemplate(WorkFlowUserSync.wfRef.MapTemplate template)
        {
            return base.Channel.AddNewTemplate(template);
        }

        public System.Threading.Tasks.Task<bool> AddNewTemplateAsync(WorkFlowUserSync.wfRef.MapTemplate template)
        {
            return base.Channel.AddNewTemplateAsync(template);
        }

        public bool AssingDocToMap(System.Collections.Generic.List<System.Guid> Docs, System.Guid Map, System.Guid ID)
        {
            return base.Channel.AssingDocToMap(Docs, Map, ID);
        }

        public System.Threading.Tasks.Task<bool> AssingDocToMapAsync(System.Collections.Generic.List<System.Guid> Docs, System.Guid Map, System.Guid ID)
        {
            return base.Channel.AssingDocToMapAsync(Docs, Map, ID);
        }

        public bool AssingMapToMap(System.Guid SubMap, System.Guid ParentMap, System.Guid ID)
        {
            return base.Channel.AssingMapToMap(SubMap, ParentMap, ID);
        }

        public System.Threading.Tasks.Task<bool> AssingMapToMapAsync(System.Guid SubMap, System.Guid ParentMap, System.Guid ID)
        {
            return base.Channel.AssingMapToMapAsync(SubMap, ParentMap, ID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse ChangeDeputy(System.Guid user, System.Guid deputy)
        {
            return base.Channel.ChangeDeputy(user, deputy);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> ChangeDeputyAsync(System.Guid user, System.Guid deputy)
        {
            return base.Channel.ChangeDeputyAsync(user, deputy);
        }

        public WorkFlowUserSync.wfRef.EpicResponse ChangeAutoOpen(System.Guid user, bool AutoOpen)
        {
            return base.Channel.ChangeAutoOpen(user, AutoOpen);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> ChangeAutoOpenAsync(System.Guid user, bool AutoOpen)
        {
            return base.Channel.ChangeAutoOpenAsync(user, AutoOpen);
        }

        public WorkFlowUserSync.wfRef.EpicResponse CopyMap(System.Guid mapID)
        {
            return base.Channel.CopyMap(mapID);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> CopyMapAsync(System.Guid mapID)
        {
            return base.Channel.CopyMapAsync(mapID);
        }

        public System.Guid CreateMap(string name, string description, System.DateTime endDate, WorkFlowUserSync.wfRef.UserAssignment users, System.Collections.Generic.List<WorkFlowUserSync.wfRef.MapAttribute> atts, string type, System.Guid ID)
        {
            return base.Channel.CreateMap(name, description, endDate, users, atts, type, ID);
        }

        public System.Threading.Tasks.Task<System.Guid> CreateMapAsync(string name, string description, System.DateTime endDate, WorkFlowUserSync.wfRef.UserAssignment users, System.Collections.Generic.List<WorkFlowUserSync.wfRef.MapAttribute> atts, string type, System.Guid ID)
        {
            return base.Channel.CreateMapAsync(name, description, endDate, users, atts, type, ID);
        }

        public string DebugWrite(string write)
        {
            return base.Channel.DebugWrite(write);
        }

        public System.Threading.Tasks.Task<string> DebugWriteAsync(string write)
        {
            return base.Channel.DebugWriteAsync(write);
        }

        public bool DeleteDocOrMap(System.Collections.Generic.List<System.Guid> docOrMap, System.Guid ID)
        {
            return base.Channel.DeleteDocOrMap(docOrMap, ID);
        }

        public System.Threading.Tasks.Task<bool> DeleteDocOrMapAsync(System.Collections.Generic.List<System.Guid> docOrMap, System.Guid ID)
        {
            return base.Channel.DeleteDocOrMapAsync(docOrMap, ID);
        }

        public WorkFlowUserSync.wfRef.TaskResponse EditTask(WorkFlowUserSync.wfRef.UserSession userSession, System.Guid TaskID)
        {
            return base.Channel.EditTask(userSession, TaskID);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskResponse> EditTaskAsync(WorkFlowUserSync.wfRef.UserSession userSession, System.Guid TaskID)
        {
            return base.Channel.EditTaskAsync(userSession, TaskID);
        }

        public bool FinishStream(System.Guid DownloadID, WorkFlowUserSync.wfRef.MapFile mf, WorkFlowUserSync.wfRef.UserAssignment users)
        {
            return base.Channel.FinishStream(DownloadID, mf, users);
        }

        public System.Threading.Tasks.Task<bool> FinishStreamAsync(System.Guid DownloadID, WorkFlowUserSync.wfRef.MapFile mf, WorkFlowUserSync.wfRef.UserAssignment users)
        {
            return base.Channel.FinishStreamAsync(DownloadID, mf, users);
        }

        public bool ForceSend(System.Guid userID)
        {
            return base.Channel.ForceSend(userID);
        }

        public System.Threading.Tasks.Task<bool> ForceSendAsync(System.Guid userID)
        {
            return base.Channel.ForceSendAsync(userID);
        }

        public WorkFlowUserSync.wfRef.UserSessionsResponse GetADUsers(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetADUsers(userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserSessionsResponse> GetADUsersAsync(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetADUsersAsync(userSession);
        }

        public WorkFlowUserSync.wfRef.DownloadTicket GetDownloadTicket(System.Guid id)
        {
            return base.Channel.GetDownloadTicket(id);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.DownloadTicket> GetDownloadTicketAsync(System.Guid id)
        {
            return base.Channel.GetDownloadTicketAsync(id);
        }

        public WorkFlowUserSync.wfRef.EpicResponse GetJobs(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetJobs(userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> GetJobsAsync(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetJobsAsync(userSession);
        }

        public WorkFlowUserSync.wfRef.MapResponse GetMap(System.Guid MapID, string user)
        {
            return base.Channel.GetMap(MapID, user);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.MapResponse> GetMapAsync(System.Guid MapID, string user)
        {
            return base.Channel.GetMapAsync(MapID, user);
        }

        public System.Collections.Generic.List<WorkFlowUserSync.wfRef.FUMFile> GetMapFiles(System.Guid mapID)
        {
            return base.Channel.GetMapFiles(mapID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.FUMFile>> GetMapFilesAsync(System.Guid mapID)
        {
            return base.Channel.GetMapFilesAsync(mapID);
        }

        public System.Collections.Generic.List<WorkFlowUserSync.wfRef.FJob> GetNext(System.Guid userID)
        {
            return base.Channel.GetNext(userID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.FJob>> GetNextAsync(System.Guid userID)
        {
            return base.Channel.GetNextAsync(userID);
        }

        public WorkFlowUserSync.wfRef.TaskResponse GetTask(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetTask(JobID, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.TaskResponse> GetTaskAsync(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetTaskAsync(JobID, userSession);
        }

        public WorkFlowUserSync.wfRef.AttributeResponse GetTaskAttributes(System.Guid TaskID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetTaskAttributes(TaskID, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.AttributeResponse> GetTaskAttributesAsync(System.Guid TaskID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetTaskAttributesAsync(TaskID, userSession);
        }

        public WorkFlowUserSync.wfRef.MapTemplate GetTemplate(string name)
        {
            return base.Channel.GetTemplate(name);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.MapTemplate> GetTemplateAsync(string name)
        {
            return base.Channel.GetTemplateAsync(name);
        }

        public WorkFlowUserSync.wfRef.UserRegistResponse GetUser(System.Guid userGuid, System.Guid Request)
        {
            return base.Channel.GetUser(userGuid, Request);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserRegistResponse> GetUserAsync(System.Guid userGuid, System.Guid Request)
        {
            return base.Channel.GetUserAsync(userGuid, Request);
        }

        public WorkFlowUserSync.wfRef.UserSessionsResponse GetUserStats(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetUserStats(userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserSessionsResponse> GetUserStatsAsync(WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.GetUserStatsAsync(userSession);
        }

        public bool Inject(System.Collections.Generic.List<WorkFlowUserSync.wfRef.UserSession> users)
        {
            return base.Channel.Inject(users);
        }

        public System.Threading.Tasks.Task<bool> InjectAsync(System.Collections.Generic.List<WorkFlowUserSync.wfRef.UserSession> users)
        {
            return base.Channel.InjectAsync(users);
        }

        public WorkFlowUserSync.wfRef.UserInformationResponse IsInUse(System.Guid task, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.IsInUse(task, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.UserInformationResponse> IsInUseAsync(System.Guid task, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.IsInUseAsync(task, userSession);
        }

        public void KeepAlive(WorkFlowUserSync.wfRef.UserSession us)
        {
            base.Channel.KeepAlive(us);
        }

        public System.Threading.Tasks.Task KeepAliveAsync(WorkFlowUserSync.wfRef.UserSession us)
        {
            return base.Channel.KeepAliveAsync(us);
        }

        public void KickMe(System.Guid userID)
        {
            base.Channel.KickMe(userID);
        }

        public System.Threading.Tasks.Task KickMeAsync(System.Guid userID)
        {
            return base.Channel.KickMeAsync(userID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse Login(string Username, string PasswordCrypted, string DomainServerName)
        {
            return base.Channel.Login(Username, PasswordCrypted, DomainServerName);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> LoginAsync(string Username, string PasswordCrypted, string DomainServerName)
        {
            return base.Channel.LoginAsync(Username, PasswordCrypted, DomainServerName);
        }

        public WorkFlowUserSync.wfRef.EpicResponse PerformAXLogin(string userLoginName)
        {
            return base.Channel.PerformAXLogin(userLoginName);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> PerformAXLoginAsync(string userLoginName)
        {
            return base.Channel.PerformAXLoginAsync(userLoginName);
        }

        public bool RemoveFileFromJob(System.Guid WfId, System.Guid JiD, string FileName)
        {
            return base.Channel.RemoveFileFromJob(WfId, JiD, FileName);
        }

        public System.Threading.Tasks.Task<bool> RemoveFileFromJobAsync(System.Guid WfId, System.Guid JiD, string FileName)
        {
            return base.Channel.RemoveFileFromJobAsync(WfId, JiD, FileName);
        }

        public bool RenameFile(System.Guid ID, string newFileName, System.Guid user)
        {
            return base.Channel.RenameFile(ID, newFileName, user);
        }

        public System.Threading.Tasks.Task<bool> RenameFileAsync(System.Guid ID, string newFileName, System.Guid user)
        {
            return base.Channel.RenameFileAsync(ID, newFileName, user);
        }

        public bool SaveImageStream(System.Collections.Generic.List<byte> filetransport, System.Guid ID)
        {
            return base.Channel.SaveImageStream(filetransport, ID);
        }

        public System.Threading.Tasks.Task<bool> SaveImageStreamAsync(System.Collections.Generic.List<byte> filetransport, System.Guid ID)
        {
            return base.Channel.SaveImageStreamAsync(filetransport, ID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse SaveLastTab(WorkFlowUserSync.wfRef.UserSession userSession, string lastTab)
        {
            return base.Channel.SaveLastTab(userSession, lastTab);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveLastTabAsync(WorkFlowUserSync.wfRef.UserSession userSession, string lastTab)
        {
            return base.Channel.SaveLastTabAsync(userSession, lastTab);
        }

        public void SaveMap(WorkFlowUserSync.wfRef.Map mapToSave, System.Guid ID)
        {
            base.Channel.SaveMap(mapToSave, ID);
        }

        public System.Threading.Tasks.Task SaveMapAsync(WorkFlowUserSync.wfRef.Map mapToSave, System.Guid ID)
        {
            return base.Channel.SaveMapAsync(mapToSave, ID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse SaveTask(WorkFlowUserSync.wfRef.Job jobToSave, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SaveTask(jobToSave, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveTaskAsync(WorkFlowUserSync.wfRef.Job jobToSave, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SaveTaskAsync(jobToSave, userSession);
        }

        public WorkFlowUserSync.wfRef.EpicResponse SaveUserOrder(WorkFlowUserSync.wfRef.UserSortDefinition userSort, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SaveUserOrder(userSort, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SaveUserOrderAsync(WorkFlowUserSync.wfRef.UserSortDefinition userSort, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SaveUserOrderAsync(userSort, userSession);
        }

        public System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem> SearchInSQLDatasource(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID)
        {
            return base.Channel.SearchInSQLDatasource(filter, args, ID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem>> SearchInSQLDatasourceAsync(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID)
        {
            return base.Channel.SearchInSQLDatasourceAsync(filter, args, ID);
        }

        public System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem> SearchInDatasource(string filter, string ID)
        {
            return base.Channel.SearchInDatasource(filter, ID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<WorkFlowUserSync.wfRef.AutoCompleteItem>> SearchInDatasourceAsync(string filter, string ID)
        {
            return base.Channel.SearchInDatasourceAsync(filter, ID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse SendJobToUser(System.Guid newUseId, System.Guid jobId, WorkFlowUserSync.wfRef.UserSession userSessin)
        {
            return base.Channel.SendJobToUser(newUseId, jobId, userSessin);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SendJobToUserAsync(System.Guid newUseId, System.Guid jobId, WorkFlowUserSync.wfRef.UserSession userSessin)
        {
            return base.Channel.SendJobToUserAsync(newUseId, jobId, userSessin);
        }

        public void SetMapFree(System.Guid mapGuid, System.Guid ID)
        {
            base.Channel.SetMapFree(mapGuid, ID);
        }

        public System.Threading.Tasks.Task SetMapFreeAsync(System.Guid mapGuid, System.Guid ID)
        {
            return base.Channel.SetMapFreeAsync(mapGuid, ID);
        }

        public WorkFlowUserSync.wfRef.EpicResponse SetTaskFree(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SetTaskFree(JobID, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.EpicResponse> SetTaskFreeAsync(System.Guid JobID, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.SetTaskFreeAsync(JobID, userSession);
        }

        public WorkFlowUserSync.wfRef.CheckResponse TaskExists(string UniqueIdentifier, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.TaskExists(UniqueIdentifier, userSession);
        }

        public System.Threading.Tasks.Task<WorkFlowUserSync.wfRef.CheckResponse> TaskExistsAsync(string UniqueIdentifier, WorkFlowUserSync.wfRef.UserSession userSession)
        {
            return base.Channel.TaskExistsAsync(UniqueIdentifier, userSession);
        }

        public bool UnleashDoc(System.Collections.Generic.List<System.Guid> FileID, System.Guid User)
        {
            return base.Channel.UnleashDoc(FileID, User);
        }

        public System.Threading.Tasks.Task<bool> UnleashDocAsync(System.Collections.Generic.List<System.Guid> FileID, System.Guid User)
        {
            return base.Channel.UnleashDocAsync(FileID, User);
        }

        public bool UnlinkMap(System.Collections.Generic.List<System.Guid> ID, System.Guid user)
        {
            return base.Channel.UnlinkMap(ID, user);
        }

        public System.Threading.Tasks.Task<bool> UnlinkMapAsync(System.Collections.Generic.List<System.Guid> ID, System.Guid user)
        {
            return base.Channel.UnlinkMapAsync(ID, user);
        }
    }
}
