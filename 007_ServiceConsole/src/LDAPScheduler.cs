using GalveRixLib;
using LDAP;
using Newtonsoft.Json;
using ServiceConsole;
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;

namespace WorkFlowService.LDAPSchedule
{
    /// <summary>
    /// When and how the LDAP users are synced by themselves (cfg/LDAPSchedule.json).
    /// </summary>
    public class LDAPScheduleModel
    {
        public bool Active = false;
        /// <summary>
        /// The time of day of the daily sync, HH:mm.
        /// </summary>
        public string Time = "03:00";
        public bool AddDisabled = false;
    }

    /// <summary>
    /// Runs the LDAP sync of users/LdapImportTemplate.xml once a day at the scheduled time and
    /// injects the users, as the admin's "inject" does.
    /// </summary>
    public static class LDAPScheduler
    {
        private static readonly string ScheduleFile = Path.Combine("cfg", "LDAPSchedule.json");
        private static Timer timer;
        private static string lastRun = "";

        public static bool UpdateSchedule(LDAPScheduleModel model)
        {
            DateTime.ParseExact(model.Time, "HH:mm", null);
            Directory.CreateDirectory("cfg");
            File.WriteAllText(ScheduleFile, JsonConvert.SerializeObject(model, Formatting.Indented));
            return true;
        }

        public static LDAPScheduleModel GetLDAPSchedule()
        {
            return File.Exists(ScheduleFile) ? JsonConvert.DeserializeObject<LDAPScheduleModel>(File.ReadAllText(ScheduleFile)) : new LDAPScheduleModel();
        }

        public static void CheckSchedule()
        {
            if (timer != null)
            {
                return;
            }
            timer = new Timer(30000) { AutoReset = true };
            timer.Elapsed += (s, e) => RunIfDue(DateTime.Now);
            timer.Start();
        }

        /// <summary>
        /// Syncs when the schedule is active, its time has come and it has not run today.
        /// </summary>
        public static bool RunIfDue(DateTime now)
        {
            LDAPScheduleModel model = GetLDAPSchedule();
            string today = now.ToString("yyyy-MM-dd");
            if (!model.Active || now.ToString("HH:mm") != model.Time || lastRun == today)
            {
                return false;
            }
            lastRun = today;
            try
            {
                string template = Path.Combine(Settings.settings.userManagers, "LdapImportTemplate.xml");
                LdapReader.LoadTemplate(File.ReadAllText(template));
                if (Core.LDAPPaths.Count == 0)
                {
                    Core.ReadLDAPPaths();
                }
                new FrontEndWCF().Inject(Helper.ConvertUserSessionList(LdapReader.GenerateFinalUsers(GroupMapping.Mappings, model.AddDisabled, Core.LDAPPaths)), true);
                Console.WriteLine("LDAP schedule: users synced");
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("LDAP schedule: " + e.Message);
                return false;
            }
        }
    }
}
