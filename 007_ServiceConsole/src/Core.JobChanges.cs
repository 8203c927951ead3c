/*
 * Changes and extends jobs kept by Core: an attribute value is set by caption and type,
 * mandatory-document rules are added or replaced, files are checked against those rules and
 * attached, new jobs are registered as unpublished, and open jobs are handed out for editing. Jobs
 * come from GetTask, from the UnpublishedJobs dictionary that AddJob fills, or from OpenJobs.
 * ChangeAttributeInJob and AddFileToJob save the job after changing it. AddFileToJob enforces
 * whatever AddMandatoryDocumentToTask stored for the same DocumentType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using GalveRixLib;

using Newtonsoft.Json;

namespace ServiceConsole
{
    static partial class Core
    {
        /// <summary>
        /// Finds the first attribute whose Caption equals attributeCaption exactly, case included;
        /// with no match FindIndex gives -1 and the indexer below throws.
        /// </summary>
        public static Job ChangeAttributeInJob(Guid jobId, string attributeCaption, dynamic value)
        {
            Job job = GetTask(jobId);
            Boolean result;
            var retSuccess = new decimal();
            var retIntSuccess = 0;
            // Find and Change WFAttribute in Task

            //Get the Index of the Attribute with the given caption
            var index = job.Attributes.FindIndex(x => x.Caption.Equals(attributeCaption));
            // Each case writes the typed field and Value; "Text", "List" and "Memo" store the
            // value the same way.
            switch (job.Attributes[index].Type.ToString())
            {
                case ("Text"):
                    job.Attributes[index].valString = value;
                    job.Attributes[index].Value = value;
                    break;
                case ("List"):
                    job.Attributes[index].valString = value;
                    job.Attributes[index].Value = value;
                    break;
                case ("Int"):
                    // The value may arrive as a string or as a number. TryParse handles strings;
                    // other values fall back to a conversion, which throws if the value cannot be
                    // converted.
                    result = value is string && int.TryParse(value, out retIntSuccess);
                    // "42" parses to 42; a number such as 41.7 goes to Convert.ToInt32 and rounds
                    // to 42; a string like "abc" fails TryParse and then makes Convert.ToInt32
                    // throw.
                    if (result)
                    {
                        job.Attributes[index].valInt = retIntSuccess;
                        job.Attributes[index].Value = retIntSuccess;
                    }
                    else
                    {
                        job.Attributes[index].valInt = Convert.ToInt32(value);
                        job.Attributes[index].Value = job.Attributes[index].valInt;
                    }
                    break;
                case ("Double"):
                    // "Double" attributes are stored as decimal, not double, so the fallback converts
                    // to decimal.
                    result = value is string && decimal.TryParse(value, out retSuccess);
                    // Both TryParse and the fallback parse strings with the current culture's
                    // number format.
                    if (result)
                    {
                        job.Attributes[index].valDouble = retSuccess;
                        job.Attributes[index].Value = retSuccess;
                    }
                    else
                    {
                        job.Attributes[index].valDouble = Convert.ToDecimal(value);
                        job.Attributes[index].Value = job.Attributes[index].valDouble;
                    }
                    break;
                case ("DateTime"):
                    // Calls Trim on the value, so the value must be a string here; a null value
                    // fails at this call instead of clearing the date.
                    if (String.IsNullOrEmpty(value.Trim()))
                    {
                        job.Attributes[index].valDateTime = null;
                        job.Attributes[index].valString = "";
                        job.Attributes[index].Value = null;
                    }
                    else
                    {
                        // valDateTime keeps the full parsed time, while valString holds only the
                        // date part in yyyy-MM-dd form.
                        DateTime retDate = DateTime.Parse(value);
                        job.Attributes[index].valDateTime = retDate;
                        job.Attributes[index].valString = retDate.ToString("yyyy-MM-dd");
                        job.Attributes[index].Value = retDate;
                    }
                    break;
                case ("Bool"):
                    // bool.Parse takes "true" or "false" in any letter case and throws on anything
                    // else.
                    job.Attributes[index].valBool = bool.Parse(value);
                    job.Attributes[index].Value = bool.Parse(value);
                    break;
                case ("Memo"):
                    job.Attributes[index].valString = value;
                    job.Attributes[index].Value = value;
                    break;
                case ("MultiValue"):
                    // An empty string gives an empty list; otherwise the list comes from
                    // DPCWcf.ConvertToDotNetList, its first entry becomes valString, and the raw
                    // string is kept in valListString and Value.
                    job.Attributes[index].valList = value != "" ? DPCWcf.ConvertToDotNetList(value) : new List<string>();
                    if (job.Attributes[index].valList.Count > 0)
                    {
                        job.Attributes[index].valString = job.Attributes[index].valList[0];
                    }
                    else
                    {
                        job.Attributes[index].valString = "";
                    }
                    job.Attributes[index].valListString = value;
                    job.Attributes[index].Value = value;
                    break;
                default:
                    Console.WriteLine("Attribute-Type: " + job.Attributes[index].Type.ToString() + " not supported");
                    break;
            }
            // Runs for every case, including the unsupported type that only logs, so such a job is
            // saved and pushed unchanged; the job is saved before UpdateToSocket is called.
            job.Save("", false);
            job.UpdateToSocket(false, true);
            return job;
        }

        /// <summary>
        /// Keeps at most one description per DocumentType: a stored one of the same type is removed
        /// and the new one appended at the end; a null job leaves everything unchanged.
        /// </summary>
        public static void AddMandatoryDocumentToTask(Guid jobId, MandatoryDocumentsDescription docDescription)
        {
            Job job;
            // Checks UnpublishedJobs first so jobs registered by AddJob and not yet found by
            // GetTask can get descriptions too.
            if (UnpublishedJobs.ContainsKey(jobId))
            {
                job = UnpublishedJobs[jobId];
            }
            else
            {
                job = GetTask(jobId);
            }
            if (job != null)
            {
                MandatoryDocumentsDescription tmpDescription = null;
                // Stops at the first match, so only one existing entry of that type is removed.
                foreach (var tmpDocDescription in job.MandatoryDocuments)
                {
                    if (tmpDocDescription.DocumentType == docDescription.DocumentType)
                    {
                        tmpDescription = tmpDocDescription;
                        break;
                    }
                }
                if (tmpDescription != null)
                {
                    job.MandatoryDocuments.Remove(tmpDescription);
                }
                job.MandatoryDocuments.Add(docDescription);
            }
        }

        /// <summary>
        /// Returns false when a mandatory-document rule rejects the file or when any exception
        /// occurs; exceptions are logged, not rethrown.
        /// </summary>
        public static bool AddFileToJob(Guid jobId, DocumentInfo file, bool isDPC = false)
        {
            bool ret;
            try
            {
                // A FileTime of zero ticks is replaced by the current local time cut to whole
                // seconds.
                if (file.FileTime.Ticks == 0)
                {
                    DateTime timeNow = DateTime.Now;
                    file.FileTime = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, timeNow.Hour, timeNow.Minute, timeNow.Second);
                    Console.WriteLine("filtime null - set again to: " + file.FileTime.ToString());
                }
                var job = GetTask(jobId);
                // Files with isDPC set skip the type and size checks.
                if (!isDPC)
                {
                    string fileExtension;
                    if (String.IsNullOrEmpty(file.DocumentURL))
                    {
                        // "report.PDF" gives "PDF"; a name without an extension gives an empty
                        // string, Substring(1) throws, and the catch returns false.
                        fileExtension = Path.GetExtension(file.FileName).Substring(1);
                    }
                    else
                    {
                        fileExtension = file.FileType;
                    }
                    // Every mandatory entry with the file's DocumentType is checked, and the first
                    // failing rule rejects the file.
                    foreach (var mandatoryDocument in job.MandatoryDocuments)
                    {
                        if (mandatoryDocument.DocumentType == file.DocumentType)
                        {
                            if (mandatoryDocument.AllowedFileTypes.Any())
                            {
                                // Matching is a case-insensitive substring test, so "pdf" matches
                                // an allowed type "PDF", and an empty extension matches any
                                // allowed type.
                                if (mandatoryDocument.AllowedFileTypes.ToList().FirstOrDefault(
                                        fileType => fileType.str.ToLower().Contains(fileExtension.ToLower())) == null)
                                {
                                    return false;
                                }
                            }
                            // A MaxFileSize of zero means no size limit.
                            if (mandatoryDocument.MaxFileSize != 0)
                            {
                                // MaxFileSize is in kilobytes and the file's size in bytes, so the
                                // size is divided by 1024 for the comparison (2047 bytes gives 1).
                                if (mandatoryDocument.MaxFileSize < file.FileSize / 1024)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                // A file with the same FileName replaces the old entry, which moves it to the end;
                // returning right after Remove keeps the loop from continuing over the changed
                // list.
                foreach (var docInfo in job.files)
                {
                    if (docInfo.FileName == file.FileName)
                    {
                        job.files.Remove(docInfo);
                        job.files.Add(file);
                        job.Save("", false);
                        return true;
                    }
                }
                job.files.Add(file);
                job.Save("", false);
                ret = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns Guid.Empty for a null job; otherwise the job returned by InitJob is stored and
        /// its ID returned.
        /// </summary>
        public static Guid AddJob(Job task)
        {
            if (task != null)
            {
                task = Job.InitJob(task);
                var regexItem = new Regex("^#([A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$");
                var regexItem2 = new Regex("^#([A-Fa-f0-9]{8}|[A-Fa-f0-9]{4})$");
                // A color is kept when it is "#" plus 3, 4, 6 or 8 hex digits, such as "#FFF" or
                // "#FF0000AA"; "red" or "#12345" becomes "#00000000".
                if (!regexItem.IsMatch(task.JobColor))
                {
                    if (!regexItem2.IsMatch(task.JobColor))
                    {
                        task.JobColor = "#00000000";
                    }
                }
                // The lock serializes writers to UnpublishedJobs that also lock on the dictionary.
                lock (UnpublishedJobs)
                {
                    UnpublishedJobs.Add(task.ID, task);
                }
            }
            else
            {
                return Guid.Empty;
            }
            return task.ID;
        }

        /// <summary>
        /// Looks only in OpenJobs and returns null otherwise; UpdateJobsForUser runs only when
        /// EditingBy is null or empty, and the same job is returned either way, so callers must
        /// read EditingBy to learn who holds it.
        /// </summary>
        public static Job EditTask(Guid TaskID)
        {

            if (OpenJobs.ContainsKey(TaskID))
            {
                var reqTask = OpenJobs[TaskID];
                if (reqTask.EditingBy == "" || reqTask.EditingBy == null)
                {
                    UpdateJobsForUser(TaskID);
                    return reqTask;
                }
                else
                {
                    return reqTask;
                }
            }
            else return null;
        }
        /// <summary>
        /// Filters the jobs for the given user
        /// </summary>
        public static List<FJob> FilterJobsForUser(Dictionary<string, int> countResult, Guid user, Guid jg)
        {
            // The user's open jobs of every workflow type (an empty type list); with a job given
            // (jg), only that job's view.
            return FilterJobsForUser(countResult, UserManagement.Users[user], new List<string>().ToArray(), -1).FindAll(j => jg == Guid.Empty || j.ID == jg);
        }
    }
}
