/*
 * Describes one stamp file by id, name, file name and type, with its contents carried as a string,
 * its pixel size, a resize flag and its StampPermissions.
 */
namespace GalveRixLib.Models
{
    public class StampFileModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string BinaryData { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool UserCanModfiySize { get; set; }
        public StampPermissions Permissions { get; set; }
    }
}
