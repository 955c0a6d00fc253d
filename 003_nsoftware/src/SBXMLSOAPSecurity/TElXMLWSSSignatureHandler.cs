/*
 * Builds and checks XML signatures that sit inside a WS-Security Security header of a SOAP
 * envelope, on top of the base SOAP signature handler. For signing, every Sign overload first
 * makes sure a header exists with EnsureSecurityHeader. Depending on the embed mode it may then
 * add a BinarySecurityToken holding the certificates, plus a pending SecurityTokenReference in
 * FSecurityTokenReference. It then calls the base Sign with the header element as parent, and the
 * DoPrepareSignature and DoBeforeSign hooks set canonicalization and move the pending reference
 * into the signer's KeyInfo. For verification, signatures whose parent is a wsse:Security element
 * are accepted, reference IDs are looked up in the wsu and wsse namespaces, and certificates are
 * collected from token references in KeyInfo. The InitiateAsyncSign overloads run the matching
 * Sign between BeginAsyncOperation and EndAsyncOperation.
 */
namespace SBXMLSOAPSecurity
{
    using System;
    using SBXMLWSSCore;
    using SBXMLSec;
    using SBXMLCore;
    using SBX509;
    using SBXMLSOAP;
    using SBXMLSOAPCore;
    using SBXMLSig;
    using SBXMLTransform;
    using SBCustomCertStorage;
    using SBBaseClasses;
    using SBDC;
    using SBDCSec;
    
    /// <summary>
    /// XML Signature Handler for WS-Security
    /// </summary>
    public class TElXMLWSSSignatureHandler : TElXMLSOAPBaseSignatureHandler
    {
        #region MetaClass with Factory Methods

        /// <summary>
        /// Factory and runtime-type descriptor for this handler; one shared Instance is created in
        /// the static constructor and handed out by GetMetaClass and the static helpers.
        /// </summary>
        public new class MetaClass : TElXMLSOAPBaseSignatureHandler.MetaClass
        {
            public static readonly TElXMLWSSSignatureHandler.MetaClass Instance;

            #region Construction and Destruction
            protected internal MetaClass() { }
            #endregion
            static MetaClass()
            {
                Instance = new TElXMLWSSSignatureHandler.MetaClass();
            }
            
            public override Type ActualType() 
            {
                return typeof(TElXMLWSSSignatureHandler);
            }

			/// <summary>
			/// Delegates to the same static check the class exposes, so the metaclass and the
			/// static IsSignatureSupported always give the same answer for an element.
			/// </summary>
			protected internal override bool IsSignatureSupported(TElXMLDOMElement SignatureElement) 
            {
                return TElXMLWSSSignatureHandler.IsSignatureInSecurityHeader(this, SignatureElement);
            }

			/// <summary>
			/// Shares its text with the static GetName through GetHandlerDisplayName.
			/// </summary>
			public override String GetName() 
            {
                return TElXMLWSSSignatureHandler.GetHandlerDisplayName(this);
            }

			/// <summary>
			/// Builds an owned handler through the Owner constructor; Create below uses the
			/// parameterless one.
			/// </summary>
			public override Object CreateWithOwner(TSBComponentBase Owner) 
            {
                Object result = new TElXMLWSSSignatureHandler(Owner);
				
                return result;
            }

			public override Object Create() 
            {
                Object result = new TElXMLWSSSignatureHandler();
                
                return result;
            }
		}

        #endregion

