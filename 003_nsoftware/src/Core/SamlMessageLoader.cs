/*
 * Loads a SAML protocol message from a string, stream, byte array or file, optionally unwrapping
 * it from a Redirect, POST or SOAP binding, and parses the XML into a library element. It copies
 * the message's header, subject, conditions, statements, attributes and kind-specific data into
 * this component's own state objects for callers to read. LoadFromString drives the load: it
 * rebuilds the encryption and signature handlers, wires their events to the callbacks here (which
 * forward to an IEncryptedSignatureEvents owner), then calls LoadIssuer and LoadData. Assertions
 * in a response or in evidence are only listed at load time; PinAssertion then copies one of them
 * into the assertion state. ResetState, run by the constructor and ClearState, returns all state
 * to defaults.
 */
namespace Core
{
    public class SamlMessageLoader : SamlNameId
    {
        /// <summary>
        /// Owner cast to the event interface in the constructor, or null when the owner does not
        /// implement it; every callback checks it before firing.
        /// </summary>
        protected internal IEncryptedSignatureEvents Listener;

        /// <summary>
        /// Message-level data (ID, issuer, destination, version, signature status, content type
        /// code and string), filled by LoadIssuer, LoadData and LoadFromString.
        /// </summary>
        protected internal MessageCore MessageHeader;

        /// <summary>
        /// The exact text last given to LoadFromString, before any binding is decoded.
        /// </summary>
        protected internal string InputData;

        protected internal System.IO.Stream InputStream;

        /// <summary>
        /// Extra detail returned by the binding Detect call; empty when binding detection is off.
        /// </summary>
        protected internal string BindingInfo;

        /// <summary>
        /// Integer form of the detected binding data type, or 0 when detection is off.
        /// </summary>
        protected internal int DataType;

        /// <summary>
        /// Bytes the XML document is parsed from: the decoded binding message, the raw input as
        /// UTF-8, or, for an artifact, the artifact bytes. The Body config key returns it as text.
        /// </summary>
        protected internal byte[] RawData;

        /// <summary>
        /// Parsed DOM of the current message; disposed and rebuilt on every load, and disposed on a
        /// failed load.
        /// </summary>
        protected internal SBXMLCore.TElXMLDOMDocument FLoadedDoc;

        /// <summary>
        /// Library element built from FLoadedDoc; PinAssertion treats null as no data loaded.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLElement FLoadedElement;

        /// <summary>
        /// Assertions taken from a Response or from an authorization query's evidence; PinAssertion
        /// indexes into it.
        /// </summary>
        protected internal SBLists.ArrayList FAssertionsList;

        /// <summary>
        /// Created on every load and passed to each AssignNative call and to encrypted assertions
        /// for decryption.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLSecurityHandler FEncryptionHandler;

        /// <summary>
        /// Created only when SignatureValidationEnabled is true at load time; the callbacks compare
        /// event senders against it to choose the listener target.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLSecurityHandler FSignHandler;

        /// <summary>
        /// Working collection; SubjectConfirmationsRef, returned by the getter, is set to this same
        /// instance in the constructor.
        /// </summary>
        protected internal SubjectConfirmationCollection SubjectConfirmations;

        protected internal SubjectConfirmationCollection SubjectConfirmationsRef;

        /// <summary>
        /// Entry holding a clone of the certificate reported by the handler that checked the
        /// message or the pinned assertion; replaced through SetSigningCertificate.
        /// </summary>
        protected internal CertificateEntry SigningCertificate;

        /// <summary>
        /// One state object per message kind, here and in the request and response fields below;
        /// LoadData fills only the one matching the loaded message, the others keep their previous
        /// contents until ResetState.
        /// </summary>
        protected internal NameIdRequestCore ManageNameIdRequest;

        protected internal ConditionCollection Conditions;

        protected internal ConditionCollection ConditionsRef;

        protected internal AssertionStatementCollection Statements;

        protected internal AssertionStatementCollection StatementsRef;

        protected internal LogoutRequestCore LogoutRequest;

        /// <summary>
        /// When false, no signature handler is created on load, so signatures are neither checked
        /// nor reported.
        /// </summary>
        protected internal bool SignatureValidationEnabled;

        protected internal AuthnQueryState AuthnQuery;

        /// <summary>
        /// Artifact value from an ArtifactResolve request.
        /// </summary>
        protected internal string Artifact;

        protected internal NameIdMappingRequestCore NameIdMapping;

        protected internal AuthzDecisionQueryState AuthzDecisionQuery;

        /// <summary>
        /// Filled only from an artifact found by binding detection.
        /// </summary>
        protected internal ArtifactState ArtifactMessage;

        protected internal ResponseCore StatusResponse;

        protected internal AuthnRequestState AuthnRequest;

        /// <summary>
        /// Filled by PinAssertion from one entry of FAssertionsList.
        /// </summary>
        protected internal AssertionCore Assertion;

        /// <summary>
        /// Number of entries in FAssertionsList; 0 at the start of each load and when the message
        /// carries none.
        /// </summary>
        protected internal int AssertionCount;

        /// <summary>
        /// Certificate given to the encryption handler at load and matched against key info by the
        /// decryptor-prepared callback.
        /// </summary>
        protected internal CertificateEntry EncryptionCertificate;

        /// <summary>
        /// Attributes from an attribute query, or from the attribute statements of the pinned
        /// assertion.
        /// </summary>
        protected internal SamlAttributeCollection Attributes;

        protected internal SamlAttributeCollection AttributesRef;

        /// <summary>
        /// Identity provider entries from an AuthnRequest's scoping.
        /// </summary>
        protected internal IdpEntryCollection IdpList;

        protected internal IdpEntryCollection IdpListRef;

        /// <summary>
        /// When true, LoadFromString first tries to decode the input as a Redirect, POST or SOAP
        /// binding and rejects input matching none; when false the input is parsed as bare XML.
        /// </summary>
        protected internal bool BindingDetectionEnabled;

        /// <summary>
        /// Public key used for Redirect binding signature checks; replaced only through
        /// SetKeyMaterial.
        /// </summary>
        protected internal CryptoKey2 VerificationKey;

        /// <summary>
        /// Binding results (URL, relay state, body, signature details, binding type) written during
        /// detection; its VerifySignatures and PostMode are read when a binding is built.
        /// </summary>
        protected internal BindingState BindingSettings;

        /// <summary>
        /// IDs from an AssertionIDRequest, joined by CRLF.
        /// </summary>
        protected internal string AssertionReferences;

        /// <summary>
        /// Passed to the signature handler's ValidateReferences on each load; set through the
        /// ValidateSignatureReferences config key.
        /// </summary>
        protected internal bool ValidateReferences;

        /// <summary>
        /// Passed to the signature handler's OpportunisticCertLookup on each load; set through the
        /// OpportunisticCertLookup config key.
        /// </summary>
        protected internal bool OpportunisticLookup;

        /// <summary>
        /// User-facing certificate list copied into FNativeCertificates before each
        /// signature-validating load.
        /// </summary>
        protected internal CertificateList2 KnownCertificates;

        /// <summary>
        /// What GetKnownCertificates returns: the same instance as KnownCertificates, or null after
        /// SetKnownCertificates(null).
        /// </summary>
        protected internal CertificateList2 KnownCertificatesRef;

        /// <summary>
        /// Library certificate storage rebuilt from KnownCertificates and handed to the signature
        /// handler as its known certificates.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeCertificates;

        /// <summary>
        /// Encoded bytes of the certificate found in the last reported X509 key info during
        /// decryption; read through the EncryptionCert config key.
        /// </summary>
        protected internal string EncryptionCertificateName;

        protected internal string EncryptionSubjectRdn;

        protected internal ProxyOptions ExtraSettings;

        protected internal SocketSettingsStore ProtocolSettings;

        protected internal TlsSettingsData ProfileSettings;

