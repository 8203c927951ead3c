/*
 * Keeps the service's loaded jobs in two shared dictionaries, UnpublishedJobs and OpenJobs, and
 * offers lookup, publishing, deletion and filtering over them. A job moves from UnpublishedJobs to
 * OpenJobs when PublishJob runs, and DeleteJob removes it from whichever dictionary holds it. Both
 * of these call ClaimOpenJobs first and set LockOpenJobs back to false afterwards, and both lock
 * OpenJobs while they change it. GetTask and GetTaskAttributes check the unpublished jobs first
 * and the open ones second, and RemoveFileFromJob finds its job through GetTask. FilterJobsForUser
 * reads only OpenJobs and builds the job list that a session is allowed to see.
 */
using System;
using System.Collections.Generic;
using GalveRixLib;
using DataSources = GalveRixLib.DataSources;
using System.Linq;
using System.Threading;
using DBManager;

namespace ServiceConsole
{

    internal static partial class Core
    {
        /// <summary>
        /// Filters all open Jobs for a user.
        /// </summary>
        /// <param name="countResult"></param>
        /// <param name="user"></param>
        /// <param name="types"></param>
        /// <param name="userLvl"></param>
        /// <returns></returns>
        public static List<FJob> FilterJobsForUser(Dictionary<string, int> countResult, UserSession user, string[] types, int userLvl = -1)
        {
            // Finds the UserLevel whose name equals the session's level string and stays null if
            // none matches. A null level lets the superuser, admin and sysadmin branches below
            // accept every job without checking filters. This lookup runs before an empty level is
            // set to "user", so an empty or null level finds no entry here.
            UserLevel user_lvl = null;
            foreach (UserLevel lv in UserLevel.levels)
            {
                if (lv.name == user.UserLvl)
                {
                    user_lvl = lv;
                    break;
                }
            }
            // The default of -1 keeps the session's stored UpdateLvl. Any other value replaces it
            // and so picks the branch of the switch further down: 1 for superuser, 2 for admin and
            // 100 for sysadmin.
            if(userLvl != -1)
                user.UpdateLvl = userLvl;
            // Only types[0] is added to the session's tabs; an empty array (the desktop client's
            // registration) adds none. It is compared case-insensitively to avoid duplicate tabs.
            if (types.Length > 0 && !user.CurrentTabs.Any(s => s.Equals(types[0], StringComparison.OrdinalIgnoreCase)))
            {
                user.CurrentTabs.Add(types[0]);
            }
            // An empty list stands for every workflow type of the open jobs.
            if (types.Length == 0)
                types = OpenJobs.Values.Select(x => x.WorkFlowType.ToLower()).Distinct().ToArray();
            // A session without a level becomes "user". Because that is not "directuser", the
            // session also gets the pass that adds jobs reached through groups and deputies.
            if (user.UserLvl == "" || user.UserLvl == null)
            {
                user.UserLvl = "user";
            }



            //get user deputies
            List<UserSession> Deputies = GetDeputies(user.userGuid);

            //unique jobs where filtered jobs will be filter into
            Dictionary<Guid, FJob> result = new Dictionary<Guid, FJob>();


            // user jobs = all open jobs of the requested types
            List<Job> user_jobs = OpenJobs.Values.ToList().FindAll(x => types.Contains(x.WorkFlowType.ToLower()));

            // Everything below fills result, which is keyed by job ID. A pass skips any job
            // already in result, so an earlier pass decides how a job is marked.
            if (user != null)
            {
                // view all for admins in admin tabs
                if (user.UserLvl == "admin" && user.UpdateLvl == 2)
                {
                    // A session named "admin" with UpdateLvl 2 gets every job of the requested
                    // types at once. These jobs are not checked for being published or for a
                    // selected action, and no filters apply.
                    return FJob.GetFjobs(user_jobs, "admin");
                }
                // look into each job if the user is involved in
                foreach (Job job in user_jobs)
                {
                    // First pass: a published job with no selected action is added when the user
                    // is listed directly in job.Users. Such jobs get isDeputy false, and no later
                    // pass can change that.
                    if ((job.SelectedAction is null || job.SelectedAction == "") && job.IsPublished && !result.ContainsKey(job.ID))
                    {
                        List<Guid> Mandats = job.InvolvedMandat();
                        if (!types.Contains(job.WorkFlowType.ToLower()))
                        {
                            continue;
                        }
                        foreach (EGUID u in job.Users)
                        {
                            if (u.guid == user.userGuid)
                            {
                                // Builds the FJob with the "user" view level and the mandates
                                // involved in the job.
                                FJob FJ = FJob.GetFjob(job, "user", Mandats);
                                FJ.isDeputy = false;
                                result.Add(job.ID, FJ);
                                break;
                            }
                        }
                    }
                }


                // A "directuser" session sees only jobs that list it directly. Every other level
                // also gets jobs reached through shared groups or deputies.
                if (user.UserLvl != "directuser")
                {
                    // look into each job if the user is involved in
                    foreach (Job job in user_jobs)
                    {
                        if ((job.SelectedAction is null || job.SelectedAction == "") && job.IsPublished && !result.ContainsKey(job.ID))
                        {
                            if (!types.Contains(job.WorkFlowType.ToLower()))
                            {
                                continue;
                            }

                            //Deputy-workflow #115007
                            bool foundInDeputies = job.Users.Any(u => Deputies.Any(g => g.userGuid == u.guid));
                            // True when one of the job's groups belongs to some deputy but not to
                            // the user, with group names compared case-insensitively. Example: the
                            // job has group "Sales", a deputy has "sales" and the user has
                            // neither, so the value is true.
                            bool isInMandat = job.Groups.Any(jGroup => Deputies.Any(g => g.Groups.FindIndex(gGroup => gGroup.Equals(jGroup.str, StringComparison.OrdinalIgnoreCase)) != -1 && user.Groups.FindIndex(gGroup => gGroup.Equals(jGroup.str, StringComparison.OrdinalIgnoreCase)) == -1));

                            // A job qualifies when it lists the user, shares a group with the
                            // user, lists one of the user's deputies, or matches isInMandat.
                            // isDeputy is set whenever either deputy condition holds, even if the
                            // user also shares a group with the job.
                            if ((job.Users.Contains(new EGUID() { guid = user.userGuid }, new EGUIDComparer()) || Helper.JobGroupContainsGroup(job.Groups, user.Groups)) || foundInDeputies || isInMandat)
                            {
                                List<Guid> Mandats = job.InvolvedMandat();
                                FJob FJ = FJob.GetFjob(job, "user", Mandats);
                                FJ.isDeputy = (foundInDeputies || isInMandat);
                                result.Add(job.ID, FJ);
                            }
                        }
                    }
                }

                // Third pass: adds further jobs according to UpdateLvl. The superuser and sysadmin
                // cases still require that no action has been selected. The admin case does not
                // require that.
                switch (user.UpdateLvl)
                {
                    case 1: // superuser
                        foreach (Job job in user_jobs)
                        {
                            if ((job.SelectedAction is null || job.SelectedAction == "") && job.IsPublished && !result.ContainsKey(job.ID))
                            {
                                if (!types.Contains(job.WorkFlowType.ToLower()))
                                {
                                    continue;
                                }
                                List<Guid> Mandats = job.InvolvedMandat();
                                // When no level was found, every remaining job is added. Otherwise
                                // a job needs at least one matching filter of the level, and the
                                // break stops after the first match so the same key is never added
                                // twice.
                                if (user_lvl == null)
                                {
                                    result.Add(job.ID, FJob.GetFjob(job, "superuser", Mandats));
                                }
                                else
                                {
                                    foreach (TaskFilter fil in user_lvl.Filters)
                                    {
                                        if (job.MatchFilter(fil, user))
                                        {
                                            result.Add(job.ID, FJob.GetFjob(job, "superuser", Mandats));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Only sessions whose level name is not "admin" reach this case, because
                    // admins with UpdateLvl 2 have already returned above.
                    case 2: //admin
                        foreach (Job job in user_jobs)
                        {
                            if (job.IsPublished && !result.ContainsKey(job.ID))
                            {
                                if (!types.Contains(job.WorkFlowType.ToLower()))
                                {
                                    continue;
                                }
                                List<Guid> Mandats = job.InvolvedMandat();
                                if (user_lvl == null)
                                {
                                    FJob f = FJob.GetFjob(job, "admin", Mandats);
                                    // This branch also lists jobs whose action has already been
                                    // chosen, so the chosen action is copied into the FJob's
                                    // attributes.
                                    f.Attributes.Add("SelectedAction", job.SelectedAction);
                                    result.Add(job.ID, f);
                                }
                                else
                                {
                                    foreach (TaskFilter fil in user_lvl.Filters)
                                    {
                                        if (job.MatchFilter(fil, user))
                                        {
                                            FJob f = FJob.GetFjob(job, "admin", Mandats);
                                            f.Attributes.Add("SelectedAction", job.SelectedAction);
                                            result.Add(job.ID, f);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Jobs added without a matching level use the "superuser" view. Jobs that
                    // match a filter use the level's syslvl as their view level.
                    case 100: //sysadmin
                        foreach (Job job in user_jobs)
                        {
                            if ((job.SelectedAction is null || job.SelectedAction == "") && job.IsPublished && !result.ContainsKey(job.ID))
                            {
                                if (!types.Contains(job.WorkFlowType.ToLower()))
                                {
                                    continue;
                                }
                                List<Guid> Mandats = job.InvolvedMandat();
                                if (user_lvl == null)
                                {
                                    result.Add(job.ID, FJob.GetFjob(job, "superuser", Mandats));
                                }
                                else
                                {
                                    foreach (TaskFilter fil in user_lvl.Filters)
                                    {
                                        if (job.MatchFilter(fil, user))
                                        {
                                            result.Add(job.ID, FJob.GetFjob(job, user_lvl.syslvl.ToString(), Mandats));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

            }




            // The list is empty when no job matches or when the session is null.
            return result.Values.ToList();
        }
        /// <summary>
        /// Deletes a job
        /// <ul>
        /// <li>Removes from database</li>
        /// <li>Removes from loaded jobs</li>
        /// </ul>
        /// </summary>
        /// <param name="JobID"></param>
        /// <returns></returns>
        public static bool DeleteJob(Guid JobID)
        {
            // Stays true unless the catch runs.
            bool successfullyDeleted = true;
            try
            {
                // LockOpenJobs is a flag shared with PublishJob. A failure here still reaches the
                // reset after the catch, so the flag does not stay set.
                ClaimOpenJobs();
                lock (OpenJobs)
                {
                    // FileWorker.DeleteJob returns the query for the job. The database delete runs
                    // only when the returned ID differs from Guid.Empty in string form.
                    DataSources.jobQuery Dquery = FileWorker.DeleteJob(JobID);

                    if (Dquery.ID != Guid.Empty.ToString())
                    {
                        DataBaseManager.DeleteJob(Dquery);
                    }
                    Thread.Sleep(2);
                    // The job is flagged deleted and pushed to the socket before it is removed, so
                    // clients get the deletion while the object is still reachable. A job not yet
                    // published is only dropped from the unpublished ones. An ID that is not
                    // loaded throws here, and the method returns false.
                    if (!UnpublishedJobs.Remove(JobID))
                    {
                        OpenJobs[JobID].IsDeleted = true;
                        OpenJobs[JobID].UpdateToSocket(false, true);
                        OpenJobs.Remove(JobID);
                    }

                }
            }
            catch (Exception e)
            {
                successfullyDeleted = false;
                Console.WriteLine("deleting job failed " + e.ToString());
            }

            // This line runs after both success and failure, so the claim taken at the start is
            // always released.
            LockOpenJobs = false;
            return successfullyDeleted;
        }
        /// <summary>
        /// Returns the task with the given ID, or null if it is not loaded.
        /// </summary>
        /// <param name="JobID"></param>
        /// <returns></returns>
        public static Job GetTask( Guid JobID)
        {

            // Unpublished jobs are checked first. If the key is found there but the stored ID
            // differs, the else-if means OpenJobs is never checked and null is returned.
            if (UnpublishedJobs.ContainsKey(JobID))
            {
                Job j = UnpublishedJobs[JobID];
                if (j.ID == JobID)
                {
                    return j;
                }
            }
            else if (OpenJobs.ContainsKey(JobID))
            {
                Job j = OpenJobs[JobID];
                if (j.ID == JobID)
                {
                    return j;
                }
            }
            return null;

        }
        /// <summary>
        /// Returns the Attributes of a Task
        /// </summary>
        /// <param name="TaskID">ID of the Task</param>
        /// <returns></returns>
        public static List<WFAttribute> GetTaskAttributes(Guid TaskID)
        {
            // An unknown ID gives an empty list instead of null, so callers can loop over the
            // result without a null check.
            List<WFAttribute> result = new List<WFAttribute>();

            if (UnpublishedJobs.ContainsKey(TaskID))
            {
                Job j = UnpublishedJobs[TaskID];
                if (j.ID == TaskID)
                {
                    result = j.Attributes;
                    return result;
                }
            }
            else if (OpenJobs.ContainsKey(TaskID))
            {
                Job j = OpenJobs[TaskID];
                if (j.ID == TaskID)
                {
                    result = j.Attributes;
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Publishes a job and insert it in the open job lists
        /// </summary>
        /// <param name="jobId"></param>
        public static void PublishJob(Guid jobId)
        {
            try
            {
                // The job is added to OpenJobs before it is removed from UnpublishedJobs, so
                // GetTask finds it at each step of the move.
                ClaimOpenJobs();
                if (UnpublishedJobs.ContainsKey(jobId))
                {
                    var job = UnpublishedJobs[jobId];
                    lock (OpenJobs) OpenJobs.Add(jobId, job);
                    UnpublishedJobs.Remove(jobId);
                    // IsPublished is set before Save and the socket update, so both carry the
                    // published state. FilterJobsForUser lists only jobs marked as published.
                    job.IsPublished = true;
                    job.Save("", false);
                    job.UpdateToSocket(true, false);
                }
                else
                {
                    // An ID that is in neither dictionary throws KeyNotFoundException here. The
                    // catch prints it, and the lock flag is still reset.
                    var job = OpenJobs[jobId];
                    job.Save("", false);
                    Console.WriteLine("ERROR - Job already published? [" + jobId.ToString() + "]", 0);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            LockOpenJobs = false;
        }

        /// <summary>
        /// Remove a File from the Files List in Job class
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool RemoveFileFromJob(Guid jobId, String FileName) {
            // GetTask returns null for an ID that is not loaded, and reading job.files then throws
            // a NullReferenceException to the caller.
            Job job = GetTask(jobId);
            foreach (DocumentInfo file in job.files)
            {
                if(file.FileName == FileName)
                {
                    // Returns right after the removal, so the foreach never goes on over a changed
                    // list. Only the first file whose name matches exactly, with case counting, is
                    // removed.
                    job.files.Remove(file);
                    return true;
                }
            }
            return false;
        }
        public static void UpdateUnpublishedJob(Job Job)
        {
            // Replaces the stored job only when its ID is already among the unpublished jobs. IDs
            // of open or unknown jobs are ignored.
            if (UnpublishedJobs.ContainsKey(Job.ID))
            {
                UnpublishedJobs[Job.ID] = Job;
            }
        }
    }
}
