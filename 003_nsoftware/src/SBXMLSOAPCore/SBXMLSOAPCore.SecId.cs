// Written from its callers: the element id in the SOAP-SEC namespace (SOAP signatures, 2000-12) that
// XmlSignatureHelper reads and sets for SOAP-style references.
namespace SBXMLSOAPCore
{
	public static partial class __Global
	{
		public static string SOAPSecGetElementId(SBXMLCore.TElXMLDOMElement Element)
		{
			return Element.GetAttributeNS("http://schemas.xmlsoap.org/soap/security/2000-12", "id");
		}

		public static void SOAPSecSetElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
		{
			Element.SetAttributeNS("http://schemas.xmlsoap.org/soap/security/2000-12", "SOAP-SEC:id", Value);
		}
	}
}
