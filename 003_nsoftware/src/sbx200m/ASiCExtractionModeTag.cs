/*
 * Empty public class marked with the lC attribute carrying "ASiCExtractionMode".
 */
#pragma warning disable
namespace sbx200m
{
    [lC("ASiCExtractionMode")]
    public class ASiCExtractionModeTag
    {
        public ASiCExtractionModeTag() { }
    }
}
