// Written from its callers (absent from the first commit): the WS-Security element base the tokens and
// the Security header derive from (an element in the secext namespace by default, bound on load or created under a
// parent), the UsernameToken the header loads, and the SecurityTokenReference KeyInfo entry the WSS signature
// handler writes and reads (Reference, KeyIdentifier or Embedded).
using SBXMLCore;

namespace SBXMLWSSCore
{
	public class TElXMLWSSEElement : TElXMLCustomElement
	{
		internal const string SecExtNS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

		protected internal string FNamespaceURI = SecExtNS;
		protected internal string FName;

		public TElXMLWSSEElement() : this("") { }

		public TElXMLWSSEElement(string AName)
		{
			FName = AName;
		}

		public TElXMLWSSEElement(TElXMLDOMElement ParentElement) : this(ParentElement, "") { }

		// Creates the element in the parent's document and appends it to the parent.
		public TElXMLWSSEElement(TElXMLDOMElement ParentElement, string AName) : this(AName)
		{
			if (ParentElement == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
			ParentElement.AppendChild(FXMLElement);
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			FXMLElement = Element;
		}

		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() { }

			public virtual System.Type ActualType() { return typeof(TElXMLWSSEElement); }

			public virtual object @new() { return new TElXMLWSSEElement(); }

			public virtual object @new(string AName) { return new TElXMLWSSEElement(AName); }

			public virtual object @new(TElXMLDOMElement ParentElement) { return new TElXMLWSSEElement(ParentElement); }

			public virtual object @new(TElXMLDOMElement ParentElement, string AName) { return new TElXMLWSSEElement(ParentElement, AName); }
		}
	}

	public class TElXMLWSSEUsernameToken : TElXMLWSSEBaseToken
	{
		public TElXMLWSSEUsernameToken() : base("UsernameToken") { }
	}

	// wsse:Reference: URI and ValueType.
	public class TElXMLWSSEReference
	{
		public string URI = "";
		public string ValueType = "";
	}

	public class TElXMLWSSESecurityTokenReference : SBXMLSec.TElXMLKeyInfoItem
	{
		internal const string WSSE11NS = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";

		public string ID = "";
		// wsse11:TokenType.
		public string TokenType = "";
		// 1 Reference, 2 KeyIdentifier, 3 Embedded (the wsrt* constants).
		public short ReferenceType;
		public TElXMLWSSEReference Reference = new TElXMLWSSEReference();
		public TElXMLWSSEKeyIdentifier KeyIdentifier = new TElXMLWSSEKeyIdentifier();
		public TElXMLDOMElement EmbeddedNode;

		public TElXMLWSSESecurityTokenReference(bool OwnResources) : base(OwnResources) { }

		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMElement e = Element as TElXMLDOMElement;
			if (e == null || e.LocalName != "SecurityTokenReference" || e.NamespaceURI != TElXMLWSSEElement.SecExtNS)
				throw new EElXMLWSSError(725009, "Invalid XML element.");
			ID = __Global.WSUGetElementId(e);
			TokenType = e.GetAttributeNS(WSSE11NS, "TokenType") ?? "";
			ReferenceType = __Global.wsrtNone;
			EmbeddedNode = null;
			for (TElXMLDOMNode n = e.FirstChild; n != null; n = n.NextSibling)
			{
				if (n.NodeType != 1 || n.NamespaceURI != TElXMLWSSEElement.SecExtNS)
					continue;
				TElXMLDOMElement c = (TElXMLDOMElement)n;
				if (n.LocalName == "Reference")
				{
					ReferenceType = __Global.wsrtReference;
					Reference.URI = c["URI"];
					Reference.ValueType = c["ValueType"];
				}
				else if (n.LocalName == "KeyIdentifier")
				{
					ReferenceType = __Global.wsrtKeyIdentifier;
					KeyIdentifier.LoadFromXML(c);
				}
				else if (n.LocalName == "Embedded")
				{
					ReferenceType = __Global.wsrtEmbeddedReference;
					EmbeddedNode = c;
				}
				break;
			}
		}

		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			TElXMLDOMElement Result = Document.CreateElementNS(TElXMLWSSEElement.SecExtNS, "wsse:SecurityTokenReference");
			if (!string.IsNullOrEmpty(ID))
				__Global.WSUSetElementId(Result, ID);
			if (!string.IsNullOrEmpty(TokenType))
				Result.SetAttributeNS(WSSE11NS, "wsse11:TokenType", TokenType);
			if (ReferenceType == __Global.wsrtReference)
			{
				TElXMLDOMElement r = Document.CreateElementNS(TElXMLWSSEElement.SecExtNS, "wsse:Reference");
				r["URI"] = Reference.URI;
				if (!string.IsNullOrEmpty(Reference.ValueType))
					r["ValueType"] = Reference.ValueType;
				Result.AppendChild(r);
			}
			else if (ReferenceType == __Global.wsrtKeyIdentifier)
				Result.AppendChild(KeyIdentifier.SaveToXML(Document, Formatter));
			else if (ReferenceType == __Global.wsrtEmbeddedReference && EmbeddedNode != null)
				Result.AppendChild(EmbeddedNode);
			return Result;
		}
	}
}
