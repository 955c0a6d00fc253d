/*
 * Reads and writes SAML protocol status responses (Response, LogoutResponse, ArtifactResponse,
 * ManageNameIDResponse, NameIDMappingResponse) as XML DOM elements, on top of a shared SAML
 * element base. TElSAMLElement holds the bound DOM element, an optional security handler and a
 * namespace prefix, and its SaveToStream wraps SaveToXML in a temporary document.
 * TElSAMLStatusResponseType parses the header attributes and the Issuer, Signature, Extensions and
 * Status children in LoadFromXML, passing a found signature to the handler's Unprotect, and
 * rebuilds a SAML 2.0 protocol element in SaveToXML. Two static factories pick the concrete
 * response subclass from an element name or from the request being answered. The response owns its
 * child objects: Cleanup, run by both Clear and Destroy, frees them, and each setter frees the old
 * child before storing the new one.
 */
using System;
using System.IO;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSig;

namespace SBXMLSAMLProtocol
{
    /// <summary>
    /// Common base for the response kinds that CreateByName and CreateByRequest construct; it holds
    /// the header attributes and child elements they share.
    /// </summary>
    public class TElSAMLStatusResponseType : TElSAMLElement
    {
        /// <summary>
        /// Local name that LoadFromXML checks the incoming element against and that SaveToXML uses
        /// for the new element. This class's constructor never sets it, so it must be assigned
        /// before loading or saving.
        /// </summary>
        protected internal string FElementName;
        /// <summary>
        /// Set to true by LoadFromXML when a Signature child is found; DoAfterSave calls the
        /// handler's Protect only while it is true.
        /// </summary>
        protected internal bool FSigned;
        protected internal string FID;
        protected internal string FInResponseTo;
        protected internal string FVersion;
        protected internal DateTime FIssueInstant;
        protected internal string FDestination;
        protected internal string FConsent;
        protected internal TElSAMLIssuerElement FIssuer;
        /// <summary>
        /// Filled only by LoadFromXML from a parsed Signature child; SaveToXML never writes it out.
        /// </summary>
        protected internal TElXMLSignature FSignature;
        protected internal TElSAMLExtensionsElement FExtensions;
        protected internal TElSAMLStatusElement FStatus;

        /// <summary>
        /// The constructor fills this with four child names in the order Issuer, Signature,
        /// Extensions, Status.
        /// </summary>
        protected internal string[] FBaseElementNames;
        /// <summary>
        /// Frees the four owned child objects and releases the ID, InResponseTo, Destination and
        /// Consent strings. It then resets Consent to empty and Signed to false. Version is left
        /// alone, so after a Clear the element keeps its version; only Destroy releases it.
        /// </summary>
        internal void Cleanup()
        {
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FInResponseTo);
            SBUtils.__Global.ReleaseString(ref FDestination);
            SBUtils.__Global.ReleaseString(ref FConsent);
            {
				// FreeAndNil takes an object reference, so the typed field is copied to a local
				// and then cast back; the field ends up holding whatever FreeAndNil leaves in the
				// local.
				object o = FIssuer;
				SBUtils.__Global.FreeAndNil(ref o);
				FIssuer = (TElSAMLIssuerElement)o;
			}
            {
				object o = FSignature;
				SBUtils.__Global.FreeAndNil(ref o);
				FSignature = (TElXMLSignature)o;
			}
            {
				object o = FExtensions;
				SBUtils.__Global.FreeAndNil(ref o);
				FExtensions = (TElSAMLExtensionsElement)o;
			}
            {
				object o = FStatus;
				SBUtils.__Global.FreeAndNil(ref o);
				FStatus = (TElSAMLStatusElement)o;
			}
            // Consent is reset to the empty string because SaveToXML leaves out the Consent
            // attribute only when the field equals EmptyString.
            FConsent = SBStrUtils.__Global.EmptyString;
            FSigned = false;
        }

        /// <summary>
        /// Res is the element produced by saving. A signature is applied only when Signed is set
        /// and the handler is a TElSAMLSignatureHandler; with any other handler type, or with no
        /// handler, nothing happens.
        /// </summary>
        protected internal void DoAfterSave(TElXMLDOMDocument Document, TElXMLDOMElement Res)
        {
        	if ((FSigned) && (FHandler != null) && FHandler is TElSAMLSignatureHandler)
        		FHandler.Protect(Document, Res);
        }

