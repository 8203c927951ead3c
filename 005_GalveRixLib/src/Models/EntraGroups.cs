/*
 * Pairs a directory group's name and Guid with the list of its member users.
 */
using System;
using System.Collections.Generic;

namespace GalveRixLib.Models
{
    public class EntraGroups
    {
        public string GroupName { get; set; }
        public Guid GroupID { get; set; }
        public List<EntraUser> Users { get; set; }
    }
}
