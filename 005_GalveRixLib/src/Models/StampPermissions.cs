/*
 * Groups a stamp's permission lists: user entries, group names and WFTypes strings.
 */
using System.Collections.Generic;

namespace GalveRixLib.Models
{
    public class StampPermissions
    {
        public List<StampPermissionUser> Users { get; set; }
        public List<string> Groups { get; set; }
        public List<string> WFTypes { get; set; }
    }
}
