/*
 * Reads and writes a SAML metadata EntityDescriptor element. LoadFromXML clears earlier state and
 * checks the element. If a signature handler is set, it verifies any enveloped signature, then
 * fills the entity ID, optional attributes and the child collections. SaveToXML rebuilds a new
 * element from the same fields in a fixed child order and signs it last when Signed is true and a
 * signature handler is present. Cleanup resets the per-load state and is shared by Clear and
 * Destroy. Destroy also frees the list objects, so the instance cannot be reused after it.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
namespace SBXMLSAMLMetadata {
public class TElSAMLEntityDescriptorElement : TElSAMLMetadataRootElement {
	/*  Internal variables  */
	protected internal string FElementName;
	/// <summary>
	/// Set by LoadFromXML when a Signature child is found, or by the Signed setter; SaveToXML reads
	/// it to decide whether to call Protect.
	/// </summary>
	protected internal bool FSigned;
	protected internal string FID;
	/// <summary>
	/// EmptyDateTime marks "no validUntil"; SaveToXML compares against it to decide whether to
	/// write the attribute.
	/// </summary>
	protected internal DateTime FValidUntil;
	protected internal string FCacheDuration;
	/// <summary>
	/// Created only when LoadFromXML finds a Signature child, otherwise null; the Signature
	/// property exposes it read-only.
	/// </summary>
	protected internal SBXMLSig.TElXMLSignature FSignature;
	/// <summary>
	/// Holds a generic TElSAMLElement for each Extensions child element whose namespace differs
	/// from the metadata namespace in use.
	/// </summary>
	protected internal SBLists.ArrayList FExtensions;
	
	protected internal string FEntityID;
	protected internal TElSAMLAffiliationDescriptorElement FAffiliationDescriptor;
	/// <summary>
	/// Role descriptors of mixed concrete types, kept in document order; LoadFromXML leaves it
	/// empty when an AffiliationDescriptor is present.
	/// </summary>
	protected internal SBLists.ArrayList FDescriptors;
	protected internal TElSAMLOrganizationElement FOrganization;
	protected internal SBLists.ArrayList FContactPersons;
	protected internal SBLists.ArrayList FAdditionalMetadataLocations;
	

	/*  Private methods  */
	internal void Cleanup()
	{
		// Cleanup nils the owned child objects and empties the lists but keeps the list objects,
		// so Clear can be followed by another load; only Destroy frees the lists themselves.
		SBUtils.__Global.ReleaseString(ref FEntityID);
		SBUtils.__Global.ReleaseString(ref FID);
		FValidUntil = SBDateUtils.__Global.EmptyDateTime();
		SBUtils.__Global.ReleaseString(ref FCacheDuration);
		// FreeAndNil takes an object by reference, so the field goes through a temporary and the
		// nulled value is cast back into the field.
		object tmp = FSignature;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FSignature = (SBXMLSig.TElXMLSignature)tmp;
		FSigned = false;
		tmp = FAffiliationDescriptor;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FAffiliationDescriptor = (TElSAMLAffiliationDescriptorElement)tmp;
		tmp = FOrganization;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FOrganization = (TElSAMLOrganizationElement)tmp;
		SBXMLSAMLCore.__Global.FreeList( FExtensions);
	
		SBXMLSAMLCore.__Global.FreeList( FDescriptors);
		
		SBXMLSAMLCore.__Global.FreeList( FContactPersons);
		SBXMLSAMLCore.__Global.FreeList( FAdditionalMetadataLocations);
	}
	
	/*  Public methods  */
	public TElSAMLEntityDescriptorElement() : base()
	{
		// The lists are allocated here so LoadFromXML and SaveToXML can use them without null
		// checks; the element name is what LoadFromXML matches against.
		FElementName = "EntityDescriptor";
		FID = SBStrUtils.__Global.EmptyString;
		FEntityID = SBStrUtils.__Global.EmptyString;
		FValidUntil = SBDateUtils.__Global.EmptyDateTime();
		FCacheDuration = SBStrUtils.__Global.EmptyString;
		FSignature = null;
		FExtensions = new SBLists.ArrayList();
		FDescriptors = new SBLists.ArrayList();
		FContactPersons = new SBLists.ArrayList();
		FAdditionalMetadataLocations = new SBLists.ArrayList();
	}

	/*  Public methods  */
	public override void  Destroy()
	{
		// Cleanup must run while the lists still exist, because it works on their contents; the
		// list objects are freed only afterwards.
		Cleanup();
		
		SBUtils.__Global.ReleaseString(ref FElementName);
		
		object tmp = FExtensions;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FExtensions = (SBLists.ArrayList)tmp;
		
		tmp = FDescriptors;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FDescriptors = (SBLists.ArrayList)tmp;
		tmp = FContactPersons;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FContactPersons = (SBLists.ArrayList)tmp;
		tmp = FAdditionalMetadataLocations;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FAdditionalMetadataLocations = (SBLists.ArrayList)tmp;
		
		base.Destroy();
	}

	/*  Public methods  */
	public override void  Clear()
	{
		// Resets to an empty state equivalent to a fresh instance, apart from the list objects,
		// which are reused.
		Cleanup();
		
		base.Clear();
	}

	/*  Public methods  */
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		// Tracing is skipped for a null element so that the null check below, not the logging,
		// reports it.
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null)) 
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
		if (Element == null) {
			throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
		}
		
		// Only the local name is compared, so an EntityDescriptor in any namespace passes this
		// check.
		if (Element.LocalName != FElementName) {
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		
		// Clearing first keeps repeated loads from piling descriptors, contacts and extensions
		// onto earlier ones.
		Clear();
		
		FXMLElement = Element;
		SBXMLCore.TElXMLDOMNode node;
		SBXMLCore.TElXMLNamespaceMap nsmap = null;
		SBXMLCore.TElXMLNodeSet nodeSet = null;
		SBXMLCore.TElXMLDOMElement elTemp;
		SBXMLSAMLCore.TElSAMLElement new_element;
		int i;
		string ns;
		
		// The SAML 2.0 and 1.1 metadata namespaces are kept as found; any other namespace, or
		// none, falls back to 2.0. For example, a 1.1 root makes the Extensions,
		// AffiliationDescriptor, Organization and ContactPerson lookups use 1.1.
		if (Element.NamespaceURI != "") {
			if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata")) {
				ns = Element.NamespaceURI;
			}
			else {
				ns = "urn:oasis:names:tc:SAML:2.0:metadata";
			}
		}
		else {
			ns = "urn:oasis:names:tc:SAML:2.0:metadata";
		}
		
		// The signature is handled before any attribute is read. Unprotect runs only when FHandler
		// is a TElSAMLSignatureHandler, and a false result aborts the load. elTemp is overwritten
		// by the out argument, but it is reassigned before its next use.
		elTemp = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
		if (elTemp != null) {
			FSigned = true;
			FSignature = new SBXMLSig.TElXMLSignature();
			FSignature.LoadFromXML(elTemp);
			if ((FHandler != null) && ((FHandler as SBXMLSAMLCore.TElSAMLSignatureHandler) != null)) {
				if (!((SBXMLSAMLCore.TElSAMLSignatureHandler)FHandler).Unprotect(Element.OwnerDocument, Element, out elTemp)) {
					throw new SBXMLSAMLCore.EElSAMLError("Element signature is invalid");
				}
			}
		}
		
		// entityID is the only required attribute; the others keep the defaults set by Clear when
		// absent.
		node = Element.Attributes.GetNamedItem("entityID");
		if (node != null)
			FEntityID = ((node as SBXMLCore.TElXMLDOMAttr).Value);
		else {
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		node = Element.Attributes.GetNamedItem("validUntil");
		if (node != null)
			FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime(((node as SBXMLCore.TElXMLDOMAttr).Value));
		node = Element.Attributes.GetNamedItem("cacheDuration");
		if (node != null)
			FCacheDuration = ((node as SBXMLCore.TElXMLDOMAttr).Value);
		node = Element.Attributes.GetNamedItem("ID");
		if (node != null)
			FID = ((node as SBXMLCore.TElXMLDOMAttr).Value);
		
		// Text nodes and elements in the metadata namespace itself are skipped; every other child
		// element is wrapped whole.
		elTemp = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", ns);
		if (elTemp != null) {
			node = elTemp.FirstChild;
			while (node != null) {
				if ((node as SBXMLCore.TElXMLDOMElement != null) && (node.NamespaceURI != ns)) {
					new_element = new SBXMLSAMLCore.TElSAMLElement();
					new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
					FExtensions.Add(new_element);
				}
				node = node.NextSibling;
			}
		}
		
		// An AffiliationDescriptor excludes role descriptors: when one is found, no role
		// descriptors are read at all.
		elTemp = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "AffiliationDescriptor", ns);
		if (elTemp != null) {
			FAffiliationDescriptor = new TElSAMLAffiliationDescriptorElement();
			FAffiliationDescriptor.LoadFromXML(elTemp);
		}
		else {
			node = Element.FirstChild;
			while (node != null) {
				// The namespace test accepts 2.0, 1.1 or no namespace regardless of the chosen ns.
				// Element names outside the six listed are silently ignored.
				if ((node as SBXMLCore.TElXMLDOMElement != null) && ((node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:metadata" || node.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:metadata") || node.NamespaceURI == "")) {
					if (node.LocalName == "RoleDescriptor") {
						new_element = new TElSAMLRoleDescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
					else if (node.LocalName == "IDPSSODescriptor") {
						new_element = new TElSAMLIDPSSODescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
					else if (node.LocalName == "SPSSODescriptor") {
						new_element = new TElSAMLSPSSODescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
					else if (node.LocalName == "AuthnAuthorityDescriptor") {
						new_element = new TElSAMLAuthnAuthorityDescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
					else if (node.LocalName == "AttributeAuthorityDescriptor") {
						new_element = new TElSAMLAttributeAuthorityDescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
					else if (node.LocalName == "PDPDescriptor") {
						new_element = new TElSAMLPDPDescriptorElement();
						new_element.LoadFromXML((node as SBXMLCore.TElXMLDOMElement));
						FDescriptors.Add(new_element);
					}
				}
				node = node.NextSibling;
			}
		}
		
		// Only the first Organization child in ns is taken.
		elTemp = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Organization", ns);
		if (elTemp != null) {
			FOrganization = new TElSAMLOrganizationElement();
			FOrganization.LoadFromXML(elTemp);
		}
		
		// Contacts are selected with the md prefix bound to ns. The finally block frees the node
		// set and map even if a contact fails to load.
		nsmap = new SBXMLCore.TElXMLNamespaceMap();
		try {
			nsmap.AddNamespace("md", ns);
			nodeSet = Element.SelectNodes("md:ContactPerson", nsmap);
			if (nodeSet != null)
			{
				// Count - 1 as the upper bound means an empty set gives -1 and the loop body never
				// runs.
				i = nodeSet.Count - 1;
				Int32 contactIndex = 0;
				while (contactIndex <= i) {
					new_element = new TElSAMLContactPersonElement();
					new_element.LoadFromXML((nodeSet.get_NodeDefault(contactIndex) as SBXMLCore.TElXMLDOMElement));
					FContactPersons.Add(new_element);
					contactIndex++;
				}
			}
		}
		finally {
			object tmp = nodeSet;
			SBUtils.__Global.FreeAndNil(ref tmp);
			nodeSet = (SBXMLCore.TElXMLNodeSet)tmp;
			tmp = nsmap;
			SBUtils.__Global.FreeAndNil(ref tmp);
			nsmap = (SBXMLCore.TElXMLNamespaceMap)tmp;
		}
		// A fresh map is needed because the previous one was freed and nilled in the finally block
		// above.
		nsmap = new SBXMLCore.TElXMLNamespaceMap();
		try {
			nsmap.AddNamespace("md", ns);
			nodeSet = Element.SelectNodes("md:AdditionalMetadataLocation", nsmap);
			if (nodeSet != null)
			{
				i = nodeSet.Count - 1;
				Int32 locationIndex = 0;
				while (locationIndex <= i) {
					new_element = new TElSAMLAdditionalMetadataLocationElement();
					new_element.LoadFromXML((nodeSet.get_NodeDefault(locationIndex) as SBXMLCore.TElXMLDOMElement));
					FAdditionalMetadataLocations.Add(new_element);
					locationIndex++;
				}
			}
		}
		finally {
			object tmp = nodeSet;
			SBUtils.__Global.FreeAndNil(ref tmp);
			nodeSet = (SBXMLCore.TElXMLNodeSet)tmp;
			tmp = nsmap;
			SBUtils.__Global.FreeAndNil(ref tmp);
			nsmap = (SBXMLCore.TElXMLNamespaceMap)tmp;
		}
	}

	/*  Public methods  */
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
	{
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null)) 
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
		SBXMLCore.TElXMLDOMElement elTemp, result;
		int i;
		
		// Output always uses the SAML 2.0 metadata namespace, even when the element was loaded
		// from 1.1; FCustomPrefix sets the prefix.
		result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName, FCustomPrefix);
		// Written even when empty, since nothing checks FEntityID.
		result.SetAttribute("entityID", FEntityID);
		
		// validUntil and cacheDuration are exclusive on output. For example, an element loaded
		// with both is saved with validUntil only, and cacheDuration is dropped.
		if (!SBDateUtils.__Global.DateTimeEquals(FValidUntil, SBDateUtils.__Global.EmptyDateTime())) {
			result.SetAttribute("validUntil", SBDateUtils.__Global.DateTimeToString(FValidUntil));
		}
		else if (!string.IsNullOrEmpty(FCacheDuration)) {
			result.SetAttribute("cacheDuration", FCacheDuration);
		}
		
		if (!string.IsNullOrEmpty(FID)) {
			result.SetAttribute("ID", FID);
		}
		
		// The Extensions wrapper is emitted only when there is at least one extension. Each
		// extension is written inside it with its own SaveToXML.
		if (FExtensions.Count > 0) {
			elTemp = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions", FCustomPrefix);
			result.AppendChild(elTemp);
			i = FExtensions.Count - 1;
			Int32 extensionIndex = 0;
			while (extensionIndex <= i) {
				// Items are read back as TElSAMLElement, so anything else placed in the list
				// yields null here. Formatter is not passed on to children.
				SBXMLCore.TElXMLDOMElement new_elem = ((FExtensions[extensionIndex] as SBXMLSAMLCore.TElSAMLElement)).SaveToXML(Document);
				elTemp.AppendChild(new_elem);
				extensionIndex++;
			}
		}
		
		// If an affiliation descriptor is set, it is written and FDescriptors is ignored, matching
		// the either-or rule used by LoadFromXML.
		if (FAffiliationDescriptor != null) {
			elTemp = FAffiliationDescriptor.SaveToXML(Document);
			result.AppendChild(elTemp);
		}
		else {
			i = FDescriptors.Count - 1;
			Int32 descriptorIndex = 0;
			while (descriptorIndex <= i) {
				SBXMLCore.TElXMLDOMElement new_elem = ((FDescriptors[descriptorIndex] as SBXMLSAMLCore.TElSAMLElement)).SaveToXML(Document);
				result.AppendChild(new_elem);
				descriptorIndex++;
			}
		}
		
		// The children are appended in a fixed order: extensions, descriptors, organization,
		// contact persons, then additional metadata locations.
		if (FOrganization != null) {
			elTemp = FOrganization.SaveToXML(Document);
			result.AppendChild(elTemp);
		}
		
		i = FContactPersons.Count - 1;
		int contactIndex = 0;
		while (contactIndex <= i) {
			SBXMLCore.TElXMLDOMElement new_elem = ((FContactPersons[contactIndex] as SBXMLSAMLCore.TElSAMLElement)).SaveToXML(Document);
			result.AppendChild(new_elem);
			contactIndex++;
		}
		
		i = FAdditionalMetadataLocations.Count - 1;
		Int32 locationIndex = 0;
		while (locationIndex <= i) {
			SBXMLCore.TElXMLDOMElement new_elem = ((FAdditionalMetadataLocations[locationIndex] as SBXMLSAMLCore.TElSAMLElement)).SaveToXML(Document);
			result.AppendChild(new_elem);
			locationIndex++;
		}

		// Protect runs after every child is appended so that the signature covers the finished
		// element. It requires both FSigned and a handler of the signature-handler type.
		if (FSigned && (FHandler != null) && ((FHandler as SBXMLSAMLCore.TElSAMLSignatureHandler) != null)) {
			FHandler.Protect(Document, result);
		}

		// The result is traced after signing, so the logged XML includes any signature that
		// Protect added.
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null)) 
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "SaveToXML", "Result: " + result.InnerXML);
		return result;
	}

	/// <summary>
	/// Setting this to true requests signing on the next SaveToXML, whether or not a signature was
	/// loaded.
	/// </summary>
	public bool Signed {
		get { return  FSigned; }
		set {  FSigned = value; }
	}

	public string ID {
		get { return  FID; }
		set {  FID = value; }
	}

	/// <summary>
	/// Assigning EmptyDateTime makes SaveToXML omit validUntil, which lets cacheDuration be written
	/// instead.
	/// </summary>
	public DateTime ValidUntil {
		get { return  FValidUntil; }
		set {  FValidUntil = value; }
	}

	/// <summary>
	/// Written on save only while ValidUntil holds EmptyDateTime.
	/// </summary>
	public string CacheDuration {
		get { return  FCacheDuration; }
		set {  FCacheDuration = value; }
	}

	/// <summary>
	/// Read-only; only LoadFromXML assigns it, and Clear frees it.
	/// </summary>
	public SBXMLSig.TElXMLSignature Signature {
		get { return  FSignature; }
	}

	/// <summary>
	/// The live list is returned, so callers add or remove extensions directly; SaveToXML expects
	/// TElSAMLElement items.
	/// </summary>
	public SBLists.ArrayList Extensions {
		get { return  FExtensions; }
	}

	public string EntityID {
		get { return  FEntityID; }
		set {  FEntityID = value; }
	}

	/// <summary>
	/// The setter only replaces the reference; Cleanup later frees whatever object is held here.
	/// </summary>
	public TElSAMLAffiliationDescriptorElement AffiliationDescriptor {
		get { return  FAffiliationDescriptor; }
		set {  FAffiliationDescriptor = value; }
	}

	/// <summary>
	/// The live list; SaveToXML writes its items only while AffiliationDescriptor is null.
	/// </summary>
	public SBLists.ArrayList Descriptors {
		get { return  FDescriptors; }
	}

	public TElSAMLOrganizationElement Organization {
		get { return  FOrganization; }
		set {  FOrganization = value; }
	}

	/// <summary>
	/// The live list of contact elements; its items are written in list order after Organization.
	/// </summary>
	public SBLists.ArrayList ContactPersons {
		get { return  FContactPersons; }
	}

	/// <summary>
	/// The live list of location elements; its items are written last, before signing.
	/// </summary>
	public SBLists.ArrayList AdditionalMetadataLocations {
		get { return  FAdditionalMetadataLocations; }
	}
}}
