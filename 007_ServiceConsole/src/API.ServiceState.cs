/*
 * Collects exception text in one process-wide static list and exposes it through the IDiag
 * interface, along with a running flag that is always true and a restart hook.
 */
using System;

using LDAP;
using System.Collections.Generic;
using Newtonsoft.Json;

using GalveRixLib;
using GalveRixLib.API;
using Microsoft.CSharp;
using GalveRixLib.Models;
using System.Security.AccessControl;
using Microsoft.CSharp.RuntimeBinder;

namespace ServiceConsole
{
    public partial class API : GalveRixLib.API.IAPI
    {
    }
    class Diag : IDiag
    {
        /// <summary>
        /// Static, so every Diag instance and every AddException caller share this list; nothing
        /// here ever clears it.
        /// </summary>
        public static List<string> ErrorsOccurred = new List<string>();
        public static void AddException(Exception e)
        {
            ErrorsOccurred.Add(e.ToString());
            // Only one level of inner exception gets its own entry.
            if (e.InnerException != null)
            {
                ErrorsOccurred.Add(e.InnerException.ToString());
            }
        }
        public bool IsRunning()
        {
            return true;
        }
        public List<string> occueredErrors()
        {
            // Returns the live shared list, not a copy, so callers see later additions.
            return ErrorsOccurred;
        }

        public void Restart()
        {
            Core.Init();
        }
    }
}
