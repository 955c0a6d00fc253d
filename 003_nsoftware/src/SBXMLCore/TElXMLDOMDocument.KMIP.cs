using System.IO;

// Written from its caller (the KMIP XML encoder): the document saved as XML in its own encoding (additive to the
// written DOM in TElXMLDOMElement.cs).
namespace SBXMLCore
{
	public partial class TElXMLDOMDocument
	{
		public void SaveToStream(Stream AStream)
		{
			SaveToStream(AStream, 0, "");
		}
	}
}
