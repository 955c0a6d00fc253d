// Minimal declaration: the ACL and CardDAV filter models TElHTTPSWebDAVClient's Acl and AddressBookReport
// serialize. The unit's models are absent; serializing them raises "unsupported".
using SBBaseClasses;
using SBXMLCore;

namespace SBWebDAVCommon
{
	public class TElWebDAVACL : TSBDisposableBase
	{
		public void SaveToXML(TElXMLDOMElement Node)
		{
			throw new System.NotSupportedException("WebDAV ACL bodies are not supported (model not in the build)");
		}
	}

	/// <summary>The ACL restrictions the WebDAV server's GetACLRestrictions event delegate names (held).</summary>
	public class TElWebDAVACLRestrictions : TSBDisposableBase
	{
	}

	public class TElCardDavFilter : TSBDisposableBase
	{
		public void SaveToXML(TElXMLDOMNode Node)
		{
			throw new System.NotSupportedException("CardDAV filters are not supported (model not in the build)");
		}
	}
}