        #region Protected Methods
        /// <summary>
        /// Returns the elements a parsed token reference points at, as a new node set the caller
        /// must free (LoadCertificates frees it in a finally block). Reference type 1 is resolved
        /// by an ID taken from Reference.URI, reference type 3 by the children of EmbeddedNode; any
        /// other type, a URI that yields no ID, or an ID with no matching element gives an empty
        /// set.
        /// </summary>
        internal TElXMLNodeSet GetTokenReferenceNodes(TElXMLWSSESecurityTokenReference TokenRef)
        {
             TElXMLNodeSet result = new TElXMLNodeSet(false);

             if (TokenRef.ReferenceType == 1)
             {
                 TElXMLDOMElement node;
                 string defId;

                 // Only a local URI that yields a non-empty ID is looked up; anything else leaves
                 // the result empty.
                 if (SBXMLUtils.__Global.ExtractIdFromLocalURI(TokenRef.Reference.URI, out defId) && (defId != null && defId.Length > 0))
                 {
                    // The search starts at the root of the document that holds this handler's
                    // element, so tokens anywhere in that document can be found, not only those
                    // under the handler's element.
                    node = SBXMLUtils.__Global.FindElementById(FXMLElement.OwnerDocument.DocumentElement, defId,
                                "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                     if (node == null)
                     {
                        // Falls back to the lookup without the wsu namespace when no wsu Id
                        // matches.
                        node = SBXMLUtils.__Global.FindElementById(FXMLElement.OwnerDocument.DocumentElement, defId);
                     }

                     if (node != null)
                     {
                         result.Add(node);
                     }
                    // The extracted ID is released only inside this branch, where
                    // ExtractIdFromLocalURI reported success.
                    SBUtils.__Global.ReleaseString(ref defId);
                }
             }
             else if (TokenRef.ReferenceType == 3 && TokenRef.EmbeddedNode != null)
             {
                 TElXMLDOMNode node;

                 // Walks the direct children of the embedded node only; deeper descendants are not
                 // added.
                 for (node = TokenRef.EmbeddedNode.FirstChild; node != null; node = node.NextSibling)
                 {
                     // Keeps element children (DOM node type 1) and skips text and comment nodes,
                     // so every entry can be cast to an element by the caller.
                     if (node.NodeType == 1)
                     {
                         result.Add(node);
                     }
                 }
             }

             return result;
         }

         // Get token from token element. Returns null if token is not from envelope
         internal TElXMLWSSEBaseToken FindTokenByElement(TElXMLDOMElement Element)
         {
             TElXMLWSSESecurity headerBlock;
             int i;
             int j;

             // Linear scan over every security header and every token in it, so the cost grows
             // with headers times tokens; the first match wins.
             for (i = 0; i <= FSOAPMessage.SecurityHeaderCount - 1; i++)
             {
                 headerBlock = FSOAPMessage.get_SecurityHeaders(i);

                 for (j = 0; j <= headerBlock.TokenCount - 1; j++)
                 {
                     // Matches by object identity, so only the very element object held by a
                     // parsed token matches; an equal-looking element elsewhere does not.
                     if (Object.ReferenceEquals(headerBlock[j].XMLElement, Element))
                     {
                        return headerBlock[j];
                     }
                 }
             }

             return null;
         }

		/// <summary>
		/// Returns the element ID, if the element has one.
		/// </summary>
		/// <param name="element">The <see cref="TElXMLDOMElement"/> XML element with unknown schema type.</param>
		/// <returns>
		/// The element ID or an empty value if the element ID is missing.
		/// </returns>
		protected internal override String GetStandardElementId(TElXMLDOMElement Element)
        {
            // Reads the ID through the WS-Security utility helper, which pairs with
            // SetStandardElementId below so the base handler reads IDs from the same place it
            // writes them.
            string result = SBXMLWSSCore.__Global.WSUGetElementId(Element);
            return result;
        }

		/// <summary>
		/// Writes IDs through the WS-Security utility helper, the counterpart of
		/// GetStandardElementId.
		/// </summary>
		protected internal override void SetStandardElementId(TElXMLDOMElement Element, String Value)
        {
            SBXMLWSSCore.__Global.WSUSetElementId(Element, Value);
        }

        /// <summary>
        /// Each reference the base builds gets an extra TElXMLC14NTransform with value 3, the same
        /// value DoPrepareSignature sets as the canonicalization method. The Sign overloads use it
        /// for the reference to a signed binary security token.
        /// </summary>
        protected internal override TElXMLReference CreateStandardReference()
        {
            TElXMLReference result = base.CreateStandardReference();
            result.TransformChain.Add(new TElXMLC14NTransform((short)3));
            return result;
        }

        /// <summary>
        /// After the base loader runs, scans KeyInfo for wsse SecurityTokenReference elements and
        /// adds the certificates they lead to into FCertificates. Reference type 2 takes
        /// certificates from the key identifier directly. Other types go through
        /// GetTokenReferenceNodes and FindTokenByElement, and only binary security tokens
        /// contribute certificates. Both the parsed reference and the node set are freed in finally
        /// blocks even if parsing throws.
        /// </summary>
        protected internal override void LoadCertificates()
        {
            TElXMLWSSESecurityTokenReference tokenRef;
            TElXMLWSSEBaseToken token;
            TElXMLKeyInfoNode node;
            TElXMLNodeSet tokens;
            TElXMLDOMElement n;
            object obj;
            int i;
            int j;

            // The base certificates are loaded first; the WS-Security ones are added to the same
            // FCertificates collection after them.
            base.LoadCertificates();

            for (i = 0; i <= FVerifier.Signature.KeyInfo.Count - 1; i++)
            {
                // Only generic key-info nodes that wrap a raw DOM element are considered; typed
                // KeyInfo entries were already handled by the base loader.
                if (FVerifier.Signature.KeyInfo.get_ItemsDefault(i) is TElXMLKeyInfoNode)
                {
                    node = FVerifier.Signature.KeyInfo.get_ItemsDefault(i) as TElXMLKeyInfoNode;

                    // Both local name and secext namespace must match, so a SecurityTokenReference
                    // element from another namespace is skipped.
                    if (node.Value is TElXMLDOMElement && (node.Value.LocalName == "SecurityTokenReference") 
                        && (node.Value.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
                    {
                        tokenRef = new TElXMLWSSESecurityTokenReference(true);

                        try
                        {
                             tokenRef.LoadFromXML(node.Value);

                             // Reference type 2 needs no lookup in the document; its key
                             // identifier extracts the certificates itself.
                             if (tokenRef.ReferenceType == 2)
                             {
                                tokenRef.KeyIdentifier.ExtractCertificates(FCertificates);
                             }
                            else
                             {
                                tokens = GetTokenReferenceNodes(tokenRef);

                                try
                                {
                                   for (j = 0; j <= tokens.Count - 1; j++)
                                   {
                                       // GetTokenReferenceNodes only returns element nodes, so
                                       // this cast yields an element for each entry.
                                       n = tokens.get_NodeDefault(j) as TElXMLDOMElement;
                                       // Only elements that are parsed tokens of this message's
                                       // security headers count; an element matched by ID that is
                                       // not such a token is ignored.
                                       token = FindTokenByElement(n);

                                       // Tokens of other kinds return no certificates here.
                                       if (token is TElXMLWSSEBinarySecurityToken)
                                       {
                                           (token as TElXMLWSSEBinarySecurityToken).ExtractCertificates(FCertificates);
                                       }
                                   }
                                }
                                finally
                                {
                                    // A ref parameter of type object needs a variable of exactly
                                    // that type, so the set goes through obj and the cast back
                                    // leaves the local at null.
                                    obj = tokens;
                                    SBUtils.__Global.FreeAndNil(ref obj);
                                    tokens = (TElXMLNodeSet)obj;
                                }
                             }
                        }
                        finally
                        {
                             // Same object round-trip as above, freeing the temporary reference
                             // whether or not loading succeeded.
                             obj = tokenRef;
                             SBUtils.__Global.FreeAndNil(ref obj);
                             tokenRef = (TElXMLWSSESecurityTokenReference)obj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the base resolver runs, fills URINode for references still unresolved. A present
        /// but empty URI maps to the document element, which in XML Signature means the whole
        /// document. A fragment ID is searched as a wsu Id first under the handler's element and
        /// then in the whole envelope, and if still absent as a wsse-namespace Id in the same two
        /// places. A reference that matches nothing keeps a null URINode.
        /// </summary>
        protected internal override void ResolveReferences()
        {
            base.ResolveReferences();

            TElXMLReferenceList references = this.References;
            // No reference list means nothing to resolve.
            if (references == null)
            { 
                return; 
            }

            // One string variable is reused across iterations and released once after the loop.
            string embedDefId = null;
            for (int i = 0; i <= references.Count - 1; i++)
            {
                TElXMLReference reference = references[i];
                if (!reference.IsURIResolved())
                {
                    // URI empty and HasURI true distinguishes URI="" from a reference with no URI
                    // attribute at all; the latter falls into the ID branch and, yielding no ID,
                    // stays unresolved.
                    if ((reference.URI == null || reference.URI.Length == 0) && reference.HasURI)
                    {
                        reference.URINode = FXMLElement.OwnerDocument.DocumentElement;
                    } 
                    else 
                    {
                        // Non-local URIs and empty IDs are left untouched for whatever the base
                        // resolver decided.
                        if (SBXMLUtils.__Global.ExtractIdFromLocalURI(reference.URI, out embedDefId) && (embedDefId != null && embedDefId.Length > 0))
                        {
                            reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLElement,
                             embedDefId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                            
                            if (reference.URINode == null)
                            {
                                // The envelope search covers IDs outside the handler's own
                                // subtree, such as the SOAP body or other headers.
                                reference.URINode = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement,
                                 embedDefId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                            }
                            if (reference.URINode == null)
                            {
                                // Only tried when both wsu lookups failed, so a wsu Id takes
                                // precedence over a wsse-namespace Id with the same value.
                                reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLElement,
                                 embedDefId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                                if (reference.URINode == null)
                                {
                                    reference.URINode = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement,
                                     embedDefId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                                }
                            }
                        }
                    }
                }
            }

            SBUtils.__Global.ReleaseString(ref embedDefId);
        }

        protected internal override void DoPrepareSignature(TElXMLSigner Signer)
        {
            // Set before the base preparation runs, so the base sees canonicalization value 3, the
            // same value used in the reference transform from CreateStandardReference.
            Signer.CanonicalizationMethod = 3;
            base.DoPrepareSignature(Signer);
        }

        protected internal override void DoBeforeSign(TElXMLSigner Signer)
        {
            // Hands the token reference built by Sign to the signer's KeyInfo. Clearing the field
            // afterwards keeps Reset's FreeAndNil away from that object and stops a later call
            // from adding it again unless Sign creates a new one.
            if (FSecurityTokenReference != null)
            {
                Signer.Signature.KeyInfo.Add(FSecurityTokenReference);
                FSecurityTokenReference = null;
            }

            base.DoBeforeSign(Signer);
        }
        #endregion

        #region Protected Instance Fields

        /// <summary>
        /// The Security header the signature goes into. It is created by EnsureSecurityHeader or
        /// assigned through SecurityHeader. Reset only clears this field and leaves the header in
        /// the message.
        /// </summary>
        protected internal TElXMLWSSESecurity FSecurityHeader;

        /// <summary>
        /// Token reference built by the certificate Sign overloads and waiting for DoBeforeSign;
        /// Reset frees it if signing never consumed it.
        /// </summary>
        protected internal TElXMLWSSESecurityTokenReference FSecurityTokenReference;
        
        #endregion

        #region Error Codes

        /// <summary>
        /// Codes for EElXMLSOAPSecurityError: INTERNAL_ERROR when no envelope is attached,
        /// INCORRECT_PARAMETERS for overloads this handler refuses, SIGNATURE_ALREADY_CALCULATED
        /// when the header is changed after signing.
        /// </summary>
        private const int SEE_INTERNAL_ERROR = 729602;

        private const int SEE_INCORRECT_PARAMETERS = 729612;

        private const int SEE_SIGNATURE_ALREADY_CALCULATED = 729613;

        #endregion

        #region Protected Internal Methods
        /// <summary>
        /// Precondition of every Sign overload. It throws when no message or envelope is attached.
        /// Otherwise, if no header was set, it asks the message to add a security header and keeps
        /// the one at the returned index, rather than choosing among headers the message may
        /// already hold. Assign SecurityHeader first to sign into an existing one.
        /// </summary>
        protected internal void EnsureSecurityHeader()
        {
            int i;
            if (FSOAPMessage == null || FSOAPMessage.Envelope == null)
            {
                throw new EElXMLSOAPSecurityError(SEE_INTERNAL_ERROR, 
                    "The signature handler is not attached to the envelope");
            }

            if (FSecurityHeader == null)
            {
                i = FSOAPMessage.AddSecurityHeader();
                FSecurityHeader = FSOAPMessage.get_SecurityHeaders(i);
            }
        }

        
        /// <summary>
        /// Static form of the support check, run with the shared metaclass instance.
        /// </summary>
        protected internal static bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
        {
            return IsSignatureInSecurityHeader(TElXMLWSSSignatureHandler.MetaClass.Instance, SignatureElement);
        }

        /// <summary>
        /// True only when the element has a parent whose local name is Security and whose namespace
        /// is the wsse secext URI. A null element, one with no parent, or a Security parent in
        /// another namespace gives false.
        /// </summary>
        protected internal static bool IsSignatureInSecurityHeader(TElXMLSOAPCustomSignatureHandler.MetaClass metaClass, TElXMLDOMElement SignatureElement)
        {
            bool result = SignatureElement != null && SignatureElement.ParentNode != null && SignatureElement.ParentNode.LocalName == "Security" && SignatureElement.ParentNode.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            return result;
        }

        /// <summary>
        /// Refuses changes once the signature is calculated. Assigning null is allowed and makes
        /// the next Sign create a new header through EnsureSecurityHeader.
        /// </summary>
        protected internal void SetSecurityHeader(TElXMLWSSESecurity Value)
        {
            if (IsCalculated)
            {
                throw new EElXMLSOAPSecurityError(SEE_SIGNATURE_ALREADY_CALCULATED, 
                    "Failed to change security header block for calculated signature");
            }

            FSecurityHeader = Value;
        }

        #endregion

        #region Public Class Methods
        /// <summary>
        /// Static name accessor that passes the shared metaclass to GetHandlerDisplayName.
        /// </summary>
        public static string GetName()
        {
            return GetHandlerDisplayName(TElXMLWSSSignatureHandler.MetaClass.Instance);
        }

        /// <summary>
        /// Supplies the fixed display name used by both the static GetName and the metaclass
        /// GetName.
        /// </summary>
        public static string GetHandlerDisplayName(TElXMLSOAPCustomSignatureHandler.MetaClass metaClass)
        {
            string result = "WSS Signature Handler";
            return result;
        }
        #endregion

        #region Public Instance Methods
        /// <summary>
        /// Base state is reset first, then the header link is dropped and any pending token
        /// reference that DoBeforeSign never consumed is freed.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FSecurityHeader = null;
            object obj = FSecurityTokenReference;
            SBUtils.__Global.FreeAndNil(ref obj);
            FSecurityTokenReference = (TElXMLWSSESecurityTokenReference)obj;
        }
        
        /// <summary>
        /// Passes a null certificate with embed mode None and an empty ID, so the full overload
        /// adds no token and no token reference and only the base signing runs.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign()
        {
            TElDCAsyncState result = this.InitiateAsyncSign((TElX509Certificate)null, TSBXMLWSSEmbedCertificate.None, "");
            return result;
        }

        /// <summary>
        /// A certificate alone defaults to embedding it in a binary security token.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
            return result;
        }

        /// <summary>
        /// Certificate overloads default the token type to X509v3 and, when no ID is given, to an
        /// empty ID that Sign replaces with a generated one.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, string TokenID)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
            return result;
        }

        /// <summary>
        /// Opens an async operation with no parameters and empty additional data, then runs the
        /// synchronous Sign. EndAsyncOperation sits in finally, so the operation is closed even if
        /// Sign throws; in that case the exception propagates and no state is returned.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());

            try
            {
                this.Sign(Certificate, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        /// <summary>
        /// A certificate storage alone defaults to embedding in a binary security token.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
            return result;
        }

        /// <summary>
        /// Storage overloads default the token type to PKCS7 instead of X509v3.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
            TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, string TokenID)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
            return result;
        }

        /// <summary>
        /// Same begin, sign and end pattern as the certificate overload, signing with the storage.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
             TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());

            try
            {
                this.Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        /// <summary>
        /// Key-data signing inside the async wrapper; no token or token reference is created on
        /// this path.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, 
            bool EmbedKeyInSignature)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        /// <summary>
        /// This and the other overloads taking a parent element always throw, because this handler
        /// always signs into its own Security header.
        /// </summary>
        public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement, TElX509Certificate Certificate, bool IncludeKey,
               bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler"); 
        }

        public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement, TElCustomCertStorage CertStorage, bool IncludeKey,
              bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler");
        }

        public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement,
               TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler");
        }