        /// <summary>
        /// Takes ownership of Value after freeing the current status, so the element later frees
        /// the new object in Cleanup. Callers must not free it themselves.
        /// </summary>
        protected internal void SetStatus(TElSAMLStatusElement Value)
        {
            if (FStatus != null)
            {
				object o = FStatus;
				SBUtils.__Global.FreeAndNil(ref o);
				FStatus = (TElSAMLStatusElement)o;
			}
            FStatus = Value;
        }

        /// <summary>
        /// Same ownership rule as SetStatus: the old issuer is freed and the element takes over
        /// Value.
        /// </summary>
        protected internal void SetIssuer(TElSAMLIssuerElement Value)
        {
            if (FIssuer != null)
            {
				object o = FIssuer;
				SBUtils.__Global.FreeAndNil(ref o);
				FIssuer = (TElSAMLIssuerElement)o;
			}
            FIssuer = Value;
        }

        /// <summary>
        /// Same ownership rule as SetStatus, applied to the extensions child.
        /// </summary>
        protected internal void SetExtensions(TElSAMLExtensionsElement Value)
        {
            if (FExtensions != null)
            {
				object o = FExtensions;
				SBUtils.__Global.FreeAndNil(ref o);
				FExtensions = (TElSAMLExtensionsElement)o;
			}
            FExtensions = Value;
        }

        /// <summary>
        /// Sets defaults for a newly built response: version 2.0, unsigned, empty optional
        /// attributes, and the issue instant set to the current UTC time.
        /// </summary>
        public TElSAMLStatusResponseType() : base()
        {
            FVersion = "2.0";
            FSigned = false;
            FIssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
            FConsent = SBStrUtils.__Global.EmptyString;
            FInResponseTo = SBStrUtils.__Global.EmptyString;
            FDestination = SBStrUtils.__Global.EmptyString;
            SBUtils.__Global.SetLength(ref FBaseElementNames, 4);
            FBaseElementNames[0] = "Issuer";
            FBaseElementNames[1] = "Signature";
            FBaseElementNames[2] = "Extensions";
            FBaseElementNames[3] = "Status";
        }

        /// <summary>
        /// Version is released here rather than in Cleanup, so Clear can reuse Cleanup without
        /// losing the version.
        /// </summary>
        public override void Destroy()
        {
            Cleanup();
            SBUtils.__Global.ReleaseString(ref FVersion);
            base.Destroy();
        }

        public override void Clear()
        {
            Cleanup();
            base.Clear();
        }

        /// <summary>
        /// Maps an exact element local name to its subclass through StringEquals. For example,
        /// "LogoutResponse" yields a TElSAMLLogoutResponseElement. Any other name, including a
        /// prefixed one, throws EElSAMLError.
        /// </summary>
        public static TElSAMLStatusResponseType CreateByName(string Name)
        {
            #region Preconditions
            // Debug logging runs only when a dumper exists and its level is not ddlNone.
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
            	SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "CreateByName", "Name: " + Name);

            #endregion Preconditions

            TElSAMLStatusResponseType Result = default(TElSAMLStatusResponseType);
            if (SBStrUtils.__Global.StringEquals(Name, "Response"))
                Result = new TElSAMLResponseElement();
            else if (SBStrUtils.__Global.StringEquals(Name, "LogoutResponse"))
                Result = new TElSAMLLogoutResponseElement();
            else if (SBStrUtils.__Global.StringEquals(Name, "ArtifactResponse"))
                Result = new TElSAMLArtifactResponseElement();
            else if (SBStrUtils.__Global.StringEquals(Name, "ManageNameIDResponse"))
                Result = new TElSAMLManageNameIDResponseElement();
            else if (SBStrUtils.__Global.StringEquals(Name, "NameIDMappingResponse"))
                Result = new TElSAMLNameIDMappingResponseElement();
            else 
                throw new EElSAMLError("Wrong response name");