        /// <summary>
        /// Returns every state object to its defaults. Sub-objects are reset or cleared in place
        /// rather than replaced, so objects already handed out by getters remain the ones the
        /// component fills. It touches every sub-object, so it may only run after the constructor
        /// has created them all.
        /// </summary>
        internal void ResetState()
        {
            MessageHeader.ResetFields();
            ExtraSettings.ResetDefaults();
            ProtocolSettings.ResetDefaults();
            ProfileSettings.ResetToDefaults();
            KnownCertificates.Clear();
            FNativeCertificates.Clear();
            Conditions.Clear();
            Statements.Clear();
            SubjectConfirmations.Clear();
            Attributes.Clear();
            IdpList.Clear();
            ManageNameIdRequest.ResetFields();
            LogoutRequest.ResetFields();
            AuthnQuery.Reset();
            NameIdMapping.ResetDefaults();
            AuthzDecisionQuery.ResetFields();
            ArtifactMessage.Reset();
            StatusResponse.ResetDefaults();
            AuthnRequest.ResetFields();
            Assertion.ResetDefaults();
            BindingSettings.ResetFields();
            // Each setter disposes the old value and builds a new one only for a non-null
            // argument, so passing null leaves these fields null.
            SetSigningCertificate(null);
            SetEncryptionCert(null);
            SetKeyMaterial(null);
            // Handlers, element and document are disposed and nulled so the next load starts with
            // none; the document is released after the element built from it.
            object disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            FEncryptionHandler = null;
            disposable = FSignHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSignHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            FSignHandler = null;
            disposable = FLoadedElement;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedElement = (SBXMLSAMLCore.TElSAMLElement)disposable;
            FLoadedElement = null;
            disposable = FLoadedDoc;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedDoc = (SBXMLCore.TElXMLDOMDocument)disposable;
            FLoadedDoc = null;
            // Defaults: signature and reference validation on, binding detection and opportunistic
            // certificate lookup off.
            SignatureValidationEnabled = true;
            Artifact = "";
            AssertionCount = 0;
            BindingDetectionEnabled = false;
            Text2 = "";
            AssertionReferences = "";
            EncryptionCertificateName = "";
            EncryptionSubjectRdn = "";
            ValidateReferences = true;
            OpportunisticLookup = false;
        }

        /// <summary>
        /// Fills DestID and DestConfs from a native subject. Both are emptied first, so a null Src
        /// leaves them empty and a subject without an ID leaves DestID at its reset state.
        /// </summary>
        protected internal void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement Src, IdentifierElement DestID, SubjectConfirmationCollection DestConfs)
        {
            DestID.ResetFields();
            DestConfs.Clear();
            if (Src != null) {
                if (Src.ID != null) {
                    DestID.AssignNative(Src.ID, FEncryptionHandler);
                }
                SamlSubjectConfirmation confirmation;
                int index;
                // Loop idiom used throughout: limit starts at count-1 and is raised to count only
                // when there is at least one item, then index runs until it equals limit. For 3
                // items limit goes 2 to 3 and indices 0, 1, 2 run; for 0 items the body is
                // skipped.
                int limit = Src.SubjectConfirmationCount - 1;
                index = 0;
                if (index <= limit) {
                    limit++;
                    do {
                        // A fresh temporary per item, disposed in the finally whether AssignNative
                        // or Add succeeds or throws.
                        confirmation = new SamlSubjectConfirmation();
                        try {
                            confirmation.AssignNative(Src[index], FEncryptionHandler);
                            DestConfs.Add(confirmation);
                        }
                        finally {
                            object disposable = confirmation;
                            ValueUtilities.DisposeAndNull(ref disposable);
                            confirmation = (SamlSubjectConfirmation)disposable;
                        }
                        index++;
                    } while (index != limit);
                }
            }
        }

