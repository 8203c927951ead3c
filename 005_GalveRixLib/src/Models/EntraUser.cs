/*
 * Describes one directory user by Guid, account name, full name and enabled flag.
 */
using System;

namespace GalveRixLib.Models
{
    public class EntraUser
    {
        public Guid UserID { get; set; }
        public string SAMAccountName { get; set; }
        public string FullName { get; set; }
        public bool Enabled { get; set; }
    }
}