            return Result;
        }

        /// <summary>
        /// Chooses the response class that answers a given request. AssertionIDRequest,
        /// SubjectQuery, AuthnQuery, AttributeQuery, AuthzDecisionQuery and AuthnRequest all map to
        /// the generic Response, and each remaining request type maps to its matching response. A
        /// null or unlisted request fails every type test and throws.
        /// </summary>
        public static TElSAMLStatusResponseType CreateByRequest(TElSAMLRequestAbstractType Req)
        {
            TElSAMLStatusResponseType Result = default(TElSAMLStatusResponseType);
            if (Req is TElSAMLAssertionIDRequestElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLSubjectQueryElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLAuthnQueryElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLAttributeQueryElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLAuthzDecisionQueryElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLAuthnRequestElement)
                Result = new TElSAMLResponseElement();
            else if (Req is TElSAMLLogoutRequestElement)
                Result = new TElSAMLLogoutResponseElement();
            else if (Req is TElSAMLArtifactResolveElement)
                Result = new TElSAMLArtifactResponseElement();
            else if (Req is TElSAMLManageNameIDRequestElement)
                Result = new TElSAMLManageNameIDResponseElement();
            else if (Req is TElSAMLNameIDMappingRequestElement)
                Result = new TElSAMLNameIDMappingResponseElement();
            else 
                throw new EElSAMLError("Wrong request type");
            return Result;
        }

        /// <summary>
        /// Validates the element, clears earlier state, then reads attributes before children. This
        /// order matters: the signature step needs IDAttrName, which is set while resolving the ID.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            #region Preconditions
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
            	if (Element != null)
            		SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "LoadFromXML", "Element: " + Element.InnerXML);

            // Both precondition checks run before Clear, so a rejected element leaves the current
            // contents untouched.
            if (Element == null)
                throw new EElSAMLError(725003, "No XML element available.");
            if (Element.LocalName != FElementName)
                throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: " + FElementName);
            #endregion Preconditions

            // Clear is virtual, so a subclass's own reset also runs before the new element is
            // bound.
            Clear();

            FXMLElement = Element;

            TElXMLDOMNode AttrNode = default(TElXMLDOMNode);

            TElXMLDOMElement E = default(TElXMLDOMElement);
            string IDAttrName = "";

            // Under the SAML 1.0 and 1.1 protocol namespaces a missing ID is taken from
            // SubstituteID, which also reports the attribute name it used in IDAttrName. Under any
            // other namespace a missing ID throws.
            AttrNode = Element.Attributes.GetNamedItem("ID");
            if (AttrNode != null)
                FID = (AttrNode as TElXMLDOMAttr).Value;
            else if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:protocol" || Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:protocol")
                FID = SBXMLSAMLCore.__Global.SubstituteID(Element, ref IDAttrName);
            else 
                throw new EElSAMLError("Missing required attribute: ID");

            AttrNode = Element.Attributes.GetNamedItem("InResponseTo");
            if (AttrNode != null)
                FInResponseTo = (AttrNode as TElXMLDOMAttr).Value;

            // Version is required except under the SAML 1.0 and 1.1 protocol namespaces; when it
            // is absent there, the default 2.0 from the constructor remains.
            AttrNode = Element.Attributes.GetNamedItem("Version");
            if (AttrNode != null)
                FVersion = (AttrNode as TElXMLDOMAttr).Value;
            else if (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.1:protocol" && Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:protocol")
                throw new EElSAMLError("Missing required attribute: Version");

            // IssueInstant is required under every namespace, and its text is converted with
            // XMLStringToDateTime.
            AttrNode = Element.Attributes.GetNamedItem("IssueInstant");
            if (AttrNode != null)
                FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime((AttrNode as TElXMLDOMAttr).Value);
            else 
                throw new EElSAMLError("Missing required attribute: IssueInstant");

            AttrNode = Element.Attributes.GetNamedItem("Destination");
            if (AttrNode != null)
                FDestination = (AttrNode as TElXMLDOMAttr).Value;

            AttrNode = Element.Attributes.GetNamedItem("Consent");
            if (AttrNode != null)
                FConsent = (AttrNode as TElXMLDOMAttr).Value;

            // Issuer is looked up only in the SAML 2.0 assertion namespace, so a 1.x issuer child
            // is not loaded.
            E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
            if (E != null)
            {
                FIssuer = new TElSAMLIssuerElement();
                FIssuer.LoadFromXML(E);
            }

            E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
            if (E != null)
            {
                FSigned = true;
                FSignature = new TElXMLSignature();
                FSignature.LoadFromXML(E);
                // The handler receives the ID attribute name found earlier. That name stays empty
                // when a plain ID attribute was present. The element that Unprotect returns
                // through E is discarded, because E is reassigned by the next lookup.
                if (FHandler != null && FHandler is TElSAMLSignatureHandler)
                {
                    (FHandler as TElSAMLSignatureHandler).IDAttrName = IDAttrName;
                    FHandler.Unprotect(Element.OwnerDocument, Element, out E);
                }
            }

            E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
            if (E != null)
            {
                FExtensions = new TElSAMLExtensionsElement();
                FExtensions.LoadFromXML(E);
            }

            // Status is searched in the SAML 2.0, then 1.1, then 1.0 protocol namespaces, and the
            // first match wins. A response with no Status in any of them is rejected with error
            // 725009.
            E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:2.0:protocol");
            if (E == null)
                E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:1.1:protocol");
            if (E == null)
                E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:1.0:protocol");
            if (E != null)
            {
                FStatus = new TElSAMLStatusElement();
                FStatus.LoadFromXML(E);
            }
            else 
                throw new EElSAMLError(725009, "Invalid XML element.: Status element not found");
        }

        /// <summary>
        /// Always emits the element in the SAML 2.0 protocol namespace, whatever namespace it was
        /// loaded from. The signature is not written here; DoAfterSave handles signing.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            #region Preconditions
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
            	if (Document != null)
            		SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "SaveToXML", "Document: " + Document.InnerXML);
            #endregion Preconditions

            TElXMLDOMElement E = null;
            // FCustomPrefix, which defaults to empty in the base constructor, becomes the
            // namespace prefix of the new element.
            TElXMLDOMElement Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", FElementName, FCustomPrefix);

            // ID, Version and IssueInstant are written unconditionally, even when ID was never
            // set.
            Result.SetAttribute("ID", FID);
            Result.SetAttribute("Version", FVersion);
            Result.SetAttribute("IssueInstant", SBXMLSAMLCore.__Global.DateTimeToString(FIssueInstant));

            // Optional attributes are written only when they differ from EmptyString.
            if (FInResponseTo != SBStrUtils.__Global.EmptyString)
                Result.SetAttribute("InResponseTo", FInResponseTo);

            if (FDestination != SBStrUtils.__Global.EmptyString)
                Result.SetAttribute("Destination", FDestination);

            if (FConsent != SBStrUtils.__Global.EmptyString)
                Result.SetAttribute("Consent", FConsent);

            if (FIssuer != null)
            {
                E = FIssuer.SaveToXML(Document, Formatter);
                Result.AppendChild(E);
            }

            if (FExtensions != null)
            {
                E = FExtensions.SaveToXML(Document, Formatter);
                Result.AppendChild(E);
            }

            // Status is saved without a null check, so a Status must be assigned before saving.
            E = FStatus.SaveToXML(Document, Formatter);
            Result.AppendChild(E);

            #region Postconditions
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
            	if (Result != null)
            		SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "SaveToXML", "Result: " + Result.InnerXML);
            #endregion Postconditions

            return Result;
        }

        public string ElementName
        {
            get { return FElementName; }
            set { FElementName = value; }
        }

        /// <summary>
        /// Setting this to true makes DoAfterSave apply the handler's Protect even when no
        /// signature was loaded.
        /// </summary>
        public bool Signed
        {
            get { return FSigned; }
            set { FSigned = value; }
        }

        public string ID
        {
            get { return FID; }
            set { FID = value; }
        }

        public string InResponseTo
        {
            get { return FInResponseTo; }
            set { FInResponseTo = value; }
        }

        public string Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }

        public DateTime IssueInstant
        {
            get { return FIssueInstant; }
            set { FIssueInstant = value; }
        }

        public string Destination
        {
            get { return FDestination; }
            set { FDestination = value; }
        }

        public string Consent
        {
            get { return FConsent; }
            set { FConsent = value; }
        }

        public TElSAMLIssuerElement Issuer
        {
            get { return FIssuer; }
            set { SetIssuer(value); }
        }

        /// <summary>
        /// Read-only, because the signature object comes only from LoadFromXML.
        /// </summary>
        public TElXMLSignature Signature
        {
            get { return FSignature; }
        }

        public TElSAMLExtensionsElement Extensions
        {
            get { return FExtensions; }
            set { SetExtensions(value); }
        }

        public TElSAMLStatusElement Status
        {
            get { return FStatus; }
            set { SetStatus(value); }
        }
    }
}