        /// <summary>
        /// The overloads taking Pars pass those parameters to BeginAsyncOperation and otherwise
        /// follow the same defaults as the overloads without them.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars,(TElX509Certificate)null, TSBXMLWSSEmbedCertificate.None, "");
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, string TokenID)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
            return result;
        }

        /// <summary>
        /// Same as the certificate overload without parameters, except BeginAsyncOperation receives
        /// Pars.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());

            try
            {
                this.Sign(Certificate, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation(); 
            }

            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, 
            TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, string TokenID)
        {
            TElDCAsyncState result = this.InitiateAsyncSign(Pars, CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
            return result;
        }

        /// <summary>
        /// Storage counterpart of the overload above, with Pars passed on to BeginAsyncOperation.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());

            try
            {
                this.Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation(); 
            }
            
            return result;
        }

        /// <summary>
        /// Key-data counterpart with Pars.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, 
            bool EmbedKeyInSignature)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
            try
            {
                this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = this.EndAsyncOperation(); 
            }

            return result;
        }

        /// <summary>
        /// The Pars forms of the parent-element overloads are refused the same way.
        /// </summary>
        public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement, 
              TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
                "This combination of parameters could not be used for this signature handler");
        }

        public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement,
               TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
                "This combination of parameters could not be used for this signature handler");
        }

        public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement, 
                TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
                "This combination of parameters could not be used for this signature handler"); 
        }

        /// <summary>
        /// Overloads with AdditionalData pass that array to BeginAsyncOperation instead of an empty
        /// array.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            TSBXMLWSSETokenType TokenType, string TokenID, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, AdditionalData);

            try
            {
                this.Sign(Certificate, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            TSBXMLWSSETokenType TokenType, string TokenID, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, AdditionalData);

            try
            {
                this.Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, 
             bool EmbedKeyInSignature, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(null, AdditionalData);

            try
            {
                this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        /// <summary>
        /// Combines Pars and AdditionalData, both passed to BeginAsyncOperation.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, AdditionalData);

            try
            {
                this.Sign(Certificate, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, 
            TSBXMLWSSEmbedCertificate EmbedCertificate, TSBXMLWSSETokenType TokenType, string TokenID, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, AdditionalData);

            try
            {
                this.Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData,
             short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
        {
            TElDCAsyncState result;
            this.BeginAsyncOperation(Pars, AdditionalData);

            try
            {
                this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = this.EndAsyncOperation();
            }

            return result;
        }

        /// <summary>
        /// Synchronous certificate overloads chain down with the same defaults as the async ones:
        /// InBinarySecurityToken, then X509v3 and an empty ID.
        /// </summary>
        public void Sign(TElX509Certificate Certificate)
        {
            this.Sign(Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        }

        public void Sign(TElX509Certificate Certificate, TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            this.Sign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
        }

        public void Sign(TElX509Certificate Certificate, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            string TokenID)
        {
            this.Sign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
        }

        /// <summary>
        /// Main certificate signing path. It makes sure a header exists, then in the three
        /// binary-token modes reuses or creates a token and builds a pending token reference to it.
        /// It finally calls the base Sign with the header element as parent. With mode None none of
        /// the token steps run.
        /// </summary>
        public void Sign(TElX509Certificate Certificate, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            TSBXMLWSSETokenType TokenType, string TokenID)
        {
             TElXMLWSSEBinarySecurityToken binSecToken;
             TElXMLReference reference;
             TElXMLDOMElement embedElement = null;
             bool embedSignature = false;

            EnsureSecurityHeader();

             // These three modes put the certificate in a binary security token; InSignature and
             // None skip this block.
             if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityToken ||
                 EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature ||
                 EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken)
             {
                  embedElement = null;

                 // A non-empty TokenID is first looked up as a wsu Id in the envelope; if it
                 // matches, that element is reused and no new token is created or filled with the
                 // certificate.
                 if (TokenID != null && TokenID.Length > 0)
                 {
                    embedElement = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement, TokenID,
                        "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                 }

                 if (embedElement == null) 
                 {
                     // Example: when the random generator returns 12345, the ID becomes
                     // "id-12345"; a caller-supplied ID is kept as given.
                     if (TokenID == null || TokenID.Length == 0)
                     {
                        TokenID = "id-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(Int32.MaxValue));
                     }

                     binSecToken = new TElXMLWSSEBinarySecurityToken();
                     FSecurityHeader.AddToken(binSecToken);

                     embedElement = binSecToken.XMLElement;
                     // The certificate is written into the token with the requested token type,
                     // and the token then takes the final ID.
                     binSecToken.SetCertificate(Certificate, TokenType);
                     binSecToken.ID = TokenID;
                 }
                 
                 // InSignedBinarySecurityToken also signs the token itself. URINode is set
                 // directly, so ResolveReferences has no lookup to do for this reference.
                 if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken)
                 {
                     reference = CreateStandardReference();
                     FReferences.Add(reference);
                     reference.URI = "#" + TokenID;
                     reference.URINode = embedElement;
                 }

                 // The token reference points at "#" plus the ID (for example "#id-12345") with a
                 // ValueType derived from the token type. It is only stored here; DoBeforeSign
                 // moves it into KeyInfo.
                 FSecurityTokenReference = new TElXMLWSSESecurityTokenReference(true);
                 FSecurityTokenReference.ReferenceType = 1;
                 FSecurityTokenReference.Reference.URI = "#" + TokenID;
                 FSecurityTokenReference.Reference.ValueType = SBXMLWSSCore.__Global.WSSETokenTypeToURI(TokenType);
             }

             // embedSignature becomes the base IncludeKey argument, so the certificate also goes
             // into the signature itself for InSignature and InBinarySecurityTokenAndSignature;
             // the base is always called with IncludeKeyValue true and IncludeDataParams 8.
             if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignature || EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature)
             {
                 embedSignature = true;
             }

             // Call base method to perform signing
             base.Sign(FSecurityHeader.XMLElement, Certificate, embedSignature, true, 8);
        }

        /// <summary>
        /// Storage overloads default to InBinarySecurityToken, then PKCS7 and an empty ID.
        /// </summary>
        public void Sign(TElCustomCertStorage CertStorage)
        {
            this.Sign(CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        }

        public void Sign(TElCustomCertStorage CertStorage, TSBXMLWSSEmbedCertificate EmbedCertificate)
        {
            this.Sign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
        }

        public void Sign(TElCustomCertStorage CertStorage, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            string TokenID)
        {
            this.Sign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
        }

        /// <summary>
        /// Mirrors the certificate path step for step, except the new token is filled from the
        /// whole storage with SetCertificates.
        /// </summary>
        public void Sign(TElCustomCertStorage CertStorage, TSBXMLWSSEmbedCertificate EmbedCertificate, 
            TSBXMLWSSETokenType TokenType, string TokenID)
        {
             TElXMLWSSEBinarySecurityToken binSecToken;
             TElXMLReference reference;
             TElXMLDOMElement embedElement = null;
             bool embedSignature = false;

            EnsureSecurityHeader();

             if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityToken ||
                 EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature ||
                 EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken)
             {
                 embedElement = null;

                 if (TokenID != null && TokenID.Length > 0)
                 {
                     embedElement = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement, TokenID,
                        "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                 }

                 if (embedElement == null)
                 {
                     if (TokenID == null || TokenID.Length == 0)
                     {
                        TokenID = "id-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(Int32.MaxValue));
                     }

                     binSecToken = new TElXMLWSSEBinarySecurityToken();
                     FSecurityHeader.AddToken(binSecToken);

                     embedElement = binSecToken.XMLElement;
                     binSecToken.SetCertificates(CertStorage, TokenType);
                     binSecToken.ID = TokenID;
                 }

                 if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken)
                 {
                     reference = CreateStandardReference();
                     FReferences.Add(reference);
                     reference.URI = "#" + TokenID;
                     reference.URINode = embedElement;
                 }

                 FSecurityTokenReference = new TElXMLWSSESecurityTokenReference(true);
                 FSecurityTokenReference.ReferenceType = 1;
                 FSecurityTokenReference.Reference.URI = "#" + TokenID;
                 FSecurityTokenReference.Reference.ValueType = SBXMLWSSCore.__Global.WSSETokenTypeToURI(TokenType);
             }

             if (EmbedCertificate == TSBXMLWSSEmbedCertificate.InSignature || EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature)
             {
                 embedSignature = true;
             }

             // Call base method to perform signing
             base.Sign(FSecurityHeader.XMLElement, CertStorage, embedSignature, true, 8);
        }

        /// <summary>
        /// Key-data signing only ensures the header and signs into it; KeyInfo holds whatever the
        /// base writes for EmbedKeyInSignature, with no security token.
        /// </summary>
        public void Sign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
        {
            this.EnsureSecurityHeader();
            base.Sign(FSecurityHeader.XMLElement, KeyData, SignatureMethod, EmbedKeyInSignature);
        }

        /// <summary>
        /// Parent-element signing overloads of the base are refused, because the parent is always
        /// the Security header.
        /// </summary>
        public override void Sign(TElXMLDOMElement ParentElement, TElX509Certificate Certificate, 
               bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler");
        }

        public override void Sign(TElXMLDOMElement ParentElement, TElCustomCertStorage CertStorage,
               bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler");
        }

        public override void Sign(TElXMLDOMElement ParentElement,
               TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
        {
            throw new EElXMLSOAPSecurityError(SEE_INCORRECT_PARAMETERS,
               "This combination of parameters could not be used for this signature handler");
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Specifies a WS-Security object (a &lt;wsse:Security&gt; element), that will
        /// receive the &lt;Signature&gt; element if sign is going to be created.
        /// </summary>
        public TElXMLWSSESecurity SecurityHeader
        {
            // Returns null until EnsureSecurityHeader or the setter provides a header.
            get { return FSecurityHeader; }

            // Routed through SetSecurityHeader so changes after the signature is calculated are
            // refused.
            set { SetSecurityHeader(value); }
        }
        #endregion

        #region Class Type

		/// <summary>
		/// The Public Runtime Type information access. 
		/// </summary>
		public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
	    {
	        // Every instance reports the single shared metaclass.
	        return TElXMLWSSSignatureHandler.MetaClass.Instance;
	    }

		#endregion

        #region Construction and Destruction
        /// <summary>
        /// Owned construction used by the metaclass CreateWithOwner factory.
        /// </summary>
        public TElXMLWSSSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {
        }

        public TElXMLWSSSignatureHandler() { }
        #endregion
    }

}
