/*
 * Models one AttributeConsumingService element of SAML 2.0 metadata: an index, an optional
 * isDefault flag, and lists of service names, service descriptions and requested attributes.
 * LoadFromXML clears the object and rebuilds it from a DOM element. SaveToXML writes the same
 * fields back as a new element. Both require at least one service name. FUseIsDefault records
 * whether isDefault was present, so a loaded element saves that attribute back only when the
 * source had it.
 */
using System;
using SBUtils;
using SBXMLSAMLCore;
using SBXMLCore;
using SBRandom;
using ArrayList = SBLists.ArrayList;
using SBStrUtils;
using SBDumper;

namespace SBXMLSAMLMetadata
{
	public class TElSAMLAttributeConsumingServiceElement : TElSAMLElement
	{
		/// <summary>
		/// Numeric index written to the index attribute; starts random and is replaced by
		/// LoadFromXML or the Index setter.
		/// </summary>
		protected internal int FIndex;
		protected internal bool FIsDefault;
		/// <summary>
		/// True when isDefault should be written; FIsDefault alone does not cause the attribute to
		/// be saved.
		/// </summary>
		protected internal bool FUseIsDefault;
		/// <summary>
		/// These three lists hold child elements of the service-name, service-description and
		/// requested-attribute types; SaveToXML writes each through its SaveToXML method.
		/// </summary>
		protected internal ArrayList FServiceNames;
		protected internal ArrayList FServiceDescriptions;
		protected internal ArrayList FRequestedAttributes;
		/// <summary>
		/// Resets the default flag, the presence flag and the three child lists. FIndex is left as
		/// is.
		/// </summary>
		internal void Cleanup()
		{
			FIsDefault = false;
			FUseIsDefault = false;
			SBXMLSAMLCore.__Global.FreeList(FServiceNames);
			SBXMLSAMLCore.__Global.FreeList(FServiceDescriptions);
			SBXMLSAMLCore.__Global.FreeList(FRequestedAttributes);
		}

		public TElSAMLAttributeConsumingServiceElement(): base()
		{			
			// The index starts from a random value, so a new element has an index before one is
			// set.
			FIndex = (int)SBRandom.__Global.SBRndGenerate(65536);
			FIsDefault = false;
			FUseIsDefault = false;
			FServiceNames = new ArrayList();
			FServiceDescriptions = new ArrayList();
			FRequestedAttributes = new ArrayList();
		}

		public override void Destroy()
		{
			object Obj;
			((TElSAMLAttributeConsumingServiceElement)(this)).Cleanup();
			// FreeAndNil takes an object by ref, and a typed field cannot be passed there
			// directly. So each list goes through a temporary and the result is assigned back to
			// the field.
			Obj = FServiceNames;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FServiceNames = (ArrayList)Obj;
			Obj = FServiceDescriptions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FServiceDescriptions = (ArrayList)Obj;
			Obj = FRequestedAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRequestedAttributes = (ArrayList)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Cleanup runs before the base Clear so this type's lists and flags are reset as well as
		/// the inherited state.
		/// </summary>
		public override void Clear()
		{
			((TElSAMLAttributeConsumingServiceElement)(this)).Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "LoadFromXML", "Element: " + Element.InnerXML);
			};
			TElXMLDOMNode Node;
			TElXMLNamespaceMap Map;
			int i;
			TElXMLNodeSet Nodes;
			TElSAMLElement Element2;
			Map = null;
			Nodes = null;
			// A null element fails with code 725003; a wrong element name, a missing index or no
			// ServiceName all fail with 725009.
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AttributeConsumingService")
				throw new EElSAMLError(725009, "Invalid XML element.");
			// Clearing before reading means an exception partway through leaves the object emptied
			// or half-filled, not in its earlier state.
			Clear();
			FXMLElement = Element;
			Node = Element.Attributes.GetNamedItem("index");
			if (Node != null)
			{
				// The index attribute is required, and its text is converted with StrToInt.
				FIndex = SBStrUtils.__Global.StrToInt((Node as TElXMLDOMAttr).Value);
			}
			else
			throw new EElSAMLError(725009, "Invalid XML element.");
			Node = Element.Attributes.GetNamedItem("isDefault");
			if (Node != null)
			{
				// isDefault is optional. Its presence is recorded in FUseIsDefault so SaveToXML
				// can tell it apart from an attribute that was never given.
				FIsDefault = SBXMLSAMLCore.__Global.XMLStrToBool((Node as TElXMLDOMAttr).Value);
				FUseIsDefault = true;
			};
			try
			{
				// Each block builds its own namespace map binding md to the SAML metadata
				// namespace. The finally releases both the map and the node set even when a child
				// fails to load.
				Map = new TElXMLNamespaceMap();
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Nodes = Element.SelectNodes("md:ServiceName", Map);
				if (Nodes != null)
				{
					var stmp1 = Nodes.Count - 1;
					i = 0;
					if (i <= stmp1)
					do
					{
						// Each matched node is loaded into a fresh child object and appended, so
						// list order follows document order.
						Element2 = new TElSAMLServiceNameElement();
						(Element2 as TElSAMLServiceNameElement).LoadFromXML(Nodes[i] as TElXMLDOMElement);
						FServiceNames.Add(Element2);
					}
					while (i++ != stmp1);
				};
			}
			finally
			{
				object Obj = Nodes;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Nodes = (TElXMLNodeSet)Obj;
				Obj = Map;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Map = (TElXMLNamespaceMap)Obj;
			}
			// This check runs after the ServiceName block has freed its map and nodes. Zero names
			// makes the element invalid.
			if (FServiceNames.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element.");
			try
			{
				Map = new TElXMLNamespaceMap();
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				// ServiceDescription is optional; an empty selection leaves the list empty without
				// error.
				Nodes = Element.SelectNodes("md:ServiceDescription", Map);
				if (Nodes != null)
				{
					var stmp2 = Nodes.Count - 1;
					i = 0;
					if (i <= stmp2)
					do
					{
						Element2 = new TElSAMLServiceDescriptionElement();
						(Element2 as TElSAMLServiceDescriptionElement).LoadFromXML(Nodes[i] as TElXMLDOMElement);
						FServiceDescriptions.Add(Element2);
					}
					while (i++ != stmp2);
				};
			}
			finally
			{
				object Obj = Nodes;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Nodes = (TElXMLNodeSet)Obj;
				Obj = Map;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Map = (TElXMLNamespaceMap)Obj;
			}
			try
			{
				Map = new TElXMLNamespaceMap();
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				// RequestedAttribute is optional too and is loaded the same way.
				Nodes = Element.SelectNodes("md:RequestedAttribute", Map);
				if (Nodes != null)
				{
					var stmp3 = Nodes.Count - 1;
					i = 0;
					if (i <= stmp3)
					do
					{
						Element2 = new TElSAMLRequestedAttributeElement();
						(Element2 as TElSAMLRequestedAttributeElement).LoadFromXML(Nodes[i] as TElXMLDOMElement);
						FRequestedAttributes.Add(Element2);
					}
					while (i++ != stmp3);
				};
			}
			finally
			{
				object Obj = Nodes;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Nodes = (TElXMLNodeSet)Obj;
				Obj = Map;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Map = (TElXMLNamespaceMap)Obj;
			}
		}

