// Written from its callers (absent from the first commit): the SOAP error, the namespace per version, and the
// envelope/body model Core.SoapClient builds requests with and reads replies through.
using System;
using System.Collections.Generic;
using SBXMLCore;

namespace SBXMLSOAPCore
{
	public class EElXMLSOAPError : SBXMLDefs.EElXMLError
	{
		public EElXMLSOAPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public static partial class __Global
	{
		public const string SOAP11NamespaceURI = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string SOAP12NamespaceURI = "http://www.w3.org/2003/05/soap-envelope";

		// Version 1 is SOAP 1.1, version 2 is SOAP 1.2.
		public static string GetSOAPNamespaceURI(short AVersion)
		{
			if (AVersion == 1)
				return SOAP11NamespaceURI;
			if (AVersion == 2)
				return SOAP12NamespaceURI;
			throw new EElXMLSOAPError(725002, "Unsupported SOAP version.");
		}

		public static short GetSOAPVersion(string ANamespaceURI)
		{
			if (ANamespaceURI == SOAP11NamespaceURI)
				return 1;
			if (ANamespaceURI == SOAP12NamespaceURI)
				return 2;
			return 0;
		}

		internal static string Qualify(TElXMLDOMElement Parent, string LocalName)
		{
			string prefix = Parent.Prefix;
			return string.IsNullOrEmpty(prefix) ? LocalName : prefix + ":" + LocalName;
		}
	}

	// A child element of the body.
	public class TElXMLSOAPBodyEntry : TElXMLCustomElement
	{
		public TElXMLSOAPBodyEntry(TElXMLDOMElement Element) { FXMLElement = Element; }
	}

	public class TElXMLSOAPBody : TElXMLSOAPElement
	{
		private readonly List<TElXMLSOAPBodyEntry> FEntries = new List<TElXMLSOAPBodyEntry>();

		public TElXMLSOAPBody(short AVersion, string ANamespaceURI) : base(AVersion, ANamespaceURI, "Body") { }

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			ReloadEntries();
		}

		public override void Clear()
		{
			base.Clear();
			FEntries.Clear();
		}

		// Rebuilds the entry list from the element's child elements (after a direct DOM change).
		public void ReloadEntries()
		{
			FEntries.Clear();
			if (FXMLElement == null)
				return;
			for (TElXMLDOMNode node = FXMLElement.FirstChild; node != null; node = node.NextSibling)
				if (node.NodeType == TXMLNodeType.ELEMENT_NODE)
					FEntries.Add(new TElXMLSOAPBodyEntry((TElXMLDOMElement)node));
		}

		public int EntryCount { get { return FEntries.Count; } }

		public TElXMLSOAPBodyEntry this[int Index] { get { return FEntries[Index]; } }
	}

	public partial class TElXMLSOAPEnvelope : TElXMLSOAPElement
	{
		private TElXMLSOAPBody FBody;

		public TElXMLSOAPEnvelope(short AVersion, string ANamespaceURI) : base(AVersion, ANamespaceURI, "Envelope") { }

		// Reads the envelope and its Body (the last child element in the envelope's namespace named Body).
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			for (TElXMLDOMNode node = Element.FirstChild; node != null; node = node.NextSibling)
			{
				if (node.NodeType != TXMLNodeType.ELEMENT_NODE || node.LocalName != "Body" || node.NamespaceURI != FNamespaceURI)
					continue;
				FBody = new TElXMLSOAPBody(FVersion, FNamespaceURI);
				FBody.LoadFromXML((TElXMLDOMElement)node);
			}
			if (FBody == null)
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
		}

		public override void Clear()
		{
			base.Clear();
			FBody = null;
		}

		public void CreateBody()
		{
			TElXMLDOMElement element = FXMLElement.OwnerDocument.CreateElementNS(FNamespaceURI, __Global.Qualify(FXMLElement, "Body"));
			FXMLElement.AppendChild(element);
			FBody = new TElXMLSOAPBody(FVersion, FNamespaceURI);
			FBody.LoadFromXML(element);
		}

		// An empty Header, before the Body (the SAML SOAP binding always writes one).
		public void CreateHeader()
		{
			TElXMLDOMElement element = FXMLElement.OwnerDocument.CreateElementNS(FNamespaceURI, __Global.Qualify(FXMLElement, "Header"));
			FXMLElement.InsertBefore(element, FXMLElement.FirstChild);
		}

		public TElXMLSOAPBody Body { get { return FBody; } }
	}
}
