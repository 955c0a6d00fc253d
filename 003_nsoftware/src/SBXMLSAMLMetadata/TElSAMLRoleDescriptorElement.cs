/*
 * Represents a metadata role descriptor element and converts it to and from a DOM element.
 * LoadFromXML checks the element name against FElementName, clears state and, when a signature
 * handler is attached, verifies an enveloped signature. It then reads the attributes, requires a
 * supported protocol in protocolSupportEnumeration, and builds child objects for extensions,
 * organization, contact persons and key descriptors. SaveToXML writes the same data back in a
 * fixed order and, when Signed is set and a signature handler is attached, protects the finished
 * element last. Clear and Destroy share Cleanup, which resets values and frees owned child objects
 * but keeps the three list containers; only Destroy frees those, afterwards.
 */
using SBLists;
using SBStringList;
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
	public class TElSAMLRoleDescriptorElement : TElSAMLElement
	{
		/// <summary>
		/// The local name that LoadFromXML requires and SaveToXML writes. It defaults to
		/// RoleDescriptor and Cleanup does not touch it, so a value assigned by a derived class
		/// survives Clear.
		/// </summary>
		protected internal string FElementName;
		protected internal bool FSigned;
		protected internal string FID;
		protected internal System.DateTime FValidUntil;
		protected internal string FCacheDuration;
		/// <summary>
		/// After construction or Cleanup it holds the SAML 2.0 protocol URN as its single entry.
		/// </summary>
		protected internal TElStringList FProtocolSupportEnumeration;
		protected internal string FErrorURL;
		protected internal SBXMLSig.TElXMLSignature FSignature;
		/// <summary>
		/// Like FKeyDescriptors and FContactPersons, this holds element objects created by
		/// LoadFromXML; Cleanup hands their contents to FreeList.
		/// </summary>
		protected internal ArrayList FExtensions;
		protected internal ArrayList FKeyDescriptors;
		protected internal TElSAMLOrganizationElement FOrganization;
		protected internal ArrayList FContactPersons;
		/// <summary>
		/// Resets every field except FElementName to its constructor value and releases the owned
		/// signature, organization and list contents; the list objects stay allocated so Clear can
		/// reuse them.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FValidUntil = SBDateUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseString(ref FCacheDuration);
			FProtocolSupportEnumeration.Clear();
			// LoadFromXML relies on this entry already being present and skips it as a duplicate
			// when the attribute repeats it.
			FProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
			SBUtils.__Global.ReleaseString(ref FErrorURL);
			{
				object tempRef_obj = FSignature;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj);
				FSignature = (SBXMLSig.TElXMLSignature)tempRef_obj;
			}
			{
				object tempRef_obj2 = FOrganization;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj2);
				FOrganization = (TElSAMLOrganizationElement)tempRef_obj2;
			}
			FSigned = false;
			SBXMLSAMLCore.__Global.FreeList(FExtensions);
			SBXMLSAMLCore.__Global.FreeList(FKeyDescriptors);
			SBXMLSAMLCore.__Global.FreeList(FContactPersons);
		}

		public TElSAMLRoleDescriptorElement() : base()
		{
			FElementName = "RoleDescriptor";
			FID = SBStrUtils.__Global.EmptyString;
			FValidUntil = SBDateUtils.__Global.EmptyDateTime();
			FCacheDuration = SBStrUtils.__Global.EmptyString;
			FProtocolSupportEnumeration = new TElStringList();
			FProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
			FErrorURL = SBStrUtils.__Global.EmptyString;
			FSignature = null;
			FOrganization = null;
			FExtensions = new ArrayList();
			FKeyDescriptors = new ArrayList();
			FContactPersons = new ArrayList();
		}

		public override void Destroy()
		{
			// Cleanup must run before the lists are freed, because it calls Clear and FreeList on
			// them.
			Cleanup();
			{
				object tempRef_obj = FExtensions;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj);
				FExtensions = (ArrayList)tempRef_obj;
			}
			{
				object tempRef_obj2 = FProtocolSupportEnumeration;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj2);
				FProtocolSupportEnumeration = (TElStringList)tempRef_obj2;
			}
			{
				object tempRef_obj3 = FContactPersons;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj3);
				FContactPersons = (ArrayList)tempRef_obj3;
			}
			{
				object tempRef_obj4 = FKeyDescriptors;
				SBUtils.__Global.FreeAndNil(ref tempRef_obj4);
				FKeyDescriptors = (ArrayList)tempRef_obj4;
			}
			SBUtils.__Global.ReleaseString(ref FElementName);
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
			// The null and name checks come before Clear, so a rejected element leaves the current
			// contents unchanged; failures later in the method leave a partly loaded object.
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != FElementName)
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			TElXMLDOMNode Attr;
			TElXMLNamespaceMap NsMan = default(TElXMLNamespaceMap);
			TElXMLNodeSet ElementSet = default(TElXMLNodeSet);
			TElXMLDOMElement ChildElement;
			TElSAMLElement Extension;
			string[] ProtocolList;
			bool MetadataProtocolFound;
			int I;
			string MetadataNamespace;
			// This namespace is used only for the KeyDescriptor query: it is the element's own
			// namespace if that is SAML 2.0 or 1.1 metadata, otherwise 2.0. Extensions,
			// Organization and ContactPerson are always looked up in the 2.0 namespace.
			if (Element.NamespaceURI != "")
			{
				if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
				{
					MetadataNamespace = Element.NamespaceURI;
				}
				else
				{
					MetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
				}
			}
			else
			{
				MetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
			}
			// A dsig Signature child marks the descriptor signed and is parsed into FSignature. It
			// is verified only when the attached handler is a TElSAMLSignatureHandler, and a false
			// Unprotect result aborts loading; with any other handler the signature is parsed but
			// not checked.
			ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (ChildElement != null)
			{
				FSigned = true;
				FSignature = new SBXMLSig.TElXMLSignature();
				FSignature.LoadFromXML(ChildElement);
				// Unprotect's out parameter reuses ChildElement, which the next lookup overwrites.
				if (FHandler != null && FHandler is TElSAMLSignatureHandler && !FHandler.Unprotect(Element.OwnerDocument, Element, out ChildElement))
				{
					throw new EElSAMLError("Element signature is invalid");
				}
			}

			Attr = Element.Attributes.GetNamedItem("validUntil");
			if (Attr != null)
			{
				FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime((Attr as TElXMLDOMAttr).Value);
			}

			Attr = Element.Attributes.GetNamedItem("cacheDuration");
			if (Attr != null)
			{
				FCacheDuration = (Attr as TElXMLDOMAttr).Value;
			}

			Attr = Element.Attributes.GetNamedItem("ID");
			if (Attr != null)
			{
				FID = (Attr as TElXMLDOMAttr).Value;
			}

			Attr = Element.Attributes.GetNamedItem("errorURL");
			if (Attr != null)
			{
				FErrorURL = (Attr as TElXMLDOMAttr).Value;
			}

			// Clear has already put the 2.0 protocol URN in the list, so IndexOf skips it and
			// other URNs are appended after it. Example: an attribute holding only the 1.1
			// protocol URN yields the list [2.0, 1.1] and passes the check. A missing attribute,
			// or one that names neither protocol, throws.
			Attr = Element.Attributes.GetNamedItem("protocolSupportEnumeration");
			if (Attr != null)
			{
				MetadataProtocolFound = false;
				ProtocolList = SBStrUtils.__Global.StringSplit((Attr as TElXMLDOMAttr).Value, ' ', true);
				if (ProtocolList != null)
				{
					I = 0;
					for (; I < ProtocolList.Length; I++)
					{
						if (FProtocolSupportEnumeration.IndexOf(ProtocolList[I]) < 0)
							FProtocolSupportEnumeration.Add(ProtocolList[I]);
						if (SBStrUtils.__Global.StringEquals(ProtocolList[I], "urn:oasis:names:tc:SAML:2.0:protocol") || SBStrUtils.__Global.StringEquals(ProtocolList[I], "urn:oasis:names:tc:SAML:1.1:protocol"))
							MetadataProtocolFound = true;
					}
				}
				if (!MetadataProtocolFound)
					throw new EElSAMLError(725009, "Invalid XML element.");
			}
			else
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}

			ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (ChildElement != null)
			{
				Attr = ChildElement.FirstChild;
				while (Attr != null)
				{
					// Only element children outside the metadata namespace become extensions, each
					// wrapped in a generic TElSAMLElement; text, comments and metadata-namespace
					// elements are skipped.
					if (Attr is TElXMLDOMElement && Attr.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata")
					{
						Extension = new TElSAMLElement();
						Extension.LoadFromXML(Attr as TElXMLDOMElement);
						FExtensions.Add(Extension);
					}
					Attr = Attr.NextSibling;
				}
			}

			ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Organization", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (ChildElement != null)
			{
				FOrganization = new TElSAMLOrganizationElement();
				FOrganization.LoadFromXML(ChildElement);
			}

			// Binds the md prefix for the SelectNodes query. The finally block frees both the map
			// and the node set even if loading a child throws.
			NsMan = new TElXMLNamespaceMap();
			try
			{
				NsMan.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				ElementSet = Element.SelectNodes("md:ContactPerson", NsMan);
				if (ElementSet != null)
				{
					I = 0;
					int stopVar_I = ElementSet.Count - 1;
					// The do-while with the incremented bound visits indexes 0 to Count-1, and is
					// skipped entirely for an empty set.
					if (I <= stopVar_I)
					{
						stopVar_I++;
						do
						{
							Extension = new TElSAMLContactPersonElement();
							Extension.LoadFromXML(ElementSet.get_NodeDefault(I) as TElXMLDOMElement);
							FContactPersons.Add(Extension);
							I++;
						}
						while (I != stopVar_I);
					}
				}
			}
			finally
			{
				{
					object tempRef_obj5 = ElementSet;
					SBUtils.__Global.FreeAndNil(ref tempRef_obj5);
					ElementSet = (TElXMLNodeSet)tempRef_obj5;
				}
				{
					object tempRef_obj6 = NsMan;
					SBUtils.__Global.FreeAndNil(ref tempRef_obj6);
					NsMan = (TElXMLNamespaceMap)tempRef_obj6;
				}
			}

			NsMan = new TElXMLNamespaceMap();
			try
			{
				NsMan.AddNamespace("md", MetadataNamespace);
				ElementSet = Element.SelectNodes("md:KeyDescriptor", NsMan);
				if (ElementSet != null)
				{
					I = 0;
					int stopVar_I2 = ElementSet.Count - 1;
					if (I <= stopVar_I2)
					{
						stopVar_I2++;
						do
						{
							Extension = new TElSAMLKeyDescriptorElement();
							Extension.LoadFromXML(ElementSet.get_NodeDefault(I) as TElXMLDOMElement);
							FKeyDescriptors.Add(Extension);
							I++;
						}
						while (I != stopVar_I2);
					}
				}
			}
			finally
			{
				{
					object tempRef_obj7 = ElementSet;
					SBUtils.__Global.FreeAndNil(ref tempRef_obj7);
					ElementSet = (TElXMLNodeSet)tempRef_obj7;
				}
				{
					object tempRef_obj8 = NsMan;
					SBUtils.__Global.FreeAndNil(ref tempRef_obj8);
					NsMan = (TElXMLNamespaceMap)tempRef_obj8;
				}
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
			TElXMLDOMElement Node;
			TElXMLDOMElement Result;
			string Value;
			int I;
			// Always created in the SAML 2.0 metadata namespace with FCustomPrefix, even when the
			// data was loaded from a 1.1 element.
			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName, FCustomPrefix);
			Value = "";
			// Joins the entries with single spaces and no trailing space, so [A, B, C] gives "A B
			// C"; an empty list writes an empty attribute.
			int stopVar_I = FProtocolSupportEnumeration.Count - 1;
			I = 0;
			if (I <= stopVar_I)
			{
				stopVar_I++;
				do
				{
					if (I < FProtocolSupportEnumeration.Count - 1)
						Value = Value + FProtocolSupportEnumeration[I] + " ";
					else
						Value = Value + FProtocolSupportEnumeration[I];
					I++;
				}
				while (I != stopVar_I);
			}
			Result.SetAttribute("protocolSupportEnumeration", Value);
			SBUtils.__Global.ReleaseString(ref Value);
			// validUntil takes precedence: cacheDuration is written only when validUntil equals
			// the empty date, so setting both writes only validUntil.
			if (!SBDateUtils.__Global.DateTimeEquals(FValidUntil, SBDateUtils.__Global.EmptyDateTime()))
			{
				Result.SetAttribute("validUntil", SBDateUtils.__Global.DateTimeToString(FValidUntil));
			}
			else
			{
				if (FCacheDuration?.Length > 0)
					Result.SetAttribute("cacheDuration", FCacheDuration);
			}

			if (FID?.Length > 0)
				Result.SetAttribute("ID", FID);
			if (FErrorURL?.Length > 0)
				Result.SetAttribute("errorURL", FErrorURL);
			// The Extensions wrapper is created only when at least one extension exists; each
			// extension is serialized with the one-argument SaveToXML.
			if (FExtensions.Count > 0)
			{
				Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions", FCustomPrefix);
				Result.AppendChild(Node);
				int stopVar_I2 = FExtensions.Count - 1;
				I = 0;
				if (I <= stopVar_I2)
				{
					stopVar_I2++;
					do
					{
						Node.AppendChild((FExtensions[I] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document));
						I++;
					}
					while (I != stopVar_I2);
				}
			}

			if (FOrganization != null)
			{
				Node = FOrganization.SaveToXML(Document);
				Result.AppendChild(Node);
			}

			// Child order in the output is Extensions, Organization, the ContactPerson elements,
			// then the KeyDescriptor elements.
			int stopVar_I3 = FContactPersons.Count - 1;
			I = 0;
			if (I <= stopVar_I3)
			{
				stopVar_I3++;
				do
				{
					Node = (FContactPersons[I] as TElSAMLElement).SaveToXML(Document);
					Result.AppendChild(Node);
					I++;
				}
				while (I != stopVar_I3);
			}

			int stopVar_I4 = FKeyDescriptors.Count - 1;
			I = 0;
			if (I <= stopVar_I4)
			{
				stopVar_I4++;
				do
				{
					Node = (FKeyDescriptors[I] as TElSAMLElement).SaveToXML(Document);
					Result.AppendChild(Node);
					I++;
				}
				while (I != stopVar_I4);
			}

			// Protect runs after all children are appended, so it covers the finished element. The
			// FSignature object parsed on load is not written back by this method.
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler)
			{
				FHandler.Protect(Document, Result);
			}

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// This flag decides whether SaveToXML calls the handler's Protect.
		/// </summary>
		public bool Signed
		{
			get
			{
				return FSigned;
			}
			set
			{
				FSigned = value;
			}
		}

		public string ID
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

		public System.DateTime ValidUntil
		{
			get
			{
				return FValidUntil;
			}
			set
			{
				FValidUntil = value;
			}
		}

		public string CacheDuration
		{
			get
			{
				return FCacheDuration;
			}
			set
			{
				FCacheDuration = value;
			}
		}

		/// <summary>
		/// Read-only, but it returns the live list, so adding or removing entries changes the
		/// attribute that SaveToXML writes.
		/// </summary>
		public TElStringList ProtocolSupportEnumeration
		{
			get
			{
				return FProtocolSupportEnumeration;
			}
		}

		public string ErrorURL
		{
			get
			{
				return FErrorURL;
			}
			set
			{
				FErrorURL = value;
			}
		}

		public SBXMLSig.TElXMLSignature Signature
		{
			get
			{
				return FSignature;
			}
		}

		public ArrayList Extensions
		{
			get
			{
				return FExtensions;
			}
		}

		public ArrayList KeyDescriptors
		{
			get
			{
				return FKeyDescriptors;
			}
		}

		public TElSAMLOrganizationElement Organization
		{
			get
			{
				return FOrganization;
			}
			set
			{
				FOrganization = value;
			}
		}

		public ArrayList ContactPersons
		{
			get
			{
				return FContactPersons;
			}
		}

	}

}