		/// <summary>
		/// Builds a new element in the given document and does not attach it anywhere; the caller
		/// inserts the returned element.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "SaveToXML", "Document: " + Document.InnerXML);
			};
			TElXMLDOMElement Result;
			TElXMLDOMElement Element;
			int i;
			// The element is created in the metadata namespace with the prefix held in
			// FCustomPrefix.
			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AttributeConsumingService", FCustomPrefix);			
			// index is always written. isDefault is written only when FUseIsDefault is true.
			Result.SetAttribute("index", SBStrUtils.__Global.IntToStr(FIndex));			
			if (FUseIsDefault)
				Result.SetAttribute("isDefault", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsDefault));			
			// Same rule as loading: at least one ServiceName is required, or saving fails with
			// 725009.
			if (FServiceNames.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element.");			
			// Children are appended in the order names, descriptions, requested attributes, the
			// same order LoadFromXML reads them.
			var stmp1 = FServiceNames.Count - 1;
			i = 0;
			if (i <= stmp1)
			do
			{
				Element = ((FServiceNames[i] as TElSAMLElement).SaveToXML(Document));
				Result.AppendChild(Element);
			}
			while (i++ != stmp1);			
			var stmp2 = FServiceDescriptions.Count - 1;
			i = 0;
			if (i <= stmp2)
			do
			{
				Element = ((FServiceDescriptions[i] as TElSAMLElement).SaveToXML(Document));
				Result.AppendChild(Element);
			}
			while (i++ != stmp2);			
			var stmp3 = FRequestedAttributes.Count - 1;
			i = 0;
			if (i <= stmp3)
			do
			{
				Element = ((FRequestedAttributes[i] as TElSAMLElement).SaveToXML(Document));
				Result.AppendChild(Element);
			}
			while (i++ != stmp3);
			// Trace output of the finished element is written only when a dumper exists and its
			// level is above ddlNone.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "SaveToXML", "Result: " + Result.InnerXML);
			};
			return Result;
		}

		public int Index
		{
			get { return FIndex; }
			set { FIndex = value; }
		}
		/// <summary>
		/// Setting IsDefault does not set UseIsDefault, so IsDefault is saved only once
		/// UseIsDefault is also true.
		/// </summary>
		public bool IsDefault
		{
			get { return FIsDefault; }
			set { FIsDefault = value; }
		}
		public bool UseIsDefault
		{
			get { return FUseIsDefault; }
			set { FUseIsDefault = value; }
		}
		/// <summary>
		/// These return the live lists, so adding or removing items changes what SaveToXML writes.
		/// </summary>
		public ArrayList ServiceNames { get { return FServiceNames; } }
		public ArrayList ServiceDescriptions { get { return FServiceDescriptions; } }
		public ArrayList RequestedAttributes { get { return FRequestedAttributes; } }
	}
}
