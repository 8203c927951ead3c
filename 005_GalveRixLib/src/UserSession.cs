/*
 * Represents one user both as a record stored in users.usr and as live session state. Public
 * fields without XmlIgnore round-trip through XSerializer, while XmlIgnore fields such as TimeOut,
 * Online, DeputyGroups and DeputyForUsers live only in memory and are rebuilt by UserManagement.
 * The G-prefixed properties are XmlIgnore aliases over serialized fields, so each value is stored
 * once. GetUpdateInfo decides how a changed job reaches this user, and the two Add methods collect
 * reverse deputy links without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using WebSocketSharp;
using System.Xml.Serialization;

namespace GalveRixLib
{
    public class UserSession
    {
        /// <summary>
        /// Guid strings of users picked as this user's deputies. ReadDeputies turns them into
        /// DeputyForUsers entries on those users.
        /// </summary>
        public List<string> AssignedDeputyUsers = new List<string>();
        /// <summary>
        /// Group names whose other members act as deputies for this user.
        /// </summary>
        public List<string> AssignedDeputyGroups = new List<string>();
        /// <summary>
        /// Kept as text. ReadWFUser parses both ends with DateTime.Parse only when both are
        /// non-empty.
        /// </summary>
        public string DeputyStart;
        public string DeputyEnd;
        public bool DeputyActivated;
        [XmlIgnore]
        public DateTime dtLastUpdate = DateTime.MinValue;
        public List<string> Groups = new List<string>();
        public List<string> Mandators = new List<string>();
        [XmlIgnore]
        public List<string> CurrentTabs = new List<string>();
        public string LDAPDomain = "";
        [XmlIgnore]
        public bool Online = false;
        [XmlIgnore]
        public int lastFUpdate = 0;
        public string PasswordHash = null;
        /// <summary>
        /// Replaced with a new Guid on each LoginUser call.
        /// </summary>
        public Guid RequestCode;
        public string sAMAccountName;
        [XmlIgnore]
        public int UpdateLvl = 0;
        public string Mail;
        [XmlIgnore]
        public string MaxLVL;
        [XmlIgnore]
        public UserSortDefinition SortDefinitions = null;
        [XmlIgnore]
        public List<string> DeputyGroups = new List<string>();
        [XmlIgnore]
        public List<Guid> DeputyForUsers = new List<Guid>();
        [XmlIgnore]
        public long TimeOut = 0;
        public bool toImport = false;
        public string UserFullName;
        public Guid userGuid;
        public string UserHash = null;
        public string Language = null;
        /// <summary>
        /// The exact text "disabled" blocks LoginUser, and ReadWFUser reports an empty value as
        /// "user".
        /// </summary>
        public string UserLvl;
        [XmlIgnore]
        public bool Valid = false;

        [XmlIgnore]
        public string GsAMAccountName
        {
            get { return sAMAccountName; }
            set { sAMAccountName = value; }
        }

        [XmlIgnore]
        public string GUserLvl
        {
            get { return UserLvl; }
            set { UserLvl = value; }
        }

        [XmlIgnore]
        public string GUserName
        {
            get { return UserFullName; }
            set { UserFullName = value; }
        }

        [XmlIgnore]
        public bool GValid
        {
            get { return Valid; }
            set { Valid = value; }
        }

        /// <summary>
        /// Gets content and update informations for a job for user
        /// </summary>
        /// <param name="job"></param>
        /// <param name="involvedUser"></param>
        /// <returns></returns>
        public TaskUpdateInfo GetUpdateInfo(Job job, List<Guid> involvedUser, bool isDeputy)
        {
            // Picks the kind in priority order. UpdateLvl 2 always updates. UpdateLvl 1, or
            // membership in involvedUser, deletes when the job has a SelectedAction and updates
            // otherwise. Anyone else gets null, meaning nothing is sent.
            TaskUpdateInfo tUpInfo = new TaskUpdateInfo();
            // Called for its effect before UpdateLvl is read. Its return value is discarded.
            job.GetPermission(this, true);
            if (UpdateLvl == 2)
            {
                tUpInfo.Type = UpdateInfo.update;

            }
            else if (UpdateLvl == 1)
            {
                if (!String.IsNullOrEmpty(job.SelectedAction))
                {
                    tUpInfo.Type = UpdateInfo.delete;
                }
                else
                {
                    tUpInfo.Type = UpdateInfo.update;
                }
            }
            else if (involvedUser.Contains(userGuid))
            {
                if (!String.IsNullOrEmpty(job.SelectedAction))
                {
                    tUpInfo.Type = UpdateInfo.delete;
                }
                else
                {
                    tUpInfo.Type = UpdateInfo.update;
                }
            }
            else
            {
                return null;
            }
            // Job content is attached only when WorkFlowType matches one of the user's open tabs
            // case-insensitively, e.g. tab "Invoice" matches type "invoice". Otherwise the result
            // carries the type without TaskContent.
            if (this.CurrentTabs.Any(s => s.Equals(job.WorkFlowType, StringComparison.OrdinalIgnoreCase)) && (tUpInfo.Type != UpdateInfo.nothing))
            {
                FJob fJ = FJob.GetFjob(job, UserLvl, job.InvolvedMandat());
                fJ.isDeputy = isDeputy;
                tUpInfo.TaskContent = fJ;
            }
            return tUpInfo;
        }

        /// <summary>
        /// Returns true only if the group was new to DeputyGroups and is not one of the user's real
        /// Groups. A member of Sales gains nothing from a deputy Sales grant.
        /// </summary>
        public bool AddGroupToDeputyGroups(string groupname)
        {
            bool IsUserRealMember = Groups.Exists(g => g == groupname);
            if (!DeputyGroups.Exists(g => g == groupname) && !IsUserRealMember)
            {
                DeputyGroups.Add(groupname);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the Guid once and logs the pairing. The log looks both users up in WFUser, so a
        /// Guid missing from that list throws NullReferenceException after it was added.
        /// </summary>
        public bool AddUserToDeputyForUsers(Guid user)
        {
            if (!DeputyForUsers.Exists(g => g == user))
            {
                DeputyForUsers.Add(user);
                Console.WriteLine("--------------------------");
                Console.WriteLine("Deputy: " + UserManagement.GetWFUserByGuid(this.userGuid).UserFullName);
                Console.WriteLine("for: " + UserManagement.GetWFUserByGuid(user).UserFullName);
                return true;
            }
            return false;
        }

    }
}
