// Written from its callers (absent from the first commit): a SOAP Fault body entry read by Core.SoapClient.
using System;
using SBXMLCore;
using SBXMLSOAPCore;

namespace SBXMLSOAPClient
{
	public class TElXMLSOAPFault : TElXMLSOAPElement
	{
		private string FFaultCode = "", FFaultString = "", FFaultActor = "", FDetail = "";

		public TElXMLSOAPFault(short AVersion, string ANamespaceURI) : base(AVersion, ANamespaceURI, "Fault") { }

		// SOAP 1.1: faultcode, faultstring, faultactor, detail (unqualified);
		// SOAP 1.2: Code/Value, Reason/Text, Role, Detail (in the envelope's namespace).
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			bool v11 = FVersion == 1;
			TElXMLDOMElement code = Child(Element, v11 ? "faultcode" : "Code");
			TElXMLDOMElement reason = Child(Element, v11 ? "faultstring" : "Reason");
			TElXMLDOMElement actor = Child(Element, v11 ? "faultactor" : "Role");
			TElXMLDOMElement detail = Child(Element, v11 ? "detail" : "Detail");
			if (!v11 && code != null)
				code = Child(code, "Value");
			if (!v11 && reason != null)
				reason = Child(reason, "Text");
			FFaultCode = code == null ? "" : code.TextContent.Trim();
			FFaultString = reason == null ? "" : reason.TextContent;
			FFaultActor = actor == null ? "" : actor.TextContent;
			FDetail = detail == null ? "" : detail.InnerXML;
		}

		private static TElXMLDOMElement Child(TElXMLDOMElement Parent, string LocalName)
		{
			for (TElXMLDOMNode node = Parent.FirstChild; node != null; node = node.NextSibling)
				if (node.NodeType == TXMLNodeType.ELEMENT_NODE && node.LocalName == LocalName)
					return (TElXMLDOMElement)node;
			return null;
		}

		public string FaultCode { get { return FFaultCode; } }
		public string FaultString { get { return FFaultString; } }
		public string FaultActor { get { return FFaultActor; } }
		public string Detail { get { return FDetail; } }
	}
}
