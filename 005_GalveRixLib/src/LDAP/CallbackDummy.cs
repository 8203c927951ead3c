/*
 * Every callback of IFrontEndWCFCallback is accepted here and discarded, since each method body is
 * empty.
 */
using System;
using System.Collections.Generic;
using GalveRixLib;
using WorkFlowUserSync.wfRef;

namespace LDAP
{
	public class CallbackDummy : IFrontEndWCFCallback
	{
		public void Kick(string msg)
		{
		}

		public void Message(string Message1)
		{
		}

		public void ping()
		{
		}

		/// <summary>
		/// Never reads jobs, so a null list is accepted.
		/// </summary>
		public void PushJobsToUser(List<FJob> jobs)
		{
		}

        public void NextTaksID(Guid ntID)
        {
        }
    }
}
