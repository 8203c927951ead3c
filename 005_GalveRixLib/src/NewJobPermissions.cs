/*
 * Holds a group name with its list of tab names, plus one static list of such entries shared by
 * the whole process.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalveRixLib
{
    public class NewJobPermissions
    {
        public string GroupName = "";
        public List<string> Tabs = new List<string>();

        public static List<NewJobPermissions> Permissions = new List<NewJobPermissions>();
    }
}