        /// <summary>
        /// Picks the assertion list from a Response or an Evidence element and records its size;
        /// any other element throws. Nothing is copied into Assertion here; PinAssertion does that
        /// for one index at a time.
        /// </summary>
        protected internal void LoadAssertions(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            if (Elem is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                FAssertionsList = (Elem as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
            } else if (Elem is SBXMLSAMLCore.TElSAMLEvidenceElement) {
                FAssertionsList = (Elem as SBXMLSAMLCore.TElSAMLEvidenceElement).GetAssertions();
            } else {
                throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
            }
            AssertionCount = FAssertionsList.Count;
        }

        /// <summary>
        /// Copies one decoded assertion into Assertion, SubjectConfirmations, Conditions,
        /// Statements and Attributes. Statements and Attributes are only appended to, so
        /// LoadAssertion clears them first; LoadSubject and LoadConditions clear their own targets.
        /// </summary>
        protected internal void LoadPinnedAssertion(SBXMLSAMLCore.TElSAMLAssertionElement Elem)
        {
            Assertion.Signed = Elem.Signed;
            // The handler is read as a signature handler: its algorithms go to Holder, with bit 1
            // of Flags set when the signature follows the issuer and bit 2 when it precedes the
            // descriptor, so both give Flags 3, neither gives 0.
            if (Elem.Handler != null) {
                Holder.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod);
                Holder.Flags = 0;
                if ((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer) {
                    Holder.Flags = Holder.Flags | 1;
                }
                if ((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor) {
                    Holder.Flags = Holder.Flags | 2;
                }
                Holder.SigMethod = SBXMLSec.__Global.SignatureMethodToURI((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
                Holder.DigestMethod = SBXMLSec.__Global.DigestMethodToURI((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
                Assertion.ValidationResult = SamlBindingConverters.ConvertSignatureValidity((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult);
                SetSigningCertificate((Elem.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
            }
            Assertion.Version = Elem.Version;
            Assertion.Id = Elem.ID;
            Assertion.IssueInstant = ValueUtilities.FormatDateTime(Elem.IssueInstant);
            Assertion.IssuerElement.AssignNative(Elem.Issuer, FEncryptionHandler);
            LoadSubject(Elem.Subject, Assertion.SubjectElement, SubjectConfirmations);
            LoadConditions(Elem.Conditions, Conditions);
            int statementIndex, attributeIndex;
            AssertionStatementState statement;
            SBXMLSAMLCore.TElSAMLStatementAbstractType nativeStatement;
            SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement;
            SBXMLSAMLCore.TElSAMLAttributeElement nativeAttribute;
            NativeSamlAttribute attribute;
            int statementLimit = Elem.StatementCount - 1;
            statementIndex = 0;
            if (statementIndex <= statementLimit) {
                statementLimit++;
                do {
                    statement = new AssertionStatementState();
                    int attributeLimit;
                    object disposable;
                    try {
                        nativeStatement = Elem[statementIndex];
                        statement.AssignNative(nativeStatement, FEncryptionHandler);
                        Statements.Add(statement);
                        // Only kind 1 statements are read as attribute statements, and each of
                        // their attributes is tagged with statementIndex. With statements [A, B]
                        // where B is kind 1 holding two attributes, Attributes gains two entries
                        // with StatementIndex 1.
                        if (statement.StatementKindValue == 1) {
                            attributeStatement = nativeStatement as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
                            attributeLimit = attributeStatement.AttributeCount - 1;
                            attributeIndex = 0;
                            if (attributeIndex <= attributeLimit) {
                                attributeLimit++;
                                do {
                                    nativeAttribute = attributeStatement[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
                                    attribute = new NativeSamlAttribute();
                                    try {
                                        attribute.StatementIndex = statementIndex;
                                        attribute.AssignNative(nativeAttribute, FEncryptionHandler);
                                        Attributes.Add(attribute);
                                    }
                                    finally {
                                        disposable = attribute;
                                        ValueUtilities.DisposeAndNull(ref disposable);
                                        attribute = (NativeSamlAttribute)disposable;
                                    }
                                    attributeIndex++;
                                } while (attributeIndex != attributeLimit);
                            }
                        }
                    }
                    finally {
                        disposable = statement;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        statement = (AssertionStatementState)disposable;
                    }
                    statementIndex++;
                } while (statementIndex != statementLimit);
            }
        }

        /// <summary>
        /// Replaces Dest with the entries of an IDP list; a null Source leaves Dest empty.
        /// </summary>
        protected internal void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement Source, IdpEntryCollection Dest)
        {
            Dest.Clear();
            if (Source == null) {
                return;
            }
            SamlIdpEntryCore entry;
            int index;
            int limit = Source.IDPEntryCount - 1;
            index = 0;
            if (index <= limit) {
                limit++;
                do {
                    entry = new SamlIdpEntryCore();
                    try {
                        entry.AssignNative(Source[index]);
                        Dest.Add(entry);
                    }
                    finally {
                        object disposable = entry;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        entry = (SamlIdpEntryCore)disposable;
                    }
                    index++;
                } while (index != limit);
            }
        }

        /// <summary>
        /// Copies each explicit condition, then appends NotBefore and NotOnOrAfter as extra entries
        /// with Kind 3 and Kind 4 when they are not zero dates. Two conditions plus both dates give
        /// four entries; with neither date only the explicit ones remain; a null Source leaves Dest
        /// empty.
        /// </summary>
        protected internal void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement Source, ConditionCollection Dest)
        {
            Dest.Clear();
            if (Source == null) {
                return;
            }
            NativeCondition condition;
            int index;
            int limit = Source.ConditionCount - 1;
            index = 0;
            object disposable;
            if (index <= limit) {
                limit++;
                do {
                    condition = new NativeCondition();
                    try {
                        condition.AssignNative(Source[index]);
                        Dest.Add(condition);
                    }
                    finally {
                        disposable = condition;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        condition = (NativeCondition)disposable;
                    }
                    index++;
                } while (index != limit);
            }
            if (!ValueUtilities.IsZeroDate(Source.NotBefore) || !ValueUtilities.IsZeroDate(Source.NotOnOrAfter)) {
                // One temporary serves both date entries: Kind and Value are overwritten between
                // the two Add calls, and it is disposed once at the end.
                condition = new NativeCondition();
                try {
                    if (!ValueUtilities.IsZeroDate(Source.NotBefore)) {
                        condition.Kind = 3;
                        condition.Value = ValueUtilities.FormatDateTime(Source.NotBefore);
                        Dest.Add(condition);
                    }
                    if (!ValueUtilities.IsZeroDate(Source.NotOnOrAfter)) {
                        condition.Kind = 4;
                        condition.Value = ValueUtilities.FormatDateTime(Source.NotOnOrAfter);
                        Dest.Add(condition);
                    }
                }
                finally {
                    disposable = condition;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    condition = (NativeCondition)disposable;
                }
            }
        }

        /// <summary>
        /// Fills the common header fields for a request or a status response, plus InResponseTo for
        /// a response. Unlike LoadData it reads no validation result or certificate and sets no
        /// content type code; LoadFromString calls it on the pass made without a signature handler.
        /// </summary>
        protected internal void LoadIssuer(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            if (Elem is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
                SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = Elem as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
                MessageHeader.SignedValue = request.Signed;
                MessageHeader.ConsentValue = request.Consent;
                MessageHeader.DestinationValue = request.Destination;
                MessageHeader.IdValue = request.ID;
                MessageHeader.IssueInstantValue = ValueUtilities.FormatDateTime(request.IssueInstant);
                MessageHeader.VersionValue = request.Version;
                MessageHeader.IssuerNameIdCore.AssignNative(request.Issuer, FEncryptionHandler);
            } else if (Elem is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
                SBXMLSAMLProtocol.TElSAMLStatusResponseType response = Elem as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
                MessageHeader.SignedValue = response.Signed;
                MessageHeader.ConsentValue = response.Consent;
                MessageHeader.DestinationValue = response.Destination;
                MessageHeader.IdValue = response.ID;
                MessageHeader.IssueInstantValue = ValueUtilities.FormatDateTime(response.IssueInstant);
                MessageHeader.VersionValue = response.Version;
                MessageHeader.InResponseToValue = response.InResponseTo;
                MessageHeader.IssuerNameIdCore.AssignNative(response.Issuer, FEncryptionHandler);
            } else {
                throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
            }
        }

        /// <summary>
        /// Refills the header from the element loaded with the signature handler, now including the
        /// validation result and signing certificate, then dispatches on the concrete type, sets
        /// ContentTypeCodeValue (1 to 10 for request kinds, 11 for any status response) and copies
        /// that kind's details. An unknown request kind, or an element that is neither request nor
        /// response, throws the invalid-input error.
        /// </summary>
        protected internal void LoadData(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
            SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
            if (Elem is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
                request = Elem as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
                MessageHeader.SignedValue = request.Signed;
                if (request.Handler != null) {
                    // Only an element that carries a handler, which happens when it was loaded
                    // with FSignHandler, yields a validation result and a signing certificate.
                    MessageHeader.ValidationResultValue = SamlBindingConverters.ConvertSignatureValidity((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult);
                    SetSigningCertificate((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
                }
                MessageHeader.ConsentValue = request.Consent;
                MessageHeader.DestinationValue = request.Destination;
                MessageHeader.IdValue = request.ID;
                MessageHeader.IssueInstantValue = ValueUtilities.FormatDateTime(request.IssueInstant);
                MessageHeader.VersionValue = request.Version;
                MessageHeader.IssuerNameIdCore.AssignNative(request.Issuer, FEncryptionHandler);
                SBXMLSAMLProtocol.TElSAMLAuthnQueryElement authnQuery;
                SBXMLSAMLProtocol.TElSAMLAttributeQueryElement attributeQuery;
                SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement authzQuery;
                SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authnRequest;
                NativeSamlAttribute attribute;
                int index, limit;
                // The tests run in this order and `is` also matches derived types, so a type
                // tested later is reached only if it does not derive from one tested earlier.
                if (Elem is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement) {
                    MessageHeader.ContentTypeCodeValue = 1;
                    AssertionReferences = ValueUtilities.Empty();
                    // References are joined with CRLF and no trailing separator: IDs a, b, c give
                    // "a\r\nb\r\nc"; with none the result stays empty.
                    limit = (Elem as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).ReferenceCount - 1;
                    index = 0;
                    if (index <= limit) {
                        limit++;
                        do {
                            AssertionReferences += (Elem as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)[index].Value;
                            if (index < (Elem as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).ReferenceCount - 1) {
                                AssertionReferences += "\r\n";
                            }
                            index++;
                        } while (index != limit);
                    }
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement) {
                    MessageHeader.ContentTypeCodeValue = 2;
                    LoadSubject((Elem as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject, MessageHeader.SubjectNameIdCore, SubjectConfirmations);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement) {
                    MessageHeader.ContentTypeCodeValue = 3;
                    authnQuery = Elem as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement;
                    LoadSubject(authnQuery.Subject, MessageHeader.SubjectNameIdCore, SubjectConfirmations);
                    AuthnQuery.AssignNative(authnQuery);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement) {
                    MessageHeader.ContentTypeCodeValue = 4;
                    attributeQuery = Elem as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement;
                    LoadSubject(attributeQuery.Subject, MessageHeader.SubjectNameIdCore, SubjectConfirmations);
                    Attributes.Clear();
                    limit = attributeQuery.AttributeCount - 1;
                    index = 0;
                    if (index <= limit) {
                        limit++;
                        do {
                            attribute = new NativeSamlAttribute();
                            try {
                                attribute.AssignNative(attributeQuery[index], FEncryptionHandler);
                                Attributes.Add(attribute);
                            }
                            finally {
                                object disposable = attribute;
                                ValueUtilities.DisposeAndNull(ref disposable);
                                attribute = (NativeSamlAttribute)disposable;
                            }
                            index++;
                        } while (index != limit);
                    }
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) {
                    MessageHeader.ContentTypeCodeValue = 5;
                    authzQuery = Elem as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement;
                    LoadSubject(authzQuery.Subject, MessageHeader.SubjectNameIdCore, SubjectConfirmations);
                    AuthzDecisionQuery.AssignNative(authzQuery);
                    // Evidence is optional; without it FAssertionsList stays null and
                    // AssertionCount 0, as LoadFromString set them.
                    if (authzQuery.Evidence != null) {
                        LoadAssertions(authzQuery.Evidence);
                    }
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement) {
                    MessageHeader.ContentTypeCodeValue = 6;
                    authnRequest = Elem as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement;
                    LoadSubject(authnRequest.Subject, MessageHeader.SubjectNameIdCore, SubjectConfirmations);
                    LoadConditions(authnRequest.Conditions, Conditions);
                    // IdpList is refreshed only when scoping is present; otherwise it keeps
                    // whatever it held before this load.
                    if (authnRequest.Scoping != null) {
                        LoadIDPList(authnRequest.Scoping.IDPList, IdpList);
                    }
                    // Receives the Conditions collection just filled above, so LoadConditions must
                    // run first.
                    AuthnRequest.AssignNative(Conditions, authnRequest);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement) {
                    MessageHeader.ContentTypeCodeValue = 7;
                    // These kinds hand their whole element, together with the encryption handler,
                    // to their own state object.
                    ManageNameIdRequest.AssignNative(Elem as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, FEncryptionHandler);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement) {
                    MessageHeader.ContentTypeCodeValue = 8;
                    LogoutRequest.AssignNative(Elem as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, FEncryptionHandler);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement) {
                    MessageHeader.ContentTypeCodeValue = 9;
                    NameIdMapping.AssignNative(Elem as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, FEncryptionHandler);
                } else if (Elem is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement) {
                    MessageHeader.ContentTypeCodeValue = 10;
                    Artifact = (Elem as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact;
                } else {
                    throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
                }
            } else if (Elem is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
                MessageHeader.ContentTypeCodeValue = 11;
                response = Elem as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
                MessageHeader.SignedValue = response.Signed;
                if (response.Handler != null) {
                    MessageHeader.ValidationResultValue = SamlBindingConverters.ConvertSignatureValidity((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult);
                    SetSigningCertificate((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
                }
                MessageHeader.ConsentValue = response.Consent;
                MessageHeader.DestinationValue = response.Destination;
                MessageHeader.IdValue = response.ID;
                MessageHeader.IssueInstantValue = ValueUtilities.FormatDateTime(response.IssueInstant);
                MessageHeader.VersionValue = response.Version;
                MessageHeader.InResponseToValue = response.InResponseTo;
                MessageHeader.IssuerNameIdCore.AssignNative(response.Issuer, FEncryptionHandler);
                StatusResponse.AssignNative(response, FEncryptionHandler);
                // Only a full Response element has its assertions listed; other status responses
                // leave the list null and the count 0.
                if (Elem is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                    LoadAssertions(Elem);
                }
            } else {
                throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
            }
        }

        /// <summary>
        /// Prepares the assertion state for one entry of FAssertionsList: clears it, decrypts an
        /// encrypted assertion in place through FEncryptionHandler, records the assertion kind and,
        /// for an assertion element, copies its contents. A null entry matches no branch, so only
        /// the clearing happens.
        /// </summary>
        protected internal void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionType Assert)
        {
            Assertion.ResetDefaults();
            Conditions.Clear();
            Statements.Clear();
            Attributes.Clear();
            if (Assert is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement) {
                SBXMLSAMLCore.TElSAMLEncryptedAssertionElement encrypted = Assert as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement;
                // The encryption certificate name and subject are cleared before decryption so
                // that only values reported while decrypting this assertion remain.
                EncryptionCertificateName = "";
                EncryptionSubjectRdn = "";
                Assertion.EncryptedContent = encrypted.EncryptedElement.TextValue;
                encrypted.EncryptedElement.Handler = FEncryptionHandler;
                encrypted.Decrypt();
            }
            if (Assert is SBXMLSAMLCore.TElSAMLAssertionIDRefElement) {
                // Kinds: 0 for an ID reference, 1 for a URI reference, 2 for an assertion element
                // and 3 for one that is an encrypted assertion element.
                Assertion.AssertionType = 0;
                Assertion.IdRef = (Assert as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value;
            } else if (Assert is SBXMLSAMLCore.TElSAMLAssertionURIRefElement) {
                Assertion.AssertionType = 1;
                Assertion.UriRef = (Assert as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value;
            } else if (Assert is SBXMLSAMLCore.TElSAMLAssertionElement) {
                if (Assert is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement) {
                    Assertion.AssertionType = 3;
                } else {
                    Assertion.AssertionType = 2;
                }
                LoadPinnedAssertion(Assert as SBXMLSAMLCore.TElSAMLAssertionElement);
            }
        }

        /// <summary>
        /// Rebuilds the library certificate storage from KnownCertificates, so changes to the list
        /// take effect at the next load that validates signatures.
        /// </summary>
        protected internal void RefreshKnownCertificates()
        {
            FNativeCertificates.Clear();
            int index;
            int limit = KnownCertificates.Count - 1;
            index = 0;
            if (index <= limit) {
                limit++;
                do {
                    FNativeCertificates.Add((SBX509.TElX509Certificate)KnownCertificates[index].NativeCertificate, true);
                    index++;
                } while (index != limit);
            }
        }

        /// <summary>
        /// Signature-found event of a signature handler. It stores the signature's
        /// canonicalization, signature and digest methods and flag bits in Holder, then lets the
        /// listener decide whether to validate: validate is packed into an array the listener can
        /// write to and is read back afterwards. Target is 1 when the sender is FSignHandler and 2
        /// otherwise. When the sender is a signature handler, useDefaultHandler is always cleared;
        /// any other sender returns with nothing changed.
        /// </summary>
        protected internal void HandleSignatureFound(object sender, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, ref bool validate, ref bool useDefaultHandler)
        {
            SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
            if (handler == null) {
                return;
            }
            Holder.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(handler.CanonicalizationMethod);
            Holder.Flags = 0;
            if (handler.SignatureAfterIssuer) {
                Holder.Flags = Holder.Flags | 1;
            }
            if (handler.SignatureBeforeDescriptor) {
                Holder.Flags = Holder.Flags | 2;
            }
            Holder.SigMethod = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
            Holder.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
            if (Listener != null) {
                int target = sender != (object)FSignHandler ? 2 : 1;
                bool[] packed = ValueUtilities.PackBool(validate);
                Listener.FireSignatureFound(target, issuerRdn, serialNumber, subjectKeyId, certFound, packed);
                validate = ValueUtilities.UnpackBool(packed);
            }
            useDefaultHandler = false;
        }

        /// <summary>
        /// Reports a finished signature check and lets the listener override the result: the
        /// library value is converted to the component's integer form, passed in an array, and
        /// converted back, so a listener that leaves the array alone keeps the original result.
        /// Without a listener nothing changes.
        /// </summary>
        protected internal void tsbsamlxmlSignatureValidatedEventCallback(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity ValidationResult)
        {
            if (Listener != null) {
                int target = Sender != (object)FSignHandler ? 2 : 1;
                int[] packed = ValueUtilities.PackInt(SamlBindingConverters.ConvertSignatureValidity(ValidationResult));
                Listener.FireSignatureValidated(target, IssuerRDN, SerialNumber, SubjectKeyID, packed);
                ValidationResult = SamlBindingConverters.ConvertSignatureValidityBack(ValueUtilities.UnpackInt(packed));
            }
        }

        /// <summary>
        /// Runs when the library has a decryptor ready. It stores the encryption and digest
        /// algorithms in Holder, then walks the encrypted key's key info and, for each X509 entry,
        /// gathers issuer name and serial, subject key ID, subject name and certificate bytes and
        /// reports them to the listener through FireEncrypted.
        /// </summary>
        protected internal void tsbsamlxmlDecryptorPreparedEventCallback(object Sender, ref SBXMLEnc.TElXMLDecryptor Decryptor)
        {
            SamlMessageLoader.CertBuffer certBuffer;
            int index;
            string issuerRdn, subjectRdn;
            byte[] serial, subjectKeyId;
            int size;
            bool needCredential;
            bool[] packed;
            bool reported;
            certBuffer = default(SamlMessageLoader.CertBuffer);
            subjectKeyId = null;
            reported = false;
            Holder.EncryptionMethod = Decryptor.EncryptedData.EncryptionMethod.Algorithm;
            Holder.DigestMethod = Decryptor.EncryptedData.EncryptionMethod.DigestMethod;
            int limit = Decryptor.EncryptedData.EncryptedKey.KeyInfo.Count - 1;
            index = 0;
            if (index <= limit) {
                limit++;
                do {
                    // Only X509 data entries are inspected; other key info kinds are skipped.
                    if (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data) {
                        issuerRdn = "";
                        subjectRdn = "";
                        serial = ValueUtilities.EmptyBytes();
                        EncryptionCertificateName = "";
                        EncryptionSubjectRdn = "";
                        // Only the first issuer/serial pair, subject key ID and subject name of an
                        // entry are used.
                        if ((Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).IssuerSerialCount > 0) {
                            issuerRdn = (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data)[0].SaveToDNString();
                            serial = (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).get_SerialNumbers(0);
                        }
                        if ((Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).SKICount > 0) {
                            subjectKeyId = (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).get_SKIs(0);
                        }
                        if ((Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).SubjectRDNCount > 0) {
                            subjectRdn = (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).get_SubjectRDNs(0).SaveToDNString();
                        }
                        if ((Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).Certificate != null) {
                            // The first save runs with size 0; the buffer is resized to the size
                            // it reports and saved again, then trimmed to the final size.
                            size = 0;
                            (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).Certificate.SaveToBuffer(ref certBuffer.Buffer, ref size);
                            certBuffer.Buffer = ValueUtilities.ResizeBytes(certBuffer.Buffer, size);
                            (Decryptor.EncryptedData.EncryptedKey.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data).Certificate.SaveToBuffer(ref certBuffer.Buffer, ref size);
                            certBuffer.Buffer = ValueUtilities.ResizeBytes(certBuffer.Buffer, size);
                        }
                        if (Listener != null) {
                            reported = true;
                            // needCredential is true when no encryption certificate is configured,
                            // or when the configured one does not match this entry by
                            // MatchCertificate's rules.
                            needCredential = (EncryptionCertificate != null && EncryptionCertificate.NativeCertificate != null) ? !MatchCertificate(ref certBuffer, EncryptionCertificate.NativeCertificate, issuerRdn, serial, subjectKeyId, subjectRdn, certBuffer.Buffer) : true;
                            EncryptionCertificateName = ValueUtilities.EncodeBytes(certBuffer.Buffer, 0, certBuffer.Buffer != null ? certBuffer.Buffer.Length : 0);
                            EncryptionSubjectRdn = subjectRdn;
                            // The listener's answer starts as false; if it stays false the loop
                            // stops after this entry, so later X509 entries are reported only
                            // while the listener sets it to true.
                            packed = ValueUtilities.PackBool(false);
                            Listener.FireEncrypted(issuerRdn, serial, subjectKeyId, needCredential, packed);
                            if (!ValueUtilities.UnpackBool(packed)) {
                                break;
                            }
                        }
                    }
                    index++;
                } while (index != limit);
            }
            // If no X509 entry reached the listener, it still gets one FireEncrypted call with
            // empty identifiers and needCredential true.
            if (!reported && Listener != null) {
                packed = ValueUtilities.PackBool(false);
                Listener.FireEncrypted("", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), true, packed);
            }
            // When the key-encryption key data is X509 data without a certificate, the configured
            // encryption certificate is attached to it.
            if (Decryptor.KeyEncryptionKeyData is SBXMLSec.TElXMLKeyInfoX509Data && (Decryptor.KeyEncryptionKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate == null && EncryptionCertificate != null && EncryptionCertificate.NativeCertificate != null) {
                (Decryptor.KeyEncryptionKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate = EncryptionCertificate.NativeCertificate;
            }
        }

        /// <summary>
        /// Redirect binding signature event: the listener is told with target 3 and empty serial
        /// and key ID, and its answer, starting as true, becomes the return value. VerificationKey
        /// is read after the listener returns, so a key set from inside the listener is the one
        /// given to the binding. Without a listener the result is true.
        /// </summary>
        protected internal bool HandleRedirectSignatureFound(object sender, string issuerRdn, string detail1, string detail2, byte[] detailData, bool certFound)
        {
            bool result;
            if (Listener != null) {
                bool[] packed = ValueUtilities.PackBool(true);
                Listener.FireSignatureFound(3, issuerRdn, ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), certFound, packed);
                result = ValueUtilities.UnpackBool(packed);
                if (VerificationKey != null && VerificationKey.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
                    (sender as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = VerificationKey.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
                }
            } else {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Getters below return the live state objects the load fills, not snapshots; the
        /// collection getters return the Ref fields.
        /// </summary>
        public SubjectConfirmationCollection GetSubjectConfirmations()
        {
            return SubjectConfirmationsRef;
        }

        public string GetAssertionReferences()
        {
            return AssertionReferences;
        }

        public CertificateEntry GetSigningCert()
        {
            return SigningCertificate;
        }

        public NameIdRequestCore GetManageNameIdRequest()
        {
            return ManageNameIdRequest;
        }

        /// <summary>
        /// Refilled by LoadConditions on AuthnRequest loads and by PinAssertion.
        /// </summary>
        public ConditionCollection GetConditions()
        {
            return ConditionsRef;
        }

        public AssertionStatementCollection GetStatements()
        {
            return StatementsRef;
        }

        public LogoutRequestCore GetLogoutRequest()
        {
            return LogoutRequest;
        }

        public bool GetSignatureValidationEnabled()
        {
            return SignatureValidationEnabled;
        }

        public AuthnQueryState GetAuthnQuery()
        {
            return AuthnQuery;
        }

        public string GetArtifact()
        {
            return Artifact;
        }

        public NameIdMappingRequestCore GetNameIdMapping()
        {
            return NameIdMapping;
        }

        public AuthzDecisionQueryState GetAuthzDecisionQuery()
        {
            return AuthzDecisionQuery;
        }

        public ArtifactState GetArtifactMessage()
        {
            return ArtifactMessage;
        }

        public ResponseCore GetStatusResponse()
        {
            return StatusResponse;
        }

        public AuthnRequestState GetAuthnRequest()
        {
            return AuthnRequest;
        }

        public AssertionCore GetAssertion()
        {
            return Assertion;
        }

        /// <summary>
        /// Set by LoadAssertions and reset to 0 at the start of each load; PinAssertion accepts
        /// indexes below it.
        /// </summary>
        public int GetAssertionCount()
        {
            return AssertionCount;
        }

        public CertificateEntry GetEncryptionCert()
        {
            return EncryptionCertificate;
        }

        public SamlAttributeCollection GetAttributes()
        {
            return AttributesRef;
        }

        public IdpEntryCollection GetIdpList()
        {
            return IdpListRef;
        }

        public bool GetBindingDetectionEnabled()
        {
            return BindingDetectionEnabled;
        }

        public CryptoKey2 GetKeyMaterial()
        {
            return VerificationKey;
        }

        public BindingState GetBindingSettings()
        {
            return BindingSettings;
        }

        public ProxyOptions GetExtraSettings()
        {
            return ExtraSettings;
        }

        public SocketSettingsStore GetProtocolSettings()
        {
            return ProtocolSettings;
        }

        public TlsSettingsData GetProfileSettings()
        {
            return ProfileSettings;
        }

        public CertificateList2 GetKnownCertificates()
        {
            return KnownCertificatesRef;
        }

        /// <summary>
        /// Copies the given list into the component's own list instead of keeping the caller's
        /// object. Passing the reference the getter returned does nothing; null empties the list
        /// and makes the getter return null until a non-null list is set.
        /// </summary>
        public void SetKnownCertificates(CertificateList2 value)
        {
            if (value != KnownCertificatesRef) {
                if (StreamUtils.IsNotNull(value)) {
                    KnownCertificates.CopyFrom((ObjectCollection)value);
                    KnownCertificatesRef = KnownCertificates;
                } else {
                    KnownCertificates.Clear();
                    KnownCertificatesRef = null;
                }
            }
        }

        /// <summary>
        /// Disposes the current key and, for a non-null value, stores a new CryptoKey2 filled by
        /// CopyFrom rather than the caller's object. Read when a Redirect binding is built and in
        /// its signature event.
        /// </summary>
        public void SetKeyMaterial(CryptoKey2 value)
        {
            object disposable = VerificationKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            VerificationKey = (CryptoKey2)disposable;
            if (StreamUtils.IsNotNull(value)) {
                VerificationKey = new CryptoKey2();
                VerificationKey.CopyFrom((CloneableItem)value);
            }
        }

        public void SetBindingDetectionEnabled(bool value)
        {
            BindingDetectionEnabled = value;
        }

        public void SetSignatureValidationEnabled(bool value)
        {
            SignatureValidationEnabled = value;
        }

        /// <summary>
        /// Disposes the current entry and, for a non-null value, stores a new entry filled by
        /// CopyFrom. Read when the encryption handler is built and during decryption.
        /// </summary>
        public void SetEncryptionCert(CertificateEntry value)
        {
            object disposable = EncryptionCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptionCertificate = (CertificateEntry)disposable;
            if (StreamUtils.IsNotNull(value)) {
                EncryptionCertificate = new CertificateEntry();
                EncryptionCertificate.CopyFrom((CloneableItem)value);
            }
        }

        /// <summary>
        /// Disposes the previous entry; for a non-null certificate it creates a new entry and
        /// clones the certificate into its native certificate. Each load calls it with null first,
        /// so a message whose element has no handler leaves SigningCertificate null.
        /// </summary>
        public void SetSigningCertificate(SBX509.TElX509Certificate Value)
        {
            object disposable = SigningCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificate = (CertificateEntry)disposable;
            if (StreamUtils.IsNotNull(Value)) {
                SigningCertificate = new CertificateEntry();
                Value.Clone((SBX509.TElX509Certificate)SigningCertificate.NativeCertificate, false);
            }
        }

        public MessageCore GetHeader()
        {
            return MessageHeader;
        }

        /// <summary>
        /// Body, EncryptionCert and EncryptionSubjectRDN report the last loaded message and
        /// decryption details; the two flag keys report their values; names match without regard to
        /// case and any other name goes to the base class. Body decodes RawData as UTF-8, so after
        /// an artifact load it returns the artifact bytes as text.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "Body")) {
                result = GetConverter().FormatString(SBStrUtils.__Global.UTF8ToStr(RawData));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionCert")) {
                result = GetConverter().FormatString(EncryptionCertificateName);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionSubjectRDN")) {
                result = GetConverter().FormatString(EncryptionSubjectRdn);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidateSignatureReferences")) {
                result = GetConverter().FormatBool(ValidateReferences);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "OpportunisticCertLookup")) {
                result = GetConverter().FormatBool(OpportunisticLookup);
            } else {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Only the two flag keys are stored here; any other key, including the readable ones
        /// above, is passed to the base class. Flag changes apply at the next load.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "ValidateSignatureReferences")) {
                ValidateReferences = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "OpportunisticCertLookup")) {
                OpportunisticLookup = GetConverter().ParseBoolValue(value);
            } else {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// Base state is cleared before this component's own.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        /// <summary>
        /// Creates every sub-object before calling ResetState, which touches all of them; each Ref
        /// field starts as the same instance as its working field. The listener is set only when
        /// the owner implements IEncryptedSignatureEvents. Library SAML support and the retriever
        /// registrar are initialized last.
        /// </summary>
        public SamlMessageLoader(object owner, object context) : base(owner, context)
        {
            if (owner is IEncryptedSignatureEvents) {
                Listener = (IEncryptedSignatureEvents)owner;
            }
            MessageHeader = new MessageCore();
            ExtraSettings = new ProxyOptions();
            ProtocolSettings = new SocketSettingsStore();
            ProfileSettings = new TlsSettingsData();
            KnownCertificates = new CertificateList2();
            KnownCertificatesRef = KnownCertificates;
            FNativeCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            Conditions = new ConditionCollection();
            ConditionsRef = Conditions;
            Statements = new AssertionStatementCollection();
            StatementsRef = Statements;
            SubjectConfirmations = new SubjectConfirmationCollection();
            SubjectConfirmationsRef = SubjectConfirmations;
            Attributes = new SamlAttributeCollection();
            AttributesRef = Attributes;
            IdpList = new IdpEntryCollection();
            IdpListRef = IdpList;
            SigningCertificate = null;
            EncryptionCertificate = null;
            VerificationKey = null;
            FEncryptionHandler = null;
            FSignHandler = null;
            FLoadedDoc = null;
            FLoadedElement = null;
            ManageNameIdRequest = new NameIdRequestCore();
            LogoutRequest = new LogoutRequestCore();
            AuthnQuery = new AuthnQueryState();
            NameIdMapping = new NameIdMappingRequestCore();
            AuthzDecisionQuery = new AuthzDecisionQueryState();
            ArtifactMessage = new ArtifactState();
            StatusResponse = new ResponseCore();
            AuthnRequest = new AuthnRequestState();
            Assertion = new AssertionCore();
            BindingSettings = new BindingState();
            ResetState();
            SBXMLSAMLCore.__Global.Initialize();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Disposes every owned object and nulls its field, then disposes the base.
        /// </summary>
        public override void DisposeManaged()
        {
            object disposable = BindingSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            BindingSettings = (BindingState)disposable;
            disposable = SigningCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificate = (CertificateEntry)disposable;
            disposable = ManageNameIdRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            ManageNameIdRequest = (NameIdRequestCore)disposable;
            disposable = Conditions;
            ValueUtilities.DisposeAndNull(ref disposable);
            Conditions = (ConditionCollection)disposable;
            disposable = Statements;
            ValueUtilities.DisposeAndNull(ref disposable);
            Statements = (AssertionStatementCollection)disposable;
            disposable = LogoutRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            LogoutRequest = (LogoutRequestCore)disposable;
            disposable = AuthnQuery;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthnQuery = (AuthnQueryState)disposable;
            disposable = NameIdMapping;
            ValueUtilities.DisposeAndNull(ref disposable);
            NameIdMapping = (NameIdMappingRequestCore)disposable;
            disposable = AuthzDecisionQuery;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthzDecisionQuery = (AuthzDecisionQueryState)disposable;
            disposable = ArtifactMessage;
            ValueUtilities.DisposeAndNull(ref disposable);
            ArtifactMessage = (ArtifactState)disposable;
            disposable = StatusResponse;
            ValueUtilities.DisposeAndNull(ref disposable);
            StatusResponse = (ResponseCore)disposable;
            disposable = AuthnRequest;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthnRequest = (AuthnRequestState)disposable;
            disposable = Assertion;
            ValueUtilities.DisposeAndNull(ref disposable);
            Assertion = (AssertionCore)disposable;
            disposable = EncryptionCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptionCertificate = (CertificateEntry)disposable;
            disposable = Attributes;
            ValueUtilities.DisposeAndNull(ref disposable);
            Attributes = (SamlAttributeCollection)disposable;
            disposable = SubjectConfirmations;
            ValueUtilities.DisposeAndNull(ref disposable);
            SubjectConfirmations = (SubjectConfirmationCollection)disposable;
            disposable = IdpList;
            ValueUtilities.DisposeAndNull(ref disposable);
            IdpList = (IdpEntryCollection)disposable;
            disposable = VerificationKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            VerificationKey = (CryptoKey2)disposable;
            disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FLoadedElement;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedElement = (SBXMLSAMLCore.TElSAMLElement)disposable;
            disposable = FLoadedDoc;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedDoc = (SBXMLCore.TElXMLDOMDocument)disposable;
            disposable = FSignHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSignHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = KnownCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            KnownCertificates = (CertificateList2)disposable;
            disposable = FNativeCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            disposable = ExtraSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            ExtraSettings = (ProxyOptions)disposable;
            disposable = ProtocolSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            ProtocolSettings = (SocketSettingsStore)disposable;
            disposable = ProfileSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            ProfileSettings = (TlsSettingsData)disposable;
            disposable = MessageHeader;
            ValueUtilities.DisposeAndNull(ref disposable);
            MessageHeader = (MessageCore)disposable;
            base.DisposeManaged();
        }

        /// <summary>
        /// Reads the stream, decodes it as UTF-8 and passes the text to LoadFromString; the stream
        /// is not disposed here.
        /// </summary>
        public void LoadFromStream(System.IO.Stream source)
        {
            byte[] data = SBStreams.__Global.StreamReadAll(source);
            string text = SBStrUtils.__Global.UTF8ToStr(data);
            LoadFromString(text);
        }

        /// <summary>
        /// Main load path. It clears per-message results, disposes the previous handlers, element
        /// and document, builds an encryption handler and, when validation is on, a signature
        /// handler, then either decodes a binding or takes the input as XML. An artifact stops
        /// after it is parsed; other messages are parsed into FLoadedDoc, classified as request or
        /// response, and loaded twice: once to read the issuer and again with the signature handler
        /// to read all data.
        /// </summary>
        public void LoadFromString(string input)
        {
            SBXMLSAMLBind.TSBSAMLDataType dataType;
            short bindingFlag;
            string bindingInfo;
            SBXMLSAMLBind.TElSAMLBinding binding;
            string message = null;
            byte[] artifactData = null;
            InputData = input;
            // Per-message results are cleared at the start of every load; collections such as
            // IdpList, Attributes and Conditions are refilled only by the branches that use them.
            MessageHeader.ContentTypeCodeValue = 0;
            MessageHeader.ContentTypeStringValue = "";
            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
            bindingFlag = (short)1;
            AssertionCount = 0;
            FAssertionsList = null;
            MessageHeader.ValidationResultValue = 0;
            SetSigningCertificate(null);
            binding = null;
            System.IO.MemoryStream stream;
            SBXMLSAMLBind.TElSAMLArtifact artifact;
            SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
            SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
            int[] packed;
            object disposable = FEncryptionHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEncryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FSignHandler;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSignHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)disposable;
            disposable = FLoadedElement;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedElement = (SBXMLSAMLCore.TElSAMLElement)disposable;
            disposable = FLoadedDoc;
            ValueUtilities.DisposeAndNull(ref disposable);
            FLoadedDoc = (SBXMLCore.TElXMLDOMDocument)disposable;
            FEncryptionHandler = null;
            FSignHandler = null;
            FLoadedElement = null;
            FLoadedDoc = null;
            try {
                // The decryptor-prepared callback is attached so that each decryption during this
                // load can report key info to the listener.
                FEncryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
                (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).OnXMLDecryptorPrepared += new SBXMLSAMLCore.TSBSAMLXMLDecryptorPreparedEvent(tsbsamlxmlDecryptorPreparedEventCallback);
                if (EncryptionCertificate != null) {
                    (FEncryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = EncryptionCertificate.NativeCertificate;
                }
                // Known certificates are pushed to the native store before the handler receives
                // it. Certificate validation is off, failures do not throw, and offline mode is
                // on; results arrive through the two events wired below.
                if (SignatureValidationEnabled) {
                    RefreshKnownCertificates();
                    FSignHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = ValidateReferences;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateCertificate = false;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ThrowExceptionOnFailure = false;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OfflineMode = true;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).KnownCertStorage = FNativeCertificates;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OpportunisticCertLookup = OpportunisticLookup;
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
                    (FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(tsbsamlxmlSignatureValidatedEventCallback);
                }
                if (BindingDetectionEnabled) {
                    BindingSettings.ResetFields();
                    // Detection order is Redirect, then POST (which inspects the input as UTF-8
                    // bytes), then SOAP; the first that reports a data type wins, with binding
                    // flags 8, 16 and 2.
                    dataType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(InputData, out bindingInfo);
                    if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
                        binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                        bindingFlag = (short)8;
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).FireSignatureExceptions = false;
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).OnRedirectBinderSignatureFound += new SBXMLSAMLBind.TSBSAMLRedirectBinderSignatureFound(HandleRedirectSignatureFound);
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).VerifySignatures = BindingSettings.VerifySignatures;
                        // The key is given to the binding before loading only when verification is
                        // requested and a public key is held.
                        if ((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).VerifySignatures && VerificationKey != null && VerificationKey.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
                            (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = VerificationKey.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
                        }
                    } else {
                        dataType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(InputData), out bindingInfo);
                        if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
                            binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                            bindingFlag = (short)16;
                            (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = SamlBindingConverters.POSTBindingModeToEnum(BindingSettings.PostMode);
                        } else {
                            dataType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(InputData, out bindingInfo);
                            if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
                                binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
                                bindingFlag = (short)2;
                            }
                        }
                    }
                    // With detection on, input matching no binding is rejected rather than parsed
                    // as bare XML.
                    if (binding == null) {
                        throw new SecureBlackboxErrorBase(30408706, "Invalid binding type");
                    }
                    // message stays null for an artifact; only artifactData is set.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) {
                        message = binding.LoadRequest(InputData);
                    } else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse) {
                        message = binding.LoadResponse(InputData);
                    } else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact) {
                        artifactData = binding.LoadArtifact(InputData);
                    }
                    if (binding is SBXMLSAMLBind.TElSAMLRedirectBinding) {
                        BindingSettings.Url = (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).URL;
                        BindingSettings.Encoding = (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Encoding;
                        BindingSettings.RelayState = (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState;
                        BindingSettings.SignatureAlgorithm = (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg;
                        BindingSettings.Signed = (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Signed;
                        BindingSettings.SetValidationResult(CryptoHelpers.ConvertPublicKeyVerificationResult((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).LastValidationResult));
                        // Redirect validation results are reported with target 3 and empty
                        // identifiers.
                        if (Listener != null) {
                            packed = ValueUtilities.PackInt(BindingSettings.GetValidationResult());
                            Listener.FireSignatureValidated(3, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), packed);
                        }
                    } else if (binding is SBXMLSAMLBind.TElSAMLPOSTBinding) {
                        BindingSettings.Url = (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).URL;
                        BindingSettings.RelayState = (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState;
                        BindingSettings.Body = (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Body;
                    }
                    BindingSettings.BindingType = SamlBindingConverters.BindingFlagToIndex(bindingFlag);
                    DataType = SamlBindingConverters.DataTypeEnumToInt(dataType);
                    BindingInfo = bindingInfo;
                    // An artifact carries no XML to parse, so after ArtifactMessage is filled the
                    // method returns: FLoadedElement stays null and PinAssertion will report that
                    // no data is loaded.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact) {
                        RawData = artifactData;
                        artifact = new SBXMLSAMLBind.TElSAMLArtifact();
                        try {
                            artifact.LoadFromBuffer(artifactData);
                            ArtifactMessage.AssignNative(artifact);
                        }
                        finally {
                            disposable = artifact;
                            ValueUtilities.DisposeAndNull(ref disposable);
                            artifact = (SBXMLSAMLBind.TElSAMLArtifact)disposable;
                        }
                        return;
                    }
                    RawData = SBStrUtils.__Global.StrToUTF8(message);
                } else {
                    // Without detection the input is parsed as XML as given.
                    BindingSettings.BindingType = 0;
                    DataType = 0;
                    BindingInfo = "";
                    RawData = SBStrUtils.__Global.StrToUTF8(InputData);
                }
                FLoadedDoc = new SBXMLCore.TElXMLDOMDocument();
                try {
                    stream = new System.IO.MemoryStream();
                    try {
                        // A null RawData is written as zero bytes, so the document load sees an
                        // empty stream.
                        stream.Write(RawData, 0, RawData != null ? RawData.Length : 0);
                        stream.Position = 0L;
                        FLoadedDoc.LoadFromStream((System.IO.Stream)stream);
                    }
                    finally {
                        disposable = stream;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        stream = (System.IO.MemoryStream)disposable;
                    }
                    // The root's local name becomes the content type string for every non-artifact
                    // load.
                    MessageHeader.ContentTypeStringValue = FLoadedDoc.DocumentElement.LocalName;
                    // Bare XML has no binding data type, so the root's local name decides: the ten
                    // request names give a request, the four response names a response, anything
                    // else throws.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
                        string rootName = MessageHeader.ContentTypeStringValue;
                        if (SBStrUtils.__Global.StringEquals(rootName, "AssertionIDRequest")
                            || SBStrUtils.__Global.StringEquals(rootName, "SubjectQuery")
                            || SBStrUtils.__Global.StringEquals(rootName, "AuthnQuery")
                            || SBStrUtils.__Global.StringEquals(rootName, "AttributeQuery")
                            || SBStrUtils.__Global.StringEquals(rootName, "AuthzDecisionQuery")
                            || SBStrUtils.__Global.StringEquals(rootName, "AuthnRequest")
                            || SBStrUtils.__Global.StringEquals(rootName, "ManageNameIDRequest")
                            || SBStrUtils.__Global.StringEquals(rootName, "NameIDMappingRequest")
                            || SBStrUtils.__Global.StringEquals(rootName, "LogoutRequest")
                            || SBStrUtils.__Global.StringEquals(rootName, "ArtifactResolve")) {
                            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
                        } else if (SBStrUtils.__Global.StringEquals(rootName, "Response")
                            || SBStrUtils.__Global.StringEquals(rootName, "LogoutResponse")
                            || SBStrUtils.__Global.StringEquals(rootName, "ArtifactResponse")
                            || SBStrUtils.__Global.StringEquals(rootName, "NameIDMappingResponse")) {
                            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
                        } else {
                            throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
                        }
                    }
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) {
                        // A null result from either GetInstance call is rejected just below.
                        request = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(FLoadedDoc);
                        FLoadedElement = request;
                    } else {
                        response = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance(FLoadedDoc);
                        FLoadedElement = response;
                    }
                    if (FLoadedElement == null) {
                        throw new SecureBlackboxErrorBase(30408709, "Invalid input data");
                    }
                    // First pass without a handler: LoadIssuer reads only the header and issuer.
                    // The element is then cleared and loaded again with FSignHandler attached when
                    // validation is on, and LoadData reads everything, including validation
                    // results, from that second pass.
                    FLoadedElement.Handler = null;
                    FLoadedElement.LoadFromXML(FLoadedDoc.DocumentElement);
                    LoadIssuer(FLoadedElement);
                    if (SignatureValidationEnabled) {
                        FLoadedElement.Handler = FSignHandler;
                    }
                    FLoadedElement.Clear();
                    FLoadedElement.LoadFromXML(FLoadedDoc.DocumentElement);
                    LoadData(FLoadedElement);
                    // For a signed message, the message signature's algorithms and flag bits are
                    // written to Holder after loading, replacing any values the signature events
                    // stored during the load.
                    if (MessageHeader.SignedValue && FSignHandler != null) {
                        Holder.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI((FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod);
                        Holder.Flags = 0;
                        if ((FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer) {
                            Holder.Flags = Holder.Flags | 1;
                        }
                        if ((FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor) {
                            Holder.Flags = Holder.Flags | 2;
                        }
                        Holder.SigMethod = SBXMLSec.__Global.SignatureMethodToURI((FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
                        Holder.DigestMethod = SBXMLSec.__Global.DigestMethodToURI((FSignHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
                    }
                }
                finally {
                }
            }
            catch (System.Exception ex) {
                // Only the element and document are released on failure; the handlers stay until
                // the next load or disposal. Every exception, including this class's own errors,
                // is rethrown wrapped.
                disposable = FLoadedElement;
                ValueUtilities.DisposeAndNull(ref disposable);
                FLoadedElement = (SBXMLSAMLCore.TElSAMLElement)disposable;
                disposable = FLoadedDoc;
                ValueUtilities.DisposeAndNull(ref disposable);
                FLoadedDoc = (SBXMLCore.TElXMLDOMDocument)disposable;
                throw new SecureBlackboxErrorBase(ex);
            }
        }

        /// <summary>
        /// Copies the bytes into a memory stream, rewinds it and loads it, so the bytes are decoded
        /// as UTF-8 like any stream; the stream is disposed even if loading throws.
        /// </summary>
        public void LoadFromBytes(byte[] data)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try {
                SBStreams.__Global.StreamWrite((System.IO.Stream)stream, data);
                SBStreams.__Global.StreamSetPosition(stream, 0L);
                LoadFromStream(stream);
            }
            finally {
                object disposable = stream;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Opens the file for reading, loads it through LoadFromStream and disposes the stream
        /// whether or not loading succeeds.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            System.IO.Stream stream = ValueUtilities.OpenFileRead(fileName);
            try {
                LoadFromStream(stream);
            }
            finally {
                object disposable = stream;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Copies one assertion, chosen by zero-based index, from the loaded message into the
        /// assertion state; it needs a non-artifact load that listed at least one assertion. With
        /// AssertionCount 2, indexes 0 and 1 work while 2 or -1 raise the out-of-bounds error.
        /// </summary>
        public void PinAssertion(int index)
        {
            if (FLoadedElement == null || AssertionCount == 0) {
                throw new SecureBlackboxErrorBase(30408710, "Data is not loaded");
            }
            if (index < 0 || index >= AssertionCount) {
                ValueUtilities.ThrowIndexOutOfBounds(index, "Assertion index is out of bounds");
            }
            // An entry that is not an assertion type gives null here, and LoadAssertion then only
            // clears the assertion state.
            SBXMLSAMLCore.TElSAMLAssertionType assertion = FAssertionsList[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            LoadAssertion(assertion);
        }

        /// <summary>
        /// Properties below wrap the getters and setters above and return the same live objects.
        /// </summary>
        public MessageCore Header
        {
            get
            {
                return GetHeader();
            }
        }

        public CertificateEntry SigningCert
        {
            get
            {
                return GetSigningCert();
            }
        }

        public ConditionCollection ConditionSet
        {
            get
            {
                return GetConditions();
            }
        }

        public SamlAttributeCollection AttributeSet
        {
            get
            {
                return GetAttributes();
            }
        }

        public AssertionStatementCollection StatementSet
        {
            get
            {
                return GetStatements();
            }
        }

        public LogoutRequestCore LogoutSetting
        {
            get
            {
                return GetLogoutRequest();
            }
        }

        public AuthnQueryState AuthnQuerySetting
        {
            get
            {
                return GetAuthnQuery();
            }
        }

        public bool BindingDetection
        {
            get
            {
                return GetBindingDetectionEnabled();
            }
            set
            {
                SetBindingDetectionEnabled(value);
            }
        }

        public SubjectConfirmationCollection SubjectConfirmationSet
        {
            get
            {
                return GetSubjectConfirmations();
            }
        }

        public NameIdMappingRequestCore NameIdMappingSetting
        {
            get
            {
                return GetNameIdMapping();
            }
        }

        public BindingState BindingSetting
        {
            get
            {
                return GetBindingSettings();
            }
        }

        public IdpEntryCollection IdpSet
        {
            get
            {
                return GetIdpList();
            }
        }

        public NameIdRequestCore ManageNameIdSetting
        {
            get
            {
                return GetManageNameIdRequest();
            }
        }

        public string AssertionRefs
        {
            get
            {
                return GetAssertionReferences();
            }
        }

        /// <summary>
        /// Reads and writes SignatureValidationEnabled; reference validation itself is controlled
        /// by the ValidateSignatureReferences config key.
        /// </summary>
        public bool ValidateRefs
        {
            get
            {
                return GetSignatureValidationEnabled();
            }
            set
            {
                SetSignatureValidationEnabled(value);
            }
        }

        public AuthzDecisionQueryState AuthzDecisionSetting
        {
            get
            {
                return GetAuthzDecisionQuery();
            }
        }

        public ArtifactState ArtifactSetting
        {
            get
            {
                return GetArtifactMessage();
            }
        }

        /// <summary>
        /// Setting goes through SetKeyMaterial, which stores a new object; getting returns that
        /// stored object.
        /// </summary>
        public CryptoKey2 KeyMaterial
        {
            get
            {
                return GetKeyMaterial();
            }
            set
            {
                SetKeyMaterial(value);
            }
        }

        public ResponseCore StatusSetting
        {
            get
            {
                return GetStatusResponse();
            }
        }

        public AuthnRequestState AuthnRequestSetting
        {
            get
            {
                return GetAuthnRequest();
            }
        }

        public AssertionCore AssertionSetting
        {
            get
            {
                return GetAssertion();
            }
        }

        public int AssertionTotal
        {
            get
            {
                return GetAssertionCount();
            }
        }

        /// <summary>
        /// Setting goes through SetEncryptionCert, which stores a new entry; getting returns that
        /// stored entry.
        /// </summary>
        public CertificateEntry EncryptionCert
        {
            get
            {
                return GetEncryptionCert();
            }
            set
            {
                SetEncryptionCert(value);
            }
        }

        public ProxyOptions ExtraSetting
        {
            get
            {
                return GetExtraSettings();
            }
        }

        public SocketSettingsStore ProtocolSetting
        {
            get
            {
                return GetProtocolSettings();
            }
        }

        public TlsSettingsData ProfileSetting
        {
            get
            {
                return GetProfileSettings();
            }
        }

        /// <summary>
        /// Every instance shares the single Factory2 instance as its value converter, used by
        /// GetConfig and SetConfig to format and parse values.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return SamlMessageLoader.Factory2.Instance77;
        }

        /// <summary>
        /// Decides whether ACert is the certificate described by key info, using the first
        /// identifier present: full certificate bytes, then issuer name plus serial, then subject
        /// name; with none it returns false. Bytes match when the length equals CertificateSize and
        /// contents are equal, reading certBuffer.Buffer, which the caller also passes as ACertBuf;
        /// names compare without regard to case. With empty bytes but issuer and serial present,
        /// the subject is never checked.
        /// </summary>
        internal static bool MatchCertificate(ref SamlMessageLoader.CertBuffer certBuffer, SBX509.TElX509Certificate ACert, string AIssuerRDN, byte[] ASerial, byte[] ASubjectKeyID, string ASubjectRDN, byte[] ACertBuf)
        {
            int certBufLength = ACertBuf != null ? ACertBuf.Length : 0;
            if (certBufLength > 0) {
                return certBufLength == ACert.CertificateSize && SBBufferUtils.__Global.CompareMem(ACert.CertificateBinary, 0, certBuffer.Buffer, 0, ACert.CertificateSize);
            }
            int issuerLength = AIssuerRDN != null ? AIssuerRDN.Length : 0;
            int serialLength = ASerial != null ? ASerial.Length : 0;
            if (issuerLength > 0 && serialLength > 0) {
                return ValueUtilities.EqualsIgnoreCase(AIssuerRDN, ACert.IssuerRDN.SaveToDNString()) && SBBufferUtils.__Global.CompareMem(ASerial, ACert.SerialNumber);
            }
            int subjectLength = ASubjectRDN != null ? ASubjectRDN.Length : 0;
            if (subjectLength > 0) {
                return ValueUtilities.EqualsIgnoreCase(ASubjectRDN, ACert.SubjectRDN.SaveToDNString());
            }
            return false;
        }

        /// <summary>
        /// Descriptor that creates this component and also serves as its value converter through
        /// GetConverter.
        /// </summary>
        public class Factory2 : SamlNameId.NameIdDescriptor
        {
            public static readonly SamlMessageLoader.Factory2 Instance77;

            protected internal Factory2()
            {
            }

            /// <summary>
            /// The static constructor builds the shared instance returned by GetConverter.
            /// </summary>
            static Factory2()
            {
                Instance77 = new SamlMessageLoader.Factory2();
            }

            public override System.Type GetComponentType()
            {
                return typeof(SamlMessageLoader);
            }

            /// <summary>
            /// Builds a new loader for the given owner; an owner implementing
            /// IEncryptedSignatureEvents receives its events.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new SamlMessageLoader(owner, context);
            }
        }

        /// <summary>
        /// Holds the certificate bytes gathered during decryption so they can be passed by
        /// reference to the buffer save calls and MatchCertificate.
        /// </summary>
        internal struct CertBuffer
        {
            public byte[] Buffer;
        }
    }
}
