/*
 * Manages named admin modes, each with a PIN, allowed users and groups, and type lists, all kept
 * in the shared static Modes list. ReadFromFiles fills Modes in one of two ways. If the
 * CreateAdminMode setting is true, it generates one mode and writes AdminMode.xml. Otherwise it
 * loads that file from the working directory or the config folder. GetModes then picks the modes
 * that apply to a session, so it returns nothing until ReadFromFiles has filled Modes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalveRixLib
{
    public class AdminModeOptions
    {
        /// <summary>
        /// Shared by every caller; starts empty, and ReadFromFiles either appends to it or replaces
        /// it.
        /// </summary>
        public static List<AdminModeOptions> Modes = new List<AdminModeOptions>();
        public string Name = "";
        public string PIN = "";
        public bool Attributes = false;
        public bool Files = false;
        public bool Items = false;
        public List<string> Users = new List<string>();
        public List<string> Groups = new List<string>();
        public List<string> WfTypes = new List<string>();
        public List<string> TaskTypes = new List<string>();

        /// <summary>
        /// Returns the modes that list the session's account name or any of its groups, keeping the
        /// order of Modes. Both checks ignore case under the current culture.
        /// </summary>
        public static List<AdminModeOptions> GetModes(UserSession us)
        {
            List<AdminModeOptions> ret = new List<AdminModeOptions>();
            foreach (var mo in Modes)
            {
                // Groups are only checked when the account name does not match. For example, an
                // account "WFAdmin" matches a mode listing "wfadmin", and its groups are then
                // skipped.
                if (mo.Users.Contains(us.sAMAccountName, StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, true)))
                {
                    // Contains compares references, which blocks a mode from being added twice
                    // when several of the user's groups match it.
                    if (ret.Contains(mo) == false)
                    {
                        ret.Add(mo);
                    }
                }
                else
                {
                    foreach (var g in us.Groups)
                    {
                        if (mo.Groups.Contains(g, StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, true)))
                        {
                            if (ret.Contains(mo) == false)
                            {
                                ret.Add(mo);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        public static void ReadFromFiles(string filePath)
        {
            // A mode is generated only when the key exists and its value parses as true; any other
            // case falls through to reading an existing file.
            if (Settings.SetDict.ContainsKey("CreateAdminMode") && GalveRixLib.Parse.Bool(Settings.SetDict["CreateAdminMode"]))
            {
                var ad = new AdminModeOptions();
                ad.Name = "God";
                // A random PIN, which the admin reads from the written AdminMode.xml.
                var pin = new byte[2];
                new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(pin);
                // Takes two random bytes as a UInt16 and keeps the last four decimal digits,
                // zero-padded. For example, 12345 gives 2345 → "2345", and 7 gives "0007".
                ad.PIN = (BitConverter.ToUInt16(pin, 0) % 10000).ToString("0000");
                ad.Users.Add("wfadmin");
                ad.Groups.Add("admins");
                ad.WfTypes.Add("ER");
                ad.TaskTypes.Add("ER");
                ad.Attributes = true;
                ad.Files = true;
                ad.Items = true;
                Modes.Add(ad);
                // Serializes the whole Modes list, not only the new mode, and overwrites
                // AdminMode.xml in the working directory.
                var xmlAD = XSerializer.Serialize(typeof(List<AdminModeOptions>), Modes);
                File.WriteAllText("AdminMode.xml", xmlAD);
            }
            else
            {
                // The working directory is checked before the config folder. If neither file
                // exists, Modes is left as it was.
                if (File.Exists("AdminMode.xml"))
                {
                    string xml = File.ReadAllText("AdminMode.xml");
                    AdminModeOptions.Modes = (List<AdminModeOptions>)XSerializer.DeSerialize(typeof(List<AdminModeOptions>), xml);
                }
                else if(File.Exists(Path.Combine(GalveRixLib.Settings.settings.cfgFolder,"AdminMode.xml")))
                {
                    string xml = File.ReadAllText(Path.Combine(GalveRixLib.Settings.settings.cfgFolder, "AdminMode.xml"));
                    AdminModeOptions.Modes = (List<AdminModeOptions>)XSerializer.DeSerialize(typeof(List<AdminModeOptions>), xml);
                }
            }
        }
    }
}
