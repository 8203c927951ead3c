/*
 * Turns a permission value into a numeric level. Admin gets 30; own task, deputy, group and super
 * user get 20; the two read-only permissions get 10; a locked task gets 0; finished, none and any
 * other value get -1. PermissionInfo is serialized to JSON as the enum member's name rather than
 * its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalveRixLib
{
    public class TaskPermission
    {
        /// <summary>
        /// Starts at -1, the same level as no permission, and the constructor always overwrites it.
        /// </summary>
        public int PermissionLvl = -1;

        [JsonConverter(typeof(StringEnumConverter))]
        public permission PermissionInfo = permission.NoPermission;

        public TaskPermission(permission p)
        {
            PermissionInfo = p;
            switch (p)
            {
                case permission.AdminPermission:
                    PermissionLvl = 30;
                    break;
                case permission.IsOwnTask:
                    PermissionLvl = 20;
                    break;
                case permission.DeputyPermission:
                    PermissionLvl = 20;
                    break;
                case permission.GroupPermission:
                    PermissionLvl = 20;
                    break;
                case permission.SuperUserPermission:
                    PermissionLvl = 20;
                    break;
                case permission.AdminReadOnlyPermission:
                    PermissionLvl = 10;
                    break;
                case permission.SuperUserReadOnlyPermission:
                    PermissionLvl = 10;
                    break;
                case permission.LockedTask:
                    PermissionLvl = 0;
                    break;
                case permission.FinishedTask:
                    PermissionLvl = -1;
                    break;
                case permission.NoPermission:
                    PermissionLvl = -1;
                    break;
                // Enum values outside the cases listed, including new members, fall to -1.
                default:
                    PermissionLvl = -1;
                    break;
            }
        }
    }
}
