/*
 * Holds one stamp annotation with Guid identifiers and a DateTime timestamp, plus page index,
 * z-order and position. AnnotationJSONModel has the same fields as strings.
 */
using System;

namespace GalveRixLib.Models
{
    public class AnnotationModel
    {
        public System.Guid ID { get; set; }
        public System.Guid StampID { get; set; }
        public string StampName { get; set; }
        public string Author { get; set; }
        public string Content { get; set; }
        public int PageIndex { get; set; }
        public DateTime DateTime { get; set; }
        public string LastScale { get; set; }
        public int zIndex { get; set; }
        public string Type { get; set; }
        public AnnotationPositionModel Position { get; set; }
    }
}