namespace SBXMLSAMLCore
{
    /// <summary>
    /// Base for SAML elements: it stores the DOM element they were loaded from, an optional
    /// security handler, and a prefix used when writing.
    /// </summary>
    public class TElSAMLElement : TElXMLCustomElement
    {
        protected internal object FTag;
        protected internal TElSAMLSecurityHandler FHandler;
        /// <summary>
        /// When true, Destroy frees FHandler, but only if IsAlive still reports it as live.
        /// </summary>
        protected internal bool FOwnHandler;
        protected internal string FCustomPrefix;

        /// <summary>
        /// Returns the inner XML of the bound element, or EmptyString when no element is bound.
        /// </summary>
        protected internal string GetTextValue()
        {
            string Result;
            if (FXMLElement != null)
                Result = FXMLElement.InnerXML;
            else 
                Result = SBStrUtils.__Global.EmptyString;
            return Result;
        }

        /// <summary>
        /// Does nothing when no element is bound, so the value is silently dropped.
        /// </summary>
        protected internal void SetTextValue(string Value)
        {
            if (FXMLElement != null)
                FXMLElement.InnerXML = Value;
        }

        public TElSAMLElement() : base()
        {
            FHandler = null;
            FOwnHandler = false;
            FCustomPrefix = "";
        }

