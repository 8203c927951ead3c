using System;
using System.Collections.Generic;
using System.Linq;

namespace GalveRixLib
{
    /// <summary>
    /// A task as a task list shows it: its ID and the flat field view of Job.GetFJob, sent to the
    /// clients over WCF, JSON and the push socket.
    /// </summary>
    public class FJob
    {
        public Guid ID;
        public bool isDeputy;
        public string UserLvl;
        public List<Guid> Mandats = new List<Guid>();
        public Dictionary<string, object> Attributes = new Dictionary<string, object>();

        public static FJob GetFjob(Job job, string userLvl, List<Guid> mandats)
        {
            FJob f = GetFjob(job);
            f.UserLvl = userLvl;
            f.Mandats = mandats ?? new List<Guid>();
            return f;
        }

        public static FJob GetFjob(Job job)
        {
            return new FJob() { ID = job.ID, Attributes = job.GetFJob() };
        }

        public static List<FJob> GetFjobs(List<Job> jobs, string userLvl)
        {
            return jobs.Select(j => GetFjob(j, userLvl, j.InvolvedMandat())).ToList();
        }

        /// <summary>
        /// True when the field values hold every string (containsAll) or any of them, ignoring case.
        /// </summary>
        public static bool FJobContainsStrings(FJob job, List<string> strings, bool containsAll)
        {
            List<string> values = job.Attributes.Values.Where(v => v != null).Select(v => v.ToString().ToLower()).ToList();
            Func<string, bool> found = s => values.Any(v => v.Contains(s.ToLower()));
            return containsAll ? strings.All(found) : strings.Any(found);
        }
    }
}
