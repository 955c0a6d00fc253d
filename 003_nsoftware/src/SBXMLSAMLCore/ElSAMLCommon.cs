/*
 * Maps SAML subject-confirmation, audience and one-time-use XML elements to objects and back. Each
 * class follows one pattern. LoadFromXML checks the element's local name, calls Clear so earlier
 * content is released, keeps the DOM element, and then reads attributes and child elements.
 * SaveToXML builds a new element in the SAML 2.0 assertion namespace, first passing its own
 * CustomPrefix to any child objects. Cleanup releases what an object owns and is shared by Clear
 * and Destroy, while Destroy also frees the lists created in the constructor. A subject
 * confirmation owns its identifier and its confirmation data, and an audience restriction owns its
 * audience objects.
 */
using System;

using SBUtils;
using SBX509;
using SBStrUtils;

namespace SBXMLSAMLCore
{
	/// <summary>
	/// Holds one subject confirmation: a method string, at most one identifier, and optional
	/// confirmation data.
	/// </summary>
	public class TElSAMLSubjectConfirmationElement : TElSAMLElement
	{
		protected internal TElSAMLID FID;
		protected internal TElSAMLSubjectConfirmationDataElement FSubjectConfirmationData;
		protected internal String FMethod;
		/// <summary>
		/// Frees the confirmation data, then the identifier, then the method string. Each object
		/// goes through a local Object variable because FreeAndNil takes an Object by reference;
		/// the copy back writes into the typed field whatever FreeAndNil left in that variable.
		/// </summary>
		internal void Cleanup()
		{
			{
				Object DataObj = FSubjectConfirmationData;
				SBUtils.__Global.FreeAndNil(ref DataObj);
				FSubjectConfirmationData = (TElSAMLSubjectConfirmationDataElement)DataObj;
			}
			{
				Object IDObj = FID;
				SBUtils.__Global.FreeAndNil(ref IDObj);
				FID = (TElSAMLID)IDObj;
			}
			SBUtils.__Global.ReleaseString(ref FMethod);
		}

		/// <summary>
		/// Owned children are released before the base class teardown runs.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Only the local name is checked, not the namespace, so a SubjectConfirmation element from
		/// either SAML version is accepted. All state is rebuilt from that element.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if (Element.LocalName != "SubjectConfirmation")
				throw new EElSAMLError(725009,"Invalid XML element.");
			// Clear runs before anything is read, so children from an earlier load are freed
			// rather than kept alongside the new ones.
			Clear();
			FXMLElement = Element;
			{
				// The method comes from the Method attribute. Only when that attribute is absent
				// is the ConfirmationMethod child in the SAML 1.0 namespace used. With neither
				// present, loading throws.
				SBXMLCore.TElXMLDOMNode MethodNode = Element.Attributes.GetNamedItem("Method");
				if (MethodNode != null)
				{
					FMethod = ((SBXMLCore.TElXMLDOMAttr)MethodNode).Value;
				}
				else
				{
					SBXMLCore.TElXMLDOMElement ConfirmationMethodElem = __Global.SamlFindChildElement(Element,"ConfirmationMethod","urn:oasis:names:tc:SAML:1.0:assertion");
					if (ConfirmationMethodElem != null)
						FMethod = ConfirmationMethodElem.InnerText("");
					else
						throw new EElSAMLError("Missing required attribute");
				}
			}
			{
				// Identifiers are tried in a fixed order: BaseID, then NameID, then EncryptedID.
				// Only the first one found is loaded; if none is present, FID keeps the value
				// Cleanup left in it.
				SBXMLCore.TElXMLDOMElement BaseIDElem = __Global.SamlFindChildElement(Element,"BaseID","urn:oasis:names:tc:SAML:2.0:assertion");
				if (BaseIDElem != null)
				{
					FID = new TElSAMLBaseIDElement();
					FID.LoadFromXML(BaseIDElem);
				}
				else
				{
					SBXMLCore.TElXMLDOMElement NameIDElem = __Global.SamlFindChildElement(Element,"NameID","urn:oasis:names:tc:SAML:2.0:assertion");
					if (NameIDElem != null)
					{
						FID = new TElSAMLNameIDElement();
						FID.LoadFromXML(NameIDElem);
					}
					else
					{
						SBXMLCore.TElXMLDOMElement EncryptedIDElem = __Global.SamlFindChildElement(Element,"EncryptedID","urn:oasis:names:tc:SAML:2.0:assertion");
						if (EncryptedIDElem != null)
						{
							FID = new TElSAMLEncryptedIDElement();
							FID.LoadFromXML(EncryptedIDElem);
						}
					}
				}
			}
			{
				// Confirmation data is optional and is looked up only in the SAML 2.0 namespace.
				SBXMLCore.TElXMLDOMElement DataElem = __Global.SamlFindChildElement(Element,"SubjectConfirmationData","urn:oasis:names:tc:SAML:2.0:assertion");
				if (DataElem != null)
				{
					FSubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
					FSubjectConfirmationData.LoadFromXML(DataElem);
				}
			}
		}

