/*
 * Empty base class under which plain and encrypted attributes are stored.
 */
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBConstants;
namespace SBXMLSAMLCore {
public class TElSAMLAttributeType : TElSAMLElement
{
}


}
