/*
 * Builds outgoing SAML protocol messages and writes them out as XML or through a SAML binding. The
 * caller first fills the settings, collections and per-message state objects, then calls
 * PrepareOutput with a content-type code. That call discards any earlier native element, creates
 * the matching request or response element and exports the current state into it. Assertions are
 * then appended with AddAssertion, each built from AssertionSource and the assertion collections
 * at the moment of the call. WriteToStream, WriteToFile, ToBytes and ToText refresh the native
 * element from the current state through UpdateNativeMessage, serialize it, and may wrap it in a
 * redirect, POST, SOAP or artifact binding.
 */
namespace Core {
    public class SamlMessageWriter : SamlNameId {
        /// <summary>
        /// Set by the constructor only when the owner object implements IErrorMessageEvents;
        /// otherwise it stays null.
        /// </summary>
        protected internal IErrorMessageEvents Owner;

        /// <summary>
        /// Request element built by PrepareOutput for content codes 1 to 10; it is null while a
        /// response is being built. EnsureDocumentCreated treats this and FNativeResponse both
        /// being null as no document.
        /// </summary>
        protected internal SBXMLSAMLProtocol.TElSAMLRequestAbstractType FNativeRequest;

        /// <summary>
        /// Response element built for content codes 11 and 12. PrepareOutput disposes both native
        /// fields before creating either kind, so after it returns at most one of the two is set.
        /// </summary>
        protected internal SBXMLSAMLProtocol.TElSAMLStatusResponseType FNativeResponse;

        /// <summary>
        /// Created anew as an encryption handler on each PrepareOutput and passed to every
        /// ExportNative call, so identifiers, attributes and encrypted assertions all use the
        /// certificate and method that ApplyEncryption placed on it.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLSecurityHandler FEncryptionHandler;

        /// <summary>
        /// Refers to the list returned by GetAssertions of a Response, or of an
        /// AuthzDecisionQuery's evidence; it is null when the chosen output has no such list, which
        /// makes AddAssertion throw and AssertionCount report 0.
        /// </summary>
        protected internal SBLists.ArrayList FAssertionsList;

        /// <summary>
        /// Every assertion created by AddAssertion, top-level and nested, in creation order;
        /// AddAssertion returns positions in this list, and AssertionSource.ParentAssertion uses
        /// those positions to nest a new assertion inside an earlier one's Advice.
        /// </summary>
        protected internal SBLists.ArrayList FAllAssertionsList;

        /// <summary>
        /// Signing service for the message itself, configured by UpdateSigning; signed assertions
        /// get services of their own.
        /// </summary>
        protected internal SamlSigningService SigningContext;

        /// <summary>
        /// Per-assertion signing services created by SaveAssertionBody, kept here so they stay
        /// referenced after the call returns; cleared on every PrepareOutput, reset and dispose.
        /// </summary>
        protected internal SBLists.ArrayList FAssertionSecuritySettings;

        protected internal string StringSetting;

        /// <summary>
        /// Message-level values such as ID, issue instant, issuer, subject, destination, signing
        /// flag, content-type code and XML header flag; InitRequest and InitResponse write a
        /// generated ID and issue instant back here.
        /// </summary>
        protected internal MessageCore Settings;

        /// <summary>
        /// Owned condition list. ConditionsReference is what the public getter returns; it becomes
        /// null when a caller assigns null, while this object itself stays in place and is only
        /// cleared.
        /// </summary>
        protected internal ConditionCollection Conditions;

        /// <summary>
        /// The same pairing of an owned collection with an exposed reference is used below for
        /// statements, subject confirmations, IdP entries, attributes and certificate storage.
        /// </summary>
        protected internal ConditionCollection ConditionsReference;

        protected internal AssertionStatementCollection Statements;

        protected internal AssertionStatementCollection StatementsReference;

        protected internal SubjectConfirmationCollection SubjectConfirmations;

        protected internal SubjectConfirmationCollection SubjectConfirmationsReference;

        protected internal IdpEntryCollection IdpEntries;

        protected internal IdpEntryCollection IdpEntriesReference;

        /// <summary>
        /// Writer-owned copy made by SetSignatureCertificate; ConfigureSignatureHandler clones its
        /// native certificate into each signing service.
        /// </summary>
        protected internal CertificateEntry SignatureCertificate;

        protected internal CertificateList2 CertStorage;

        protected internal CertificateList2 CertStorageReference;

        protected internal NameIdRequestCore ManageNameId;

        protected internal AssertionCore AssertionSource;

        /// <summary>
        /// Assertion IDs for content code 1, split by SamlBindingConverters.SplitLines into entries
        /// that each become one reference element.
        /// </summary>
        protected internal string AssertionIdReferences;

        protected internal LogoutRequestCore Logout;

        protected internal AuthnQueryState AuthnQuery;

        protected internal string ArtifactValue;

        protected internal NameIdMappingRequestCore NameIdMapping;

        protected internal AuthzDecisionQueryState AuthzDecision;

        protected internal ArtifactState Artifact;

        /// <summary>
        /// Writer-owned key copy; SaveWithBinding gives its public key material to the redirect
        /// binding when Binding.Signed is set.
        /// </summary>
        protected internal CryptoKey2 EncryptionKey;

        protected internal ResponseCore ResponseBuilder;

        protected internal AuthnRequestState AuthnRequest;

        protected internal BindingState Binding;

        protected internal SamlAttributeCollection AttributeStatements;

        protected internal SamlAttributeCollection AttributeStatementsReference;

        /// <summary>
        /// Writer-owned certificate copy; ApplyEncryption puts its native certificate on
        /// FEncryptionHandler, and without it no encryption method is applied.
        /// </summary>
        protected internal CertificateEntry EncryptionCertificate;

        /// <summary>
        /// Namespace prefix set on the protocol element at every write; SamlPrefix is set on each
        /// assertion of a Response.
        /// </summary>
        protected internal string ProtocolPrefix;

        protected internal string SamlPrefix;

        /// <summary>
        /// Copied onto a Response element before saving; content code 12 forces it to true.
        /// </summary>
        protected internal bool BodyOnly;

        /// <summary>
        /// When non-empty, used as the key-info option list instead of the one
        /// ConfigureSignatureHandler builds from Holder.Flags bits.
        /// </summary>
        protected internal string KeyDataElements;

