/*
 * Holds one SAML 2.0 Attribute element: a required name, an optional name format and friendly
 * name, its attribute values, and any extra XML attributes. LoadFromXML clears the object, reads
 * the three named attributes, clones the foreign attributes and builds a TElSAMLAttributeValue for
 * each saml:AttributeValue child. SaveToXML does the reverse and writes everything under a new
 * Attribute element. Cleanup empties the contents for both Clear and Destroy, and Destroy then
 * also releases the two lists.
 */
using System;
using SBUtils;
using SBXMLCore;
namespace SBXMLSAMLCore
{
	public class TElSAMLAttributeElement : TElSAMLAttributeType
	{
		/// <summary>
		/// Holds TElSAMLAttributeValue objects in document order; GetValue casts with as, so any
		/// other object stored here reads back as null.
		/// </summary>
		protected internal SBLists.ArrayList FValues;
		protected internal string FName;
		protected internal string FNameFormat;
		protected internal string FFriendlyName;
		/// <summary>
		/// TElXMLDOMAttr nodes written back by SaveToXML. LoadFromXML fills it with deep clones,
		/// while AddArbitraryAttribute stores the caller's node as given.
		/// </summary>
		protected internal SBLists.ArrayList FArbitraryAttributes;

		/// <summary>
		/// Releases the contents but keeps the two list objects assigned, so Clear followed by
		/// LoadFromXML can refill the same lists.
		/// </summary>
		internal void Cleanup()
		{
			__Global.FreeList(FArbitraryAttributes);
			__Global.FreeList(FValues);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNameFormat);
			SBUtils.__Global.ReleaseString(ref FFriendlyName);
		}
		
		protected internal TElXMLDOMAttr GetArbitraryAttribute(int Index)
		{
			TElXMLDOMAttr result;

			// An out-of-range index returns null instead of throwing; for example, Index 3 with a
			// count of 3 gives null.
			if ((Index < 0) || (Index >= FArbitraryAttributes.Count))
				result = null;
			else
				result = FArbitraryAttributes[Index] as TElXMLDOMAttr;

			return result;
		}
		
		protected internal int GetArbitraryAttributeCount()
		{
			int result = FArbitraryAttributes.Count;

			return result;
		}

		protected internal TElSAMLAttributeValue GetValue(int Index)
		{
			TElSAMLAttributeValue result;

			if ((Index < 0) || (Index >= FValues.Count))
				result = null;
			else
				result = FValues[Index] as TElSAMLAttributeValue;

			return result;
		}
		
		protected internal int GetValueCount()
		{
			int result = FValues.Count;

			return result;
		}
		
		public TElSAMLAttributeElement() : base()
		{
			FValues = new SBLists.ArrayList();
			FArbitraryAttributes = new SBLists.ArrayList();
		}

