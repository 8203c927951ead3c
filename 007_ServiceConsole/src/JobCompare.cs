/*
 * Orders Job objects by CreationDate ascending, so sorting with this comparer puts older jobs
 * first.
 */
using System.Collections.Generic;
using GalveRixLib;

namespace ServiceConsole
{
    public class JobCompare : IComparer<Job>
    {
        #region IComparer<Job> Members

        public int Compare(Job x, Job y)
        {
            // Jobs created at the same instant compare as equal, returning 0.
            if (x.CreationDate > y.CreationDate)
            {
                return 1;
            }
            else if (x.CreationDate < y.CreationDate)
            {
                return -1;
            }
            else return 0;
        }

        #endregion
    }
}
