/*
 * Empty public class marked with the lC attribute carrying "ASiCLevel".
 */
#pragma warning disable
using SBXMLSAMLCore;
namespace sbx200m
{
    [lC("ASiCLevel")]
    public class ASiCLevelTag
    {
        public ASiCLevelTag() { }
    }
}
