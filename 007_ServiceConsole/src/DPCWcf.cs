/*
 * Serves workflow tasks to a client and keeps PDF annotations and stamp images on disk. Most task
 * methods hand straight over to the static Core class. AddAttributeToJob first copies the typed
 * field a client fills (valBool, valString and so on) into the single Value field, and
 * GetTaskAttributes copies Value back out on the way to the client. Annotations are stored as one
 * JSON array per file at fileFolder + workflowid/annotations/fileid.json, and each add reads the
 * whole array, appends one entry and writes it all back. Stamps share one StampCFG.json list in
 * the stamp folder next to their image files, and the stamp methods read, change and rewrite that
 * list as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using System.IO;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.ServiceModel;

using GalveRixLib;
using GalveRixLib.Models;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceConsole
{
    /// <summary>
    /// Implements both IDPCWcf and IPolicy. It has no fields, so each call works only from its
    /// arguments, from Core and from the folder paths in Settings.settings.
    /// </summary>
    public class DPCWcf : IDPCWcf, IPolicy
    {
        /// <summary>
        /// Copies the captions sent in the DPC lists into the plain string lists, marks the first
        /// action of a task as its main action, and calls task.Save only when the task is already
        /// published. Returns true on every path that completes.
        /// </summary>
        public bool AddActionToTask(Guid TaskID, ActionDef Action)
        {
            // If Core.GetTask returns null, the first read of task.Actions below throws before
            // anything is added.
            Job task = Core.GetTask(TaskID);
            if (Action.GroupNames == null)
            {
                // Only a null GroupNames is replaced; names the client already sent are kept.
                Action.GroupNames = new List<EString>();
            }
            // MandatoryAttributes and MandatoryItemColumns are appended to, not replaced, so
            // entries already there stay and a caption sent twice is added twice.
            foreach (EString caption in Action.MandatoryAttributesDPC)
            {
                Action.MandatoryAttributes.Add(caption.str);
            }
            foreach (EString caption in Action.MandatoryItemColumnsDPC)
            {
                Action.MandatoryItemColumns.Add(caption.str);
            }
			// A task without an Actions list gets an empty one, so the count test below sees 0 and
			// the new action becomes the main one.
			if (task.Actions == null)
			{
                task.Actions = new List<ActionDef>();
            }
            // The first action on a task becomes main: with Actions empty, IsMainAction is true; a
            // second call on the same task sees Count 1 and sets false.
            if (task.Actions.Count == 0)
            {
                Action.IsMainAction = true;
            }
            else
            {
                Action.IsMainAction = false;
            }
            task.Actions.Add(Action);
            // An unpublished task is not saved here; the action is only added to the task object
            // returned above.
            if (task.IsPublished)
            {
                task.Save("", false);
            }
            return true;
        }

        /// <summary>
        /// Copies the value from the typed field that matches attribute.Type into Value before Core
        /// stores the attribute. It returns null in every case, so a caller gets no job back.
        /// </summary>
        public Job AddAttributeToJob(Guid jobId, WFAttribute attribute)
        {
            switch (attribute.Type)
            {
                case WFAttribute.AttributeType.BOOLEAN:
                    attribute.Value = attribute.valBool;
                    break;
                case WFAttribute.AttributeType.STRING:
                    attribute.Value = attribute.valString;
                    break;
                case WFAttribute.AttributeType.DATETIME:
                    // 1901-01-01 stands for "no date": it becomes null in both valDateTime and
                    // Value. Any other date is passed on unchanged.
                    if (attribute.valDateTime == new DateTime(1901, 1, 1))
                    {
                        attribute.valDateTime = null;
                    }
                    attribute.Value = attribute.valDateTime;
                    break;
                case WFAttribute.AttributeType.DECIMAL:
                    attribute.Value = attribute.valDouble;
                    break;
                case WFAttribute.AttributeType.INTEGER:
                    attribute.Value = attribute.valInt;
                    break;
                case WFAttribute.AttributeType.NOTHING:
                    attribute.Value = attribute.valString;
                    break;
                case WFAttribute.AttributeType.REGIONALSTRING:
                    attribute.Value = attribute.valString;
                    break;
                case WFAttribute.AttributeType.STRINGFROMLIST:
                    // valListString holds a '#'-separated list. An empty string gives an empty
                    // list rather than the single empty entry that Split would give. For "a#b" the
                    // list is ["a", "b"] and valString becomes "a". Value is not set in this case.
                    attribute.valList = attribute.valListString == "" ? new List<string>() : ConvertToDotNetList(attribute.valListString);

                    if (attribute.valList.Count > 0)
                    {
                        attribute.valString = attribute.valList[0];
                    }
                    break;
                case WFAttribute.AttributeType.STRINGLIST:
                    // Unlike STRINGFROMLIST there is no empty-string case here, so an empty
                    // valListString gives a list holding one empty string. Value takes valString,
                    // not the list.
                    attribute.valList = ConvertToDotNetList(attribute.valListString);

                    // valString must not be null here, or reading Length throws.
                    if (attribute.valString.Length >= 0)
                    {
                        attribute.Value = attribute.valString;
                    }
                    break;
            }

            // Core receives the attribute with Value filled according to its Type.
            Core.AddAttributeToJob(jobId, attribute);

            return null;
        }

        /// <summary>
        /// The new value goes to Core as a plain string; no typed conversion is done here, unlike
        /// AddAttributeToJob.
        /// </summary>
        public Job ChangeAttributeInJob(Guid jobId,string attributeCaption, string value)
        {
            return Core.ChangeAttributeInJob(jobId, attributeCaption,value);
        }

        /// <summary>
        /// Copies the parts of the source task selected by the TaskProperties flags into the
        /// destination task and stores it through Core.UpdateUnpublishedJob. Lists are merged with
        /// Union, which keeps the destination's entries first and drops duplicates, including
        /// duplicates already inside the destination. Attributes are replaced by fresh copies that
        /// belong to the destination. ErrorMsg names the id that is missing or the task that was
        /// not found.
        /// </summary>
        public TaskPropertiesResponse CopyTaskProperties(GalveRixLib.Models.TaskProperties TaskProperties, Guid sourceID, Guid destinationID)
        {
            TaskPropertiesResponse response = new TaskPropertiesResponse();
            // Starts as failure, so any path that does not reach the update below returns
            // ErrorOccurred true.
            response.ErrorOccurred = true;
            if (sourceID != Guid.Empty && destinationID != Guid.Empty)
            {
                Job source = Core.GetTask(sourceID);
                Job destination = Core.GetTask(destinationID);

                if (source != null && destination != null)
                {
                    if (TaskProperties.Action)
                    {
                        // Union throws if either Actions list is null. The same holds for each of
                        // the other merged lists below.
                        destination.Actions = destination.Actions.Union(source.Actions).ToList();
                    }
                    if (TaskProperties.Attributes)
                    {
                        // Each attribute is rebuilt with TaskID set to destinationID, so the
                        // copies carry the destination's id rather than the source's.
                        List<WFAttribute> attributeList = new List<WFAttribute>();
                        foreach (WFAttribute item in source.Attributes)
                        {
                            attributeList.Add(new WFAttribute()
                            {
                                TaskID = destinationID,
                                AllowSqlOnly = item.AllowSqlOnly,
                                AutoCompleteDataSource = item.AutoCompleteDataSource,
                                BorderColor = item.BorderColor,
                                valBool = item.valBool,
                                Caption = item.Caption,
                                Description = item.Description,
                                ExtendedDescription = item.ExtendedDescription,
                                IsMandatory = item.IsMandatory,
                                precision = item.precision,
                                IsSqlFilter = item.IsSqlFilter,
                                IsVisible = item.IsVisible,
                                QueryName = item.QueryName,
                                ReadOnly = item.ReadOnly,
                                RegEx = item.RegEx,
                                RegExExample = item.RegExExample,
                                Type = item.Type,
                                valDateTime = item.valDateTime,
                                valDouble = item.valDouble,
                                valInt = item.valInt,
                                valList = item.valList,
                                valListString = item.valListString,
                                valString = item.valString,
                                Value = item.Value,
                                MinValue = item.MinValue,
                                MaxValue = item.MaxValue,
                                ValueRangeActive = item.ValueRangeActive
                            });
                        } 
                        // The destination's own attributes are replaced, not merged like the other
                        // parts.
                        destination.Attributes = attributeList;
                    }
                    if (TaskProperties.Positions)
                    {
                        destination.Positions = destination.Positions.Union(source.Positions).ToList();
                    }
                        
                    if (TaskProperties.MandatoryDocuments)
                    {
                        destination.MandatoryDocuments = destination.MandatoryDocuments.Union(source.MandatoryDocuments).ToList();
                    }
                    if (TaskProperties.files)
                    {
                        // Files are the only list passed through DocumentInfo.Copy before the
                        // union.
                        destination.files = destination.files.Union(DocumentInfo.Copy(source.files)).ToList();
                    }
                    if (TaskProperties.Users)
                    {
                        destination.Users = destination.Users.Union(source.Users).ToList();
                    }
                    if (TaskProperties.Groups)
                    {
                        destination.Groups = destination.Groups.Union(source.Groups).ToList();
                    }
                    if (TaskProperties.FilePositionRelations)
                    {
                        destination.FilePositionRelations = destination.FilePositionRelations.Union(source.FilePositionRelations).ToList();
                    }
                   
                    // Reached only when both tasks were found. ErrorOccurred is cleared only if
                    // this call returns without throwing.
                    Core.UpdateUnpublishedJob(destination);

                    response.ErrorOccurred = false;
                }
                // These messages are checked after the merge, so when both tasks exist ErrorMsg is
                // never set.
                if (source == null && destination == null)
                {
                    response.ErrorMsg = "SourceTask and DestinationTask not found";
                }
                else if (source == null)
                {
                    response.ErrorMsg = "SourceTask not found";
                }
                else if (destination == null)
                {
                    response.ErrorMsg = "DestinationTask not found";
                }
            }
            // Checked outside the block above, so a missing id skips the lookups and still gets a
            // message. For example, an empty sourceID with a valid destinationID gives "SourceID
            // missing" and ErrorOccurred true.
            if (sourceID == Guid.Empty && destinationID == Guid.Empty)
            {
                response.ErrorMsg = "SourceID and DestinationID missing";
            }
            else if (sourceID == Guid.Empty)
            {
                response.ErrorMsg = "SourceID missing";
            }
            else if (destinationID == Guid.Empty)
            {
                response.ErrorMsg = "DestinationID missing";
            }
            return response;
           
        }

        public bool AddFileToJob(Guid jobId, DocumentInfo file)
        {
            // Passes the file to Core with the flag argument set to true.
            return Core.AddFileToJob(jobId, file, true);
        }

        /// <summary>
        /// Adds the item to the Positions list of the task that Core.GetTask returns. Nothing is
        /// saved here, and the method returns null.
        /// </summary>
        public Job AddItemToJob(Guid jobId, ItemSet item)
        {
            Job job = Core.GetTask(jobId);
            job.Positions.Add(item);

            return null;
        }

        /// <summary>
        /// Returns the task's relations when both the task and its list exist. Otherwise it returns
        /// a one-entry list whose Key and Value are both Guid.Empty, so the result is never empty
        /// and a caller can recognise the fallback by that pair.
        /// </summary>
        public List<KeyValue<Guid, Guid>> GetFilePositionRelations(Guid TaskID)
        {
            Job task = Core.GetTask(TaskID);
            if (task != null)
            {
                if (task.FilePositionRelations != null)
                {
                    return task.FilePositionRelations;
                }
            }
            List<KeyValue<Guid, Guid>> filePositionList = new List<KeyValue<Guid, Guid>>();
            KeyValue <Guid, Guid> newKeyValue = new KeyValue<Guid, Guid>()
            {
                Key = Guid.Empty,
                Value = Guid.Empty
            };
            filePositionList.Add(newKeyValue);
            return filePositionList;
        }
        /// <summary>
        /// Records that a file belongs to a position, but only when both ids are found in this
        /// task's files and Positions; otherwise it returns false and changes nothing. The pair is
        /// stored as Key = FileID and Value = PositionID. The list is not checked first, so adding
        /// the same pair twice stores it twice.
        /// </summary>
        public bool AddFilePositionRelation(Guid TaskID, Guid FileID, Guid PositionID)
        {
            Job task = Core.GetTask(TaskID);
            bool positionExists = false;
            bool fileExists = false;
            // A null task, Positions list or files list throws in these loops before anything is
            // changed.
            foreach (var Position in task.Positions)
            {
                if (Position.ID == PositionID)
                {
                    positionExists = true;
                    break;
                }
            }
            foreach (var file in task.files)
            {
                if (file.FileID == FileID)
                {
                    fileExists = true;
                    break;
                }
            }
            if (positionExists && fileExists)
            {
                KeyValue<Guid, Guid> newKeyValue = new KeyValue<Guid, Guid>()
                {
                    Key = FileID,
                    Value = PositionID
                };
                // A task sent without relations has none yet.
                task.FilePositionRelations = task.FilePositionRelations ?? new List<KeyValue<Guid, Guid>>();
                task.FilePositionRelations.Add(newKeyValue);
                // Saved at once with the same arguments AddActionToTask uses, whether or not the
                // task is published.
                task.Save("", false);
                return true;
            }
            return false;
        }
        public Guid AddJob(Job j)
        {
            // Returns the id that Core assigns to the new job.
            return Core.AddJob(j);
        }

        public Job EditTask(UserSession userSession, Guid TaskID)
        {
            return Core.EditTask(TaskID);
        }

        public List<ActionDef> GetAllActionsFromTask(Guid TaskID)
        {
            // These read straight from the result of Core.GetTask, so a null task throws.
            return Core.GetTask(TaskID).Actions;
        }

        public List<DocumentInfo> GetFilesFromTask(Guid TaskID)
        {
            return Core.GetTask(TaskID).files;
        }

        /// <summary>
        /// Logs the id to the console, then replaces the job's attributes with the list
        /// GetTaskAttributes builds, so the typed value fields a client reads are filled.
        /// </summary>
        public Job GetTask(Guid JobID)
        {

            Console.WriteLine("GetTask " + JobID.ToString());

            Job job = Core.GetTask(JobID);
            job.Attributes = GetTaskAttributes(job.ID);

            return job;
        }

        /// <summary>
        /// The reverse of AddAttributeToJob: for each attribute Core returns, it copies Value into
        /// the typed field that matches Type. The casts are unboxing casts. A Value of another
        /// boxed type throws InvalidCastException. A null Value for BOOLEAN or INTEGER throws
        /// NullReferenceException. Either one ends the whole call.
        /// </summary>
        public List<WFAttribute> GetTaskAttributes(Guid TaskID)
        {
            List<WFAttribute> retVal = new List<WFAttribute>();
            foreach (WFAttribute attribute in Core.GetTaskAttributes(TaskID))
            {
                switch (attribute.Type)
                {
                    case WFAttribute.AttributeType.BOOLEAN:
                        attribute.valBool = (bool)attribute.Value;
                        break;
                    case WFAttribute.AttributeType.DATETIME:
                        // A null Value stays a null date. The 1901-01-01 marker used on input is
                        // not restored here.
                        if (attribute.Value == null)
                        {
                            attribute.valDateTime = null;
                        }
                        else
                        {
                            attribute.valDateTime = (DateTime)attribute.Value;
                        }
                        break;
                    case WFAttribute.AttributeType.DECIMAL:
                        // Convert.ToDecimal accepts any numeric boxed type, unlike the casts
                        // around it. A boxed double 2.5 gives 2.5m, and a null Value gives 0.
                        attribute.valDouble = Convert.ToDecimal(attribute.Value);
                        break;
                    case WFAttribute.AttributeType.INTEGER:
                        attribute.valInt = (int)attribute.Value;
                        break;
                    case WFAttribute.AttributeType.NOTHING:
                    case WFAttribute.AttributeType.REGIONALSTRING:
                    case WFAttribute.AttributeType.STRING:
                        attribute.valString = (string)attribute.Value;
                        break;
                    case WFAttribute.AttributeType.STRINGFROMLIST:
                        // Value is not read here. The first entry of valList becomes valString,
                        // and a null valList throws.
                        if (attribute.valList.Count > 0)
                        {
                            attribute.valString = attribute.valList[0];
                        }
                        break;
                    case WFAttribute.AttributeType.STRINGLIST:
                        // Joined as Job.SaveAttributes joins them, without a trailing separator that
                        // would read back as one more, empty entry.
                        attribute.valListString = String.Join("#", attribute.valList);
                        // Value gets the single string valString, not the list.
                        attribute.Value = attribute.valString;
                        break;
                }

                retVal.Add(attribute);
            }

            return retVal;
        }

        public List<ItemSet> GetTaskItems(Guid jobId)
        {
            // Returns the task's Positions list as held on the object from Core.GetTask.
            return Core.GetTask(jobId).Positions;
        }

        public void PublishJob(Guid jobId)
        {
            Core.PublishJob(jobId);
        }

        public bool RemoveTask(Guid TaskID)
        {
            return Core.DeleteJob(TaskID);
        }

        public void FinishTask(Guid TaskId, Guid UserID, string Action, string Comment)
        {
            Core.FinishTask(TaskId, UserID, Action, Comment);
            return;
        }

        public bool TaskExists(string UniqueIdentifier)
        {
            return Core.TaskExists(UniqueIdentifier);
        }

        public List<Job> SearchTasks(string query, bool ContainsAll)
        {
            return Core.SearchTasks(query, ContainsAll);
        }

        public List<Guid> SearchTasksAdvanced(SearchModel search)
        {
            // Core.SearchTasksAdvanced is called with false, and only the ids of the jobs found
            // are returned.
            return Core.SearchTasksAdvanced(search, false).Select(j => j.ID).ToList();
        }

        /// <summary>
        /// Fills each job's typed attribute fields through GetTaskAttributes, which makes one Core
        /// call per job. It then sorts the list in place with JobCompare, so callers get the order
        /// JobCompare defines.
        /// </summary>
        public List<Job> GetWorkFlowTasks(Guid WorkFlowID)
        {
            List<Job> jobs = Core.GetWorkFlowTasks(WorkFlowID);
            foreach (Job job in jobs)
            {
                job.Attributes = GetTaskAttributes(job.ID);
            }

            jobs.Sort(new JobCompare());

            return jobs;

        }

        public List<AutoCompleteItem> SearchInDatasource(string filter, Dictionary<string, string> args, string SourceID)
        {
            // Logs the source id to the console, then lets Core run the search.
            Console.WriteLine("Search in Source '" + SourceID + "' from DPC");
            return Core.SearchInDatasource(filter,args,SourceID);
        }
        /// <summary>
        /// Sends content as the body of a PUT request with JSON headers and returns the response
        /// body as text. When the server answers with an error status, the body carried by the
        /// WebException is returned re-indented, so the caller gets the server's error payload
        /// instead of an exception. A failure with no response, such as a refused connection,
        /// leaves ex.Response null and the read throws out of this method. A non-JSON error body
        /// makes JToken.Parse throw.
        /// </summary>
        public string DPCRestCall(string url, string content)
        {
            // A REST call goes over http or https; another scheme (file:) would write a local file.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri target) || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
            {
                // A rejected URL is reported in the returned string, not by an exception, so the
                // caller receives it like any other response text.
                return "Invalid URL: " + url;
            }
            // A new client is built on each call, so the two headers below are set fresh every
            // time.
            var httpWebRequest = new WebClient();
            httpWebRequest.Headers.Add(HttpRequestHeader.ContentType, "application/json");
            httpWebRequest.Headers.Add(HttpRequestHeader.Accept, "application/json");
            string response;
            try
            {
                response = httpWebRequest.UploadString(url, "PUT", content);
            }
            catch (WebException ex)
            {
                var r = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                // For example, an error body {"error":"x"} comes back spread over indented lines.
                response = JToken.Parse(r).ToString(Formatting.Indented);
            }

            return response;
        }

        /// <summary>
        /// Returns a fixed cross-domain policy that lets any domain, with any request headers,
        /// reach every path under the root. It is returned as a stream of the XML's ASCII bytes.
        /// </summary>
        public System.IO.Stream GetSilverlightPolicy()
        {
            string policy = @"<?xml version=""1.0"" encoding=""utf-8""?>
            <access-policy>
            <cross-domain-access>
                <policy>
                    <allow-from http-request-headers=""*"">
                        <domain uri=""*""/>
                    </allow-from>
                    <grant-to>
                        <resource path=""/"" include-subpaths=""true""/>
                    </grant-to>
                </policy>
            </cross-domain-access>
            </access-policy>";

            return StringToStream(policy);
        }

        public List<MandatoryDocumentsDescription> GetMandatoryDocuments(Guid jobId)
        {
            return Core.GetMandatoryDocuments(jobId);
        }

        public void AddMandatoryDocumentToTask(Guid TaskID, MandatoryDocumentsDescription mandatoryDocumentsDescription)
        {
            Core.AddMandatoryDocumentToTask(TaskID, mandatoryDocumentsDescription);
        }

        /// <summary>
        /// Splits on '#' and keeps every piece, empty ones included: "a##b" gives ["a", "", "b"]
        /// and "" gives [""]. A null strList throws at Split. Lists joined with '#' in
        /// GetTaskAttributes come back unchanged, as long as no entry contains '#'.
        /// </summary>
        public static List<String> ConvertToDotNetList(string strList)
        {

            string[] list = strList.Split('#');

            List<String> retVal = new List<string>();

            foreach (string str in list)
            {
                retVal.Add(str);
            }

            return retVal;
        }

        private System.IO.Stream StringToStream(string s)
        {
            // ASCII encoding turns any non-ASCII character into '?'. The policy text is plain
            // ASCII, so none is lost.
            byte[] byteArray = Encoding.ASCII.GetBytes(s);
            return new MemoryStream(byteArray);
        }

        public List<UserSession> GetUserStats()
        {
            return Core.GetUserStats();
        }

        public List<UserInfo> GetUserInformation()
        {
            return UserInfo.GetAllUserInfo;
        }

        
        /// <summary>
        /// Reads the annotation array for one file, converts each entry to AnnotationModel, and
        /// fills a missing StampName from the stamp list. Both ids become parts of a path, so each
        /// must first pass IsFileNameOnly; an id containing '/' or other invalid file name
        /// characters, or equal to "." or "..", is refused before any path is built.
        /// </summary>
        public AnnotationResponse GetAnnotations(string workflowid, string fileid)
        {
            if (!IsFileNameOnly(workflowid) || !IsFileNameOnly(fileid))
            {
                return new AnnotationResponse()
                {
                    ErrorOccurred = true,
                    ErrorMsg = "Invalid workflow or file id.",
                    Annotations = new List<AnnotationModel>()
                };
            }
            List<AnnotationModel> resultList = new List<AnnotationModel>();
            List<AnnotationJSONModel> annotationJSONList = new List<AnnotationJSONModel>();

            string fileFolderPath = Settings.settings.fileFolder;
            // fileFolder is joined by plain concatenation, so it has to end with a separator. With
            // fileFolder C:\files\, workflow w1 and file f1, the path is
            // C:\files\w1/annotations/f1.json.
            string filePath = fileFolderPath + workflowid + "/annotations/" + fileid + ".json";
            AnnotationResponse response = new AnnotationResponse()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
                Annotations = new List<AnnotationModel>()
            };

            // A missing folder or file is reported as an error. Nothing is created here, unlike in
            // AddAnnotation.
            if (!Directory.Exists(fileFolderPath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "Couldn't find the file folder at the directory: " + fileFolderPath;
                return response;
            }
            if (!File.Exists(filePath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "Couldn't find the annotation file at the directory: " + filePath;
                return response;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string json = sr.ReadToEnd();

                    // An empty file, which AddAnnotation can leave behind when it rejects a
                    // request after creating the file, counts as an error with this message.
                    // Annotations is then set to an empty list.
                    if (string.IsNullOrEmpty(json))
                    {
                        response.ErrorOccurred = true;
                        response.ErrorMsg = "Keine Annotationen vorhanden.";
                    }
                    else
                    {
                        // A file that holds JSON null deserializes to null; the foreach then
                        // throws and the catch reports it.
                        annotationJSONList = JsonConvert.DeserializeObject<List<AnnotationJSONModel>>(json);
                        foreach (AnnotationJSONModel annotation in annotationJSONList)
                        {
                            AnnotationModel annotationItem = ConvertAnnotationJSONModel(annotation);
                            //Set the Stampname when it is empty in the JSON (for legacy reasons)
                            if (string.IsNullOrEmpty(annotationItem.StampName))
                            {
                                // Each annotation without a name costs one full read of
                                // StampCFG.json through GetStampByID, without image data. Both
                                // sides use Guid's default string form, so the ids compare as
                                // equal strings. An unknown StampID finds no stamp and leaves the
                                // name null, which the next step turns into an empty string.
                                StampFileModel StampItem = GetStampByID(annotationItem.StampID.ToString());
                                if (StampItem != null)
                                {
                                    annotationItem.StampName = StampItem.Name;
                                }
                            }

                            if (annotationItem.StampName == null)
                            {
                                annotationItem.StampName = string.Empty;
                            }
                            resultList.Add(annotationItem);
                        }

                    }
                }
                response.Annotations = resultList;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                response.ErrorOccurred = true;
                // The full exception text, stack trace included, goes back to the caller in
                // ErrorMsg.
                response.ErrorMsg = e.ToString();
            }

            return response;
        }


        /// <summary>
        /// Validates the request, builds the stored form with defaults for missing values, appends
        /// it to the file's JSON array, and returns every annotation now in the file. The folder
        /// and file are created before the position check, so a request refused by that check still
        /// leaves an empty file behind. annotation.Position is read outside the try, so a null
        /// Position throws to the caller instead of filling ErrorMsg.
        /// </summary>
        public AnnotationResponse AddAnnotation(AnnotationModel annotation, string workflowid, string fileid)
        {
            if (!IsFileNameOnly(workflowid) || !IsFileNameOnly(fileid))
            {
                return new AnnotationResponse()
                {
                    ErrorOccurred = true,
                    ErrorMsg = "Invalid workflow or file id.",
                    Annotations = new List<AnnotationModel>()
                };
            }
            List<AnnotationModel> resultList = new List<AnnotationModel>();

            List<AnnotationJSONModel> annotationJSONCollection = new List<AnnotationJSONModel>();
            AnnotationJSONModel newAnnotation = new AnnotationJSONModel();
            AnnotationPositionModel position = new AnnotationPositionModel();
            newAnnotation.Position = position;

            string fileFolderPath = Settings.settings.fileFolder;
            string filePath = fileFolderPath + workflowid + "/annotations/" + fileid + ".json";
            AnnotationResponse response = new AnnotationResponse()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
                Annotations = new List<AnnotationModel>()
            };

            if (!Directory.Exists(fileFolderPath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "Couldn't find the file folder at the directory: " + fileFolderPath;
                return response;
            }
            // Only fileFolder itself must already exist. The workflow's annotations folder below
            // it is created on demand, and CreateDirectory makes any missing levels.
            if (!Directory.Exists(fileFolderPath + workflowid + "/annotations/"))
            {
                Directory.CreateDirectory(fileFolderPath + workflowid + "/annotations/");
            }
            if (!File.Exists(filePath))
            {
                try
                {
                    // Dispose closes the handle File.Create opens, so the StreamReader below can
                    // open the new file.
                    File.Create(filePath).Dispose();
                }
                catch (Exception ex1)
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = ex1.ToString();
                    return response;
                }
            }
            // At least one of PdfPoints or HTMLCoords must hold values. If both are null or empty
            // the request is refused. If one is filled and the other is null, it passes, and the
            // null one is stored below as an empty array.
            if ((annotation.Position.PdfPoints == null || annotation.Position.PdfPoints.Length == 0) && (annotation.Position.HTMLCoords == null || annotation.Position.HTMLCoords.Length == 0))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "No values are set for either one of the Position Arrays.";
                return response;
            }

            try
            {
                if (string.IsNullOrEmpty(annotation.LastScale))
                {
                    newAnnotation.LastScale = null;
                }
                else
                {
                    newAnnotation.LastScale = annotation.LastScale;
                }
                // zIndex has a floor of 100: 5 becomes 100, while 250 stays 250.
                if (annotation.zIndex < 100)
                {
                    newAnnotation.zIndex = 100;
                }
                else
                {
                    newAnnotation.zIndex = annotation.zIndex;
                }
                newAnnotation.PageIndex = annotation.PageIndex;

                // An unset DateTime (MinValue) becomes the server's local time now. Dates are
                // stored as text in the dd-MM-yyyy HH:mm:ss form that ParseAnnotationDateTime
                // reads back, so fractions of a second are dropped.
                if (annotation.DateTime == null || annotation.DateTime == DateTime.MinValue)
                {
                    newAnnotation.DateTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                }
                else
                {
                    newAnnotation.DateTime = annotation.DateTime.ToString("dd-MM-yyyy HH:mm:ss");
                }
                // A caller-supplied ID is kept as sent. The file is not searched for it, so
                // sending the same ID twice stores two entries with that ID.
                if (annotation.ID == Guid.Empty)
                {
                    newAnnotation.ID = Guid.NewGuid().ToString();
                }
                else
                {
                    newAnnotation.ID = annotation.ID.ToString();
                }
                if (string.IsNullOrEmpty(annotation.Author))
                {
                    newAnnotation.Author = "";
                }
                else
                {
                    newAnnotation.Author = annotation.Author;
                }
                if (string.IsNullOrEmpty(annotation.Content))
                {
                    newAnnotation.Content = "";
                }
                else
                {
                    newAnnotation.Content = annotation.Content;
                }
                if (string.IsNullOrEmpty(annotation.Type))
                {
                    newAnnotation.Type = "Square";
                }
                else
                {
                    newAnnotation.Type = annotation.Type;
                }
                // Only stamp annotations, matched without regard to case, need a StampID, and that
                // id must name an entry in StampCFG.json. For other types StampID is left unset.
                if (newAnnotation.Type.ToLower() == "stamp")
                {
                    if (annotation.StampID == Guid.Empty)
                    {
                        response.ErrorOccurred = true;
                        response.ErrorMsg = "Annotation has no referenced stamp. Please set a stampID.";
                        return response;
                    }
                    else
                    {
                        newAnnotation.StampID = annotation.StampID.ToString();
                        bool stampExists = StampExists(newAnnotation.StampID);
                        if (!stampExists)
                        {
                            response.ErrorOccurred = true;
                            response.ErrorMsg = "Stamp with StampID: " + newAnnotation.StampID + " was not found.";
                            return response;
                        }
                    }
                }

                if (annotation.Position.PdfPoints != null)
                {
                    newAnnotation.Position.PdfPoints = annotation.Position.PdfPoints; 
                }
                else
                {
                    newAnnotation.Position.PdfPoints = new float[] { };
                }
                if (annotation.Position.HTMLCoords != null)
                {
                    newAnnotation.Position.HTMLCoords = annotation.Position.HTMLCoords;
                }
                else
                {
                    newAnnotation.Position.HTMLCoords = new float[] { };
                }
                string json = "";
                string jsonNew = "";
                // Reading, appending and serializing all happen inside the using block. The reader
                // is closed before WriteAllText replaces the contents, because writing while the
                // reader still holds the file open would fail.
                using (StreamReader sr = new StreamReader(filePath))
                {
                    json = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(json))
                    {
                        annotationJSONCollection = JsonConvert.DeserializeObject<List<AnnotationJSONModel>>(json);
                    }                    
                    annotationJSONCollection.Add(newAnnotation);
                    jsonNew = JsonConvert.SerializeObject(annotationJSONCollection, Newtonsoft.Json.Formatting.Indented);
                }
                File.WriteAllText(filePath, jsonNew);
                // The response lists every annotation in the file after the add, not only the new
                // one. Unlike GetAnnotations, this path does not fill a missing StampName.
                foreach (AnnotationJSONModel item in annotationJSONCollection)
                {
                    resultList.Add(ConvertAnnotationJSONModel(item));
                }
                response.Annotations = resultList;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
            }

            return response;
    }

        /// <summary>
        /// Follows the same steps as AddAnnotation, except that no stamp check is made. StampID and
        /// StampName are taken from the request as sent, whatever the Type, and the StampID is
        /// stored even when it matches no entry in StampCFG.json.
        /// </summary>
        public AnnotationResponse AddStampAsAnnotation(AnnotationModel annotation, string workflowid, string fileid)
        {
            if (!IsFileNameOnly(workflowid) || !IsFileNameOnly(fileid))
            {
                return new AnnotationResponse()
                {
                    ErrorOccurred = true,
                    ErrorMsg = "Invalid workflow or file id.",
                    Annotations = new List<AnnotationModel>()
                };
            }
            List<AnnotationModel> resultList = new List<AnnotationModel>();

            List<AnnotationJSONModel> annotationJSONCollection = new List<AnnotationJSONModel>();
            AnnotationJSONModel newAnnotation = new AnnotationJSONModel();
            AnnotationPositionModel position = new AnnotationPositionModel();
            newAnnotation.Position = position;

            string fileFolderPath = Settings.settings.fileFolder;
            string filePath = fileFolderPath + workflowid + "/annotations/" + fileid + ".json";
            AnnotationResponse response = new AnnotationResponse()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
                Annotations = new List<AnnotationModel>()
            };

            if (!Directory.Exists(fileFolderPath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "Couldn't find the file folder at the directory: " + fileFolderPath;
                return response;
            }
            if (!Directory.Exists(fileFolderPath + workflowid + "/annotations/"))
            {
                Directory.CreateDirectory(fileFolderPath + workflowid + "/annotations/");
            }
            if (!File.Exists(filePath))
            {
                try
                {
                    File.Create(filePath).Dispose();
                }
                catch (Exception ex1)
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = ex1.ToString();
                    return response;
                }
            }
            if ((annotation.Position.PdfPoints == null || annotation.Position.PdfPoints.Length == 0) && (annotation.Position.HTMLCoords == null || annotation.Position.HTMLCoords.Length == 0))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "No values are set for either one of the Position Arrays.";
                return response;
            }

            try
            {
                if (string.IsNullOrEmpty(annotation.LastScale))
                {
                    newAnnotation.LastScale = null;
                }
                else
                {
                    newAnnotation.LastScale = annotation.LastScale;
                }
                if (annotation.zIndex < 100)
                {
                    newAnnotation.zIndex = 100;
                }
                else
                {
                    newAnnotation.zIndex = annotation.zIndex;
                }
                newAnnotation.PageIndex = annotation.PageIndex;

                if (annotation.DateTime == null || annotation.DateTime == DateTime.MinValue)
                {
                    newAnnotation.DateTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                }
                else
                {
                    newAnnotation.DateTime = annotation.DateTime.ToString("dd-MM-yyyy HH:mm:ss");
                }
                if (annotation.ID == Guid.Empty)
                {
                    newAnnotation.ID = Guid.NewGuid().ToString();
                }
                else
                {
                    newAnnotation.ID = annotation.ID.ToString();
                }
                if (string.IsNullOrEmpty(annotation.Author))
                {
                    newAnnotation.Author = "";
                }
                else
                {
                    newAnnotation.Author = annotation.Author;
                }
                if (string.IsNullOrEmpty(annotation.Content))
                {
                    newAnnotation.Content = "";
                }
                else
                {
                    newAnnotation.Content = annotation.Content;
                }
                if (string.IsNullOrEmpty(annotation.Type))
                {
                    newAnnotation.Type = "Square";
                }
                else
                {
                    newAnnotation.Type = annotation.Type;
                }
                // StampName is stored as sent, so GetAnnotations later fills it from the stamp
                // list only when it is empty.
                newAnnotation.StampID = annotation.StampID.ToString();
                newAnnotation.StampName = annotation.StampName;

                if (annotation.Position.PdfPoints != null)
                {
                    newAnnotation.Position.PdfPoints = annotation.Position.PdfPoints;
                }
                else
                {
                    newAnnotation.Position.PdfPoints = new float[] { };
                }
                if (annotation.Position.HTMLCoords != null)
                {
                    newAnnotation.Position.HTMLCoords = annotation.Position.HTMLCoords;
                }
                else
                {
                    newAnnotation.Position.HTMLCoords = new float[] { };
                }
                string json = "";
                string jsonNew = "";
                using (StreamReader sr = new StreamReader(filePath))
                {
                    json = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(json))
                    {
                        annotationJSONCollection = JsonConvert.DeserializeObject<List<AnnotationJSONModel>>(json);
                    }
                    annotationJSONCollection.Add(newAnnotation);
                    jsonNew = JsonConvert.SerializeObject(annotationJSONCollection, Newtonsoft.Json.Formatting.Indented);
                }
                File.WriteAllText(filePath, jsonNew);
                foreach (AnnotationJSONModel item in annotationJSONCollection)
                {
                    resultList.Add(ConvertAnnotationJSONModel(item));
                }
                response.Annotations = resultList;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
            }

            return response;
        }

        public StampAsFile GetStampsDPC()
        {
            // These instance methods expose the static stamp methods below through the service
            // contract.
            return DPCWcf.GetStampFiles();
        }
        public StampAsFile AddStampDPC(StampFileModel stamp)
        {
            return DPCWcf.AddNewStamp(stamp);
        }
        public StampAsFile UpdateStampDPC(StampFileModel stamp)
        {
            return DPCWcf.UpdateStamp(stamp);
        }
        public StampAsFile DeleteStampDPC(string stampID)
        {
            return DPCWcf.DeleteStampFile(stampID);
        }

        /// <summary>
        /// Lists every stamp in StampCFG.json, sorted by Name, with each image file read and
        /// base64-encoded into BinaryData. A missing stamp folder is created, but a missing config
        /// file is an error and is not created here.
        /// </summary>
        public static StampAsFile GetStampFiles(UserSession UserInfo = null)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            List<StampFileModel> stampCollection = new List<StampFileModel>();

            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";
            StampAsFile response = new StampAsFile()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
                Stamps = new List<StampFileModel>()
            };

            if (!Directory.Exists(stampFolderPath))
            {
                Directory.CreateDirectory(Settings.settings.StampFolder);
            }
            
            if (!File.Exists(filePath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "Couldn't find the annotation file at the directory: " + filePath;
                return response;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string json = sr.ReadToEnd();

                    // An empty config counts as an error. The collection stays the empty list from
                    // the start, so the loop below adds nothing and Stamps ends empty.
                    if (string.IsNullOrEmpty(json))
                    {
                        response.ErrorOccurred = true;
                        response.ErrorMsg = "The stamp CFG file is empty.";
                    }
                    else
                    {
                        stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                       
                    }
                }
                foreach (StampFileModelJSON stampJSON in stampJSONCollection)
                {
                    StampFileModel stampItem = DPCWcf.ConvertStampFileFromJSON(stampJSON);
                    // FileName is joined straight onto the folder path. If one image is missing,
                    // ReadAllBytes throws, and the catch then discards the whole list, not just
                    // that stamp.
                    stampItem.BinaryData = Convert.ToBase64String(System.IO.File.ReadAllBytes(stampFolderPath + stampItem.FileName));

                    stampCollection.Add(stampItem);
                }
                //Alphabetical Order
                stampCollection = stampCollection.OrderBy(stamp => stamp.Name).ToList();
                response.Stamps = stampCollection;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
            }

            return response;
        }
        /// <summary>
        /// Checks the file type, writes the base64 image into the stamp folder, reads its size, and
        /// appends a new entry with a fresh ID to StampCFG.json. On success the response holds only
        /// the new stamp. The image is written before the config is updated, so if the JSON step
        /// fails, the image stays on disk with no entry.
        /// </summary>
        public static StampAsFile AddNewStamp(StampFileModel stamp)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            StampFileModelJSON newStampJSON = new StampFileModelJSON();
            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";
            StampAsFile response = new StampAsFile()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
                Stamps = new List<StampFileModel>()
            };
            int width = 0;
            int height = 0;
            bool isCorrectFileType = false;
            string[] correctFileTypes = new string[] { "png", "jpg", "jpeg", "svg" };
            // The test is a substring match on FileType, so "image/png" and "PNG" both pass, as
            // does any value that contains one of the four words. A null FileType throws here,
            // outside any try.
            foreach (string suffix in correctFileTypes)
            {
                if (stamp.FileType.ToLower().Contains(suffix))
                {
                    isCorrectFileType = true;
                }
            }
            if (!isCorrectFileType)
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "File Type: " + stamp.FileType + "is not allowed. Allowed FileTypes are: png, jpg, jpeg, svg";
                return response;
            }
            if (!Directory.Exists(stampFolderPath))
            {
                Directory.CreateDirectory(Settings.settings.StampFolder);
            }
            // A newly created config file is empty; the read below then starts from an empty list.
            if (!File.Exists(filePath))
            {
                try
                {
                    File.Create(filePath).Dispose();
                }
                catch (Exception ex1)
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = ex1.ToString();
                    return response;
                }
            }
            // Any ID the caller sent is replaced, so each added stamp gets a new one.
            stamp.ID = Guid.NewGuid().ToString();
            // response is replaced by the write's result, which does not set Stamps.
            // WriteStampImgFile refuses a file name that already exists, so two stamps never share
            // one image file.
            response = WriteStampImgFile(stamp.BinaryData, stamp.FileName);
            if (response.ErrorOccurred)
            {
                return response;
            }
            // An SVG has no size that System.Drawing reads; it keeps the 100x100 default below.
            if (File.Exists(stampFolderPath + stamp.FileName) && !stamp.FileType.ToLower().Contains("svg"))
            {
                // Image.FromFile is outside the try, so an unreadable image throws to the caller
                // after it has been written to disk. Dispose releases the file that FromFile keeps
                // open.
                System.Drawing.Image img = System.Drawing.Image.FromFile(stampFolderPath + stamp.FileName);
                width = img.Width;
                height = img.Height;
                img.Dispose();
            }
            
            stamp.Width = width;
            stamp.Height = height;
            // A size of 0, from an SVG or a missing image file, becomes 100. The Width and Height
            // the caller sent are overwritten in every case.
            if (stamp.Width == 0) { stamp.Width = 100; }
            if (stamp.Height == 0) { stamp.Height = 100; }
            newStampJSON = DPCWcf.ConvertStampFileToJSON(stamp);
            try
            {
                string json = "";
                string jsonNew = "";
                // Same read, append and write order as AddAnnotation: the reader is closed before
                // WriteAllText runs.
                using (StreamReader sr = new StreamReader(filePath))
                {
                    json = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(json))
                    {
                        stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                    }
                    stampJSONCollection.Add(newStampJSON);
                    jsonNew = JsonConvert.SerializeObject(stampJSONCollection, Newtonsoft.Json.Formatting.Indented);
                }
                File.WriteAllText(filePath, jsonNew);
                List<StampFileModel> stampHelp = new List<StampFileModel>();
                stampHelp.Add(stamp);
                response.Stamps = stampHelp;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
                response.Stamps = null;
            }
            return response;
        }

        /// <summary>
        /// Replaces the stored entry for stamp.ID with the fields sent, but keeps the stored
        /// FileName and FileType, so this cannot change the image itself. The new entry goes to the
        /// end of the JSON list; GetStampFiles and GetStamps sort by Name, so the position does not
        /// show to their callers.
        /// </summary>
        public static StampAsFile UpdateStamp(StampFileModel stamp)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            StampFileModelJSON stampJSON = new StampFileModelJSON();
            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";
            StampAsFile response = new StampAsFile()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
            };
            // Guid.Parse throws on a null or malformed ID. This runs before the try, so the
            // exception reaches the caller.
            if (Guid.Parse(stamp.ID) == Guid.Empty)
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "The StampID is empty.";
                return response;
            }
            // StampExists reads and parses the config once, and the body below reads it again.
            if (!DPCWcf.StampExists(stamp.ID))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "The Stamp with the ID: " + stamp.ID + " was not found.";
                return response;
            }
            if (!Directory.Exists(stampFolderPath))
            {
                Directory.CreateDirectory(Settings.settings.StampFolder);
            }
            if (!File.Exists(filePath))
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = "The StampCFG.json file was not found unter the path: " + stampFolderPath + filePath;
                return response;
            }
            stampJSON = DPCWcf.ConvertStampFileToJSON(stamp);
            try
            {
                string json = "";
                string jsonNew = "";
                using (StreamReader sr = new StreamReader(filePath))
                {
                    json = sr.ReadToEnd();
                    if (string.IsNullOrEmpty(json))
                    {
                        response.ErrorOccurred = true;
                        response.ErrorMsg = "The StampCFG.json file is empty.";
                        return response;
                    }
                    stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                    // The match uses Contains, so any stored ID that contains the sent one as a
                    // substring matches, and the first such entry is taken. With no match, index
                    // is -1, the list access throws, and the catch puts the exception text in
                    // ErrorMsg without writing anything.
                    int index = stampJSONCollection.FindIndex(stampItem => stampItem.ID.Contains(stampJSON.ID));
                    stampJSON.FileName = stampJSONCollection[index].FileName;
                    stampJSON.FileType = stampJSONCollection[index].FileType;
                    stampJSONCollection.RemoveAt(index);
                    stampJSONCollection.Add(stampJSON);
                    jsonNew = JsonConvert.SerializeObject(stampJSONCollection, Newtonsoft.Json.Formatting.Indented);                   
                }
                File.WriteAllText(filePath, jsonNew);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
            }
            return response;
        }

        /// <summary>
        /// Removes the entry whose ID equals stampID exactly, rewrites StampCFG.json, then deletes
        /// the entry's image. A missing config file is created empty and then reports the
        /// empty-file error. An unknown ID gives index -1, which throws; the catch reports it, and
        /// the config stays unchanged because the write comes later.
        /// </summary>
        public static StampAsFile DeleteStampFile(string stampID)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            string jsonNew = "";
            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";
            StampAsFile response = new StampAsFile()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
            };
            if (!Directory.Exists(stampFolderPath))
            {
                Directory.CreateDirectory(Settings.settings.StampFolder);
            }
            if (!File.Exists(filePath))
            {
                try
                {
                    File.Create(filePath).Dispose();
                }
                catch (Exception ex1)
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = ex1.ToString();
                    return response;
                }
            }
            try
            {
                string json = "";
                using (StreamReader sr = new StreamReader(filePath))
                {
                    json = sr.ReadToEnd();
                    if (string.IsNullOrEmpty(json))
                    {
                        response.ErrorOccurred = true;
                        response.ErrorMsg = "The stampCFG.json file is empty.";
                        return response;
                    }
                    stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                }
                int index = stampJSONCollection.FindIndex(stampItem => stampItem.ID == stampID);
                string fileName = stampJSONCollection[index].FileName;
                stampJSONCollection.RemoveAt(index);
                jsonNew = JsonConvert.SerializeObject(stampJSONCollection, Newtonsoft.Json.Formatting.Indented);
                // The config is written before the image is deleted, so a failed delete leaves an
                // image with no entry rather than an entry with no image.
                File.WriteAllText(filePath, jsonNew);
                if (File.Exists(stampFolderPath + fileName))
                {
                    File.Delete(stampFolderPath + fileName);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
            }
            return response;
        }

        /// <summary>
        /// Writes base64 image data into the stamp folder as fileName. It refuses names containing
        /// path characters and names that already exist there, so an existing image is not
        /// overwritten.
        /// </summary>
        private static StampAsFile WriteStampImgFile(string binaryData, string fileName)
        {
            string stampFolderPath = Settings.settings.StampFolder;
            StampAsFile response = new StampAsFile()
            {
                ErrorOccurred = false,
                ErrorMsg = "",
            };
            try
            {
                if (!IsFileNameOnly(fileName))
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = "Invalid stamp file name";
                    return response;
                }
                if (File.Exists(stampFolderPath + fileName))
                {
                    response.ErrorOccurred = true;
                    response.ErrorMsg = "Stamp with this file name already exists";
                    return response;
                }
                // Invalid base64 throws FormatException, which the catch turns into an error
                // response; nothing is written in that case.
                byte[] imgAsByte = Convert.FromBase64String(binaryData);
                System.IO.File.WriteAllBytes(stampFolderPath + "/" + fileName, imgAsByte);
                return response;

            }
            catch (Exception e)
            {
                response.ErrorOccurred = true;
                response.ErrorMsg = e.ToString();
                return response;
            }
        } 

        /// <summary>
        /// True when name can stand as one path segment: it contains no character from
        /// Path.GetInvalidFileNameChars and is not "." or "..". Null is treated like an empty
        /// string, which contains no invalid character and so passes.
        /// </summary>
        private static bool IsFileNameOnly(string name)
        {
            string value = name ?? string.Empty;
            return value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && value != "." && value != "..";
        }

        /// <summary>
        /// Returns null when the stamp list cannot be read, is empty, or has no entry whose ID
        /// equals stampID exactly. Each call reads and parses the whole config.
        /// </summary>
        private static StampFileModel GetStampByID(string stampID, bool withBinaryData = false)
        {
            List<StampFileModel> stampCollection = GetStamps(withBinaryData);
            if (stampCollection == null) { return null; }
            if (stampCollection.Count == 0) { return null; }
            return stampCollection.Find(x => x.ID == stampID);
        }

        /// <summary>
        /// Like GetStampFiles, but quiet: a missing folder, a missing or empty file, or any
        /// exception gives null instead of an error response. Nothing is created, and image data is
        /// loaded only when withBinaryData is true.
        /// </summary>
        private static List<StampFileModel> GetStamps(bool withBinaryData = false)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            List<StampFileModel> stampCollection = new List<StampFileModel>();

            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";

            if (!Directory.Exists(stampFolderPath))
            {
                return null;
            }
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string json = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(json))
                    {
                        stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                    }
                    else
                    {
                        return null;
                    }
                }
                foreach (StampFileModelJSON stampJSON in stampJSONCollection)
                {
                    StampFileModel stampItem = DPCWcf.ConvertStampFileFromJSON(stampJSON);
                    if (withBinaryData)
                    {
                        stampItem.BinaryData = Convert.ToBase64String(System.IO.File.ReadAllBytes(stampFolderPath + stampItem.FileName));
                    }
                    

                    stampCollection.Add(stampItem);
                }
                //Alphabetical Order
                stampCollection = stampCollection.OrderBy(stamp => stamp.Name).ToList();
                return stampCollection;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Looks for an exact ID match in StampCFG.json. A missing file makes the StreamReader
        /// throw, which is caught and reported as false, as is any parse error.
        /// </summary>
        public static bool StampExists(string stampID)
        {
            List<StampFileModelJSON> stampJSONCollection = new List<StampFileModelJSON>();
            bool containsStamp = false;
            string stampFolderPath = Settings.settings.StampFolder;
            string filePath = stampFolderPath + "StampCFG.json";

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string json = sr.ReadToEnd();
                    if (string.IsNullOrEmpty(json))
                    {
                        return false;                       
                    }
                    stampJSONCollection = JsonConvert.DeserializeObject<List<StampFileModelJSON>>(json);
                }
                containsStamp = stampJSONCollection.Any(stamp => stamp.ID == stampID);
            } 
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return containsStamp;
        }

        /// <summary>
        /// Turns the stored string fields back into typed ones. ID goes through Guid.Parse and
        /// throws if malformed. An empty StampID becomes Guid.Empty through TryConvertGuid. A date
        /// that does not match the stored format becomes DateTime.MinValue.
        /// </summary>
        public static AnnotationModel ConvertAnnotationJSONModel(AnnotationJSONModel annotationJSON)
        {
            AnnotationModel newAnnotation = new AnnotationModel()
            {
                ID = Guid.Parse(annotationJSON.ID),
                StampID = DPCWcf.TryConvertGuid(annotationJSON.StampID),
                StampName = annotationJSON.StampName,
                Author = annotationJSON.Author,
                Content = annotationJSON.Content,
                PageIndex = annotationJSON.PageIndex,
                DateTime = DPCWcf.ParseAnnotationDateTime(annotationJSON.DateTime),
                LastScale = annotationJSON.LastScale,
                zIndex = Convert.ToInt32(annotationJSON.zIndex),
                Type = annotationJSON.Type,
                Position = annotationJSON.Position
            };
            return newAnnotation;
        }

        /// <summary>
        /// Only a null or empty string gives new Guid(), which equals Guid.Empty. A non-empty
        /// string that is not a Guid still throws from Guid.Parse.
        /// </summary>
        public static Guid TryConvertGuid(string guid)
        {
            Guid retVal = new Guid();

            if (!string.IsNullOrEmpty(guid))
            {
                retVal = Guid.Parse(guid);
            }

            return retVal;
        }

        /// <summary>
        /// A field-by-field copy from the stored JSON form to the API model. A field added to
        /// either class has to be added here and in ConvertStampFileToJSON, or it is lost when
        /// stamps are loaded or saved.
        /// </summary>
        public static StampFileModel ConvertStampFileFromJSON(StampFileModelJSON stampJSON)
        {
            StampFileModel newStamp = new StampFileModel()
            {
                ID = stampJSON.ID,
                Name = stampJSON.Name,
                FileName = stampJSON.FileName,
                FileType = stampJSON.FileType,
                Width = stampJSON.Width,
                Height = stampJSON.Height,
                UserCanModfiySize = stampJSON.UserCanModfiySize,
                Permissions = stampJSON.Permissions
            };
            return newStamp;
        }

        /// <summary>
        /// The reverse copy, from the API model (the parameter, despite its name) to the stored
        /// JSON form, with the same field list.
        /// </summary>
        public static StampFileModelJSON ConvertStampFileToJSON(StampFileModel stampJSON)
        {
            StampFileModelJSON newStampJSON = new StampFileModelJSON()
            {
                ID = stampJSON.ID,
                Name = stampJSON.Name,
                FileName = stampJSON.FileName,
                FileType = stampJSON.FileType,
                Width = stampJSON.Width,
                Height = stampJSON.Height,
                UserCanModfiySize = stampJSON.UserCanModfiySize,
                Permissions = stampJSON.Permissions
            };
            return newStampJSON;
        }

        /// <summary>
        /// Reads the format that AddAnnotation and AddStampAsAnnotation write. The result of
        /// TryParseExact is ignored: on failure retVal is DateTime.MinValue, so a stored date in
        /// another format comes back as MinValue rather than raising an error.
        /// </summary>
        public static DateTime ParseAnnotationDateTime(string dateTime)
        {
            DateTime retVal;
            System.DateTime.TryParseExact(dateTime, "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out retVal);
            return retVal;
        }
    }
}