        /// <summary>
        /// Returns every sub-object, collection and string option to its empty state and releases
        /// the native message, the encryption handler and the copied certificates and key. The
        /// certificate and key go through their setters so the previous copies are disposed before
        /// the fields end up null. Runs from the constructor and from ClearState.
        /// </summary>
        internal void ResetState() {
            Settings.ResetFields();
            Conditions.Clear();
            Statements.Clear();
            SubjectConfirmations.Clear();
            IdpEntries.Clear();
            AttributeStatements.Clear();
            CertStorage.Clear();
            SigningContext.ResetSigner();
            FAssertionSecuritySettings.Clear();
            FAllAssertionsList.Clear();
            ManageNameId.ResetFields();
            Logout.ResetFields();
            AuthnQuery.Reset();
            AssertionSource.ResetDefaults();
            NameIdMapping.ResetDefaults();
            AuthzDecision.ResetFields();
            Artifact.Reset();
            ResponseBuilder.ResetDefaults();
            AuthnRequest.ResetFields();
            Binding.ResetFields();
            SetEncryptionCertificate(null);
            SetSignatureCertificate(null);
            SetEncryptionKey(null);
            // Each disposable field is passed through an object variable because the helper takes
            // a ref object; the result is cast back into the typed field.
            object disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FNativeRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeRequest = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)disposable;
            disposable = FNativeResponse;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeResponse = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)disposable;
            AssertionIdReferences = "";
            ArtifactValue = "";
            Text2 = "";
            SamlPrefix = "";
            ProtocolPrefix = "";
            BodyOnly = false;
            KeyDataElements = "";
        }

        /// <summary>
        /// Guard used by the write methods: PrepareOutput must have run successfully first,
        /// otherwise there is no native message to refresh or serialize.
        /// </summary>
        protected internal void EnsureDocumentCreated() {
            if (FNativeRequest == null && FNativeResponse == null) {
                throw new SecureBlackboxErrorBase(30408711, "New document is not created");
            }
        }

        /// <summary>
        /// Copies the shared header fields from Settings onto a request element; it runs after the
        /// content has been exported, both in PrepareOutput and in UpdateNativeMessage.
        /// </summary>
        protected internal void InitRequest(SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request) {
            Request.Consent = Settings.ConsentValue;
            Request.Destination = Settings.DestinationValue;
            Request.Version = Settings.VersionValue;
            // A generated ID is stored back into Settings, so the write-time call from
            // UpdateNativeMessage reuses it and the ID stays the same between PrepareOutput and
            // every later write; clearing Settings.IdValue yields a new one next time.
            if (ValueUtilities.IsNullOrEmptyString(Settings.IdValue)) {
                Request.ID = SBXMLSAMLCore.__Global.GenerateID();
                Settings.IdValue = Request.ID;
            } else {
                Request.ID = Settings.IdValue;
            }
            // Same write-back for the timestamp: the current UTC time is formatted into Settings,
            // and later calls parse that text instead of taking a new time, so repeated writes
            // carry one issue instant.
            if (ValueUtilities.IsNullOrEmptyString(Settings.IssueInstantValue)) {
                Request.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
                Settings.IssueInstantValue = ValueUtilities.FormatDateTime(Request.IssueInstant);
            } else {
                Request.IssueInstant = ValueUtilities.ParseDateTime(Settings.IssueInstantValue);
            }
            // An existing issuer element is reused, so ExportNative only overwrites its content.
            if (Request.Issuer == null) {
                Request.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
            }
            Settings.IssuerNameIdCore.ExportNative(Request.Issuer, FEncryptionHandler);
            // The handler is attached only to signed messages; clearing it on unsigned ones keeps
            // a handler left from an earlier call from signing the output.
            Request.Signed = Settings.SignedValue;
            if (Settings.SignedValue) {
                Request.Handler = SigningContext.SignHandler;
            } else {
                Request.Handler = null;
            }
        }

        /// <summary>
        /// Response counterpart of InitRequest with the same ID and timestamp write-back; it also
        /// copies InResponseTo, which requests do not carry.
        /// </summary>
        protected internal void InitResponse(SBXMLSAMLProtocol.TElSAMLStatusResponseType Response) {
            Response.Consent = Settings.ConsentValue;
            Response.Destination = Settings.DestinationValue;
            Response.Version = Settings.VersionValue;
            Response.InResponseTo = Settings.InResponseToValue;
            if (ValueUtilities.IsNullOrEmptyString(Settings.IdValue)) {
                Response.ID = SBXMLSAMLCore.__Global.GenerateID();
                Settings.IdValue = Response.ID;
            } else {
                Response.ID = Settings.IdValue;
            }
            if (ValueUtilities.IsNullOrEmptyString(Settings.IssueInstantValue)) {
                Response.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
                Settings.IssueInstantValue = ValueUtilities.FormatDateTime(Response.IssueInstant);
            } else {
                Response.IssueInstant = ValueUtilities.ParseDateTime(Settings.IssueInstantValue);
            }
            if (Response.Issuer == null) {
                Response.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
            }
            Settings.IssuerNameIdCore.ExportNative(Response.Issuer, FEncryptionHandler);
            Response.Signed = Settings.SignedValue;
            if (Settings.SignedValue) {
                Response.Handler = SigningContext.SignHandler;
            } else {
                Response.Handler = null;
            }
        }

        /// <summary>
        /// Rebuilds a native subject from scratch. Dest is cleared, the name identifier is exported
        /// only when SrcID holds one (an empty identifier sets ID to null so no empty element is
        /// written), then one native confirmation is appended per entry of SrcConf, in order.
        /// </summary>
        protected internal void SaveSubjectIDAndConfirmations(IdentifierElement SrcID, ObjectCollection SrcConf, SBXMLSAMLCore.TElSAMLSubjectElement Dest) {
            Dest.Clear();
            if (!SrcID.IsEmpty()) {
                if (Dest.ID == null) {
                    Dest.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                }
                SrcID.ExportNative(Dest.ID, FEncryptionHandler);
            } else {
                Dest.ID = null;
            }
            SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation;
            int index, position;
            int lastIndex = SrcConf.Count - 1;
            for(index = 0; index <= lastIndex; index++) {
                // AddSubjectConfirmation returns the new entry's position, which is then used to
                // fetch the element to fill.
                position = Dest.AddSubjectConfirmation();
                confirmation = Dest[position];
                (SrcConf.GetItem(index) as SamlSubjectConfirmation).ExportNative(confirmation, FEncryptionHandler);
            }
        }

        /// <summary>
        /// Fills a full assertion element from AssertionSource and the writer's assertion
        /// collections. Unlike InitRequest, a generated ID or timestamp is not written back, so
        /// every call without an explicit Id gets a new identifier.
        /// </summary>
        protected internal void SaveAssertionBody(SBXMLSAMLCore.TElSAMLAssertionElement Elem) {
            if (ValueUtilities.IsNullOrEmptyString(AssertionSource.Id)) {
                Elem.ID = SBXMLSAMLCore.__Global.GenerateID();
            } else {
                Elem.ID = AssertionSource.Id;
            }
            if (ValueUtilities.IsNullOrEmptyString(AssertionSource.IssueInstant)) {
                Elem.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
            } else {
                Elem.IssueInstant = ValueUtilities.ParseDateTime(AssertionSource.IssueInstant);
            }
            // A Conditions element is added only when at least one condition exists; with none the
            // assertion has no Conditions child.
            if (Conditions.Count > 0) {
                Elem.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
                SaveConditions(Conditions, Elem.Conditions);
            }
            Elem.Version = AssertionSource.Version;
            Elem.Signed = AssertionSource.Signed;
            int statementIndex, attributeIndex;
            AssertionStatementState statement;
            SBXMLSAMLCore.TElSAMLStatementAbstractType nativeStatement;
            SBXMLSAMLCore.TElSAMLAttributeElement nativeAttribute;
            NativeSamlAttribute attribute;
            SamlSigningService signingService;
            // A signed assertion gets its own signing service, configured with the full signature
            // settings (applySignatureSettings true) instead of sharing SigningContext, and kept
            // in FAssertionSecuritySettings so its handler stays referenced until the message is
            // written.
            if (Elem.Signed) {
                signingService = new SamlSigningService();
                ConfigureSignatureHandler(true, signingService);
                Elem.Handler = signingService.SignHandler;
                FAssertionSecuritySettings.Add(signingService);
            }
            // The issuer is required: with an empty issuer the call throws before any subject or
            // statement is exported, leaving the element partly filled.
            if (!AssertionSource.IssuerElement.IsEmpty()) {
                Elem.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
                AssertionSource.IssuerElement.ExportNative(Elem.Issuer, FEncryptionHandler);
            } else {
                throw new SecureBlackboxErrorBase(30408708, "Assertion issuer is not set");
            }
            // The subject is written only when a subject identifier is set; SubjectConfirmations
            // alone do not create one here, unlike the query branches of PrepareOutput.
            if (!AssertionSource.SubjectElement.IsEmpty()) {
                Elem.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                SaveSubjectIDAndConfirmations(AssertionSource.SubjectElement, SubjectConfirmations, Elem.Subject);
            }
            // Statements are exported in list order, so a statement's position in Statements is
            // the statementIndex that attributes use to attach to it.
            var lastStatement = Statements.Count - 1;
            for(statementIndex = 0; statementIndex <= lastStatement; statementIndex++) {
                statement = Statements.GetItem(statementIndex) as AssertionStatementState;
                nativeStatement = statement.ExportNative(FEncryptionHandler);
                Elem.AddStatement(nativeStatement);
                // For attribute statements (kind 1), whatever ExportNative produced is cleared and
                // refilled from AttributeStatements, taking only attributes whose StatementIndex
                // equals this statement's position. Example: with Statements [authentication,
                // attribute, attribute], an attribute with StatementIndex 2 goes into the third
                // statement, and one with StatementIndex 0 is written nowhere.
                if (statement.StatementKindValue == 1) {
                    (nativeStatement as SBXMLSAMLCore.TElSAMLAttributeStatementElement).Clear();
                    var lastAttribute = AttributeStatements.Count - 1;
                    for(attributeIndex = 0; attributeIndex <= lastAttribute; attributeIndex++) {
                        attribute = AttributeStatements.GetItem(attributeIndex) as NativeSamlAttribute;
                        if (attribute.StatementIndex == statementIndex) {
                            nativeAttribute = new SBXMLSAMLCore.TElSAMLAttributeElement();
                            attribute.ExportNative(nativeAttribute, FEncryptionHandler);
                            (nativeStatement as SBXMLSAMLCore.TElSAMLAttributeStatementElement).AddAttribute(nativeAttribute);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Condition kinds 3 and 4 are not child conditions: they become the NotBefore and
        /// NotOnOrAfter attributes of the Conditions element, parsed from the condition's text.
        /// Every other kind is exported as a child. If kind 3 appears twice, the later value
        /// overwrites the earlier one.
        /// </summary>
        protected internal void SaveConditions(ConditionCollection Source, SBXMLSAMLCore.TElSAMLConditionsElement Dest) {
            Dest.Clear();
            NativeCondition condition;
            int index;
            var lastIndex = Source.Count - 1;
            for(index = 0; index <= lastIndex; index++) {
                condition = Source.GetItem(index) as NativeCondition;
                if (condition.Kind == 3) {
                    Dest.NotBefore = ValueUtilities.ParseDateTime(condition.Value);
                } else if (condition.Kind == 4) {
                    Dest.NotOnOrAfter = ValueUtilities.ParseDateTime(condition.Value);
                } else {
                    Dest.AddCondition(condition.ExportNative());
                }
            }
        }

        /// <summary>
        /// Chooses the native form from AssertionSource.AssertionType: 0 writes only an ID
        /// reference, 1 only a URI reference, 2 a full assertion and 3 an encrypted one; any other
        /// value throws. The reference forms have no body, so the collections are not read for
        /// them.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLAssertionType SaveAssertion() {
            SBXMLSAMLCore.TElSAMLAssertionType assertion;
            if (AssertionSource.AssertionType == 0) {
                assertion = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
                (assertion as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value = AssertionSource.IdRef;
            } else if (AssertionSource.AssertionType == 1) {
                assertion = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
                (assertion as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value = AssertionSource.UriRef;
            } else if (AssertionSource.AssertionType == 2) {
                assertion = new SBXMLSAMLCore.TElSAMLAssertionElement();
                SaveAssertionBody(assertion as SBXMLSAMLCore.TElSAMLAssertionElement);
            } else if (AssertionSource.AssertionType == 3) {
                // The encrypted element gets the shared encryption handler before its body is
                // filled; it is passed to SaveAssertionBody as a plain assertion element, which
                // compiles only because the encrypted type derives from it.
                assertion = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
                assertion.Handler = FEncryptionHandler;
                SaveAssertionBody(assertion as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement);
            } else {
                throw new SecureBlackboxErrorBase(30408708, "Invalid assertion type");
            }
            return assertion;
        }

        /// <summary>
        /// Creates or truncates the file and writes the bytes; null or empty data still leaves an
        /// empty file. The stream is closed in finally so the file handle is released even when
        /// Write throws.
        /// </summary>
        protected internal void WriteBytesToFile(string fileName, byte[] data) {
            System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
            try {
                if (data != null && !(data.Length == 0)) {
                    stream.Write(data, 0, data.Length);
                }
            } finally {
                stream.Close();
            }
        }

        /// <summary>
        /// Wraps a serialized message in the binding chosen by Binding.BindingType and returns the
        /// binding's text output as UTF-8 bytes. Types 3 and 5 use the redirect binding, 4 the POST
        /// binding and 1 the SOAP binding; any other value goes to ThrowWithCode. The write methods
        /// call it only when BindingType is not 0.
        /// </summary>
        protected internal byte[] SaveWithBinding(SBXMLCore.TElXMLDOMDocument Doc) {
            SBXMLSAMLBind.TElSAMLBinding binding;
            SBXMLSAMLBind.TElSAMLArtifact artifact;
            int size;
            byte[] artifactBytes = null;
            artifact = null;
            binding = null;
            try {
                if ((Binding.BindingType == 3) || (Binding.BindingType == 5)) {
                    binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).URL = Binding.Url;
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = Binding.RelayState;
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).ForceSign = Binding.ForceSign;
                    // Signature algorithm and encoding are set only when non-empty, so null or
                    // empty values leave the binding's own defaults in place; the POST form
                    // template below follows the same rule.
                    string signatureAlgorithm = Binding.SignatureAlgorithm;
                    int signatureAlgorithmLength;
                    if (signatureAlgorithm != null) {
                        signatureAlgorithmLength = signatureAlgorithm.Length;
                    } else {
                        signatureAlgorithmLength = 0;
                    }
                    if (signatureAlgorithmLength > 0) {
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg = Binding.SignatureAlgorithm;
                    }
                    string encoding = Binding.Encoding;
                    int encodingLength;
                    if (encoding != null) {
                        encodingLength = encoding.Length;
                    } else {
                        encodingLength = 0;
                    }
                    if (encodingLength > 0) {
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Encoding = Binding.Encoding;
                    }
                    // Key material is attached only when Binding.Signed is set and EncryptionKey
                    // holds public-key material; otherwise the binding gets none.
                    if (Binding.Signed && EncryptionKey != null && EncryptionKey.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = EncryptionKey.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
                    }
                    // Type 5 also produces an artifact from ArtifactState. The first SaveToBuffer
                    // call starts from an empty buffer and size 0 and leaves the needed length in
                    // size; the buffer is resized to that length before the second call writes the
                    // bytes.
                    if (Binding.BindingType == 5) {
                        artifact = new SBXMLSAMLBind.TElSAMLArtifact();
                        artifact.Initialize(Artifact.Label);
                        // EndPointIndex is narrowed to ushort, so a value outside 0 to 65535
                        // wraps; for example 65536 becomes 0.
                        artifact.EndPointIndex = (ushort)Artifact.EndPointIndex;
                        artifact.SourceID = Artifact.SourceId;
                        size = 0;
                        artifactBytes = SBUtils.__Global.EmptyArray();
                        artifact.SaveToBuffer(ref artifactBytes, ref size);
                        artifactBytes = ValueUtilities.ResizeBytes(artifactBytes, size);
                        artifact.SaveToBuffer(ref artifactBytes, ref size);
                    }
                } else if (Binding.BindingType == 4) {
                    binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).URL = Binding.Url;
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = SamlBindingConverters.POSTBindingModeToEnum(Binding.PostMode);
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState = Binding.RelayState;
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Body = Binding.Body;
                    string formTemplate = Binding.FormTemplate;
                    int formTemplateLength;
                    if (formTemplate != null) {
                        formTemplateLength = formTemplate.Length;
                    } else {
                        formTemplateLength = 0;
                    }
                    if (formTemplateLength > 0) {
                        (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).FormTemplate = Binding.FormTemplate;
                    }
                } else if (Binding.BindingType == 1) {
                    binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
                } else {
                    ValueUtilities.ThrowWithCode(30408706, "Invalid SAML binding type");
                }
                // The artifact binding sends only the artifact bytes and does not use Doc;
                // otherwise content codes 11 and 12 are saved as responses and every other code as
                // a request.
                if (Binding.BindingType == 5) {
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactBytes));
                } else if (Settings.ContentTypeCodeValue == 11 || Settings.ContentTypeCodeValue == 12) {
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(Doc));
                } else {
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(Doc));
                }
            } finally {
                // Artifact and binding are disposed whether saving succeeded or threw; each is
                // checked for null because an error thrown earlier can leave it unassigned.
                object disposable;
                if (artifact != null) {
                    disposable = artifact;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    artifact = (SBXMLSAMLBind.TElSAMLArtifact)disposable;
                }
                if (binding != null) {
                    disposable = binding;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    binding = (SBXMLSAMLBind.TElSAMLBinding)disposable;
                }
            }
        }

        /// <summary>
        /// Reconfigures the message's own signing service: algorithm, canonicalization and
        /// placement settings are applied only when the message is marked signed, while the
        /// certificate and chain are refreshed either way.
        /// </summary>
        protected internal void UpdateSigning() { ConfigureSignatureHandler(Settings.SignedValue, SigningContext); }

        /// <summary>
        /// Copies the current encryption certificate onto FEncryptionHandler and, when one is
        /// present, derives the encryption method and key size from Holder.EncryptionMethod. It
        /// relies on FEncryptionHandler already being the encryption handler that PrepareOutput
        /// creates.
        /// </summary>
        protected internal void ApplyEncryption() {
            if (EncryptionCertificate != null) {
                (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = EncryptionCertificate.NativeCertificate;
            } else {
                (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = null;
            }
            // Without a certificate the method settings are left as they are and no algorithm
            // check happens, so an unsupported EncryptionMethod only fails once a certificate is
            // set.
            if ((FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate != null) {
                Span span = new Span();
                try {
                    // The parsed result is read back from the span: Start becomes the handler's
                    // encryption method and End its key size. An unrecognized name throws with
                    // that name in the message.
                    if (CommonHelpers.TryParseEncryptionAlgorithm(Holder.EncryptionMethod, span)) {
                        (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).EncryptionMethod = (short)span.Start;
                        (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).KeyBits = span.End;
                    } else {
                        ValueUtilities.ThrowWithCode(1048584, "Unsupported encryption algorithm: " + Holder.EncryptionMethod);
                    }
                } finally {
                    // The span is disposed in finally, including when the unsupported-algorithm
                    // error is thrown.
                    object disposable = span;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    span = (Span)disposable;
                }
            }
        }

        /// <summary>
        /// Configures one signing service from the writer's signing certificate, certificate store,
        /// Holder signature settings and key-info options. It serves the message service through
        /// UpdateSigning and every signed assertion through SaveAssertionBody, so both follow these
        /// rules.
        /// </summary>
        protected internal void ConfigureSignatureHandler(bool applySignatureSettings, SamlSigningService service) {
            (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = true;
            // The signing certificate is cloned into the service's own native certificate object;
            // with no certificate the handler's certificate is cleared.
            if (SignatureCertificate != null) {
                SignatureCertificate.NativeCertificate.Clone(service.NativeCert, true);
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = service.NativeCert;
            } else {
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = null;
            }
            // The chain is copied only when the public CertificateStore reference is set and the
            // store is non-empty; after a caller assigns null the reference is null and no chain
            // is attached.
            if (CertStorageReference != null && CertStorage.Count > 0) {
                StorageCopier.CopyCertificates(CertStorage, service.NativeSigningChain, true);
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertStorage = service.NativeSigningChain;
            } else {
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertStorage = null;
            }
            // Canonicalization, signature and digest methods are set only from non-empty values,
            // so an empty Holder field leaves the handler's current setting.
            if (applySignatureSettings) {
                string canonicalizationMethod = Holder.CanonicalizationMethod;
                int canonicalizationLength;
                if (canonicalizationMethod != null) {
                    canonicalizationLength = canonicalizationMethod.Length;
                } else {
                    canonicalizationLength = 0;
                }
                if (canonicalizationLength > 0) {
                    (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Holder.CanonicalizationMethod);
                }
                string signatureMethod = Holder.SigMethod;
                int signatureMethodLength;
                if (signatureMethod != null) {
                    signatureMethodLength = signatureMethod.Length;
                } else {
                    signatureMethodLength = 0;
                }
                // With no explicit signature method and an elliptic-curve key on the cloned
                // certificate, ECDSA with SHA-256 is chosen; for other keys the handler's current
                // method stays.
                if (signatureMethodLength > 0) {
                    (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(Holder.SigMethod);
                } else if (service.NativeCert != null && service.NativeCert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) {
                    (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
                }
                string digestMethod = Holder.DigestMethod;
                int digestMethodLength;
                if (digestMethod != null) {
                    digestMethodLength = digestMethod.Length;
                } else {
                    digestMethodLength = 0;
                }
                // A digest value not starting with http is taken as a short algorithm name,
                // converted to its URI and written back into Holder.DigestMethod, so later reads
                // of DigestMethod or SigDigestMethod return the URI instead of what the caller
                // set.
                if (digestMethodLength > 0) {
                    if (!(SBStrUtils.__Global.StringStartsWith(Holder.DigestMethod, "http", true))) {
                        Holder.DigestMethod = SamlBindingConverters.DigestAlgorithmUri(Holder.DigestMethod, true);
                    }
                    (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(Holder.DigestMethod);
                }
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = (Holder.Flags & 1) == 1;
                (service.SignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = (Holder.Flags & 2) == 2;
            }
            // Key-info options: a non-empty KeyDataElements is used as given; otherwise a comma
            // list is built from Holder.Flags bits 4 to 64. Example: Flags 36 (4 + 32) gives
            // "IssuerSerial,Certificate," with its trailing comma. With none of those bits set,
            // IncludeOptions is not assigned and keeps its earlier value.
            string keyData = KeyDataElements;
            int keyDataLength;
            if (keyData != null) {
                keyDataLength = keyData.Length;
            } else {
                keyDataLength = 0;
            }
            if (keyDataLength > 0) {
                service.IncludeOptions = KeyDataElements;
            } else {
                string options = "";
                if ((Holder.Flags & 4) == 4) {
                    options += "IssuerSerial,";
                }
                if ((Holder.Flags & 8) == 8) {
                    options += "SKI,";
                }
                if ((Holder.Flags & 16) == 16) {
                    options += "SubjectName,";
                }
                if ((Holder.Flags & 32) == 32) {
                    options += "Certificate,";
                }
                if ((Holder.Flags & 64) == 64) {
                    options += "CRL,";
                }
                string optionsText = options;
                int optionsLength;
                if (options != null) {
                    optionsLength = optionsText.Length;
                } else {
                    optionsLength = 0;
                }
                if (optionsLength > 0) {
                    service.IncludeOptions = options;
                }
            }
        }

        /// <summary>
        /// Drops the per-assertion signing services; called when a new message is prepared and
        /// during disposal.
        /// </summary>
        protected internal void ClearAssertionSigningContexts() { FAssertionSecuritySettings.Clear(); }

        public string GetStringSetting() { string result = StringSetting; return result; }

        public void SetStringSetting(string value) { StringSetting = value; }

        public ConditionCollection GetConditionList() { ConditionCollection result = ConditionsReference; return result; }

        /// <summary>
        /// Assigning the list already exposed does nothing. Any other non-null list has its items
        /// copied into the owned Conditions and the getter then returns that owned list, not the
        /// caller's object; assigning null clears the items and makes the getter return null. The
        /// other collection setters below follow the same rules.
        /// </summary>
        public void SetConditionList(ConditionCollection value) { if (value != ConditionsReference) { if (StreamUtils.IsNotNull(value)) { Conditions.CopyFrom(value); ConditionsReference = Conditions; } else { Conditions.Clear(); ConditionsReference = null; } } }

        public AssertionStatementCollection GetStatements() { AssertionStatementCollection result = StatementsReference; return result; }

        public void SetStatements(AssertionStatementCollection value) { if (value != StatementsReference) { if (StreamUtils.IsNotNull(value)) { Statements.CopyFrom(value); StatementsReference = Statements; } else { Statements.Clear(); StatementsReference = null; } } }

        public SubjectConfirmationCollection GetSubjectConfirmations() { SubjectConfirmationCollection result = SubjectConfirmationsReference; return result; }

        public void SetSubjectConfirmations(SubjectConfirmationCollection value) { if (value != SubjectConfirmationsReference) { if (StreamUtils.IsNotNull(value)) { SubjectConfirmations.CopyFrom(value); SubjectConfirmationsReference = SubjectConfirmations; } else { SubjectConfirmations.Clear(); SubjectConfirmationsReference = null; } } }

        public IdpEntryCollection GetIdpEntries() { IdpEntryCollection result = IdpEntriesReference; return result; }

        public void SetIdpEntries(IdpEntryCollection value) { if (value != IdpEntriesReference) { if (StreamUtils.IsNotNull(value)) { IdpEntries.CopyFrom(value); IdpEntriesReference = IdpEntries; } else { IdpEntries.Clear(); IdpEntriesReference = null; } } }

        public CertificateEntry GetSignatureCertificate() { CertificateEntry result = SignatureCertificate; return result; }

        /// <summary>
        /// Disposes the current copy first, then stores a new CertificateEntry filled by CopyFrom,
        /// so the writer holds its own instance and not the caller's; null leaves the field empty.
        /// SetArtifact, SetEncryptionKey and SetEncryptionCertificate follow the same pattern.
        /// </summary>
        public void SetSignatureCertificate(CertificateEntry value) { object disposable = SignatureCertificate; ValueUtilities.DisposeAndNull(ref disposable); SignatureCertificate = (CertificateEntry)disposable; if (StreamUtils.IsNotNull(value)) { SignatureCertificate = new CertificateEntry(); SignatureCertificate.CopyFrom(value); } }

        public NameIdRequestCore GetManageNameId() { NameIdRequestCore result = ManageNameId; return result; }

        public string GetAssertionIdReferences() { string result = AssertionIdReferences; return result; }

        public void SetAssertionIdReferences(string value) { AssertionIdReferences = value; }

        public LogoutRequestCore GetLogout() { LogoutRequestCore result = Logout; return result; }

        public AuthnQueryState GetAuthnQuery() { AuthnQueryState result = AuthnQuery; return result; }

        public string GetArtifactValue() { string result = ArtifactValue; return result; }

        public void SetArtifactValue(string value) { ArtifactValue = value; }

        public AssertionCore GetAssertionSource() { AssertionCore result = AssertionSource; return result; }

        public NameIdMappingRequestCore GetNameIdMapping() { NameIdMappingRequestCore result = NameIdMapping; return result; }

        public AuthzDecisionQueryState GetAuthzDecision() { AuthzDecisionQueryState result = AuthzDecision; return result; }

        public ArtifactState GetArtifact() { ArtifactState result = Artifact; return result; }

        /// <summary>
        /// Unlike the collections, Artifact has no separate reference field: the getter returns the
        /// writer's copy itself.
        /// </summary>
        public void SetArtifact(ArtifactState value) { object disposable = Artifact; ValueUtilities.DisposeAndNull(ref disposable); Artifact = (ArtifactState)disposable; if (StreamUtils.IsNotNull(value)) { Artifact = new ArtifactState(); Artifact.CopyFrom(value); } }

        public CryptoKey2 GetEncryptionKey() { CryptoKey2 result = EncryptionKey; return result; }

        public void SetEncryptionKey(CryptoKey2 value) { object disposable = EncryptionKey; ValueUtilities.DisposeAndNull(ref disposable); EncryptionKey = (CryptoKey2)disposable; if (StreamUtils.IsNotNull(value)) { EncryptionKey = new CryptoKey2(); EncryptionKey.CopyFrom(value); } }

        public ResponseCore GetResponseBuilder() { ResponseCore result = ResponseBuilder; return result; }

        public AuthnRequestState GetAuthnRequest() { AuthnRequestState result = AuthnRequest; return result; }

        public BindingState GetBinding() { BindingState result = Binding; return result; }

        public MessageCore GetSettings() { MessageCore result = Settings; return result; }

        public SamlAttributeCollection GetAttributeStatements() { SamlAttributeCollection result = AttributeStatementsReference; return result; }

        public void SetAttributeStatements(SamlAttributeCollection value) { if (value != AttributeStatementsReference) { if (StreamUtils.IsNotNull(value)) { AttributeStatements.CopyFrom(value); AttributeStatementsReference = AttributeStatements; } else { AttributeStatements.Clear(); AttributeStatementsReference = null; } } }

        /// <summary>
        /// Reads the native element's assertion list; AddAssertion puts only top-level assertions
        /// there, while nested ones go into a parent's Advice. Returns 0 when the current output
        /// has no such list.
        /// </summary>
        public int GetAssertionCount() { int result; if (FAssertionsList != null) { result = FAssertionsList.Count; } else { result = 0; } return result; }

        public CertificateEntry GetEncryptionCertificate() { CertificateEntry result = EncryptionCertificate; return result; }

        public void SetEncryptionCertificate(CertificateEntry value) { object disposable = EncryptionCertificate; ValueUtilities.DisposeAndNull(ref disposable); EncryptionCertificate = (CertificateEntry)disposable; if (StreamUtils.IsNotNull(value)) { EncryptionCertificate = new CertificateEntry(); EncryptionCertificate.CopyFrom(value); } }

        public CertificateList2 GetCertStorage() { CertificateList2 result = CertStorageReference; return result; }

        public void SetCertStorage(CertificateList2 value) { if (value != CertStorageReference) { if (StreamUtils.IsNotNull(value)) { CertStorage.CopyFrom(value); CertStorageReference = CertStorage; } else { CertStorage.Clear(); CertStorageReference = null; } } }

        /// <summary>
        /// These signature options live in Holder rather than in fields of this class and are read
        /// by ConfigureSignatureHandler at the next prepare or write.
        /// </summary>
        public string GetCanonicalizationMethod() { string result = Holder.CanonicalizationMethod; return result; }

        public void SetCanonicalizationMethod(string value) { Holder.CanonicalizationMethod = value; }

        public bool IsSignatureAfterIssuer() { bool result = (Holder.Flags & 1) == 1; return result; }

        /// <summary>
        /// Sets or clears bit 1 of Holder.Flags without touching other bits; bit 2 (signature
        /// before descriptor) and bits 4 to 64 (key-info options) share the same value.
        /// </summary>
        public void SetSignatureAfterIssuer(bool value) { if (value) { Holder.Flags = Holder.Flags | 1; } else { Holder.Flags = Holder.Flags & ~1; } }

        public string GetSignatureMethod() { string result = Holder.SigMethod; return result; }

        public void SetSignatureMethod(string value) { Holder.SigMethod = value; }

        public string GetDigestMethod() { string result = Holder.DigestMethod; return result; }

        public void SetDigestMethod(string value) { Holder.DigestMethod = value; }

        /// <summary>
        /// Answers the configuration names this class handles, compared case-insensitively, and
        /// passes any other name to the base class. Example: "sigmethod" returns the formatted
        /// Holder.SigMethod.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "SigCanonicalizationMethod")) {
                result = GetConverter().FormatString(GetCanonicalizationMethod());
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigAfterIssuer")) {
                result = GetConverter().FormatBool(IsSignatureAfterIssuer());
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigMethod")) {
                result = GetConverter().FormatString(GetSignatureMethod());
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigDigestMethod")) {
                result = GetConverter().FormatString(GetDigestMethod());
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimeZoneOffset")) {
                // TimeZoneOffset and DateTimeFormat read static values of the global class, so
                // they are shared by every writer rather than held per instance.
                result = GetConverter().FormatLong(SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "DateTimeFormat")) {
                // The format value is mapped back to its pattern text; an unlisted value reports
                // the seconds pattern, which is also what SetConfig falls back to.
                switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat) {
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfYear:
                        result = "yyyy";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth:
                        result = "yyyy-mm";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate:
                        result = "yyyy-mm-dd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes:
                        result = "yyyy-mm-ddthh:mmtzd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds:
                        result = "yyyy-mm-ddthh:mm:sstzd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
                        result = "yyyy-mm-ddthh:mm:ss.stzd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime:
                        result = "yyyy-mm-ddthh:mm:ss.ssstzd";
                        break;
                    default:
                        result = "yyyy-mm-ddthh:mm:sstzd";
                        break;
                }
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLPrefix")) {
                result = GetConverter().FormatString(SamlPrefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLProtocolPrefix")) {
                result = GetConverter().FormatString(ProtocolPrefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "BodyOnly")) {
                result = GetConverter().FormatBool(BodyOnly);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "KeyDataElements")) {
                result = GetConverter().FormatString(KeyDataElements);
            } else {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Mirror of GetConfig; names it does not recognize go to the base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (ValueUtilities.EqualsIgnoreCase(name, "SigCanonicalizationMethod")) {
                SetCanonicalizationMethod(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigAfterIssuer")) {
                SetSignatureAfterIssuer(GetConverter().ParseBoolValue(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigMethod")) {
                SetSignatureMethod(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigDigestMethod")) {
                SetDigestMethod(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimeZoneOffset")) {
                // Writes the static setting, so the offset changes for all code reading it
                // afterwards, not just for this writer.
                SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "DateTimeFormat")) {
                // The value is lowercased before comparison, and any text matching none of the
                // listed patterns, the seconds pattern included, selects the seconds format.
                // Example: "YYYY-MM-DD" becomes "yyyy-mm-dd" and selects the full-date format,
                // while "iso" selects seconds.
                string format = SBStrUtils.__Global.StringToLower(value);
                if (ValueUtilities.EqualsIgnoreCase(format, "yyyy")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
                } else if (ValueUtilities.EqualsIgnoreCase(format, "yyyy-mm")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
                } else if (ValueUtilities.EqualsIgnoreCase(format, "yyyy-mm-dd")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
                } else if (ValueUtilities.EqualsIgnoreCase(format, "yyyy-mm-ddthh:mmtzd")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
                } else if (ValueUtilities.EqualsIgnoreCase(format, "yyyy-mm-ddthh:mm:ss.stzd")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
                } else if (ValueUtilities.EqualsIgnoreCase(format, "yyyy-mm-ddthh:mm:ss.ssstzd")) {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
                } else {
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
                }
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLPrefix")) {
                SamlPrefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLProtocolPrefix")) {
                ProtocolPrefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "BodyOnly")) {
                // PrepareOutput for content code 12 sets this to true, overriding a value set
                // here.
                BodyOnly = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "KeyDataElements")) {
                KeyDataElements = GetConverter().FormatRaw(value);
            } else {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// Base state is cleared first, then this class's own state.
        /// </summary>
        protected internal override void ClearState() { base.ClearState(); ResetState(); }

        /// <summary>
        /// Refreshes the already created native element from the current state just before
        /// serialization, so changes made after PrepareOutput are still written. Unlike
        /// PrepareOutput it creates no new message element: it clears and refills the existing
        /// lists, reuses existing Subject and Scoping children, then reapplies the header through
        /// InitRequest or InitResponse.
        /// </summary>
        protected internal void UpdateNativeMessage() {
            ApplyEncryption();
            UpdateSigning();
            int index, position;
            // Each branch casts the native element to the type PrepareOutput created for the same
            // code, so ContentTypeCodeValue must not change between PrepareOutput and writing.
            if (Settings.ContentTypeCodeValue == 1) {
                string[] references = SamlBindingConverters.SplitLines(AssertionIdReferences);
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).Clear();
                if (references != null) {
                    for (index = 0; index < references.Length; index++) {
                        position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).AddReference();
                        SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)[position];
                        reference.Value = references[index];
                    }
                }
            } else if (Settings.ContentTypeCodeValue == 2) {
                // The subject is refreshed only when an identifier or a confirmation is present;
                // otherwise an existing Subject is left as it was.
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    }
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject);
                }
            } else if (Settings.ContentTypeCodeValue == 3) {
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    }
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject);
                }
                AuthnQuery.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement);
            } else if (Settings.ContentTypeCodeValue == 4) {
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    }
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject);
                }
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).ClearAttributes();
                var lastAttribute = AttributeStatements.Count - 1;
                for(index = 0; index <= lastAttribute; index++) {
                    position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).AddAttribute();
                    (AttributeStatements.GetItem(index) as NativeSamlAttribute).ExportNative((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)[position], FEncryptionHandler);
                }
            } else if (Settings.ContentTypeCodeValue == 5) {
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    }
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject);
                }
                AuthzDecision.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement);
            } else if (Settings.ContentTypeCodeValue == 6) {
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    }
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject);
                }
                // IdP entries are rewritten into the existing scoping list; with no entries the
                // whole Scoping element is removed, so entries deleted after PrepareOutput are not
                // written.
                if (IdpEntries.Count > 0) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                    }
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.ClearIDPEntries();
                    var lastEntry = IdpEntries.Count - 1;
                    for(index = 0; index <= lastEntry; index++) {
                        position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
                        (IdpEntries.GetItem(index) as SamlIdpEntryCore).ExportNative((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList[position]);
                    }
                } else {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = null;
                }
                // Existing child conditions are cleared before AuthnRequest exports the Conditions
                // collection again, so conditions from an earlier export are not kept alongside
                // the new ones.
                if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Conditions != null) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Conditions.ClearConditions();
                }
                AuthnRequest.ExportNative(Conditions, FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement);
            } else if (Settings.ContentTypeCodeValue == 7) {
                // The third argument is false here and true in PrepareOutput.
                ManageNameId.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, FEncryptionHandler, false);
            } else if (Settings.ContentTypeCodeValue == 8) {
                Logout.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, FEncryptionHandler);
            } else if (Settings.ContentTypeCodeValue == 9) {
                NameIdMapping.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, FEncryptionHandler);
            } else if (Settings.ContentTypeCodeValue == 10) {
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact = ArtifactValue;
            } else if (Settings.ContentTypeCodeValue == 11 || Settings.ContentTypeCodeValue == 12) {
                // Codes 11 and 12 both refresh the response through ResponseBuilder; the response
                // kind chosen at PrepareOutput is kept.
                ResponseBuilder.ExportNative(FNativeResponse, FEncryptionHandler);
            } else {
                throw new SecureBlackboxErrorBase(30408708, "Invalid output content type");
            }
            // Header and signing handler are applied after the content, here as in PrepareOutput.
            if (FNativeRequest != null) {
                InitRequest(FNativeRequest);
            } else if (FNativeResponse != null) {
                InitResponse(FNativeResponse);
            } else {
                throw new SecureBlackboxErrorBase(30408706, "Invalid output content type");
            }
        }

        /// <summary>
        /// Creates every owned sub-object and points each public collection reference at its owned
        /// collection; the native message, handler and copied certificates start null, and
        /// FAssertionsList stays null until PrepareOutput. ResetState runs last because it needs
        /// every sub-object to exist.
        /// </summary>
        public SamlMessageWriter(object owner, object parent) : base(owner, parent) {
            if (owner is IErrorMessageEvents) {
                Owner = (IErrorMessageEvents)owner;
            }
            Settings = new MessageCore();
            Conditions = new ConditionCollection();
            ConditionsReference = Conditions;
            Statements = new AssertionStatementCollection();
            StatementsReference = Statements;
            SubjectConfirmations = new SubjectConfirmationCollection();
            SubjectConfirmationsReference = SubjectConfirmations;
            IdpEntries = new IdpEntryCollection();
            IdpEntriesReference = IdpEntries;
            ManageNameId = new NameIdRequestCore();
            Logout = new LogoutRequestCore();
            AuthnQuery = new AuthnQueryState();
            AssertionSource = new AssertionCore();
            NameIdMapping = new NameIdMappingRequestCore();
            AuthzDecision = new AuthzDecisionQueryState();
            Artifact = new ArtifactState();
            ResponseBuilder = new ResponseCore();
            AuthnRequest = new AuthnRequestState();
            Binding = new BindingState();
            AttributeStatements = new SamlAttributeCollection();
            AttributeStatementsReference = AttributeStatements;
            CertStorage = new CertificateList2();
            CertStorageReference = CertStorage;
            SigningContext = new SamlSigningService();
            FAssertionSecuritySettings = new SBLists.ArrayList();
            FAllAssertionsList = new SBLists.ArrayList();
            SignatureCertificate = null;
            EncryptionKey = null;
            EncryptionCertificate = null;
            FEncryptionHandler = null;
            FNativeRequest = null;
            FNativeResponse = null;
            ResetState();
        }

        /// <summary>
        /// Disposes every owned object and clears its field before the base class is disposed.
        /// </summary>
        public override void DisposeManaged() {
            object disposable = Conditions;
            ValueUtilities.DisposeAndNull(ref disposable);
            Conditions = (ConditionCollection)disposable;
            disposable = Statements;
            ValueUtilities.DisposeAndNull(ref disposable);
            Statements = (AssertionStatementCollection)disposable;
            disposable = SubjectConfirmations;
            ValueUtilities.DisposeAndNull(ref disposable);
            SubjectConfirmations = (SubjectConfirmationCollection)disposable;
            disposable = IdpEntries;
            ValueUtilities.DisposeAndNull(ref disposable);
            IdpEntries = (IdpEntryCollection)disposable;
            disposable = SignatureCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            SignatureCertificate = (CertificateEntry)disposable;
            disposable = ManageNameId;
            ValueUtilities.DisposeAndNull(ref disposable);
            ManageNameId = (NameIdRequestCore)disposable;
            disposable = Logout;
            ValueUtilities.DisposeAndNull(ref disposable);
            Logout = (LogoutRequestCore)disposable;
            disposable = AuthnQuery;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthnQuery = (AuthnQueryState)disposable;
            disposable = AssertionSource;
            ValueUtilities.DisposeAndNull(ref disposable);
            AssertionSource = (AssertionCore)disposable;
            disposable = NameIdMapping;
            ValueUtilities.DisposeAndNull(ref disposable);
            NameIdMapping = (NameIdMappingRequestCore)disposable;
            disposable = AuthzDecision;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthzDecision = (AuthzDecisionQueryState)disposable;
            disposable = Artifact;
            ValueUtilities.DisposeAndNull(ref disposable);
            Artifact = (ArtifactState)disposable;
            disposable = EncryptionKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptionKey = (CryptoKey2)disposable;
            disposable = ResponseBuilder;
            ValueUtilities.DisposeAndNull(ref disposable);
            ResponseBuilder = (ResponseCore)disposable;
            disposable = AuthnRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthnRequest = (AuthnRequestState)disposable;
            disposable = Binding;
            ValueUtilities.DisposeAndNull(ref disposable);
            Binding = (BindingState)disposable;
            disposable = AttributeStatements;
            ValueUtilities.DisposeAndNull(ref disposable);
            AttributeStatements = (SamlAttributeCollection)disposable;
            disposable = EncryptionCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptionCertificate = (CertificateEntry)disposable;
            disposable = CertStorage;
            ValueUtilities.DisposeAndNull(ref disposable);
            CertStorage = (CertificateList2)disposable;
            disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FNativeRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeRequest = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)disposable;
            disposable = FNativeResponse;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeResponse = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)disposable;
            disposable = Settings;
            ValueUtilities.DisposeAndNull(ref disposable);
            Settings = (MessageCore)disposable;
            disposable = FAllAssertionsList;
            ValueUtilities.DisposeAndNull(ref disposable);
            FAllAssertionsList = (SBLists.ArrayList)disposable;
            // ClearAssertionSigningContexts must run before FAssertionSecuritySettings is disposed
            // below, since it calls Clear on that list.
            ClearAssertionSigningContexts();
            disposable = FAssertionSecuritySettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            FAssertionSecuritySettings = (SBLists.ArrayList)disposable;
            disposable = SigningContext;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningContext = (SamlSigningService)disposable;
            base.DisposeManaged();
        }

        /// <summary>
        /// Starts a new message for the given content-type code: it drops earlier assertions,
        /// signing services and native objects, creates a new encryption handler, applies
        /// encryption and signing settings, builds the native element for the code, exports the
        /// matching state into it and sets the header. Code 0 is rejected at once; other unknown
        /// codes throw after the cleanup, leaving no document.
        /// </summary>
        public void PrepareOutput(int contentType) {
            if (contentType == 0) {
                throw new SecureBlackboxErrorBase(30408708, "Invalid output content type");
            }
            // The code is stored first, so UpdateNativeMessage and SaveWithBinding later see the
            // same choice.
            Settings.ContentTypeCodeValue = contentType;
            // FAssertionsList is reassigned at the end only for outputs that carry assertions, so
            // it is nulled here; otherwise AddAssertion could keep adding to the list of the
            // element disposed below.
            FAssertionsList = null;
            FAllAssertionsList.Clear();
            ClearAssertionSigningContexts();
            SigningContext.ResetSigner();
            int position, index;
            string[] references;
            SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference;
            object disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FNativeRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeRequest = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)disposable;
            disposable = FNativeResponse;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeResponse = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)disposable;
            // The new handler must exist before ApplyEncryption and the content exports below,
            // which pass it to every ExportNative call.
            FEncryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
            ApplyEncryption();
            UpdateSigning();
            if (Settings.ContentTypeCodeValue == 1) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
                references = SamlBindingConverters.SplitLines(AssertionIdReferences);
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).Clear();
                if (references != null) {
                    for (index = 0; index < references.Length; index++) {
                        position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).AddReference();
                        reference = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)[position];
                        reference.Value = references[index];
                    }
                }
            } else if (Settings.ContentTypeCodeValue == 2) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
                // Query elements get a Subject when either a subject identifier or at least one
                // confirmation is set.
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject);
                }
            } else if (Settings.ContentTypeCodeValue == 3) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject);
                }
                AuthnQuery.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement);
            } else if (Settings.ContentTypeCodeValue == 4) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject);
                }
                var lastAttribute = AttributeStatements.Count - 1;
                for(index = 0; index <= lastAttribute; index++) {
                    position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).AddAttribute();
                    (AttributeStatements.GetItem(index) as NativeSamlAttribute).ExportNative((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)[position], FEncryptionHandler);
                }
            } else if (Settings.ContentTypeCodeValue == 5) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject);
                }
                AuthzDecision.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement);
            } else if (Settings.ContentTypeCodeValue == 6) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
                if (!Settings.SubjectNameIdCore.IsEmpty() || (SubjectConfirmations.Count > 0)) {
                    (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    SaveSubjectIDAndConfirmations(Settings.SubjectNameIdCore, SubjectConfirmations, (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject);
                }
                // The Scoping and IDPList elements are created on the first IdP entry only, so an
                // empty IdpEntries list leaves no Scoping element.
                var lastEntry = IdpEntries.Count - 1;
                for(index = 0; index <= lastEntry; index++) {
                    if ((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping == null) {
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                        (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                    }
                    position = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
                    (IdpEntries.GetItem(index) as SamlIdpEntryCore).ExportNative((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList[position]);
                }
                AuthnRequest.ExportNative(Conditions, FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement);
            } else if (Settings.ContentTypeCodeValue == 7) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
                ManageNameId.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, FEncryptionHandler, true);
            } else if (Settings.ContentTypeCodeValue == 8) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
                Logout.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, FEncryptionHandler);
            } else if (Settings.ContentTypeCodeValue == 9) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
                NameIdMapping.ExportNative(FNativeRequest as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, FEncryptionHandler);
            } else if (Settings.ContentTypeCodeValue == 10) {
                FNativeRequest = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact = ArtifactValue;
            } else if (Settings.ContentTypeCodeValue == 11) {
                // ResponseType selects the element: 0 Response, 1 ArtifactResponse, 2
                // ManageNameIDResponse, 3 LogoutResponse. Any other value creates no response, so
                // the checks after the branches end in an error.
                if (ResponseBuilder.ResponseType == 0) {
                    FNativeResponse = new SBXMLSAMLProtocol.TElSAMLResponseElement();
                } else if (ResponseBuilder.ResponseType == 1) {
                    FNativeResponse = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
                } else if (ResponseBuilder.ResponseType == 2) {
                    FNativeResponse = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();
                } else if (ResponseBuilder.ResponseType == 3) {
                    FNativeResponse = new SBXMLSAMLProtocol.TElSAMLLogoutResponseElement();
                }
                ResponseBuilder.ExportNative(FNativeResponse, FEncryptionHandler);
            } else if (Settings.ContentTypeCodeValue == 12) {
                // Code 12 always builds a Response marked BodyOnly and sets the writer's BodyOnly
                // too, because WriteToStream and WriteToFile copy that field onto the element
                // again before saving.
                FNativeResponse = new SBXMLSAMLProtocol.TElSAMLResponseElement();
                (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = true;
                BodyOnly = true;
                ResponseBuilder.ExportNative(FNativeResponse, FEncryptionHandler);
            } else {
                throw new SecureBlackboxErrorBase(30408708, "Invalid output content type");
            }
            // Only a Response, or an AuthzDecisionQuery that already has evidence, exposes an
            // assertion list here; an AuthzDecisionQuery without evidence gets one in
            // AddAssertion.
            if (FNativeRequest != null) {
                InitRequest(FNativeRequest);
                if ((FNativeRequest is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && !((FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence == null)) {
                    FAssertionsList = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
                }
            } else if (FNativeResponse != null) {
                InitResponse(FNativeResponse);
                if (FNativeResponse is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                    FAssertionsList = (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
                }
            } else {
                throw new SecureBlackboxErrorBase(30408706, "Invalid output content type");
            }
        }

        /// <summary>
        /// Serializes the prepared message to the stream: refreshes it, saves the native element
        /// into a new DOM document with the configured prefixes, then writes either plain XML when
        /// BindingType is 0 or the binding's output. The DOM document is disposed in finally.
        /// </summary>
        public void WriteToStream(System.IO.Stream stream) {
            SBXMLCore.TElXMLDOMDocument document;
            SBXMLCore.TElXMLDOMElement root;
            string xml;
            byte[] data = null;
            EnsureDocumentCreated();
            UpdateNativeMessage();
            document = new SBXMLCore.TElXMLDOMDocument();
            try {
                if (FNativeRequest != null) {
                    // Prefixes and BodyOnly are copied onto the elements on every write, so values
                    // set after PrepareOutput take effect.
                    FNativeRequest.CustomPrefix = ProtocolPrefix;
                    root = FNativeRequest.SaveToXML(document);
                } else if (FNativeResponse != null) {
                    FNativeResponse.CustomPrefix = ProtocolPrefix;
                    if (FNativeResponse is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                        (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = BodyOnly;
                        int index;
                        // Every assertion of a Response gets SamlPrefix, including ones added by
                        // AddAssertion after PrepareOutput.
                        var lastIndex = (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount - 1;
                        for(index = 0; index <= lastIndex; index++) {
                            (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = SamlPrefix;
                        }
                    }
                    root = FNativeResponse.SaveToXML(document);
                } else {
                    root = null;
                }
                document.AppendChild(root);
                // Without a binding, XmlHeaderValue decides the output: true saves the whole DOM
                // document, false writes only the root element's outer XML encoded as UTF-8.
                if (Binding.BindingType == 0) {
                    if (!Settings.XmlHeaderValue) {
                        xml = document.DocumentElement.OuterXML;
                        data = SBStrUtils.__Global.StrToUTF8(xml);
                    }
                    if (Settings.XmlHeaderValue) {
                        document.SaveToStream(stream);
                    } else {
                        SBStreams.__Global.StreamWrite(stream, data);
                    }
                } else {
                    data = SaveWithBinding(document);
                    SBStreams.__Global.StreamWrite(stream, data);
                }
            } finally {
                object disposable = document;
                ValueUtilities.DisposeAndNull(ref disposable);
                document = (SBXMLCore.TElXMLDOMDocument)disposable;
            }
        }

        /// <summary>
        /// File counterpart of WriteToStream with the same refresh, prefix and binding handling.
        /// Without the XML header it writes the root element in the canonical form chosen by
        /// GetOuterXMLCanonical's argument, whereas WriteToStream writes OuterXML, so the two
        /// outputs can differ in form.
        /// </summary>
        public void WriteToFile(string fileName) {
            EnsureDocumentCreated();
            UpdateNativeMessage();
            SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
            try {
                SBXMLCore.TElXMLDOMElement root;
                string xml;
                byte[] data;
                if (FNativeRequest != null) {
                    FNativeRequest.CustomPrefix = ProtocolPrefix;
                    root = FNativeRequest.SaveToXML(document);
                } else if (FNativeResponse != null) {
                    FNativeResponse.CustomPrefix = ProtocolPrefix;
                    if (FNativeResponse is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                        (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = BodyOnly;
                        int index;
                        var lastIndex = (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount - 1;
                        for(index = 0; index <= lastIndex; index++) {
                            (FNativeResponse as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = SamlPrefix;
                        }
                    }
                    root = FNativeResponse.SaveToXML(document);
                } else {
                    root = null;
                }
                document.AppendChild(root);
                if (Binding.BindingType == 0) {
                    if (!Settings.XmlHeaderValue) {
                        xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
                        data = SBStrUtils.__Global.StrToUTF8(xml);
                        WriteBytesToFile(fileName, data);
                    } else {
                        document.SaveToFile(fileName);
                    }
                } else {
                    data = SaveWithBinding(document);
                    WriteBytesToFile(fileName, data);
                }
            } finally {
                object disposable = document;
                ValueUtilities.DisposeAndNull(ref disposable);
                document = (SBXMLCore.TElXMLDOMDocument)disposable;
            }
        }

        /// <summary>
        /// Writes into a memory stream, rewinds it to position 0 so reading starts at the
        /// beginning, and returns everything written; the stream is disposed afterwards.
        /// </summary>
        public byte[] ToBytes() {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try {
                WriteToStream(stream);
                SBStreams.__Global.StreamSetPosition(stream, 0L);
                return SBStreams.__Global.StreamReadAll(stream);
            } finally {
                object disposable = stream;
                ValueUtilities.DisposeAndNull(ref disposable);
                stream = (System.IO.MemoryStream)disposable;
            }
        }

        /// <summary>
        /// Decodes the ToBytes output as UTF-8; with a binding this is the binding's text.
        /// </summary>
        public string ToText() { string result = SBStrUtils.__Global.UTF8ToStr(ToBytes()); return result; }

        /// <summary>
        /// Resets the assertion inputs between AddAssertion calls; SubjectConfirmations are not
        /// cleared and feed the next assertion's subject too.
        /// </summary>
        public void ClearAssertionData() { AssertionSource.ResetDefaults(); Conditions.Clear(); Statements.Clear(); AttributeStatements.Clear(); }

        /// <summary>
        /// Builds an assertion from the current inputs, attaches it to the prepared message and
        /// returns its position in FAllAssertionsList. With AssertionSource.ParentAssertion below 0
        /// it is added at top level; otherwise it goes into the Advice of the assertion at that
        /// position. Example: the first top-level call returns 0; with ParentAssertion 0 the next
        /// returns 1 and nests inside the first.
        /// </summary>
        public int AddAssertion() {
            SBXMLSAMLCore.TElSAMLAssertionType assertion, nested;
            int result = -1;
            // An AuthzDecisionQuery gets its Evidence element on the first call, and
            // FAssertionsList is pointed at the evidence list.
            if (FNativeRequest != null && (FNativeRequest is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence == null) {
                (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
                FAssertionsList = (FNativeRequest as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
            }
            if (FAssertionsList == null) {
                throw new SecureBlackboxErrorBase(30408711, "Document not created or assertions are not supported for selected output type");
            }
            // A parent index past the end throws; a parent that is not a full assertion element,
            // such as an ID or URI reference, cannot hold advice, so nothing is added and the
            // result stays -1.
            if (AssertionSource.ParentAssertion >= 0) {
                if (AssertionSource.ParentAssertion >= FAllAssertionsList.Count) {
                    ValueUtilities.ThrowIndexOutOfBounds(AssertionSource.ParentAssertion, "Parent assertion index is out of bounds");
                }
                assertion = FAllAssertionsList[AssertionSource.ParentAssertion] as SBXMLSAMLCore.TElSAMLAssertionType;
                if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement) {
                    if ((assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice == null) {
                        (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();
                    }
                    // Nested assertions go into the parent's Advice and into FAllAssertionsList
                    // only, not FAssertionsList, so AssertionCount does not include them.
                    nested = SaveAssertion();
                    (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice.AddAssertion(nested);
                    result = FAllAssertionsList.Add(nested);
                }
            } else {
                assertion = SaveAssertion();
                FAssertionsList.Add(assertion);
                result = FAllAssertionsList.Add(assertion);
            }
            return result;
        }

        /// <summary>
        /// Adds one value to a named attribute in an attribute statement, creating the statement
        /// and the attribute as needed, and returns the attribute's position in
        /// AttributeStatements. A negative statementIndex picks the last attribute statement or
        /// creates one; an index past the end creates a new statement; an index naming another kind
        /// of statement throws.
        /// </summary>
        public int AddAttributeValue(string name, string value, string nameFormat, string contentType, int statementIndex) {
            NativeSamlAttribute attribute;
            string valueEntry;
            int result = -1;
            int index;
            if (statementIndex < 0) {
                // Searches from the end, so with Statements [attribute, authentication, attribute]
                // an index of -1 resolves to 2.
                for(index = StatementList.Count - 1; index >= 0; index--) {
                    if (StatementList[index].StatementKindValue == 1) {
                        statementIndex = index;
                        break;
                    }
                }
                if (statementIndex < 0) {
                    statementIndex = AddAttributeStatement();
                }
            } else if (statementIndex >= StatementList.Count) {
                // The requested index is replaced by the position AddAttributeStatement returns,
                // so asking for 5 with two statements attaches the value to the newly added
                // statement.
                statementIndex = AddAttributeStatement();
            } else if (StatementList[statementIndex].StatementKindValue != 1) {
                ValueUtilities.ThrowWithCode(30408708, "The type of the provided statement does not match the operation");
            }
            string contentTypeText = contentType;
            int contentTypeLength;
            if (contentType != null) {
                contentTypeLength = contentTypeText.Length;
            } else {
                contentTypeLength = 0;
            }
            // Each value is stored as a ContentType/Value entry, with xs:string when no content
            // type is given. Example: value "admin" with no content type gives
            // "ContentType=xs:string;Value=admin".
            if (contentTypeLength == 0) {
                valueEntry = "ContentType=xs:string;Value=" + value;
            } else {
                valueEntry = "ContentType=" + contentType + ";Value=" + value;
            }
            attribute = null;
            // A name match counts only within the same statement, so one name used in two
            // statements yields two attributes.
            for(index = 0; index <= AttributeStatements.Count - 1; index++) {
                if (SBStrUtils.__Global.StringEquals(AttributeStatements[index].Name, name) && AttributeStatements[index].StatementIndex == statementIndex) {
                    attribute = AttributeStatements[index];
                    result = index;
                    break;
                }
            }
            if (attribute == null) {
                attribute = new NativeSamlAttribute();
                try {
                    attribute.Name = name;
                    attribute.Values = valueEntry;
                    attribute.StatementIndex = statementIndex;
                    attribute.NameFormat = nameFormat;
                    result = AttributeStatements.AddItem(attribute);
                } finally {
                    object disposable = attribute;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    attribute = (NativeSamlAttribute)disposable;
                }
            } else {
                // A further value for an existing attribute is appended after a CRLF. Example:
                // adding "user" to the attribute above gives the admin entry, a CRLF, then
                // "ContentType=xs:string;Value=user".
                attribute.Values += "\r\n" + valueEntry;
            }
            return result;
        }

        /// <summary>
        /// Adds an empty attribute statement (kind 1) and returns the position AddItem reports;
        /// AddAttributeValue later attaches values through that position.
        /// </summary>
        public int AddAttributeStatement() {
            AssertionStatementState statement = new AssertionStatementState();
            try {
                statement.StatementKindValue = 1;
                return Statements.AddItem(statement);
            } finally {
                object disposable = statement;
                ValueUtilities.DisposeAndNull(ref disposable);
                statement = (AssertionStatementState)disposable;
            }
        }

        /// <summary>
        /// Adds an authentication statement (kind 0); the strings are stored as given and only
        /// interpreted when the statement is exported.
        /// </summary>
        public int AddAuthenticationStatement(string authnInstant, string sessionIndex, string sessionNotOnOrAfter, string authnContextClassRef) {
            AssertionStatementState statement = new AssertionStatementState();
            try {
                statement.StatementKindValue = 0;
                statement.AuthnInstantValue = authnInstant;
                statement.SessionIndexValue = sessionIndex;
                statement.SessionNotOnOrAfterValue = sessionNotOnOrAfter;
                statement.AuthnContextClassRefValue = authnContextClassRef;
                return Statements.AddItem(statement);
            } finally {
                object disposable = statement;
                ValueUtilities.DisposeAndNull(ref disposable);
                statement = (AssertionStatementState)disposable;
            }
        }

        /// <summary>
        /// Adds an authorization decision statement (kind 2) with the given decision, evidence,
        /// resource and actions.
        /// </summary>
        public int AddAuthzDecisionStatement(int decision, string evidence, string resource, string actions) {
            AssertionStatementState statement = new AssertionStatementState();
            try {
                statement.StatementKindValue = 2;
                statement.EvidenceValue = evidence;
                statement.DecisionValue = decision;
                statement.ResourceValue = resource;
                statement.ActionsValue = actions;
                return Statements.AddItem(statement);
            } finally {
                object disposable = statement;
                ValueUtilities.DisposeAndNull(ref disposable);
                statement = (AssertionStatementState)disposable;
            }
        }

        /// <summary>
        /// Adds a condition; SaveConditions turns kinds 3 and 4 into NotBefore and NotOnOrAfter, so
        /// their value must be date text that ParseDateTime accepts.
        /// </summary>
        public int AddCondition(int kind, string value) {
            NativeCondition condition = new NativeCondition();
            try {
                condition.Kind = kind;
                condition.Value = value;
                return Conditions.AddItem(condition);
            } finally {
                object disposable = condition;
                ValueUtilities.DisposeAndNull(ref disposable);
                condition = (NativeCondition)disposable;
            }
        }

        /// <summary>
        /// Adds an IdP entry; a non-empty list produces the Scoping element of an AuthnRequest.
        /// </summary>
        public int AddIdpEntry(string displayName, string providerIdentifier, string locationUrl) {
            SamlIdpEntryCore entry = new SamlIdpEntryCore();
            try {
                entry.DisplayName = displayName;
                entry.ProviderIdentifier = providerIdentifier;
                entry.LocationUrl = locationUrl;
                return IdpEntries.AddItem(entry);
            } finally {
                object disposable = entry;
                ValueUtilities.DisposeAndNull(ref disposable);
                entry = (SamlIdpEntryCore)disposable;
            }
        }

        /// <summary>
        /// Adds a subject confirmation; the same list feeds query subjects and assertion subjects.
        /// </summary>
        public int AddSubjectConfirmation(string method, string address, string recipient, string inResponseTo, string notBefore, string notOnOrAfter, string identifier, string authType, string placeholder) {
            SamlSubjectConfirmation confirmation = new SamlSubjectConfirmation();
            try {
                confirmation.Method = method;
                confirmation.Address = address;
                confirmation.Recipient = recipient;
                confirmation.InResponseTo = inResponseTo;
                confirmation.NotBefore = notBefore;
                confirmation.NotOnOrAfter = notOnOrAfter;
                confirmation.Identifier = identifier;
                confirmation.AuthType = authType;
                confirmation.Placeholder = placeholder;
                return SubjectConfirmations.AddItem(confirmation);
            } finally {
                object disposable = confirmation;
                ValueUtilities.DisposeAndNull(ref disposable);
                confirmation = (SamlSubjectConfirmation)disposable;
            }
        }

        /// <summary>
        /// Delegates to IdentifierElement.Create; idType, last here, is passed second there.
        /// </summary>
        public string BuildNameIdentifier(string value, string format, string nameQualifier, string spNameQualifier, string spProvidedId, string idType) { string result = IdentifierElement.Create(value, idType, format, nameQualifier, spNameQualifier, spProvidedId); return result; }

        /// <summary>
        /// Collection properties return the exposed reference, which is null after null was
        /// assigned, and assign through the copying setters above.
        /// </summary>
        public ConditionCollection ConditionList {
            get { return GetConditionList(); }
            set { SetConditionList(value); }
        }

        public AssertionStatementCollection StatementList {
            get { return GetStatements(); }
            set { SetStatements(value); }
        }

        public IdpEntryCollection IdpEntryList {
            get { return GetIdpEntries(); }
            set { SetIdpEntries(value); }
        }

        /// <summary>
        /// Get and set go through the copying setter, so reading back returns the writer's copy,
        /// not the object assigned.
        /// </summary>
        public CertificateEntry SigningCertificate {
            get { return GetSignatureCertificate(); }
            set { SetSignatureCertificate(value); }
        }

        public CertificateList2 CertificateStore {
            get { return GetCertStorage(); }
            set { SetCertStorage(value); }
        }

        public NameIdRequestCore ManageNameIdRequest { get { return GetManageNameId(); } }

        public LogoutRequestCore LogoutRequest { get { return GetLogout(); } }

        public AuthnQueryState AuthnQueryRequest { get { return GetAuthnQuery(); } }

        public string ArtifactText {
            get { return GetArtifactValue(); }
            set { SetArtifactValue(value); }
        }

        public AssertionCore Assertion { get { return GetAssertionSource(); } }

        public NameIdMappingRequestCore NameIdMappingRequest { get { return GetNameIdMapping(); } }

        public AuthzDecisionQueryState AuthzDecisionQuery { get { return GetAuthzDecision(); } }

        public SubjectConfirmationCollection SubjectConfirmationList {
            get { return GetSubjectConfirmations(); }
            set { SetSubjectConfirmations(value); }
        }

        public ArtifactState ArtifactData {
            get { return GetArtifact(); }
            set { SetArtifact(value); }
        }

        public CryptoKey2 EncryptionKeyValue {
            get { return GetEncryptionKey(); }
            set { SetEncryptionKey(value); }
        }

        public ResponseCore Response { get { return GetResponseBuilder(); } }

        public AuthnRequestState AuthnRequestData { get { return GetAuthnRequest(); } }

        public BindingState BindingSettings { get { return GetBinding(); } }

        public SamlAttributeCollection AttributeList {
            get { return GetAttributeStatements(); }
            set { SetAttributeStatements(value); }
        }

        /// <summary>
        /// Counts top-level assertions only; see GetAssertionCount.
        /// </summary>
        public int AssertionCount { get { return GetAssertionCount(); } }

        public CertificateEntry EncryptionCert {
            get { return GetEncryptionCertificate(); }
            set { SetEncryptionCertificate(value); }
        }

        /// <summary>
        /// Kept in Holder; takes effect at the next PrepareOutput or write.
        /// </summary>
        public string CanonicalizationMethod {
            get { return GetCanonicalizationMethod(); }
            set { SetCanonicalizationMethod(value); }
        }

        /// <summary>
        /// A short name assigned here may read back as a URI once ConfigureSignatureHandler has
        /// converted it.
        /// </summary>
        public string DigestMethod {
            get { return GetDigestMethod(); }
            set { SetDigestMethod(value); }
        }

        public string SignatureMethod {
            get { return GetSignatureMethod(); }
            set { SetSignatureMethod(value); }
        }

        /// <summary>
        /// Every writer uses the single shared factory instance as its value converter.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() { return SamlMessageWriter.MessageWriterFactory.Instance82; }

        /// <summary>
        /// Factory and value converter for this component: one instance is created by the static
        /// constructor, and CreateComponent builds a new writer for a given owner and parent.
        /// </summary>
        public class MessageWriterFactory : SamlNameId.NameIdDescriptor {
            public static readonly SamlMessageWriter.MessageWriterFactory Instance82;

            protected internal MessageWriterFactory() { }
            
            static MessageWriterFactory() {
                Instance82 = new SamlMessageWriter.MessageWriterFactory();
            }

            public override System.Type GetComponentType() { return typeof(SamlMessageWriter); }

            public override object CreateComponent(object owner, object parent) { return new SamlMessageWriter(owner, parent); }
        }
    }
}
