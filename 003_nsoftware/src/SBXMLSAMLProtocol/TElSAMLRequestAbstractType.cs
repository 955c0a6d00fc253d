/*
 * Base class for SAML protocol requests that holds the shared ID, Version, IssueInstant,
 * Destination, Consent, Issuer, Signature and Extensions. LoadFromXML reads them from a DOM
 * element and SaveToXML writes them into a new element named by ElementName. LoadFromXML rejects
 * any element whose local name differs from ElementName. GetInstance chooses the concrete request
 * class from the local name of the document element. Signature work goes through the inherited
 * handler, and only when that handler is a TElSAMLSignatureHandler: on load, a Signature child is
 * passed to Unprotect. DoAfterSave calls Protect when Signed is set, unless SaveCopyToXML is
 * running. Clear and Destroy share Cleanup.
 */
using System;
using SBDumper;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSig;
using SBXMLUtils;

namespace SBXMLSAMLProtocol {
  public class TElSAMLRequestAbstractType : TElSAMLElement {
    protected internal string FElementName;
    protected internal bool FSigned;
    protected internal string  FID;
    protected internal string  FVersion;
    protected internal DateTime FIssueInstant;
    protected internal string  FDestination;
    protected internal string  FConsent;
    protected internal TElSAMLIssuerElement FIssuer;
    protected internal TElXMLSignature FSignature;
    protected internal TElSAMLExtensionsElement FExtensions;
    protected internal bool FSavingCopy; // set to true by SaveCopyToXML

    /// <summary>
    /// Releases the strings and frees the owned Issuer, Signature and Extensions, then resets both
    /// flags. FElementName and FIssueInstant are not touched, so after Clear the object still
    /// expects the same element name.
    /// </summary>
    internal void Cleanup() {
      SBUtils.__Global.ReleaseString(ref FID);
      SBUtils.__Global.ReleaseString(ref FVersion);
      SBUtils.__Global.ReleaseString(ref FDestination);
      SBUtils.__Global.ReleaseString(ref FConsent);
      object Obj = FIssuer;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FIssuer = null;
      Obj = FSignature;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FSignature = null;
      Obj = FExtensions;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FExtensions = null;
      FSigned = false;
      FSavingCopy = false;
    }

    /// <summary>
    /// Protect runs only when no copy is being saved, Signed is true and the handler is a signature
    /// handler. Output from SaveCopyToXML is therefore never protected here.
    /// </summary>
    protected internal void DoAfterSave(TElXMLDOMDocument Document, TElXMLDOMElement Res) {
      if (!FSavingCopy && FSigned && FHandler != null && (FHandler is TElSAMLSignatureHandler))
        FHandler.Protect(Document, Res);
    }

    /// <summary>
    /// Version defaults to "2.0" and ID to a newly generated value. Destination and Consent start
    /// empty, which makes SaveToXML leave them out.
    /// </summary>
    public TElSAMLRequestAbstractType() : base() {
      FVersion = "2.0";
      FConsent = SBStrUtils.__Global.EmptyString;
      FDestination = SBStrUtils.__Global.EmptyString;
      FSigned = false;
      FID = SBXMLSAMLCore.__Global.GenerateID();
      FSavingCopy = false;
    }

    public override void Destroy() {
      Cleanup();
      SBUtils.__Global.ReleaseString(ref FElementName);
      base.Destroy();
    }

