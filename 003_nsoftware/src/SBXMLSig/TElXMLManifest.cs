// Written from its callers (absent from the first commit): the Object contents the XML signature engines put in
// an Object's DataList or look for there (Core.SignatureObjectsConfig, XmlSignatureHelper): SignatureProperties with their
// SignatureProperty entries, and Manifest with its references. They hold what the callers set; the XML elements are the
// ones they were read from.
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLProperty : SBBaseClasses.TSBDisposableBase
	{
		public string ID = "";
		public string Target = "";
		// The property's content (a SignatureProperty element or a wrapper around the caller's XML); freed with the
		// property when OwnPropertyNode is set.
		public TElXMLDOMElement PropertyNode;
		public bool OwnPropertyNode;
	}
}

namespace SBXMLSig
{
	public class TElXMLSignatureProperties : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FProperties = new SBLists.ArrayList();
		protected internal TElXMLDOMElement FXMLElement;
		public string ID = "";

		public TElXMLDOMElement XMLElement { get { return FXMLElement; } }

		public int Count { get { return FProperties.Count; } }

		public SBXMLSec.TElXMLProperty get_PropertiesDefault(int Index)
		{
			return FProperties[Index] as SBXMLSec.TElXMLProperty;
		}

		public int Add(SBXMLSec.TElXMLProperty Property)
		{
			return FProperties.Add(Property);
		}

		// (office signing) The indexer the office signature handler reads, and the element form an Object's
		// DataList entry is written as and read from: SignatureProperties with SignatureProperty (Id, Target) children;
		// a property's node is the wrapper its content was put in (written: its children) or the SignatureProperty read.
		public SBXMLSec.TElXMLProperty this[int Index] { get { return get_PropertiesDefault(Index); } }

		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document)
		{
			const string ds = "http://www.w3.org/2000/09/xmldsig#";
			FXMLElement = Document.CreateElementNS(ds, "SignatureProperties");
			if (ID.Length > 0)
				FXMLElement["Id"] = ID;
			for (int i = 0; i < Count; i++)
			{
				TElXMLDOMElement e = Document.CreateElementNS(ds, "SignatureProperty");
				if (this[i].ID.Length > 0)
					e["Id"] = this[i].ID;
				e["Target"] = this[i].Target;
				if (this[i].PropertyNode != null)
					for (TElXMLDOMNode n = this[i].PropertyNode.FirstChild; n != null; n = n.NextSibling)
						e.AppendChild(n.CloneNode(true, Document));
				FXMLElement.AppendChild(e);
			}
			return FXMLElement;
		}

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			ID = Element["Id"];
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
				if (n.NodeType == 1 && n.LocalName == "SignatureProperty")
				{
					SBXMLSec.TElXMLProperty p = new SBXMLSec.TElXMLProperty();
					p.ID = ((TElXMLDOMElement)n)["Id"];
					p.Target = ((TElXMLDOMElement)n)["Target"];
					p.PropertyNode = (TElXMLDOMElement)n;
					Add(p);
				}
		}
	}

	public class TElXMLManifest : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBXMLSec.TElXMLReferenceList FReferences = new SBXMLSec.TElXMLReferenceList();
		protected internal TElXMLDOMElement FXMLElement;
		public string ID = "";

		public TElXMLDOMElement XMLElement { get { return FXMLElement; } }

		public int Count { get { return FReferences.Count; } }

		public int Add(SBXMLSec.TElXMLReference Reference)
		{
			return FReferences.Add(Reference);
		}

		// (office signing) The indexer the office signature handler reads, and the element form: Manifest
		// with its Reference elements.
		public SBXMLSec.TElXMLReference this[int Index] { get { return FReferences[Index]; } }

		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document)
		{
			FXMLElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Manifest");
			if (ID.Length > 0)
				FXMLElement["Id"] = ID;
			for (int i = 0; i < Count; i++)
				FXMLElement.AppendChild(FReferences[i].SaveToXML(Document, null));
			return FXMLElement;
		}

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			ID = Element["Id"];
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
				if (n.NodeType == 1 && n.LocalName == "Reference")
				{
					SBXMLSec.TElXMLReference r = new SBXMLSec.TElXMLReference();
					r.LoadFromXML((TElXMLDOMElement)n);
					Add(r);
				}
		}
	}
}
