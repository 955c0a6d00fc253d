/*
 * Defines a subclass of TElSAMLElement that adds only an empty public parameterless constructor.
 */
using SBXMLSAMLCore;

namespace SBXMLSAMLCore
{
    public class TElSAMLStatementAbstractType : TElSAMLElement
    {
        public TElSAMLStatementAbstractType() { }
    }
}
