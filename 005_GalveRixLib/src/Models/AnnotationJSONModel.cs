/*
 * Holds one stamp annotation with its identifiers and timestamp as plain strings. AnnotationModel
 * has the same fields, but typed as Guid and DateTime.
 */
using System;

namespace GalveRixLib.Models
{
    public class AnnotationJSONModel
    {
        public string ID { get; set; }
        public string StampID { get; set; }
        public string StampName { get; set; }
        public string Author { get; set; }
        public string Content { get; set; }
        public int PageIndex { get; set; }
        public string DateTime { get; set; }
        public string LastScale { get; set; }
        public int zIndex { get; set; }
        public string Type { get; set; }
        public AnnotationPositionModel Position { get; set; }
    }
}
