/*
 * Declares an empty class tagged with the ASiCSignatureType type name.
 */
namespace sbx200N
{
    [sbJ0.TypeName("ASiCSignatureType")]
    public class AsicSignatureType {
        public AsicSignatureType() {}
    }
}