        public override void Destroy()
        {
            if (FOwnHandler && SBUtils.__Global.IsAlive(FHandler))
            {
				object o = FHandler;
				SBUtils.__Global.FreeAndNil(ref o);
				FHandler = (TElSAMLSecurityHandler)o;
			}
            base.Destroy();
        }

        /// <summary>
        /// Copies references rather than objects: afterwards both elements share the same handler
        /// and DOM element. OwnHandler is not copied, so only the original frees the shared
        /// handler.
        /// </summary>
        public virtual void Assign(TElSAMLElement Other)
        {   
            FHandler = Other.FHandler;
            FXMLElement = Other.XMLElement;
            FCustomPrefix = Other.CustomPrefix;
        }

        /// <summary>
        /// Rejects a null element, then resets state with Clear before binding the new element.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            #region Preconditions
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)            	
            	SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLElement", "LoadFromXML", "Element: " + Element.InnerXML);
            if (Element == null)
                throw new EElSAMLError(725003, "No XML element available.");
            #endregion Preconditions
            Clear();

            FXMLElement = Element;
        }

        /// <summary>
        /// Returns the stored DOM element itself, or null when nothing was loaded. Document and
        /// Formatter are not used at this level.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result = FXMLElement;
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Result != null)			
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLElement", "SaveToXML", "Result: " + Result.InnerXML);
            return Result;
        }

        /// <summary>
        /// Defaults to writing a byte order mark.
        /// </summary>
        public void SaveToStream(Stream Stream)
        {
            TElSAMLElement __self = this;
            __self.SaveToStream(Stream, true);
        }

        /// <summary>
        /// Serializes into a temporary document that the finally block always frees, even when
        /// SaveToXML or the write throws.
        /// </summary>
        public void SaveToStream(Stream Stream, bool WriteBOM)
        {
            TElSAMLElement __self = this; 
            TElXMLDOMDocument Doc = new TElXMLDOMDocument();
            try
            {
                Doc.WriteBOM = WriteBOM;
                TElXMLDOMElement D = __self.SaveToXML(Doc);
                Doc.AppendChild(D);
                Doc.SaveToStream(Stream);
            }
            finally
            {
				object o = Doc;
				SBUtils.__Global.FreeAndNil(ref o);
				Doc = (TElXMLDOMDocument)o;
			}
        }

        /// <summary>
        /// Writes the whole owner document of the loaded element, not just this element, and never
        /// with a BOM. The original WriteBOM flag is restored afterwards. Nothing is written when
        /// no element or document is bound, and any exception is swallowed.
        /// </summary>
        public void SaveCopyToStream(Stream Stream)
        {
            if (FXMLElement != null && FXMLElement.OwnerDocument != null)
            {
                try
                {
                    bool WriteBOM = FXMLElement.OwnerDocument.WriteBOM;
                    try
                    {
                        FXMLElement.OwnerDocument.WriteBOM = false;
                        FXMLElement.OwnerDocument.SaveToStream(Stream);
                    }
                    finally
                    {
                        FXMLElement.OwnerDocument.WriteBOM = WriteBOM;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public object Tag
        {
            get { return FTag; }
            set { FTag = value; }
        }

        public TElSAMLSecurityHandler Handler
        {
            get { return FHandler; }
            set { FHandler = value; }
        }

        /// <summary>
        /// Reads and replaces the inner XML of the bound element through GetTextValue and
        /// SetTextValue.
        /// </summary>
        public string TextValue
        {
            get 
            {
                TElSAMLElement __self = this; 
                return __self.GetTextValue(); 
            }
            set
            {
                TElSAMLElement __self = this; 
                __self.SetTextValue(value); 
            }
        }

        public bool OwnHandler
        {
            get { return FOwnHandler; }
            set { FOwnHandler = value; }
        }

        public string CustomPrefix
        {
            get { return FCustomPrefix; }
            set { FCustomPrefix = value; }
        }
    }

}
