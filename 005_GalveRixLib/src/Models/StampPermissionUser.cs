/*
 * Names one user, by string id and display name, in a stamp's permissions.
 */
namespace GalveRixLib.Models
{
    public class StampPermissionUser
    {
        public string UserID { get; set; }
        public string Name { get; set; }
    }
}