		/// <summary>
		/// Always writes a SAML 2.0 SubjectConfirmation element, even when the object was loaded
		/// from SAML 1.0 and the method came from a ConfirmationMethod child.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			// Tracing runs only when a dumper exists and its level is not none, so the document's
			// full InnerXML is built only in that case.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLSubjectConfirmationElement","SaveToXML","Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","SubjectConfirmation",FCustomPrefix);
			// Method is set unconditionally, unlike the optional attributes written by the other
			// classes in this namespace.
			Result.SetAttribute("Method",FMethod);
			if (FID != null)
			{
				// Each child takes this element's prefix before it is serialized, so the whole
				// subtree uses one prefix.
				FID.CustomPrefix = FCustomPrefix;
				SBXMLCore.TElXMLDOMElement IDElem = FID.SaveToXML(Document,Formatter);
				Result.AppendChild(IDElem);
			}
			if (FSubjectConfirmationData != null)
			{
				FSubjectConfirmationData.CustomPrefix = FCustomPrefix;
				SBXMLCore.TElXMLDOMElement SCDElem = FSubjectConfirmationData.SaveToXML(Document,Formatter);
				Result.AppendChild(SCDElem);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLSubjectConfirmationElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// Stores the reference as given. Whatever object it holds is freed by this element's
		/// Cleanup, on Clear, Destroy or the next LoadFromXML.
		/// </summary>
		public TElSAMLID ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
		
		/// <summary>
		/// Same ownership as ID: an assigned object is freed by this element's Cleanup.
		/// </summary>
		public TElSAMLSubjectConfirmationDataElement SubjectConfirmationData
		{
			get
			{
				return FSubjectConfirmationData;
			}
			set
			{
				FSubjectConfirmationData = value;
			}
		}

		public string _Method
		{
			get
			{
				return FMethod;
			}
			set
			{
				FMethod = value;
			}
		}
		
		public TElSAMLSubjectConfirmationElement() : base()
		{}
	}


	/// <summary>
	/// Holds SubjectConfirmationData: the known attributes, plus extension attributes and child
	/// elements. The extensions are kept in two lists that the constructor creates and only Destroy
	/// frees.
	/// </summary>
	public class TElSAMLSubjectConfirmationDataElement : TElSAMLElement
	{
		protected internal String FType;
		protected internal SBLists.ArrayList FArbitraryElements;
		protected internal SBLists.ArrayList FArbitraryAttributes;
		protected internal System.DateTime FNotBefore;
		protected internal System.DateTime FNotOnOrAfter;
		protected internal String FRecipient;
		protected internal String FInResponseTo;
		protected internal String FAddress;
		/// <summary>
		/// Empties both lists and resets the strings and dates, but keeps the list objects, so the
		/// instance can be loaded again after Clear.
		/// </summary>
		internal void Cleanup()
		{
			__Global.FreeList(FArbitraryElements);
			__Global.FreeList(FArbitraryAttributes);
			SBUtils.__Global.ReleaseString(ref FType);
			SBUtils.__Global.ReleaseString(ref FRecipient);
			SBUtils.__Global.ReleaseString(ref FInResponseTo);
			SBUtils.__Global.ReleaseString(ref FAddress);
			FNotBefore = default(System.DateTime);
			FNotOnOrAfter = default(System.DateTime);
		}

		/// <summary>
		/// Returns null for an index outside 0..Count-1, or for an entry that is not a
		/// TElXMLCustomElement, instead of throwing.
		/// </summary>
		protected internal SBXMLCore.TElXMLCustomElement GetArbitraryElement(int Index)
		{
			if ((Index >= 0) && (Index < FArbitraryElements.Count))
				return FArbitraryElements[Index] as SBXMLCore.TElXMLCustomElement;
			else
				return null;
		}