    /// <summary>
    /// Only the local name is compared; the namespace is not checked. Any other name returns null.
    /// The returned object is empty, so the caller still has to call LoadFromXML on it.
    /// </summary>
    public static TElSAMLRequestAbstractType GetInstance(TElXMLDOMDocument Doc) {
      TElXMLDOMElement E = Doc.DocumentElement;
      TElSAMLRequestAbstractType lRes;
      if (E.LocalName == "AssertionIDRequest") {
        lRes = new TElSAMLAssertionIDRequestElement();
      } else if (E.LocalName == "SubjectQuery") {
        lRes = new TElSAMLSubjectQueryElement();
      } else if (E.LocalName == "AuthnQuery") {
        lRes = new TElSAMLAuthnQueryElement();
      } else if (E.LocalName == "AttributeQuery") {
        lRes = new TElSAMLAttributeQueryElement();
      } else if (E.LocalName == "AuthzDecisionQuery") {
        lRes = new TElSAMLAuthzDecisionQueryElement();
      } else if (E.LocalName == "AuthnRequest") {
        lRes = new TElSAMLAuthnRequestElement();
      } else if (E.LocalName == "ManageNameIDRequest") {
        lRes = new TElSAMLManageNameIDRequestElement();
      } else if (E.LocalName == "LogoutRequest") {
        lRes = new TElSAMLLogoutRequestElement();
      } else if (E.LocalName == "NameIDMappingRequest") {
        lRes = new TElSAMLNameIDMappingRequestElement();
      } else if (E.LocalName == "ArtifactResolve") {
        lRes = new TElSAMLArtifactResolveElement();
      } else {
        lRes = null;
      }
      return lRes;
    }

    public override void Clear() {
      Cleanup();
      base.Clear();
    }

    public override void LoadFromXML(TElXMLDOMElement Element) {
      System.String IDAttrName = "";
      TElXMLDOMNode N;
      TElXMLDOMElement E;

      // Trace output is written only when a dumper exists and its level is not ddlNone.
      if ((SBDumper.__Global.Dumper() != null) && 
        (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null)) {
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "LoadFromXML", "Element: " + Element.InnerXML);
      }
      if (Element == null)
        throw new EElSAMLError(725003, "No XML element available.");

      // The name check runs before Clear, so a mismatched element throws while the existing state
      // is left untouched.
      if (Element.LocalName != FElementName) 
        throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: " + FElementName);
      Clear();

      FXMLElement = Element;
      // In the SAML 1.0 or 1.1 protocol namespaces a missing ID is allowed: SubstituteID supplies
      // a value and reports an attribute name into IDAttrName, which is handed to the signature
      // handler below. When the ID attribute exists, IDAttrName stays "".
      N = Element.Attributes.GetNamedItem("ID");
      if (N != null) {
        FID = (N as TElXMLDOMAttr).Value;
      } else if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:protocol" ||
        Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:protocol") {
        FID = SBXMLSAMLCore.__Global.SubstituteID(Element, ref IDAttrName);
      } else {
        throw new EElSAMLError("Missing required attribute: ID");
      }
      
      // Version may be missing only in the 1.0 and 1.1 namespaces; in that case FVersion is not
      // assigned here.
      N = Element.Attributes.GetNamedItem("Version");
      if (N != null) {
        FVersion = (N as TElXMLDOMAttr).Value;
      } else if (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.1:protocol" &&
        Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:protocol") {
        throw new EElSAMLError("Missing required attribute: Version");
      }

      // IssueInstant is required in every namespace.
      N = Element.Attributes.GetNamedItem("IssueInstant");
      if (N != null) {
        FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime((N as TElXMLDOMAttr).Value);
      } else {
        throw new EElSAMLError("Missing required attribute: IssueInstant");
      }

      N = Element.Attributes.GetNamedItem("Destination");
      if (N != null) {
        FDestination = (N as TElXMLDOMAttr).Value;
      }

      N = Element.Attributes.GetNamedItem("Consent");
      if (N != null) {
        FConsent = (N as TElXMLDOMAttr).Value;
      }
      
      // Issuer is looked up in the SAML 2.0 assertion namespace, whatever namespace the request
      // element itself uses.
      E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
      if (E != null) {
        FIssuer = new TElSAMLIssuerElement();
        FIssuer.LoadFromXML(E);
      }

      // Signed becomes true whenever a Signature child is found, even with no handler attached.
      // The out argument of Unprotect reuses E, which the Extensions lookup then overwrites.
      E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
      if (E != null) {
        FSigned = true;
        FSignature = new TElXMLSignature();
        FSignature.LoadFromXML(E);
        if ((FHandler != null) && (FHandler is TElSAMLSignatureHandler)) {
          (FHandler as TElSAMLSignatureHandler).IDAttrName = IDAttrName;
          FHandler.Unprotect(Element.OwnerDocument, Element, out E);
        }
      }
      
