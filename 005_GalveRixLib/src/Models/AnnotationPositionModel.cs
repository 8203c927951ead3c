/*
 * Stores an annotation's placement as PDF-point and HTML-coordinate float arrays.
 */
namespace GalveRixLib.Models
{
    public class AnnotationPositionModel
    {
        public float[] PdfPoints { get; set; }
        public float[] HTMLCoords { get; set; }
    }
}