		protected internal SBXMLCore.TElXMLDOMAttr GetArbitraryAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FArbitraryAttributes.Count))
				return FArbitraryAttributes[Index] as SBXMLCore.TElXMLDOMAttr;
			else
				return null;
		}

		protected internal int GetArbitraryElementCount()
		{
			return FArbitraryElements.Count;
		}
		
		protected internal int GetArbitraryAttributeCount()
		{
			return FArbitraryAttributes.Count;
		}
		
		/// <summary>
		/// Strings start as EmptyString, which SaveToXML treats as an attribute that is not set.
		/// </summary>
		public TElSAMLSubjectConfirmationDataElement() : base()
		{
			FArbitraryElements = new SBLists.ArrayList();
			FArbitraryAttributes = new SBLists.ArrayList();
			FType = SBStrUtils.__Global.EmptyString;
			FRecipient = SBStrUtils.__Global.EmptyString;
			FInResponseTo = SBStrUtils.__Global.EmptyString;
			FAddress = SBStrUtils.__Global.EmptyString;
		}
		
		/// <summary>
		/// Cleanup runs before the lists are freed because it empties them through FreeList.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			{
				Object ElementsObj = FArbitraryElements;
				SBUtils.__Global.FreeAndNil(ref ElementsObj);
				FArbitraryElements = (SBLists.ArrayList)ElementsObj;
			}
			{
				Object AttributesObj = FArbitraryAttributes;
				SBUtils.__Global.FreeAndNil(ref AttributesObj);
				FArbitraryAttributes = (SBLists.ArrayList)AttributesObj;
			}
			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Reads the six known attributes by plain name, then collects extension attributes and
		/// child elements.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if (Element.LocalName != "SubjectConfirmationData")
				throw new EElSAMLError(725009,"Invalid XML element.");
			Clear();
			FXMLElement = Element;
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("type");
				if (Attr != null)
					FType = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
			{
				// Dates are parsed with XMLStringToDateTime. A missing attribute leaves the
				// default value that Cleanup set.
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("NotBefore");
				if (Attr != null)
					FNotBefore = SBXMLUtils.__Global.XMLStringToDateTime(((SBXMLCore.TElXMLDOMAttr)Attr).Value);
			}
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("NotOnOrAfter");
				if (Attr != null)
					FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime(((SBXMLCore.TElXMLDOMAttr)Attr).Value);
			}
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("Recipient");
				if (Attr != null)
					FRecipient = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("InResponseTo");
				if (Attr != null)
					FInResponseTo = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("Address");
				if (Attr != null)
					FAddress = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
			{
				// Keeps copies of attributes whose namespace is non-empty and differs from the
				// SAML 2.0 assertion namespace. Attributes with no namespace, such as Recipient or
				// NotBefore, are skipped here because they were read above. With zero attributes,
				// stop is -1 and the do-while body never runs.
				int i = 0;
				int stop = Element.Attributes.Count-1;
				if (i <= stop)
				{
					do
					{
						string NamespaceURI = Element.Attributes.get_ItemDefault(i).NamespaceURI;
						int NamespaceLength;
						if (NamespaceURI != null)
							NamespaceLength = NamespaceURI.Length;
						else
							NamespaceLength = 0;
						if (NamespaceLength > 0 && Element.Attributes.get_ItemDefault(i).NamespaceURI != "urn:oasis:names:tc:SAML:2.0:assertion")
						{
							// A deep clone is stored, so the list holds its own node rather than
							// the one in the source element.
							SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.get_ItemDefault(i).CloneNode(true);
							FArbitraryAttributes.Add(Attr);
						}
						i++;						
					}
					while(i <= stop);
				}				
			}
			// When the type equals saml:KeyInfoConfirmationDataType by exact string match, only
			// KeyInfo children in the XML signature namespace are kept. Otherwise every element
			// child is kept. Non-element nodes are skipped in both cases.
			bool KeyInfo = SBStrUtils.__Global.StringEquals(FType, "saml:KeyInfoConfirmationDataType");
			for (SBXMLCore.TElXMLDOMNode ChildNode = Element.FirstChild; ChildNode != null; ChildNode = ChildNode.NextSibling)
			{
				if (ChildNode is SBXMLCore.TElXMLDOMElement)
				{
					if ((KeyInfo && (ChildNode.LocalName == "KeyInfo") && (ChildNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")) || (!KeyInfo))
					{
						// Each kept child is wrapped in a new TElSAMLElement that points at the
						// DOM node itself, not a copy. SaveToXML later serializes the child
						// through that wrapper.
						SBXMLCore.TElXMLCustomElement Element1 = new TElSAMLElement();
						Element1.XMLElement = ChildNode as SBXMLCore.TElXMLDOMElement;
						FArbitraryElements.Add(Element1);
					}
				}				
			}
		}

		/// <summary>
		/// Each known attribute is written only when it holds a value, then extension attributes
		/// and child elements follow in list order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLSubjectConfirmationDataElement","SaveToXML",@"Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","SubjectConfirmationData",FCustomPrefix);
			// The type attribute is written in the XML Schema instance namespace, while
			// LoadFromXML looks it up by the plain name type.
			if (FType != SBStrUtils.__Global.EmptyString)
				Result.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance","type",FType);
			if (!SBDateUtils.__Global.IsEmptyDateTime(FNotBefore))
				Result.SetAttribute("NotBefore",__Global.DateTimeToString(FNotBefore));
			if (!SBDateUtils.__Global.IsEmptyDateTime(FNotOnOrAfter))
				Result.SetAttribute("NotOnOrAfter",__Global.DateTimeToString(FNotOnOrAfter));
			if (FRecipient != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("Recipient",FRecipient);
			if (FInResponseTo != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("InResponseTo",FInResponseTo);
			if (FAddress != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("Address",FAddress);
			{
				int i = 0;
				int stop = FArbitraryAttributes.Count-1;
				if (i <= stop)
				{
					do
					{
						// The stored attribute nodes themselves are attached to the result, after
						// the known attributes.
						Result.SetAttributeNode(FArbitraryAttributes[i] as SBXMLCore.TElXMLDOMAttr);
						i++;						
					}
					while(i <= stop);
				}				
			}
			{
				int i = 0;
				int stop = FArbitraryElements.Count-1;
				if (i <= stop)
				{
					do
					{
						SBXMLCore.TElXMLDOMElement Elem = (FArbitraryElements[i] as SBXMLCore.TElXMLCustomElement).SaveToXML(Document,Formatter);
						Result.AppendChild(Elem);
						i++;						
					}
					while(i <= stop);
				}				
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLSubjectConfirmationDataElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// Returns the index of the new entry. The element is appended after any loaded ones, so it
		/// is written last.
		/// </summary>
		public int AddArbitraryElement(SBXMLCore.TElXMLCustomElement Elem)
		{
			return FArbitraryElements.Add(Elem);
		}

		public int AddArbitraryAttribute(SBXMLCore.TElXMLDOMAttr Attr)
		{
			return FArbitraryAttributes.Add(Attr);
		}

		/// <summary>
		/// An out-of-range index is ignored rather than raising an error.
		/// </summary>
		public void RemoveArbitraryElement(int Index)
		{
			if ((Index >= 0) && (Index < FArbitraryElements.Count))
				FArbitraryElements.RemoveAt(Index);
		}

		public void RemoveArbitraryAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FArbitraryAttributes.Count))
				FArbitraryAttributes.RemoveAt(Index);
		}

		public String AType
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}
		
		public System.DateTime NotBefore
		{
			get
			{
				return FNotBefore;
			}
			set
			{
				FNotBefore = value;
			}
		}
		
		public System.DateTime NotOnOrAfter
		{
			get
			{
				return FNotOnOrAfter;
			}
			set
			{
				FNotOnOrAfter = value;
			}
		}
		
		public String Recipient
		{
			get
			{
				return FRecipient;
			}
			set
			{
				FRecipient = value;
			}
		}
		
		public String InResponseTo
		{
			get
			{
				return FInResponseTo;
			}
			set
			{
				FInResponseTo = value;
			}
		}
		
		public String Address
		{
			get
			{
				return FAddress;
			}
			set
			{
				FAddress = value;
			}
		}
		
		/// <summary>
		/// IndexerName gives this indexer the CLR property name ArbitraryElements. Out-of-range
		/// indexes yield null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ArbitraryElements")]
		public SBXMLCore.TElXMLCustomElement this[int Index]
		{
			get
			{
				return GetArbitraryElement(Index);
			}
		}

		/// <summary>
		/// Attributes are reached through this method because the class's int indexer already
		/// returns elements. Out-of-range indexes give null.
		/// </summary>
		public SBXMLCore.TElXMLDOMAttr get_ArbitraryAttributes(int Index)
		{
			return GetArbitraryAttribute(Index);
		}
		
		public int ArbitraryElementCount
		{
			get
			{
				return GetArbitraryElementCount();
			}
		}
		
		public int ArbitraryAttributeCount
		{
			get
			{
				return GetArbitraryAttributeCount();
			}
		}
	}


	/// <summary>
	/// Represents a BaseID identifier by its two qualifiers, which are the only data it reads,
	/// writes or compares.
	/// </summary>
	public class TElSAMLBaseIDElement : TElSAMLID
	{
		protected internal String FNameQualifier;
		protected internal String FSPNameQualifier;
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FNameQualifier);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Two identifiers match only when Other is also a BaseID and both qualifiers are equal by
		/// ordinal string comparison. A null Other, or any other identifier kind, gives false.
		/// </summary>
		public override bool CompareTo(TElSAMLID Other)
		{
			bool Result = false;
			if (!(Other is TElSAMLBaseIDElement))
				return Result;
			TElSAMLBaseIDElement O = (TElSAMLBaseIDElement)Other;
			Result = (FNameQualifier == O.FNameQualifier) && (FSPNameQualifier == O.FSPNameQualifier);
			return Result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLBaseIDElement","LoadFromXML","Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if (Element.LocalName != "BaseID")
				throw new EElSAMLError(725009,"Invalid XML element.");
			Clear();
			FXMLElement = Element;
			{
				// The qualifiers are read as unqualified attributes, as SaveToXML writes them.
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("NameQualifier");
				if (Attr != null)
					FNameQualifier = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
			{
				SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("SPNameQualifier");
				if (Attr != null)
					FSPNameQualifier = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			}
		}

		/// <summary>
		/// Each qualifier attribute is written only when it is not EmptyString.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLBaseIDElement","SaveToXML","Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","BaseID",FCustomPrefix);
			if (FNameQualifier != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("NameQualifier",FNameQualifier);
			if (FSPNameQualifier != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("SPNameQualifier",FSPNameQualifier);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLBaseIDElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		public String NameQualifier
		{
			get
			{
				return FNameQualifier;
			}
			set
			{
				FNameQualifier = value;
			}
		}
		
		public String SPNameQualifier
		{
			get
			{
				return FSPNameQualifier;
			}
			set
			{
				FSPNameQualifier = value;
			}
		}
		
		public TElSAMLBaseIDElement() : base()
		{}
	}


	/// <summary>
	/// Common base for condition elements. It adds nothing to TElSAMLElement; AudienceRestriction
	/// and OneTimeUse derive from it.
	/// </summary>
	public class TElSAMLConditionAbstractType : TElSAMLElement
	{
		public TElSAMLConditionAbstractType() : base()
		{}
	}


	/// <summary>
	/// Holds one audience as the element's text content, read and written through TextContent.
	/// </summary>
	public class TElSAMLAudienceElement : TElSAMLElement
	{
		protected internal String FValue;
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLAudienceElement","LoadFromXML","Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if (Element.LocalName != "Audience")
				throw new EElSAMLError(725009,"Invalid XML element.");
			Clear();
			FXMLElement = Element;
			FValue = Element.TextContent;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLAudienceElement","SaveToXML","Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","Audience",FCustomPrefix);
			Result.TextContent = FValue;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLAudienceElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		public String Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
		
		public TElSAMLAudienceElement() : base()
		{}
	}


	/// <summary>
	/// Holds a list of audience objects. The list is created in the constructor, emptied by Clear
	/// and freed in Destroy.
	/// </summary>
	public class TElSAMLAudienceRestrictionElement : TElSAMLConditionAbstractType
	{
		protected internal SBLists.ArrayList FAudienceList;
		/// <summary>
		/// Frees every audience, then clears the list. Freeing through the local variable a does
		/// not change the list entries, so the Clear call is what removes the freed references.
		/// </summary>
		internal void Cleanup()
		{
			{
				int i = 0;
				int stop = FAudienceList.Count-1;
				if (i <= stop)
				{
					do
					{
						TElSAMLAudienceElement a = (FAudienceList[i] as TElSAMLAudienceElement);
						{
							Object AudienceObj = a;
							SBUtils.__Global.FreeAndNil(ref AudienceObj);
							a = (TElSAMLAudienceElement)AudienceObj;
						}
						i++;						
					}
					while(i <= stop);
				}				
			}
			FAudienceList.Clear();
		}

		protected internal TElSAMLAudienceElement GetAudience(int Index)
		{
			if ((Index >= 0) && (Index < FAudienceList.Count))
				return FAudienceList[Index] as TElSAMLAudienceElement;
			else
				return null;
		}

		protected internal int GetAudienceCount()
		{
			return FAudienceList.Count;
		}
		
		public TElSAMLAudienceRestrictionElement() : base()
		{
			FAudienceList = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			Cleanup();
			{
				Object ListObj = FAudienceList;
				SBUtils.__Global.FreeAndNil(ref ListObj);
				FAudienceList = (SBLists.ArrayList)ListObj;
			}
			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Accepts both AudienceRestriction and AudienceRestrictionCondition. Every element child
		/// must be an Audience in the SAML 2.0 or 1.0 assertion namespace.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if ((Element.LocalName != "AudienceRestriction") && (Element.LocalName != "AudienceRestrictionCondition"))
				throw new EElSAMLError(725009,"Invalid XML element.");
			Clear();
			FXMLElement = Element;
			for (SBXMLCore.TElXMLDOMNode ChildNode = Element.FirstChild; ChildNode != null; ChildNode = ChildNode.NextSibling)
			{
				if (ChildNode is SBXMLCore.TElXMLDOMElement)
				{
					TElSAMLAudienceElement Audience;
					// Any other element child throws, and audiences loaded before it stay in the
					// list.
					if ((ChildNode.LocalName == "Audience") &&
						((ChildNode.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || (ChildNode.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))
						Audience = new TElSAMLAudienceElement();
					else
						throw new EElSAMLError(725009,"Invalid XML element.");
					Audience.LoadFromXML(ChildNode as SBXMLCore.TElXMLDOMElement);
					FAudienceList.Add(Audience);
				}				
			}
		}

		/// <summary>
		/// Always emits the SAML 2.0 name AudienceRestriction, whichever of the two names was
		/// loaded, with audiences in list order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLAudienceRestrictionElement","SaveToXML","Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","AudienceRestriction",FCustomPrefix);
			{
				int i = 0;
				int stop = FAudienceList.Count-1;
				if (i <= stop)
				{
					do
					{
						(FAudienceList[i] as TElSAMLAudienceElement).CustomPrefix = FCustomPrefix;
						SBXMLCore.TElXMLDOMElement Elem = (FAudienceList[i] as TElSAMLAudienceElement).SaveToXML(Document,Formatter);
						Result.AppendChild(Elem);
						i++;						
					}
					while(i <= stop);
				}				
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLAudienceRestrictionElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// Appends an empty audience and returns its index. On an empty list this returns 0, and
		/// the caller then fills that entry through the indexer.
		/// </summary>
		public int AddAudience()
		{
			return FAudienceList.Add(new TElSAMLAudienceElement());
		}

		/// <summary>
		/// Out-of-range indexes are ignored.
		/// </summary>
		public void RemoveAudience(int Index)
		{
			if ((Index >= 0) && (Index < FAudienceList.Count))
				FAudienceList.RemoveAt(Index);
		}

		[System.Runtime.CompilerServices.IndexerName("AudienceList")]
		public TElSAMLAudienceElement this[int Index]
		{
			get
			{
				return GetAudience(Index);
			}
		}
		
		public int AudienceCount
		{
			get
			{
				return GetAudienceCount();
			}
		}
	}


	/// <summary>
	/// Carries no data. Loading only checks the name and clears, and saving emits an empty
	/// OneTimeUse element.
	/// </summary>
	public class TElSAMLOneTimeUseElement : TElSAMLConditionAbstractType
	{
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLOneTimeUseElement","LoadFromXML","Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003,"No XML element available.");
			if (Element.LocalName != "OneTimeUse")
				throw new EElSAMLError(725009,"Invalid XML element.");
			Clear();
			FXMLElement = Element;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLOneTimeUseElement","SaveToXML","Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document,"urn:oasis:names:tc:SAML:2.0:assertion","OneTimeUse",FCustomPrefix);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,"","SAMLCommon","SBXMLSAMLCore","TElSAMLOneTimeUseElement","SaveToXML","Result: " + Result.InnerXML);
			return Result;
		}

		public TElSAMLOneTimeUseElement() : base()
		{}
	}
}
