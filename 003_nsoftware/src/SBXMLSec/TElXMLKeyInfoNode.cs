// Written from its callers (absent from the first commit): a KeyInfo entry that keeps a child element of
// KeyInfo the signature model has no class for (e.g. wsse:SecurityTokenReference) as its DOM node.
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLKeyInfoNode : TElXMLKeyInfoItem
	{
		public TElXMLDOMNode Value;

		public TElXMLKeyInfoNode(bool OwnResources) : base(OwnResources) { }

		public override void LoadFromXML(TElXMLDOMNode Element) { Value = Element; }
	}
}
