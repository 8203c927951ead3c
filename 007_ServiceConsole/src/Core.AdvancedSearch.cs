using GalveRixLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceConsole
{
    static partial class Core
    {
        /// <summary>
        /// The tasks in OpenJobs that pass every part of the search that is set. JobStatus 1 keeps
        /// open tasks, 2 finished ones (with a SelectedAction), 0 both; active keeps open tasks
        /// only. A date range bound left at DateTime.MinValue is no bound.
        /// </summary>
        public static List<Job> SearchTasksAdvanced(SearchModel search, bool active)
        {
            List<Job> jobs;
            lock (OpenJobs)
            {
                jobs = OpenJobs.Values.ToList();
            }
            return jobs.Where(job =>
            {
                bool open = string.IsNullOrEmpty(job.SelectedAction);
                if ((active || search.JobStatus == 1) && !open) return false;
                if (search.JobStatus == 2 && open) return false;
                if (!AnyOf(search.WorkflowID, e => e.guid == job.WorkFlowID)) return false;
                if (!AnyOf(search.TaskID, e => e.guid == job.ID)) return false;
                if (!AnyOf(search.JobType, e => Same(e.str, job.JobType))) return false;
                if (!AnyOf(search.Mandator, e => Same(e.str, job.Mandator))) return false;
                if (!AnyOf(search.WorkflowType, e => Same(e.str, job.WorkFlowType))) return false;
                if (search.User != null && !Matches(search.User.ID, search.User.MatchAll, e => job.Users.Any(u => u.guid == e.guid))) return false;
                if (search.Group != null && !Matches(search.Group.Name, search.Group.MatchAll, e => job.Groups.Any(g => Same(g.str, e.str)))) return false;
                if (search.Attribute != null && !Matches(search.Attribute.Attributes, search.Attribute.MatchAll,
                    a => job.Attributes.Any(att => Same(att.Caption, a.Name) && att.Value != null && att.Value.ToString().IndexOf(a.Value ?? "", StringComparison.OrdinalIgnoreCase) >= 0))) return false;
                return InRange(search.CreationDate, job.CreationDate) && InRange(search.LastAction, job.LastAction)
                    && InRange(search.TotalTimeoutDate, job.TotalTimeoutDate) && InRange(search.EscalationDate, job.EscalationDate);
            }).ToList();
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static bool AnyOf<T>(List<T> values, Func<T, bool> match) => values == null || values.Count == 0 || values.Any(match);

        private static bool Matches<T>(List<T> values, bool all, Func<T, bool> match) => values == null || values.Count == 0 || (all ? values.All(match) : values.Any(match));

        private static bool InRange(DateRange range, DateTime value)
        {
            return range == null || ((range.MinValue == DateTime.MinValue || value >= range.MinValue) && (range.MaxValue == DateTime.MinValue || value <= range.MaxValue));
        }
    }
}
