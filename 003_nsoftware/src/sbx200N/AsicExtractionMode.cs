/*
 * Declares an empty class tagged with the ASiCExtractionMode type name.
 */
namespace sbx200N
{
    [sbJ0.TypeName("ASiCExtractionMode")]
    public class AsicExtractionMode {
        public AsicExtractionMode() {}
    }
}
