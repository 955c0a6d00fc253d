// Written from its callers (issue 21; absent from the first commit): the Object contents the XML signature engines put in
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
	}
}
