// Written from its callers (the unit's __Global is absent from the first commit): the XAdES namespace of a
// version (1 = 1.1.1, 2 = 1.2.2, 3 = 1.3.2, 4 = 1.4.1, the numbering Core.XmlSignatureHelper.ParseXAdESVersion gives; 1.4.1
// elements other than those named for it stay in the 1.3.2 namespace), its prefix for messages, the timestamp token
// parser the timestamp elements call, and the DOM node-type names the timestamp and signed-properties loaders use.
using System;

namespace SBXMLAdES
{
	public partial class __Global
	{
		public const string XAdES111NamespaceURI = "http://uri.etsi.org/01903/v1.1.1#";
		public const string XAdES122NamespaceURI = "http://uri.etsi.org/01903/v1.2.2#";
		public const string XAdES132NamespaceURI = "http://uri.etsi.org/01903/v1.3.2#";
		public const string XAdES141NamespaceURI = "http://uri.etsi.org/01903/v1.4.1#";

		public static string GetXAdESNamespaceURI(short Version)
		{
			return GetXAdESNamespaceURI(Version, false);
		}

		public static string GetXAdESNamespaceURI(short Version, bool SupportedV141)
		{
			switch (Version)
			{
				case 1: return XAdES111NamespaceURI;
				case 2: return XAdES122NamespaceURI;
				case 4: return SupportedV141 ? XAdES141NamespaceURI : XAdES132NamespaceURI;
				default: return XAdES132NamespaceURI;
			}
		}

		public static string GetXAdESVersionedPrefix(string NamespaceURI)
		{
			if (NamespaceURI == XAdES111NamespaceURI) return "xadesv111";
			if (NamespaceURI == XAdES122NamespaceURI) return "xadesv122";
			if (NamespaceURI == XAdES141NamespaceURI) return "xadesv141";
			return "xades";
		}

		public static void FreeAndNil(ref object Obj)
		{
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		internal static SBTSPClient.TElClientTSPInfo ParseTimestampInfo(byte[] Data)
		{
			return SBJAdESCore.__Global.ParseTimestampInfo(Data);
		}
	}
}

namespace SBXMLCore
{
	public static class TXMLDOMTypes
	{
		public const int ELEMENT_NODE = TXMLNodeType.ELEMENT_NODE;
	}

	public static class __ElXMLNodeType
	{
		public const int xntElement = TXMLNodeType.ELEMENT_NODE;
	}
}
