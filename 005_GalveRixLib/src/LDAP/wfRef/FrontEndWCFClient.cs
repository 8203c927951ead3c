namespace WorkFlowUserSync.wfRef
{
    using GalveRixLib;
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

        public GalveRixLib.EpicResponse AddAttributeToJob(System.Guid jobId, GalveRixLib.WFAttribute attribute, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddAttributeToJob(jobId, attribute, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> AddAttributeToJobAsync(System.Guid jobId, GalveRixLib.WFAttribute attribute, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddAttributeToJobAsync(jobId, attribute, userSession);
        }

        public GalveRixLib.EpicResponse AddFileToJob(System.Guid jobId, string fileName, string Base64String, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddFileToJob(jobId, fileName, Base64String, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> AddFileToJobAsync(System.Guid jobId, string fileName, string Base64String, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddFileToJobAsync(jobId, fileName, Base64String, userSession);
        }

        public GalveRixLib.TaskOperationResponse AddJob(GalveRixLib.Job j, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddJob(j, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.TaskOperationResponse> AddJobAsync(GalveRixLib.Job j, GalveRixLib.UserSession userSession)
        {
            return base.Channel.AddJobAsync(j, userSession);
        }

        public GalveRixLib.EpicResponse CreateJob(System.Collections.Generic.List<string> wfTypes, GalveRixLib.UserSession userSession)
        {
            return base.Channel.CreateJob(wfTypes, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> CreateJobAsync(System.Collections.Generic.List<string> wfTypes, GalveRixLib.UserSession userSession)
        {
            return base.Channel.CreateJobAsync(wfTypes, userSession);
        }

        public GalveRixLib.EpicResponse ChangeDeputy(System.Guid user, System.Guid deputy)
        {
            return base.Channel.ChangeDeputy(user, deputy);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> ChangeDeputyAsync(System.Guid user, System.Guid deputy)
        {
            return base.Channel.ChangeDeputyAsync(user, deputy);
        }

        public GalveRixLib.EpicResponse ChangeAutoOpen(System.Guid user, bool AutoOpen)
        {
            return base.Channel.ChangeAutoOpen(user, AutoOpen);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> ChangeAutoOpenAsync(System.Guid user, bool AutoOpen)
        {
            return base.Channel.ChangeAutoOpenAsync(user, AutoOpen);
        }

        public string DebugWrite(string write)
        {
            return base.Channel.DebugWrite(write);
        }

        public System.Threading.Tasks.Task<string> DebugWriteAsync(string write)
        {
            return base.Channel.DebugWriteAsync(write);
        }

        public GalveRixLib.TaskResponse EditTask(GalveRixLib.UserSession userSession, System.Guid TaskID)
        {
            return base.Channel.EditTask(userSession, TaskID);
        }

        public System.Threading.Tasks.Task<GalveRixLib.TaskResponse> EditTaskAsync(GalveRixLib.UserSession userSession, System.Guid TaskID)
        {
            return base.Channel.EditTaskAsync(userSession, TaskID);
        }

        public bool ForceSend(System.Guid userID)
        {
            return base.Channel.ForceSend(userID);
        }

        public System.Threading.Tasks.Task<bool> ForceSendAsync(System.Guid userID)
        {
            return base.Channel.ForceSendAsync(userID);
        }

        public GalveRixLib.UserSessionsResponse GetADUsers(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetADUsers(userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.UserSessionsResponse> GetADUsersAsync(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetADUsersAsync(userSession);
        }

        public GalveRixLib.DownloadTicket GetDownloadTicket(System.Guid id)
        {
            return base.Channel.GetDownloadTicket(id);
        }

        public System.Threading.Tasks.Task<GalveRixLib.DownloadTicket> GetDownloadTicketAsync(System.Guid id)
        {
            return base.Channel.GetDownloadTicketAsync(id);
        }

        public GalveRixLib.EpicResponse GetJobs(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetJobs(userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> GetJobsAsync(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetJobsAsync(userSession);
        }

        public System.Collections.Generic.List<GalveRixLib.FJob> GetNext(System.Guid userID)
        {
            return base.Channel.GetNext(userID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<GalveRixLib.FJob>> GetNextAsync(System.Guid userID)
        {
            return base.Channel.GetNextAsync(userID);
        }

        public GalveRixLib.AttributeResponse GetTaskAttributes(System.Guid TaskID, GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetTaskAttributes(TaskID, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.AttributeResponse> GetTaskAttributesAsync(System.Guid TaskID, GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetTaskAttributesAsync(TaskID, userSession);
        }

        public GalveRixLib.UserRegistResponse GetUser(System.Guid userGuid, System.Guid Request)
        {
            return base.Channel.GetUser(userGuid, Request);
        }

        public System.Threading.Tasks.Task<GalveRixLib.UserRegistResponse> GetUserAsync(System.Guid userGuid, System.Guid Request)
        {
            return base.Channel.GetUserAsync(userGuid, Request);
        }

        public GalveRixLib.UserSessionsResponse GetUserStats(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetUserStats(userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.UserSessionsResponse> GetUserStatsAsync(GalveRixLib.UserSession userSession)
        {
            return base.Channel.GetUserStatsAsync(userSession);
        }

        /// <summary>A directory sync unless isLDAP is false, as the server's Inject defaults it.</summary>
        public bool Inject(System.Collections.Generic.List<GalveRixLib.UserSession> users, bool isLDAP = true)
        {
            return base.Channel.Inject(users, isLDAP);
        }

        public System.Threading.Tasks.Task<bool> InjectAsync(System.Collections.Generic.List<GalveRixLib.UserSession> users, bool isLDAP = true)
        {
            return base.Channel.InjectAsync(users, isLDAP);
        }

        public GalveRixLib.UserInformationResponse IsInUse(System.Guid task, GalveRixLib.UserSession userSession)
        {
            return base.Channel.IsInUse(task, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.UserInformationResponse> IsInUseAsync(System.Guid task, GalveRixLib.UserSession userSession)
        {
            return base.Channel.IsInUseAsync(task, userSession);
        }

        public void KeepAlive(GalveRixLib.UserSession us)
        {
            base.Channel.KeepAlive(us);
        }

        public System.Threading.Tasks.Task KeepAliveAsync(GalveRixLib.UserSession us)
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

        public GalveRixLib.EpicResponse Login(string Username, string PasswordCrypted, string DomainServerName)
        {
            return base.Channel.Login(Username, PasswordCrypted, DomainServerName);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> LoginAsync(string Username, string PasswordCrypted, string DomainServerName)
        {
            return base.Channel.LoginAsync(Username, PasswordCrypted, DomainServerName);
        }

        public GalveRixLib.EpicResponse PerformAXLogin(string userLoginName)
        {
            return base.Channel.PerformAXLogin(userLoginName);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> PerformAXLoginAsync(string userLoginName)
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

        public bool SaveImageStream(System.Collections.Generic.List<byte> filetransport, System.Guid ID)
        {
            return base.Channel.SaveImageStream(filetransport, ID);
        }

        public System.Threading.Tasks.Task<bool> SaveImageStreamAsync(System.Collections.Generic.List<byte> filetransport, System.Guid ID)
        {
            return base.Channel.SaveImageStreamAsync(filetransport, ID);
        }

        public GalveRixLib.EpicResponse SaveLastTab(GalveRixLib.UserSession userSession, string lastTab)
        {
            return base.Channel.SaveLastTab(userSession, lastTab);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveLastTabAsync(GalveRixLib.UserSession userSession, string lastTab)
        {
            return base.Channel.SaveLastTabAsync(userSession, lastTab);
        }

        public GalveRixLib.EpicResponse SaveTask(GalveRixLib.Job jobToSave, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SaveTask(jobToSave, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveTaskAsync(GalveRixLib.Job jobToSave, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SaveTaskAsync(jobToSave, userSession);
        }

        public GalveRixLib.EpicResponse SaveUserOrder(GalveRixLib.UserSortDefinition userSort, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SaveUserOrder(userSort, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SaveUserOrderAsync(GalveRixLib.UserSortDefinition userSort, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SaveUserOrderAsync(userSort, userSession);
        }

        public System.Collections.Generic.List<GalveRixLib.AutoCompleteItem> SearchInSQLDatasource(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID)
        {
            return base.Channel.SearchInSQLDatasource(filter, args, ID);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<GalveRixLib.AutoCompleteItem>> SearchInSQLDatasourceAsync(string filter, System.Collections.Generic.Dictionary<string, string> args, string ID)
        {
            return base.Channel.SearchInSQLDatasourceAsync(filter, args, ID);
        }

        public GalveRixLib.EpicResponse SendJobToUser(System.Guid newUseId, System.Guid jobId, GalveRixLib.UserSession userSessin)
        {
            return base.Channel.SendJobToUser(newUseId, jobId, userSessin);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SendJobToUserAsync(System.Guid newUseId, System.Guid jobId, GalveRixLib.UserSession userSessin)
        {
            return base.Channel.SendJobToUserAsync(newUseId, jobId, userSessin);
        }

        public GalveRixLib.EpicResponse SetTaskFree(System.Guid JobID, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SetTaskFree(JobID, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.EpicResponse> SetTaskFreeAsync(System.Guid JobID, GalveRixLib.UserSession userSession)
        {
            return base.Channel.SetTaskFreeAsync(JobID, userSession);
        }

        public GalveRixLib.CheckResponse TaskExists(string UniqueIdentifier, GalveRixLib.UserSession userSession)
        {
            return base.Channel.TaskExists(UniqueIdentifier, userSession);
        }

        public System.Threading.Tasks.Task<GalveRixLib.CheckResponse> TaskExistsAsync(string UniqueIdentifier, GalveRixLib.UserSession userSession)
        {
            return base.Channel.TaskExistsAsync(UniqueIdentifier, userSession);
        }

    }
}
