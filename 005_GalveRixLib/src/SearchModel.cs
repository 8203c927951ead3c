/*
 * Carries the criteria of a job search: ID and string lists, user, group and attribute searchers,
 * and date ranges for creation, last action, timeout and escalation. The three searchers each
 * inherit a MatchAll flag from RequireAll.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalveRixLib
{
    [Serializable]
    public class SearchModel
    {
        public int JobStatus;
        public List<EGUID> WorkflowID;
        public List<EGUID> TaskID;
        public GuidSearcher User;
        public StringSearcher Group;
        public List<EString> JobType;
        public List<EString> Mandator;
        public List<EString> WorkflowType;
        public AttributeSearcher Attribute;
        public DateRange CreationDate;
        public DateRange LastAction;
        public DateRange TotalTimeoutDate;
        public DateRange EscalationDate;
    }
    /// <summary>
    /// Both bounds hold default(DateTime) until they are set.
    /// </summary>
    public class DateRange
    {
        public DateTime MinValue
        {
            get;
            set;
        }
        public DateTime MaxValue
        {
            get;
            set;
        }
    }
    public class AttributeSearcher : RequireAll
    {
        public List<AttributeDefinition> Attributes { get; set; }
    }

    public class AttributeDefinition
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
    public class GuidSearcher : RequireAll
    {
        public List<EGUID> ID { get; set; }
    }
    public class StringSearcher : RequireAll
    {
        public List<EString> Name { get; set; }
    }
    /// <summary>
    /// Base of the three searchers, giving each one a MatchAll flag.
    /// </summary>
    public class RequireAll
    {
        public bool MatchAll { get; set; }
    }
}
