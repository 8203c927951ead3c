using GalveRixLib;
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ServiceConsole
{
    /// <summary>
    /// The service of the external capture engine (DPC): build, read, search, finish and remove
    /// tasks, data-source lookups, annotations and stamps.
    /// </summary>
    [ServiceContract]
    public interface IDPCWcf
    {
        [OperationContract]
        bool AddActionToTask(Guid TaskID, ActionDef Action);

        [OperationContract]
        Job AddAttributeToJob(Guid jobId, WFAttribute attribute);

        [OperationContract]
        Job ChangeAttributeInJob(Guid jobId,string attributeCaption, string value);

        [OperationContract]
        TaskPropertiesResponse CopyTaskProperties(GalveRixLib.Models.TaskProperties TaskProperties, Guid sourceID, Guid destinationID);

        [OperationContract]
        bool AddFileToJob(Guid jobId, DocumentInfo file);

        [OperationContract]
        Job AddItemToJob(Guid jobId, ItemSet item);

        [OperationContract]
        List<KeyValue<Guid, Guid>> GetFilePositionRelations(Guid TaskID);

        [OperationContract]
        bool AddFilePositionRelation(Guid TaskID, Guid FileID, Guid PositionID);

        [OperationContract]
        Guid AddJob(Job j);

        [OperationContract]
        Job EditTask(UserSession userSession, Guid TaskID);

        [OperationContract]
        List<ActionDef> GetAllActionsFromTask(Guid TaskID);

        [OperationContract]
        List<DocumentInfo> GetFilesFromTask(Guid TaskID);

        [OperationContract]
        Job GetTask(Guid JobID);

        [OperationContract]
        List<WFAttribute> GetTaskAttributes(Guid TaskID);

        [OperationContract]
        List<ItemSet> GetTaskItems(Guid jobId);

        [OperationContract]
        void PublishJob(Guid jobId);

        [OperationContract]
        bool RemoveTask(Guid TaskID);

        [OperationContract]
        void FinishTask(Guid TaskId, Guid UserID, string Action, string Comment);

        [OperationContract]
        bool TaskExists(string UniqueIdentifier);

        [OperationContract]
        List<Job> SearchTasks(string query, bool ContainsAll);

        [OperationContract]
        List<Guid> SearchTasksAdvanced(SearchModel search);

        [OperationContract]
        List<Job> GetWorkFlowTasks(Guid WorkFlowID);

        [OperationContract]
        List<AutoCompleteItem> SearchInDatasource(string filter, Dictionary<string, string> args, string SourceID);

        [OperationContract]
        string DPCRestCall(string url, string content);

        [OperationContract]
        List<MandatoryDocumentsDescription> GetMandatoryDocuments(Guid jobId);

        [OperationContract]
        void AddMandatoryDocumentToTask(Guid TaskID, MandatoryDocumentsDescription mandatoryDocumentsDescription);

        [OperationContract]
        List<UserSession> GetUserStats();

        [OperationContract]
        List<UserInfo> GetUserInformation();

        [OperationContract]
        AnnotationResponse GetAnnotations(string workflowid, string fileid);

        [OperationContract]
        AnnotationResponse AddAnnotation(AnnotationModel annotation, string workflowid, string fileid);

        [OperationContract]
        AnnotationResponse AddStampAsAnnotation(AnnotationModel annotation, string workflowid, string fileid);

        [OperationContract]
        StampAsFile GetStampsDPC();

        [OperationContract]
        StampAsFile AddStampDPC(StampFileModel stamp);

        [OperationContract]
        StampAsFile UpdateStampDPC(StampFileModel stamp);

        [OperationContract]
        StampAsFile DeleteStampDPC(string stampID);
    }

    /// <summary>
    /// The cross-domain policy that Silverlight clients ask for.
    /// </summary>
    [ServiceContract]
    public interface IPolicy
    {
        [OperationContract, WebGet(UriTemplate = "/clientaccesspolicy.xml")]
        Stream GetSilverlightPolicy();
    }
}