      // Extensions is looked up in the SAML 2.0 protocol namespace.
      E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
      if (E != null) {
        FExtensions = new TElSAMLExtensionsElement();
        FExtensions.LoadFromXML(E);      
      }
    }

    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
      TElXMLDOMElement E;

      if ((SBDumper.__Global.Dumper() != null) &&  (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) &&
        (Document != null)) {
          SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "SaveToXML", "Document: " + Document.InnerXML);
      }
      
      // The element is always created in the SAML 2.0 protocol namespace, and the
      // assertion-namespace prefix is declared on it so that an Issuer child can use that prefix.
      TElXMLDOMElement Res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", FElementName, FCustomPrefix);
      Res.SetAttributeNS("", "xmlns:" + SBXMLSAMLCore.__Global.GetSAMLNSMap().FindPrefix("urn:oasis:names:tc:SAML:2.0:assertion"), "urn:oasis:names:tc:SAML:2.0:assertion");  
      
      // ID, Version and IssueInstant are always written; Destination and Consent are written only
      // when non-empty.
      Res.SetAttribute("ID", FID);
      Res.SetAttribute("Version", FVersion);
      Res.SetAttribute("IssueInstant", SBXMLSAMLCore.__Global.DateTimeToString(FIssueInstant));
      if (FDestination != SBStrUtils.__Global.EmptyString) {
        Res.SetAttribute("Destination", FDestination);
      }
      if (FConsent != SBStrUtils.__Global.EmptyString) {
        Res.SetAttribute("Consent", FConsent);
      }

      // Issuer is appended before Extensions. No Signature child is written here; signing is left
      // to DoAfterSave.
      if (FIssuer != null) {
        E = FIssuer.SaveToXML(Document, Formatter);
        Res.AppendChild(E);
      }
            
      if (FExtensions != null) {
        E = FExtensions.SaveToXML(Document, Formatter);
        Res.AppendChild(E);
      }

      if ((SBDumper.__Global.Dumper() != null) &&  (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) &&
              (Res != null)) {
          SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "SaveToXML", "Result: " + Res.InnerXML);
      }
      
      return Res;
    }

    /// <summary>
    /// FSavingCopy is set only while SaveToXML runs, which makes DoAfterSave skip Protect. The
    /// finally block resets the flag even when saving throws.
    /// </summary>
    public TElXMLDOMElement SaveCopyToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
      FSavingCopy = true;
      try {
        return SaveToXML(Document, Formatter);
      } finally {
        FSavingCopy = false;
      }
    }
 
    public System.String ElementName { 
      get {
        return FElementName;
      }
      set {
        FElementName = value;
      }
    }
    
    /// <summary>
    /// Loading sets this when a Signature child is present; before saving it decides whether
    /// DoAfterSave protects the element.
    /// </summary>
    public System.Boolean Signed {
      get {
        return FSigned;
      }
      set {
        FSigned = value;
      }
    }

    public System.String ID {
      get {
        return FID;
      }
      set {
        FID = value;
      }
    }

    public System.String Version {
      get {
        return FVersion;
      }
      set {
        FVersion = value;
      }
    }

    public DateTime IssueInstant {
      get {
        return FIssueInstant;
      }
      set {
        FIssueInstant = value;
      }
    }

    public System.String Destination {
      get {
        return FDestination;
      }
      set {
        FDestination = value;
      }
    }

    public System.String Consent {
      get {
        return FConsent;
      }
      set {
        FConsent = value;
      }
    }

    public TElSAMLIssuerElement Issuer {
      get {
        return FIssuer;
      }
      set {
        FIssuer = value;
      }
    }

    /// <summary>
    /// Read-only: it is filled only by LoadFromXML and freed by Clear or Destroy.
    /// </summary>
    public TElXMLSignature Signature {
      get {
        return FSignature;
      }
    }
    
    public TElSAMLExtensionsElement Extensions {
      get {
        return FExtensions;
      }
      set {
        FExtensions = value;
      }
    }
  }

} // namespace SBXMLSAMLProtocol
