/*
 * Empty public class marked with the lC attribute carrying "ASiCSignatureType".
 */
#pragma warning disable
namespace sbx200m
{
    [lC("ASiCSignatureType")]
    public class ASiCSignatureTypeTag
    {
        public ASiCSignatureTypeTag() { }
    }
}
