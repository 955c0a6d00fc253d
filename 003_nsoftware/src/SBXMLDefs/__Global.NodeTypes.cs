// Written from their callers (absent from the first commit): the DOM node type codes the Core XML helpers
// name through SBXMLDefs (the unit __Global is partial for them).
namespace SBXMLDefs
{
	public partial class __Global
	{
		public const int XML_ELEMENT_NODE = 1;
		public const int XML_ATTRIBUTE_NODE = 2;
		public const int XML_TEXT_NODE = 3;
	}
}