		/// <summary>
		/// Cleanup runs first so the contents are released before each list is handed to FreeAndNil
		/// through a temporary object and the result is cast back into its field.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			{
				object TempObj = FValues;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FValues = (SBLists.ArrayList)TempObj;
			}
			{
				object TempObj = FArbitraryAttributes;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FArbitraryAttributes = (SBLists.ArrayList)TempObj;
			}
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			
			if (Element.LocalName != "Attribute")
				throw new EElSAMLError(725009, "Invalid XML element.");

			// Clearing happens only after both checks pass, so a null or wrongly named element
			// leaves the previous contents untouched.
			Clear();
			FXMLElement = Element;
			// A missing Name throws after Clear, so the object is left cleared, with FXMLElement
			// already pointing at the rejected element.
			TElXMLDOMNode Node = Element.Attributes.GetNamedItem("Name");
			if (Node != null)
				FName = ((TElXMLDOMAttr)Node).Value;
			else
				throw new EElSAMLError("Missing required attribute");
			Node = Element.Attributes.GetNamedItem("NameFormat");
			if (Node != null)
				FNameFormat = ((TElXMLDOMAttr)Node).Value;
			Node = Element.Attributes.GetNamedItem("FriendlyName");
			if (Node != null)
				FFriendlyName = ((TElXMLDOMAttr)Node).Value;
			// Every other attribute outside the assertion namespace is deep-cloned, so the list holds
			// its own copies and does not share nodes with the source element.
			for (int i = 0; i <= Element.Attributes.Count - 1; i++)
				if ((Element.Attributes[i].NamespaceURI != "urn:oasis:names:tc:SAML:2.0:assertion") &&
					(Element.Attributes[i].NodeName != "Name") && (Element.Attributes[i].NodeName != "NameFormat") &&
					(Element.Attributes[i].NodeName != "FriendlyName"))
					FArbitraryAttributes.Add(Element.Attributes[i].CloneNode(true));
			// Binds the prefix saml to the assertion namespace, so the query matches only
			// AttributeValue children in that namespace.
			TElXMLNamespaceMap Map = new TElXMLNamespaceMap();
			TElXMLNodeSet AttributeValues = null;
			try
			{
				Map.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				AttributeValues = Element.SelectNodes("saml:AttributeValue", Map);
				if (AttributeValues != null)
				{
					for (int i = 0; i <= AttributeValues.Count - 1; i++)
					{
						TElSAMLAttributeValue value = new TElSAMLAttributeValue();
						value.LoadFromXML(AttributeValues[i] as TElXMLDOMElement);
						FValues.Add(value);
					}
				}
			}
			finally
			{
				{
					// Runs even if a value's LoadFromXML throws; any values loaded before the
					// failure stay in FValues.
					object TempObj = AttributeValues;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					AttributeValues = (TElXMLNodeSet)TempObj;
				}
				{
					object TempObj = Map;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Map = (TElXMLNamespaceMap)TempObj;
				}
			}

		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{			
			if (((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "SaveToXML", "Document: " + Document.InnerXML);
			TElXMLDOMElement Node;
			// FCustomPrefix supplies the element prefix, and each child value is later given the
			// same prefix.
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Attribute", FCustomPrefix);
			result.SetAttribute("Name", FName);
			// Empty strings leave out the optional attributes, but Name is written even when it is
			// empty.
			if (FNameFormat != "")
				result.SetAttribute("NameFormat", FNameFormat);
			if (FFriendlyName != "")
				result.SetAttribute("FriendlyName", FFriendlyName);
			for (int i = 0; i <= FArbitraryAttributes.Count - 1; i++)
			{
				TElXMLDOMAttr Attr = FArbitraryAttributes[i] as TElXMLDOMAttr;
				// AddArbitraryAttribute accepts any node, so this check repeats the load filter
				// and drops assertion-namespace attributes on save.
				if (Attr.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:assertion")
					result.SetAttributeNS(Attr.NamespaceURI, Attr.NodeName, Attr.NodeValue);
			}
			for (int i = 0; i <= FValues.Count - 1; i++)
			{
				(FValues[i] as TElSAMLAttributeValue).CustomPrefix = FCustomPrefix;
				Node = (FValues[i] as TElSAMLAttributeValue).SaveToXML(Document, Formatter);
				result.AppendChild(Node);
			}
			if (((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) && (result != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		/// <summary>
		/// Returns the new index without checking the namespace or duplicates; SaveToXML applies
		/// the filter later.
		/// </summary>
		public int AddArbitraryAttribute(TElXMLDOMAttr Attr)
		{
			int result = FArbitraryAttributes.Add(Attr);

			return result;
		}

		/// <summary>
		/// Out-of-range indices are ignored silently rather than raising an error.
		/// </summary>
		public void RemoveArbitraryAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FArbitraryAttributes.Count))
				FArbitraryAttributes.RemoveAt(Index);
		}

		/// <summary>
		/// Appends an empty value and returns its index, so callers fill it in afterwards through
		/// the Values indexer.
		/// </summary>
		public int AddValue()
		{
			int result = FValues.Add(new TElSAMLAttributeValue());

			return result;
		}

		public void RemoveValue(int Index)
		{
			if ((Index >= 0) && (Index < FValues.Count))
				FValues.RemoveAt(Index);
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public string NameFormat
		{
			get { return FNameFormat; }
			set { FNameFormat = value; }
		}

		public string FriendlyName
		{
			get { return FFriendlyName; }
			set { FFriendlyName = value; }
		}

		/// <summary>
		/// IndexerName publishes this read-only indexer as Values; an out-of-range index yields
		/// null through GetValue.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Values")]
		public TElSAMLAttributeValue this[int Index]
		{
			get
			{
				return GetValue(Index);
			}
		}

		public int ValueCount
		{
			get
			{
				return GetValueCount();
			}
		}

		/// <summary>
		/// SpecialName marks this method as an indexed property getter; like the indexer, it
		/// returns null for an out-of-range index.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElXMLDOMAttr get_ArbitraryAttributes(int Index)
		{
			return GetArbitraryAttribute(Index);
		}

		public int ArbitraryAttributeCount
		{
			get
			{
				return GetArbitraryAttributeCount();
			}
		}
	}
}
