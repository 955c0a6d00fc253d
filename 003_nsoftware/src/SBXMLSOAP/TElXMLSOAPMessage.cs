// Written from its callers (absent from the first commit): the SOAP message Core.SoapClient loads replies into
// and builds request envelopes with.
using System;
using SBXMLCore;
using SBXMLSOAPCore;

namespace SBXMLSOAP
{
	public partial class TElXMLSOAPMessage : SBBaseClasses.TSBDisposableBase
	{
		private TElXMLSOAPEnvelope FEnvelope;
		private short FVersion;

		public TElXMLSOAPMessage(object AOwner) { }

		// The document element must be a SOAP 1.1 or 1.2 Envelope with a Body; the version follows its namespace.
		public void LoadFromXML(TElXMLDOMDocument Document)
		{
			FEnvelope = null;
			FVersion = 0;
			TElXMLDOMElement root = Document == null ? null : Document.DocumentElement;
			if (root == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			short version = SBXMLSOAPCore.__Global.GetSOAPVersion(root.NamespaceURI);
			if (version == 0)
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
			TElXMLSOAPEnvelope envelope = new TElXMLSOAPEnvelope(version, root.NamespaceURI);
			envelope.LoadFromXML(root);
			FEnvelope = envelope;
			FVersion = version;
			LoadSecurity();
		}

		// The same for an Envelope element given directly (the SAML SOAP binding).
		public void LoadFromXML(TElXMLDOMElement Element)
		{
			FEnvelope = null;
			FVersion = 0;
			if (Element == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			short version = SBXMLSOAPCore.__Global.GetSOAPVersion(Element.NamespaceURI);
			if (version == 0)
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
			TElXMLSOAPEnvelope envelope = new TElXMLSOAPEnvelope(version, Element.NamespaceURI);
			envelope.LoadFromXML(Element);
			FEnvelope = envelope;
			FVersion = version;
			LoadSecurity();
		}

		public void CreateEnvelope(TElXMLDOMDocument Document, short AVersion)
		{
			CreateEnvelope(Document, AVersion, "soap");
		}

		// Makes the Envelope the document element of an empty document.
		public void CreateEnvelope(TElXMLDOMDocument Document, short AVersion, string APrefix)
		{
			string ns = SBXMLSOAPCore.__Global.GetSOAPNamespaceURI(AVersion);
			TElXMLDOMElement element = Document.CreateElementNS(ns, string.IsNullOrEmpty(APrefix) ? "Envelope" : APrefix + ":Envelope");
			Document.AppendChild(element);
			FEnvelope = new TElXMLSOAPEnvelope(AVersion, ns);
			FEnvelope.XMLElement = element;
			FVersion = AVersion;
		}

		public short SOAPVersion { get { return FVersion; } }

		public TElXMLSOAPEnvelope Envelope { get { return FEnvelope; } }
	}
}
