// Written from their callers (absent from the first commit): the DOM node type codes by name (the units name
// them both under SBXMLCore and SBXMLDefs) and the text kinds a formatter is told (ttText plain, ttStrict base64 or
// other text that must be kept exactly).
namespace SBXMLCore
{
	public static class TXMLNodeType
	{
		public const int ELEMENT_NODE = 1;
	}

	public static class TXMLTextType
	{
		public const short ttText = 0;
		public const short ttStrict = 1;
	}
}

namespace SBXMLDefs
{
	public static class TXMLNodeType
	{
		public const int ELEMENT_NODE = SBXMLCore.TXMLNodeType.ELEMENT_NODE;
	}
}
