/*
 * Parses a SAML request or response from a string, stream, byte array or file and exposes its
 * parts through getters and properties. LoadFromString can first detect a redirect, POST or SOAP
 * binding when RedirectEnabled is set, then builds an XML DOM from the message bytes and picks a
 * request or response element. It parses that element once without a handler to read header
 * fields, then again with the signature handler, after which LoadData copies the contents into the
 * reader's result objects. Assertions from a response or evidence stay in FAssertionsList and are
 * loaded one at a time by LoadAssertionAt or LoadAdviceAssertion. Validation options live in a
 * ValidationSettings object that is reset at the start of each load, and signature events are
 * forwarded to an owner that implements ISignatureEvents.
 */
using System.IO;

namespace CadesSigning
{
    /// <summary>
    /// Holds both the configuration for the next load (certificates, binding flags, validation
    /// options) and the results of the last load. Each LoadFrom* call overwrites the results, so
    /// values read between two loads come only from the most recent one.
    /// </summary>
    public class SamlMessageReader : SamlIdentifier
    {
        /// <summary>
        /// Set in the constructor only when the owner implements ISignatureEvents; when null, the
        /// signature event callbacks do nothing and the native handler's own defaults stand.
        /// </summary>
        protected internal ISignatureEvents SignatureListener;

        /// <summary>
        /// Backs the certificate validity results, validation log, keys, timeout, offline and
        /// reference-check options. It is created in the constructor, reset at the start of every
        /// LoadFromString and freed last in ReleaseFields.
        /// </summary>
        protected internal ValidationSettings Settings;

        /// <summary>
        /// The exact text given to LoadFromString, before any binding decoding; binding detection
        /// and decoding read from this value.
        /// </summary>
        protected internal string RawData;

        protected internal Stream InputStream;

        /// <summary>
        /// Relay state reported by binding detection; set to an empty string when no binding
        /// detection runs.
        /// </summary>
        protected internal string RelayData;

        /// <summary>
        /// Integer form of the detected data type from BindingConverter.DataTypeEnumToInt, or 0
        /// when binding detection is off.
        /// </summary>
        protected internal int DataTypeCode;

        /// <summary>
        /// The message as UTF-8 bytes after binding decoding: the decoded message text, the raw
        /// input when no binding is used, or the artifact bytes for an artifact. The XML parser and
        /// the "Body" setting both read it.
        /// </summary>
        protected internal byte[] MessageBytes;

        /// <summary>
        /// DOM of the current message. It is freed and nulled at the start of each load and freed
        /// again when the load fails, so it is null after a failed or artifact-only load.
        /// </summary>
        protected internal SBXMLCore.TElXMLDOMDocument
            FLoadedDoc;

        /// <summary>
        /// The parsed request or response element; LoadAssertionAt and LoadAdviceAssertion treat
        /// null here as "no data loaded".
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLElement
            FLoadedElement;

        /// <summary>
        /// Assertions of the loaded response or authorization-decision evidence; indexed by
        /// LoadAssertionAt and cleared to null at the start of each load.
        /// </summary>
        protected internal SBLists.ArrayList
            FAssertionsList;

        /// <summary>
        /// Encryption handler created for every load and passed into each AssignNative call, so
        /// encrypted identifiers and assertions can be decrypted with EncryptionCertificate.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLSecurityHandler
            FEncryptionHandler;

        /// <summary>
        /// Signature handler created only when SignatureValidationEnabled is true; it is attached
        /// to the element for the second parse.
        /// </summary>
        protected internal SBXMLSAMLCore.TElSAMLSecurityHandler
            FSignHandler;

        protected internal string InResponseTo;

        protected internal string Destination;

        protected internal string RootElementName;

        /// <summary>
        /// Set by LoadData from the element type: 1 to 10 for the request kinds in the order they
        /// are tested, 11 for any status response, and 0 after a reset or an artifact-only load.
        /// </summary>
        protected internal int RequestKind;

        /// <summary>
        /// Subject of a subject-based query or AuthnRequest; its Ref field below is the alias the
        /// public getter returns.
        /// </summary>
        protected internal ConfirmationList SubjectConfirmations;

        /// <summary>
        /// Points at the same list as SubjectConfirmations from the constructor on, so callers
        /// holding it see every later load refill it.
        /// </summary>
        protected internal ConfirmationList SubjectConfirmationsRef;

        protected internal NameIdentity IssuerId;

        protected internal CertificateInfo SigningCertificate;

        protected internal ConditionItem NameIdManagement;

        protected internal ConfirmationList SubjectConfirmationsStore;

        protected internal ConfirmationList SubjectConfirmationsStoreRef;

        protected internal NameIdentity SubjectNameIdentity;

        protected internal string IssueInstant;

        protected internal SamlConditionList Conditions;

        protected internal SamlConditionList ConditionsRef;

        protected internal NameIdentity SubjectQueryIdentity;

        protected internal SamlAssertionIdRequest AssertionIdRequest;

        protected internal string ConsentValue;

        protected internal string VersionValue;

        protected internal SamlReferenceList AttributeList;

        protected internal SamlReferenceList AttributeListRef;

        protected internal StatementCollection StatementList;

        protected internal StatementCollection StatementListRef;

        protected internal SamlConditionList ConditionsList;

        protected internal SamlConditionList ConditionsListRef;

        protected internal LogoutRequestData LogoutRequest;

        protected internal string RequestIdValue;

        /// <summary>
        /// Defaults to true; when false no signature handler is built and SignatureValidity stays 0
        /// after a load.
        /// </summary>
        protected internal bool SignatureValidationEnabled;

        protected internal AttributeItem AuthnQuery;

        protected internal string ArtifactValue;

        /// <summary>
        /// Result of BindingConverter.BindingToCode for the detected binding, or 0 when binding
        /// detection is off.
        /// </summary>
        protected internal int BindingCodeValue;

        protected internal NameIdItem NameIdMapping;

        /// <summary>
        /// Signed flag of the loaded request or response, set by both LoadIssuer and LoadData.
        /// </summary>
        protected internal bool SignedFlag;

        protected internal SamlAuthzDecisionQuery AuthzDecision;

        protected internal SamlArtifact ArtifactInfo;

        protected internal ResponseInfo StatusResponse;

        protected internal SamlAuthnRequest AuthnRequest;

        protected internal AssertionData AssertionDetails;

        /// <summary>
        /// Number of entries in FAssertionsList; it is 0 when the message carries no assertion
        /// list, and it bounds the indexes accepted by LoadAssertionAt.
        /// </summary>
        protected internal int AssertionCountValue;

        protected internal CertificateInfo EncryptionCertificate;

        protected internal SamlReferenceList AttributesView;

        protected internal SamlReferenceList AttributesViewRef;

        protected internal NameIdentity IssuerIdentity;

        protected internal SamlStatementList IdpEntries;

        protected internal SamlStatementList IdpEntriesRef;

        /// <summary>
        /// Turns on binding detection in LoadFromString; when false the input is parsed directly as
        /// XML.
        /// </summary>
        protected internal bool RedirectEnabledFlag;

        protected internal CertificateInfo RedirectCertificate;

        protected internal BindingOptions RedirectSettings;

        protected internal PostBindingInfo PostSettings;

        /// <summary>
        /// Integer from ConvertSignatureValidity for the loaded request or response; reset to 0 at
        /// the start of each load.
        /// </summary>
        protected internal int SignatureValidity;

        /// <summary>
        /// Empty by default; only a non-empty value is passed to the signature handler as the
        /// moment for validation.
        /// </summary>
        protected internal System.DateTime ValidationMoment;

        /// <summary>
        /// Hands the field to ErrorUtils.FreeObject through an object-typed temporary, since a ref
        /// to T cannot bind to a ref object parameter, then writes the resulting reference back
        /// into the field.
        /// </summary>
        private static void FreeField<T>(ref T value) where T : class
        {
            object temp = value;
            ErrorUtils.FreeObject(ref temp);
            value = (T)temp;
        }

        /// <summary>
        /// Maps the native signature validity enum to the integer codes exposed by
        /// SignatureValidity and AssertionDetails.SignatureValidity.
        /// </summary>
        protected internal int ConvertSignatureValidity(SBXMLSAMLCore.TSBSAMLXMLSignatureValidity Validity)
        {
            int Result;

            // The codes run None 0, NotVerified 1, Invalid 2, SignedByUntrusted 3, SignedByTrusted
            // 4, Failed 5; for example xsvSignedByUntrusted yields 3.
            switch (Validity)
            {
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvNone:
                    Result = 0;
                    break;

                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvInvalid:
                    Result = 2;
                    break;

                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvSignedByUntrusted:
                    Result = 3;
                    break;

                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvSignedByTrusted:
                    Result = 4;
                    break;

                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvNotVerified:
                    Result = 1;
                    break;

                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.xsvFailed:
                    Result = 5;
                    break;

                // Any enum value not listed above is reported as 1, the same code as NotVerified.
                default:
                    Result = 1;
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Fills DestID and DestConfs from a native subject element; both are emptied first, so a
        /// null Src leaves an empty identity and an empty list rather than leftovers from an
        /// earlier load.
        /// </summary>
        protected internal void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement Src, NameIdentity DestID, ConfirmationList DestConfs)
        {
            DestID.Reset();
            DestConfs.Clear();
            if (Src != null)
            {
                // The encryption handler is passed so an encrypted subject identifier can be
                // decrypted while it is assigned.
                DestID.AssignNative(Src.ID, FEncryptionHandler);
                for (int I = 0; I < Src.SubjectConfirmationCount; I++)
                {
                    ConfirmationEntry C = new ConfirmationEntry();
                    // Each ConfirmationEntry is a temporary released in the finally, whether
                    // AssignNative or Add succeeds or throws.
                    try
                    {
                        C.AssignNative(Src[I], FEncryptionHandler);
                        DestConfs.Add(C);
                    }
                    finally
                    {
                        FreeField(ref C);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the assertion list from a response or an evidence element and records its count;
        /// any other element type throws "Invalid input data".
        /// </summary>
        protected internal void LoadAssertions(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            if (Elem is SBXMLSAMLProtocol.TElSAMLResponseElement)
                FAssertionsList = ((SBXMLSAMLProtocol.TElSAMLResponseElement)Elem).GetAssertions();
            else
                if (Elem is SBXMLSAMLCore.TElSAMLEvidenceElement)
                FAssertionsList = ((SBXMLSAMLCore.TElSAMLEvidenceElement)Elem).GetAssertions();
            else
                throw new BlackboxException(30408709, "Invalid input data");
            // This count is what LoadAssertionAt and LoadAdviceAssertion check indexes against.
            AssertionCountValue = FAssertionsList.Count;
        }

        /// <summary>
        /// Copies one plain assertion element into the assertion view fields. LoadAssertion clears
        /// those fields before calling it, and its results are read through AssertionDetails,
        /// IssuerIdentity, SubjectNameIdentity, Conditions, StatementList and AttributesView.
        /// </summary>
        protected internal void LoadPinnedAssertion(SBXMLSAMLCore.TElSAMLAssertionElement Elem)
        {
            SamlMessageReader _Self = this;
            AssertionDetails.Signed = Elem.Signed;
            // Signature details are read only when a handler is attached to the assertion;
            // otherwise they keep the values set by AssertionDetails.Reset in LoadAssertion.
            if (Elem.Handler != null)
            {
                AssertionDetails.SignatureValidity = _Self.ConvertSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)Elem.Handler).ValidateSignatureDetailedResult);
                AssertionDetails.CertValidity = AlgorithmMapper.ConvertCertificateValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)Elem.Handler).CertValidity);
                AssertionDetails.CertValidityReason = AlgorithmMapper.ConvertValidityReason(((SBXMLSAMLCore.TElSAMLSignatureHandler)Elem.Handler).CertValidityReason);
                AssertionDetails.ValidationLog = ((SBXMLSAMLCore.TElSAMLSignatureHandler)Elem.Handler).ValidationLog;
                _Self.SetSigningCertificate(((SBXMLSAMLCore.TElSAMLSignatureHandler)Elem.Handler).Certificate);
            }

            AssertionDetails.Version = Elem.Version;
            AssertionDetails.Id = Elem.ID;
            AssertionDetails.IssueInstant = ErrorUtils.DateTimeToString(Elem.IssueInstant);
            // Conditions are optional, so their times are read only when the element is present.
            if (Elem.Conditions != null)
            {
                AssertionDetails.NotBefore = ErrorUtils.DateTimeToString(Elem.Conditions.NotBefore);
                AssertionDetails.NotOnOrAfter = ErrorUtils.DateTimeToString(Elem.Conditions.NotOnOrAfter);
            }
            // The assertion issuer goes into IssuerIdentity, which is separate from IssuerId, the
            // issuer of the enclosing request or response.
            IssuerIdentity.AssignNative(Elem.Issuer, FEncryptionHandler);
            // Subject data of an assertion goes into the store fields, kept apart from the query
            // subject fields that LoadData fills.
            _Self.LoadSubject(Elem.Subject, SubjectNameIdentity, SubjectConfirmationsStore);
            _Self.LoadConditions(Elem.Conditions, Conditions);
            // Zero when there is no Advice element; LoadAdviceAssertion checks its index against
            // the live Advice count instead.
            AssertionDetails.AdviceAssertionCount = 0;
            if (Elem.Advice != null)
                AssertionDetails.AdviceAssertionCount = Elem.Advice.AssertionCount;
            // Each statement is copied into a temporary StatementEntry, added to StatementList,
            // and released in the finally.
            for (int I = 0; I < Elem.StatementCount; I++)
            {
                StatementEntry J = new StatementEntry();
                try
                {
                    SBXMLSAMLCore.TElSAMLStatementAbstractType K = Elem[I];
                    J.AssignNative(K, FEncryptionHandler);
                    StatementList.Add(J);
                    // A StatementType of 1 is handled by casting the native statement to an
                    // attribute statement and expanding its attributes into AttributesView.
                    if (J.StatementType == 1)
                    {
                        SBXMLSAMLCore.TElSAMLAttributeStatementElement L = K as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
                        // Starts from an empty string so the attribute names gathered below belong
                        // to this statement only.
                        J.AttributeNames = "";
                        for (int N = 0; N < L.AttributeCount; N++)
                        {
                            SBXMLSAMLCore.TElSAMLAttributeElement A = L[N] as SBXMLSAMLCore.TElSAMLAttributeElement;
                            SamlAttributeData M = new SamlAttributeData();
                            try
                            {
                                // Position records the index of the statement the attribute came
                                // from, so entries in AttributesView can be grouped back to their
                                // statement.
                                M.Position = I;
                                M.AssignNative(A, FEncryptionHandler);
                                AttributesView.Add(M);
                                // Each name is followed by CRLF; for attributes named "a" and "b"
                                // the result is "a\r\nb\r\n", with a trailing break.
                                J.AttributeNames = J.AttributeNames + M.Name + "\r\n";
                            }
                            finally
                            {
                                FreeField(ref M);
                            }
                        }
                    }
                }
                finally
                {
                    FreeField(ref J);
                }
            }
        }

        /// <summary>
        /// Replaces Dest with copies of the IDP entries; a null Source leaves Dest empty. Each
        /// entry is a temporary that is released after it is added.
        /// </summary>
        protected internal void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement Source, SamlStatementList Dest)
        {
            Dest.Clear();
            if (Source == null)
            {
                return;
            }

            for (int I = 0; I < Source.IDPEntryCount; I++)
            {
                IdpEntryData C = new IdpEntryData();
                try
                {
                    C.AssignNative(Source[I]);
                    Dest.Add(C);
                }
                finally
                {
                    FreeField(ref C);
                }
            }
        }

        /// <summary>
        /// Replaces Dest with copies of each condition of Source; a null Source, meaning no
        /// Conditions element, leaves Dest empty.
        /// </summary>
        protected internal void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement Source, SamlConditionList Dest)
        {
            Dest.Clear();
            if (Source == null)
            {
                return;
            }

            for (int I = 0; I < Source.ConditionCount; I++)
            {
                ConditionData C = new ConditionData();
                try
                {
                    C.AssignNative(Source[I]);
                    Dest.Add(C);
                }
                finally
                {
                    FreeField(ref C);
                }
            }
        }

        /// <summary>
        /// Reads only the header fields (signed flag, consent, destination, ID, issue instant,
        /// version, issuer) of a request or status response. LoadFromString calls it after the
        /// first, handler-less parse; any other element type throws.
        /// </summary>
        protected internal void LoadIssuer(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            if (Elem is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
            {
                SBXMLSAMLProtocol.TElSAMLRequestAbstractType C = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)Elem;
                SignedFlag = C.Signed;
                ConsentValue = C.Consent;
                Destination = C.Destination;
                RequestIdValue = C.ID;
                IssueInstant = ErrorUtils.DateTimeToString(C.IssueInstant);
                VersionValue = C.Version;
                IssuerId.AssignNative(C.Issuer, FEncryptionHandler);
            }
            else
                if (Elem is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
            {
                SBXMLSAMLProtocol.TElSAMLStatusResponseType C = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)Elem;
                SignedFlag = C.Signed;
                ConsentValue = C.Consent;
                Destination = C.Destination;
                RequestIdValue = C.ID;
                IssueInstant = ErrorUtils.DateTimeToString(C.IssueInstant);
                VersionValue = C.Version;
                // InResponseTo exists only on status responses, so for a request it keeps the
                // value from before this call.
                InResponseTo = C.InResponseTo;
                IssuerId.AssignNative(C.Issuer, FEncryptionHandler);
            }
            else
                throw new BlackboxException(30408709, "Invalid input data");
        }

        /// <summary>
        /// Copies the parsed element into the reader. It repeats the header fields, reads signature
        /// results from the attached handler, sets RequestKind, and fills the result object for
        /// that kind. For a Response it also loads the assertion list. Unknown element types throw
        /// "Invalid input data".
        /// </summary>
        protected internal void LoadData(SBXMLSAMLCore.TElSAMLElement Elem)
        {
            SamlMessageReader _Self = this;
            if (Elem is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
            {
                SBXMLSAMLProtocol.TElSAMLRequestAbstractType G = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)Elem;
                SignedFlag = G.Signed;
                // With signature validation off the element has no handler, so SignatureValidity
                // and the certificate results keep their reset values.
                if (G.Handler != null)
                {
                    SignatureValidity = _Self.ConvertSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)G.Handler).ValidateSignatureDetailedResult);
                    Settings.CertValidity = AlgorithmMapper.ConvertCertificateValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)G.Handler).CertValidity);
                    Settings.CertValidityReason = AlgorithmMapper.ConvertValidityReason(((SBXMLSAMLCore.TElSAMLSignatureHandler)G.Handler).CertValidityReason);
                    Settings.ValidationLog = ((SBXMLSAMLCore.TElSAMLSignatureHandler)G.Handler).ValidationLog;
                    _Self.SetSigningCertificate(((SBXMLSAMLCore.TElSAMLSignatureHandler)G.Handler).Certificate);
                }

                ConsentValue = G.Consent;
                Destination = G.Destination;
                RequestIdValue = G.ID;
                IssueInstant = ErrorUtils.DateTimeToString(G.IssueInstant);
                VersionValue = G.Version;
                IssuerId.AssignNative(G.Issuer, FEncryptionHandler);
                // The type tests run in order and the first match wins, so a subclass must be
                // tested before its base class to get its own RequestKind.
                if (Elem is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
                {
                    RequestKind = 1;
                    AssertionIdRequest.AssignNative(((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)Elem));
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
                {
                    RequestKind = 2;
                    // RequestKinds 2 through 6 all put the subject into SubjectQueryIdentity and
                    // SubjectConfirmations; only the extra data differs per kind.
                    _Self.LoadSubject(((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)Elem).Subject, SubjectQueryIdentity, SubjectConfirmations);
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
                {
                    RequestKind = 3;
                    SBXMLSAMLProtocol.TElSAMLAuthnQueryElement E = (SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)Elem;
                    _Self.LoadSubject(E.Subject, SubjectQueryIdentity, SubjectConfirmations);
                    AuthnQuery.AssignNative(E);
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
                {
                    RequestKind = 4;
                    SBXMLSAMLProtocol.TElSAMLAttributeQueryElement J = (SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)Elem;
                    _Self.LoadSubject(J.Subject, SubjectQueryIdentity, SubjectConfirmations);
                    // Query attributes go to AttributeList, not AttributesView, which holds
                    // attributes from a loaded assertion.
                    AttributeList.Clear();
                    for (int I = 0; I < J.AttributeCount; I++)
                    {
                        SamlAttributeData H = new SamlAttributeData();
                        try
                        {
                            H.AssignNative(J[I], FEncryptionHandler);
                            AttributeList.Add(H);
                        }
                        finally
                        {
                            FreeField(ref H);
                        }
                    }
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
                {
                    RequestKind = 5;
                    SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement E = (SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)Elem;
                    _Self.LoadSubject(E.Subject, SubjectQueryIdentity, SubjectConfirmations);
                    AuthzDecision.AssignNative(E);
                    // Evidence is optional. When it is absent, AssertionCount stays 0 as reset by
                    // the load.
                    if (E.Evidence != null)
                        _Self.LoadAssertions(E.Evidence);
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
                {
                    RequestKind = 6;
                    SBXMLSAMLProtocol.TElSAMLAuthnRequestElement E = (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)Elem;
                    _Self.LoadSubject(E.Subject, SubjectQueryIdentity, SubjectConfirmations);
                    // AuthnRequest conditions go to ConditionsList, which is exposed as
                    // ConditionsAlias, while Conditions is kept for assertion conditions.
                    _Self.LoadConditions(E.Conditions, ConditionsList);
                    // IDP entries are loaded only when Scoping exists. Otherwise IdpEntries is
                    // cleared, so nothing from an earlier load remains in it.
                    if (E.Scoping != null)
                        _Self.LoadIDPList(E.Scoping.IDPList, IdpEntries);
                    else
                        IdpEntries.Clear();
                    AuthnRequest.AssignNative(E);
                }
                else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
                {
                    RequestKind = 7;
                    // Kinds 7 to 9 copy everything through a single AssignNative call, with the
                    // encryption handler so encrypted identifiers can be read.
                    NameIdManagement.AssignNative((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)Elem, FEncryptionHandler);
                }
                else
                        if (Elem is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
                {
                    RequestKind = 8;
                    LogoutRequest.AssignNative(((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)Elem), FEncryptionHandler);
                }
                else
                            if (Elem is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
                {
                    RequestKind = 9;
                    NameIdMapping.AssignNative(((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)Elem), FEncryptionHandler);
                }
                else
                                if (Elem is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
                {
                    RequestKind = 10;
                    // For ArtifactResolve only the artifact string is kept; it is not parsed into
                    // ArtifactInfo, which is filled only when an artifact binding is decoded.
                    ArtifactValue = ((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)Elem).Artifact;
                }
                else
                    throw new BlackboxException(30408709, "Invalid input data");
            }
            else
                    if (Elem is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
            {
                // Every status response type gets RequestKind 11; the concrete response kind is
                // carried by StatusResponse and RootElementName.
                RequestKind = 11;
                SBXMLSAMLProtocol.TElSAMLStatusResponseType E = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)Elem;
                SignedFlag = E.Signed;
                if (E.Handler != null)
                {
                    SignatureValidity = _Self.ConvertSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)E.Handler).ValidateSignatureDetailedResult);
                    Settings.CertValidity = AlgorithmMapper.ConvertCertificateValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)E.Handler).CertValidity);
                    Settings.CertValidityReason = AlgorithmMapper.ConvertValidityReason(((SBXMLSAMLCore.TElSAMLSignatureHandler)E.Handler).CertValidityReason);
                    Settings.ValidationLog = ((SBXMLSAMLCore.TElSAMLSignatureHandler)E.Handler).ValidationLog;
                    _Self.SetSigningCertificate(((SBXMLSAMLCore.TElSAMLSignatureHandler)E.Handler).Certificate);
                }

                ConsentValue = E.Consent;
                Destination = E.Destination;
                RequestIdValue = E.ID;
                IssueInstant = ErrorUtils.DateTimeToString(E.IssueInstant);
                VersionValue = E.Version;
                InResponseTo = E.InResponseTo;
                IssuerId.AssignNative(E.Issuer, FEncryptionHandler);
                StatusResponse.AssignNative(E, FEncryptionHandler);
                // Only a full Response carries assertions here; other status responses leave
                // AssertionCount at the 0 set when the load began.
                if (Elem is SBXMLSAMLProtocol.TElSAMLResponseElement)
                    _Self.LoadAssertions(Elem);
            }
            else
                        throw new BlackboxException(30408709, "Invalid input data");
        }

        /// <summary>
        /// Makes one assertion reference the current assertion view. The view is cleared first, an
        /// encrypted assertion is decrypted in place, and ReferenceKind records the form: 0 ID
        /// reference, 1 URI reference, 2 plain assertion, 3 encrypted assertion.
        /// </summary>
        protected internal void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionType Assert)
        {
            SamlMessageReader _Self = this;
            // Clearing before loading keeps no values from a previously viewed assertion; a type
            // matching none of the branches below leaves the view empty.
            AssertionDetails.Reset();
            IssuerIdentity.Reset();
            SubjectNameIdentity.Reset();
            SubjectConfirmationsStore.Clear();
            Conditions.Clear();
            StatementList.Clear();
            AttributesView.Clear();
            // The encrypted text is saved before decryption, and the encryption handler with
            // EncryptionCertificate is attached so Decrypt can run.
            if (Assert is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
            {
                AssertionDetails.EncryptedData = ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)Assert).EncryptedElement.TextValue;
                ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)Assert).EncryptedElement.Handler = FEncryptionHandler;
                ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)Assert).Decrypt();
            }

            // After decryption, an encrypted assertion also passes the TElSAMLAssertionElement
            // test below, which is where it gets ReferenceKind 3.
            if (Assert is SBXMLSAMLCore.TElSAMLAssertionIDRefElement)
            {
                AssertionDetails.ReferenceKind = 0;
                AssertionDetails.IdReference = ((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)Assert).Value;
            }
            else
                        if (Assert is SBXMLSAMLCore.TElSAMLAssertionURIRefElement)
            {
                AssertionDetails.ReferenceKind = 1;
                AssertionDetails.UriReference = ((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)Assert).Value;
            }
            else
                            if (Assert is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                // This inner test separates a decrypted assertion from a plain one; both are then
                // read the same way by LoadPinnedAssertion.
                if (Assert is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
                    AssertionDetails.ReferenceKind = 3;
                else
                    AssertionDetails.ReferenceKind = 2;
                _Self.LoadPinnedAssertion(((SBXMLSAMLCore.TElSAMLAssertionElement)Assert));
            }
        }

        /// <summary>
        /// Called at the start of each LoadFromString, before the handlers are set up.
        /// </summary>
        protected internal void ResetSettings()
        {
            Settings.Reset();
        }

        /// <summary>
        /// Called in the finally around the XML parse, once the element has been loaded.
        /// </summary>
        protected internal void ReleaseSettings()
        {
            Settings.Release();
        }

        /// <summary>
        /// The signature handler raises this before certificate validation; the reader applies its
        /// validation settings to the validator and attaches the event bridge to it.
        /// </summary>
        protected internal void tsbsamlCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator,
            SBX509.TElX509Certificate Cert)
        {
            Settings.ApplyCertValidatorSettings(CertValidator);
            Settings.EventBridge.Attach(CertValidator);
        }

        /// <summary>
        /// Paired with the prepared callback: the bridge attached to this validator is detached
        /// once validation ends.
        /// </summary>
        protected internal void tsbsamlCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator,
            SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            Settings.EventBridge.Detach(CertValidator);
        }

        /// <summary>
        /// Lets the owner decide whether a found signature and its references are checked. Without
        /// a listener the handler's values pass through unchanged.
        /// </summary>
        protected internal void OnSignatureFound(object sender, string issuerName, byte[] serialNumber, byte[] keyId, bool certFound, ref bool validateSignature, ref bool validateReferences)
        {
            if (SignatureListener != null)
            {
                // The ref bools are wrapped in one-element arrays so FireSignatureFound can change
                // them, then read back below.
                bool[] Temp2 = ErrorUtils.ToBoolArray(validateSignature);
                bool[] Temp3 = ErrorUtils.ToBoolArray(validateReferences);
                SignatureListener.FireSignatureFound(issuerName, serialNumber, keyId, certFound, Temp2, Temp3);
                // Whatever the listener wrote into the arrays becomes the handler's decision; if
                // it left them as they were, the original values return.
                validateSignature = ErrorUtils.FromBoolArray(Temp2);
                validateReferences = ErrorUtils.FromBoolArray(Temp3);
            }
        }

        /// <summary>
        /// Forwards the native validation result integer to the listener unchanged; nothing happens
        /// when there is no listener.
        /// </summary>
        protected internal void OnSignatureValidated(object sender, string issuerName, byte[] serialNumber, byte[] keyId, int validationResult)
        {
            if (SignatureListener != null)
                SignatureListener.FireSignatureValidated(issuerName, serialNumber, keyId, validationResult);
        }

        /// <summary>
        /// Returns the alias of SubjectConfirmations, which LoadData fills for query and
        /// AuthnRequest subjects.
        /// </summary>
        public ConfirmationList GetSubjectConfirmations()
        {
            ConfirmationList Result = SubjectConfirmationsRef;
            return Result;
        }

        public string GetSubjectId()
        {
            // Text of the query or AuthnRequest subject identifier, not of the assertion subject;
            // the latter comes from GetSubjectNameId.
            string Result = SubjectQueryIdentity.GetText();
            return Result;
        }

        public string GetInResponseTo()
        {
            string Result = InResponseTo;
            return Result;
        }

        public string GetDestination()
        {
            string Result = Destination;
            return Result;
        }

        public string GetRootElementName()
        {
            string Result = RootElementName;
            return Result;
        }

        public string GetIssuerId()
        {
            // Issuer of the request or response itself, as set by LoadIssuer and LoadData.
            string Result = IssuerId.GetText();
            return Result;
        }

        public CertificateInfo GetSigningCertificate()
        {
            CertificateInfo Result = SigningCertificate;
            return Result;
        }

        public ConditionItem GetNameIdManagement()
        {
            ConditionItem Result = NameIdManagement;
            return Result;
        }

        public ConfirmationList GetSubjectConfirmationsStore()
        {
            // Subject confirmations of the currently viewed assertion, filled by LoadAssertion.
            ConfirmationList Result = SubjectConfirmationsStoreRef;
            return Result;
        }

        public string GetSubjectNameId()
        {
            // Subject identifier text of the currently viewed assertion.
            string Result = SubjectNameIdentity.GetText();
            return Result;
        }

        public string GetIssueInstant()
        {
            string Result = IssueInstant;
            return Result;
        }

        public SamlConditionList GetConditions()
        {
            // Conditions of the currently viewed assertion, not those of an AuthnRequest.
            SamlConditionList Result = ConditionsRef;
            return Result;
        }

        public SamlAssertionIdRequest GetAssertionIdRequest()
        {
            SamlAssertionIdRequest Result = AssertionIdRequest;
            return Result;
        }

        public string GetConsent()
        {
            string Result = ConsentValue;
            return Result;
        }

        public string GetVersion()
        {
            string Result = VersionValue;
            return Result;
        }

        public SamlReferenceList GetAttributes()
        {
            // Attributes of an AttributeQuery, filled when RequestKind is 4.
            SamlReferenceList Result = AttributeListRef;
            return Result;
        }

        public StatementCollection GetStatements()
        {
            // Statements of the currently viewed assertion, one entry per statement, in document
            // order.
            StatementCollection Result = StatementListRef;
            return Result;
        }

        public SamlConditionList GetConditionsView()
        {
            // Conditions of an AuthnRequest, filled when RequestKind is 6.
            SamlConditionList Result = ConditionsListRef;
            return Result;
        }

        public LogoutRequestData GetLogoutRequest()
        {
            LogoutRequestData Result = LogoutRequest;
            return Result;
        }

        public string GetRequestId()
        {
            string Result = RequestIdValue;
            return Result;
        }

        public bool IsSignatureValidation()
        {
            bool Result = SignatureValidationEnabled;
            return Result;
        }

        public AttributeItem GetAuthnQuery()
        {
            AttributeItem Result = AuthnQuery;
            return Result;
        }

        public string GetArtifact()
        {
            string Result = ArtifactValue;
            return Result;
        }

        public int GetBindingCode()
        {
            int Result = BindingCodeValue;
            return Result;
        }

        public NameIdItem GetNameIdMapping()
        {
            NameIdItem Result = NameIdMapping;
            return Result;
        }

        public bool IsSigned2()
        {
            bool Result = SignedFlag;
            return Result;
        }

        public SamlAuthzDecisionQuery GetAuthzDecision()
        {
            SamlAuthzDecisionQuery Result = AuthzDecision;
            return Result;
        }

        public SamlArtifact GetArtifactInfo()
        {
            SamlArtifact Result = ArtifactInfo;
            return Result;
        }

        public ResponseInfo GetStatusResponse()
        {
            ResponseInfo Result = StatusResponse;
            return Result;
        }

        public SamlAuthnRequest GetAuthnRequest()
        {
            SamlAuthnRequest Result = AuthnRequest;
            return Result;
        }

        public AssertionData GetAssertionDetails()
        {
            AssertionData Result = AssertionDetails;
            return Result;
        }

        public int GetAssertionCount()
        {
            int Result = AssertionCountValue;
            return Result;
        }

        public CertificateInfo GetEncryptionCertificate()
        {
            CertificateInfo Result = EncryptionCertificate;
            return Result;
        }

        /// <summary>
        /// Attributes from every attribute statement of the viewed assertion, each tagged with its
        /// statement index in Position.
        /// </summary>
        public SamlReferenceList GetAttributesView()
        {
            SamlReferenceList Result = AttributesViewRef;
            return Result;
        }

        public string GetNameIdString()
        {
            // Despite the name, returns the issuer text of the currently viewed assertion, taken
            // from IssuerIdentity.
            string Result = IssuerIdentity.GetText();
            return Result;
        }

        public SamlStatementList GetIdpEntries()
        {
            // IDP entries of an AuthnRequest's scoping element; emptied for an AuthnRequest
            // without scoping.
            SamlStatementList Result = IdpEntriesRef;
            return Result;
        }

        public bool IsRedirectEnabled()
        {
            bool Result = RedirectEnabledFlag;
            return Result;
        }

        public CertificateInfo GetRedirectCertificate()
        {
            CertificateInfo Result = RedirectCertificate;
            return Result;
        }

        public BindingOptions GetRedirectSettings()
        {
            BindingOptions Result = RedirectSettings;
            return Result;
        }

        public PostBindingInfo GetPostSettings()
        {
            PostBindingInfo Result = PostSettings;
            return Result;
        }

        public int GetRequestKind()
        {
            int Result = RequestKind;
            return Result;
        }

        /// <summary>
        /// The certificate results below are read from Settings, where LoadData wrote them for the
        /// request or response signature.
        /// </summary>
        public int GetCertValidity()
        {
            int Result = Settings.CertValidity;
            return Result;
        }

        public int GetCertValidityReason()
        {
            int Result = Settings.CertValidityReason;
            return Result;
        }

        public int GetSignatureValidity()
        {
            int Result = SignatureValidity;
            return Result;
        }

        public string GetValidationLog()
        {
            string Result = Settings.ValidationLog;
            return Result;
        }

        public ChainValidityResult GetTrustedCertificates()
        {
            ChainValidityResult Result = Settings.TrustedCertificates;
            return Result;
        }

        public LoggerInfo GetValidationLogSink()
        {
            LoggerInfo Result = Settings.ValidationLogSink;
            return Result;
        }

        public TlsOptions GetKnownCertificates()
        {
            TlsOptions Result = Settings.KnownCertificates;
            return Result;
        }

        public CertificateCollection GetSigningKey()
        {
            CertificateCollection Result = Settings.SigningKey;
            return Result;
        }

        public void SetSigningKey(CertificateCollection value)
        {
            Settings.SigningKey = value;
        }

        public CertificateCollection GetDecryptionKey()
        {
            CertificateCollection Result = Settings.DecryptionKey;
            return Result;
        }

        public void SetDecryptionKey(CertificateCollection value)
        {
            Settings.DecryptionKey = value;
        }

        public CertificateCollection GetVerificationKey()
        {
            CertificateCollection Result = Settings.VerificationKey;
            return Result;
        }

        public void SetVerificationKey(CertificateCollection value)
        {
            Settings.VerificationKey = value;
        }

        public ChainSettings GetValidatorHook()
        {
            ChainSettings Result = Settings.ValidatorHook;
            return Result;
        }

        public void SetValidatorHook(ChainSettings value)
        {
            Settings.ValidatorHook = value;
        }

        public CipherNode GetSettingsHolder()
        {
            CipherNode Result = Settings.SettingsHolder;
            return Result;
        }

        public void SetSettingsHolder(CipherNode value)
        {
            Settings.SettingsHolder = value;
        }

        /// <summary>
        /// Converts the stored moment to text with ErrorUtils; the empty default means the
        /// validator picks its own moment.
        /// </summary>
        public string GetValidationMoment()
        {
            string Result = ErrorUtils.DateTimeToString(ValidationMoment);
            return Result;
        }

        /// <summary>
        /// Parsed with ErrorUtils.StringToDateTime; the value takes effect at the next load, when
        /// it is passed to the signature handler.
        /// </summary>
        public void SetValidationMoment(string value)
        {
            ValidationMoment = ErrorUtils.StringToDateTime(value);
        }

        public int GetTimeoutSeconds()
        {
            int Result = Settings.TimeoutSeconds;
            return Result;
        }

        public void SetTimeoutSeconds(int value)
        {
            Settings.TimeoutSeconds = value;
        }

        public bool GetOfflineMode()
        {
            bool Result = Settings.OfflineMode;
            return Result;
        }

        public void SetOfflineMode(bool value)
        {
            Settings.OfflineMode = value;
        }

        public bool GetReferenceCheck()
        {
            bool Result = Settings.ReferenceCheck;
            return Result;
        }

        public void SetReferenceCheck(bool value)
        {
            Settings.ReferenceCheck = value;
        }

        /// <summary>
        /// Frees the old certificate and stores a copy of value through CopyFrom; null clears it,
        /// which turns off redirect signature checks.
        /// </summary>
        public void SetRedirectCertificate(CertificateInfo value)
        {
            FreeField(ref RedirectCertificate);
            if (value != null)
            {
                RedirectCertificate = new CertificateInfo();
                RedirectCertificate.CopyFrom((SettingsItem)value);
            }
        }

        public void SetRedirectEnabled(bool value)
        {
            RedirectEnabledFlag = value;
        }

        public void SetSignatureValidation(bool value)
        {
            SignatureValidationEnabled = value;
        }

        /// <summary>
        /// Same replace-by-copy pattern as SetRedirectCertificate; the stored copy is handed to the
        /// encryption handler at the start of each load.
        /// </summary>
        public void SetEncryptionCertificate(CertificateInfo value)
        {
            FreeField(ref EncryptionCertificate);
            if (value != null)
            {
                EncryptionCertificate = new CertificateInfo();
                EncryptionCertificate.CopyFrom((SettingsItem)value);
            }
        }

        /// <summary>
        /// Frees any previous signing certificate; a null Value, as passed at the start of each
        /// load, leaves none.
        /// </summary>
        public void SetSigningCertificate(SBX509.TElX509Certificate Value)
        {
            FreeField(ref SigningCertificate);
            if (Value != null)
            {
                SigningCertificate = new CertificateInfo();
                // The native certificate is cloned into the NativeCertificate object of a new
                // CertificateInfo, so later changes to the handler's certificate do not reach it.
                Value.Clone((SBX509.TElX509Certificate)SigningCertificate.NativeCertificate, false);
            }
        }

        /// <summary>
        /// Looks a setting up in ValidationSettings first, then handles "Body", then falls back to
        /// the base class.
        /// </summary>
        protected internal override string GetSetting(string name)
        {
            string Result;
            // "Body" returns MessageBytes decoded from UTF-8 and encoded by the factory, that is
            // the decoded message or the raw input from the last load.
            if (Settings.HasSetting(name))
                Result = Settings.GetSetting(name);
            else
                if (ErrorUtils.SameText(name, "Body"))
                Result = GetFactory().EncodeString(SBStrUtils.__Global.UTF8ToStr(MessageBytes));
            else
                Result = base.GetSetting(name);
            return Result;
        }

        /// <summary>
        /// Settings known to ValidationSettings are stored there; all others go to the base class.
        /// </summary>
        protected internal override void SetSetting(string name, string value)
        {
            if (Settings.HasSetting(name))
                Settings.SetSetting(name, value);
            else
                base.SetSetting(name, value);
        }

        /// <summary>
        /// Creates all result objects up front, so getters return empty objects, not null, before
        /// the first load; only the certificate fields start as null.
        /// </summary>
        public SamlMessageReader(object owner, object parent) : base(owner, parent)
        {
            // Any owner that implements ISignatureEvents receives the signature found and
            // validated events.
            if (owner is ISignatureEvents)
                SignatureListener = ((ISignatureEvents)owner);
            Settings = new ValidationSettings();
            InResponseTo = "";
            Destination = "";
            RootElementName = "";
            IssuerId = new NameIdentity();
            SigningCertificate = null;
            NameIdManagement = new ConditionItem();
            SubjectConfirmationsStore = new ConfirmationList();
            SubjectConfirmationsStoreRef = SubjectConfirmationsStore;
            SubjectNameIdentity = new NameIdentity();
            IssueInstant = "";
            Conditions = new SamlConditionList();
            ConditionsRef = Conditions;
            SubjectQueryIdentity = new NameIdentity();
            AssertionIdRequest = new SamlAssertionIdRequest();
            ConsentValue = "";
            VersionValue = "";
            AttributeList = new SamlReferenceList();
            AttributeListRef = AttributeList;
            StatementList = new StatementCollection();
            StatementListRef = StatementList;
            ConditionsList = new SamlConditionList();
            ConditionsListRef = ConditionsList;
            LogoutRequest = new LogoutRequestData();
            RequestIdValue = "";
            // Signature validation is on by default; binding detection is off by default.
            SignatureValidationEnabled = true;
            AuthnQuery = new AttributeItem();
            ArtifactValue = "";
            NameIdMapping = new NameIdItem();
            SignedFlag = false;
            AuthzDecision = new SamlAuthzDecisionQuery();
            ArtifactInfo = new SamlArtifact();
            SubjectConfirmations = new ConfirmationList();
            SubjectConfirmationsRef = SubjectConfirmations;
            StatusResponse = new ResponseInfo();
            AuthnRequest = new SamlAuthnRequest();
            AssertionDetails = new AssertionData();
            AssertionCountValue = 0;
            EncryptionCertificate = null;
            AttributesView = new SamlReferenceList();
            AttributesViewRef = AttributesView;
            IssuerIdentity = new NameIdentity();
            IdpEntries = new SamlStatementList();
            IdpEntriesRef = IdpEntries;
            RedirectEnabledFlag = false;
            RedirectCertificate = null;
            RedirectSettings = new BindingOptions();
            PostSettings = new PostBindingInfo();
            SignatureValidity = 0;
            RawValue = "";
            FEncryptionHandler = null;
            FSignHandler = null;
            FLoadedDoc = null;
            FLoadedElement = null;
            // An empty moment means no ValidationMoment is passed to the signature handler.
            ValidationMoment = ErrorUtils.EmptyDateTime();
            // Initialization of the native SAML and component libraries runs in every constructor
            // call, before any load.
            SBXMLSAMLCore.__Global.Initialize();
            ComponentRegistry.GetDefault().EnsureLoaded();
        }

        /// <summary>
        /// Frees every owned object and then calls the base class. Settings is freed after the
        /// handlers and elements, and the alias fields are not freed separately because they share
        /// objects with the fields freed here.
        /// </summary>
        public override void ReleaseFields()
        {
            FreeField(ref PostSettings);
            FreeField(ref RedirectSettings);
            FreeField(ref IssuerId);
            FreeField(ref SigningCertificate);
            FreeField(ref NameIdManagement);
            FreeField(ref SubjectConfirmationsStore);
            FreeField(ref SubjectNameIdentity);
            FreeField(ref Conditions);
            FreeField(ref AssertionIdRequest);
            FreeField(ref AttributeList);
            FreeField(ref StatementList);
            FreeField(ref ConditionsList);
            FreeField(ref LogoutRequest);
            FreeField(ref AuthnQuery);
            FreeField(ref NameIdMapping);
            FreeField(ref AuthzDecision);
            FreeField(ref ArtifactInfo);
            FreeField(ref StatusResponse);
            FreeField(ref AuthnRequest);
            FreeField(ref AssertionDetails);
            FreeField(ref EncryptionCertificate);
            FreeField(ref AttributesView);
            FreeField(ref IssuerIdentity);
            FreeField(ref SubjectConfirmations);
            FreeField(ref SubjectQueryIdentity);
            FreeField(ref IdpEntries);
            FreeField(ref RedirectCertificate);
            FreeField(ref FEncryptionHandler);
            FreeField(ref FLoadedElement);
            FreeField(ref FLoadedDoc);
            FreeField(ref FSignHandler);
            FreeField(ref Settings);
            base.ReleaseFields();
        }

        /// <summary>
        /// Reads the whole stream, decodes it as UTF-8 and passes the text to LoadFromString, so
        /// the stream's position moves to its end.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            SamlMessageReader _Self = this;
            byte[] B;
            string C = "";
            B = SBStreams.__Global.StreamReadAll(stream);
            C = SBStrUtils.__Global.UTF8ToStr(B);
            _Self.LoadFromString(C);
        }

        /// <summary>
        /// Main load path. It resets prior results, builds the handlers, decodes a binding if
        /// enabled, parses the XML twice and fills the results. An artifact binding stops after
        /// ArtifactInfo is filled. Any exception frees the DOM and element and is rethrown wrapped
        /// in a BlackboxException.
        /// </summary>
        public void LoadFromString(string data)
        {
            SamlMessageReader _Self = this;
            SBXMLSAMLBind.TSBSAMLDataType dataType;
            short bindingCode;
            string relayState;
            SBXMLSAMLBind.TElSAMLBinding binding;
            string messageText = null;
            byte[] artifactData = null;
            MemoryStream stream;
            // Binding detection below reads RawData, not the data parameter.
            RawData = data;
            RequestKind = 0;
            RootElementName = "";
            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
            bindingCode = 1;
            AssertionCountValue = 0;
            FAssertionsList = null;
            SignatureValidity = 0;
            // Passing null frees the previous signing certificate without creating a new one.
            _Self.SetSigningCertificate(null);
            binding = null;
            // Freeing and then nulling the native objects ensures a failed load never leaves
            // objects from the previous message behind.
            FreeField(ref FEncryptionHandler);
            FreeField(ref FSignHandler);
            FreeField(ref FLoadedElement);
            FreeField(ref FLoadedDoc);
            FEncryptionHandler = null;
            FSignHandler = null;
            FLoadedElement = null;
            FLoadedDoc = null;
            _Self.ResetSettings();
            try
            {
                // A fresh encryption handler is built for every load; the certificate is set only
                // when one was configured.
                FEncryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
                if (EncryptionCertificate != null)
                    ((SBXMLSAMLCore.TElSAMLEncryptionHandler)FEncryptionHandler).Certificate = EncryptionCertificate.NativeCertificate;
                // With SignatureValidation false, no signature handler exists and the element is
                // parsed twice without checks. SignatureValidity then stays 0, as reset above.
                if (SignatureValidationEnabled)
                {
                    // The handler is told not to throw on failure, so a bad signature is reported
                    // through SignatureValidity and the certificate fields instead of failing the
                    // load.
                    FSignHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).ValidateReferences = true;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).ValidateCertificate = true;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).ThrowExceptionOnFailure = false;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).OfflineMode = Settings.OfflineMode;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).KnownCertStorage = Settings.NativeKnownCertificates;
                    // Only a moment set by the caller is passed on; otherwise the handler keeps
                    // its own default.
                    if (!ErrorUtils.IsEmptyDateTime(ValidationMoment))
                        ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).ValidationMoment = ValidationMoment;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).OnValidatorPrepared += tsbsamlCertValidatorPreparedEventCallback;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).OnValidatorFinished += tsbsamlCertValidatorFinishedEventCallback;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).OnSignatureFound += OnSignatureFound;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)FSignHandler).OnSignatureValidated += OnSignatureValidated;
                }

                // Detection order is redirect, then POST (fed the UTF-8 bytes), then SOAP; the
                // first detector that returns anything other than sdtNone chooses the binding.
                if (RedirectEnabledFlag)
                {
                    dataType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(RawData, out relayState);
                    if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                    {
                        binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                        // These codes are what BindingConverter.BindingToCode turns into
                        // BindingCode; 1 stays if no binding is found, but then the load throws
                        // anyway.
                        bindingCode = 8;
                        ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).VerifySignatures = RedirectSettings.VerifySignatures && RedirectCertificate != null;
                        // Verification is on only if both RedirectSettings.VerifySignatures and a
                        // redirect certificate exist; with true but no certificate, no check runs.
                        if (((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).VerifySignatures)
                            ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).KeyMaterial = RedirectCertificate.NativeCertificate.KeyMaterial;
                    }
                    else
                    {
                        dataType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(RawData), out relayState);
                        if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                        {
                            binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                            bindingCode = 16;
                            ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).Mode = BindingConverter.POSTBindingModeToEnum(PostSettings.Mode);
                        }
                        else
                        {
                            dataType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(RawData, out relayState);
                            if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                            {
                                binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
                                bindingCode = 2;
                            }
                        }
                    }

                    // With detection on, input that no binding recognizes fails with "Invalid
                    // binding type" rather than being parsed as plain XML.
                    if (binding == null)
                        throw new BlackboxException(30408706, "Invalid binding type");
                    // A request or response yields message text, while an artifact yields raw
                    // bytes in artifactData.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
                        messageText = binding.LoadRequest(RawData);
                    else
                        if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
                        messageText = binding.LoadResponse(RawData);
                    else
                            if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
                        artifactData = binding.LoadArtifact(RawData);
                    // URL, encoding, relay state and signature algorithm of a decoded redirect are
                    // copied back into RedirectSettings, so these options double as output.
                    if (binding is SBXMLSAMLBind.TElSAMLRedirectBinding)
                    {
                        RedirectSettings.Url = ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).URL;
                        RedirectSettings.Encoding = ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).Encoding;
                        RedirectSettings.RelayState = ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).RelayState;
                        RedirectSettings.SignatureAlgorithm = ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).SignatureAlg;
                    }
                    else
                                if (binding is SBXMLSAMLBind.TElSAMLPOSTBinding)
                    {
                        PostSettings.Url = ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).URL;
                        PostSettings.RelayState = ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).RelayState;
                        PostSettings.Body = ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).Body;
                    }

                    // Codes and relay state are stored before the artifact branch, so they hold
                    // for artifact loads too.
                    BindingCodeValue = BindingConverter.BindingToCode(bindingCode);
                    DataTypeCode = BindingConverter.DataTypeEnumToInt(dataType);
                    RelayData = relayState;
                    // An artifact carries no XML. Its bytes go into MessageBytes and ArtifactInfo,
                    // and the method returns, leaving FLoadedElement null and AssertionCount 0.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
                    {
                        MessageBytes = artifactData;
                        SBXMLSAMLBind.TElSAMLArtifact artifactObject = new SBXMLSAMLBind.TElSAMLArtifact();
                        try
                        {
                            artifactObject.LoadFromBuffer(artifactData);
                            ArtifactInfo.AssignNative(artifactObject);
                        }
                        finally
                        {
                            FreeField(ref artifactObject);
                        }

                        return;
                    }

                    // For a decoded request or response, the XML that gets parsed is the binding's
                    // output, not RawData.
                    MessageBytes = SBStrUtils.__Global.StrToUTF8(messageText);
                }
                else
                {
                    // Without binding detection the whole input is taken as the XML message.
                    BindingCodeValue = 0;
                    DataTypeCode = 0;
                    RelayData = "";
                    MessageBytes = SBStrUtils.__Global.StrToUTF8(RawData);
                }

                // Everything in this block ends with ReleaseSettings in the finally, whether
                // parsing succeeds or throws.
                FLoadedDoc = new SBXMLCore.TElXMLDOMDocument();
                try
                {
                    stream = new MemoryStream();
                    try
                    {
                        // A null MessageBytes writes zero bytes, which leaves the parser with an
                        // empty stream.
                        stream.Write(MessageBytes, 0, (MessageBytes != null ? MessageBytes.Length : 0));
                        stream.Position = 0;
                        FLoadedDoc.LoadFromStream(stream);
                    }
                    finally
                    {
                        FreeField(ref stream);
                    }

                    // Only the local name is used, so the namespace prefix of the root does not
                    // matter for the checks below.
                    RootElementName = FLoadedDoc.DocumentElement.LocalName;
                    // Without a binding, the type is guessed from the root name; for example
                    // "LogoutResponse" gives sdtResponse, and an unlisted name such as "Assertion"
                    // throws "Invalid input data".
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                    {
                        if ((SBStrUtils.__Global.StringEquals(RootElementName, "AssertionIDRequest") || SBStrUtils.__Global.StringEquals(RootElementName, "SubjectQuery")
                         || SBStrUtils.__Global.StringEquals(RootElementName, "AuthnQuery") || SBStrUtils.__Global.StringEquals(RootElementName, "AttributeQuery")
                         || SBStrUtils.__Global.StringEquals(RootElementName, "AuthzDecisionQuery") || SBStrUtils.__Global.StringEquals(RootElementName, "AuthnRequest")
                         || SBStrUtils.__Global.StringEquals(RootElementName, "ManageNameIDRequest") || SBStrUtils.__Global.StringEquals(RootElementName, "NameIDMappingRequest")
                         || SBStrUtils.__Global.StringEquals(RootElementName, "LogoutRequest") || SBStrUtils.__Global.StringEquals(RootElementName, "ArtifactResolve")))
                            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
                        else
                            if (SBStrUtils.__Global.StringEquals(RootElementName, "Response") || SBStrUtils.__Global.StringEquals(RootElementName, "LogoutResponse") || SBStrUtils.__Global.StringEquals(RootElementName, "ArtifactResponse")
                                || SBStrUtils.__Global.StringEquals(RootElementName, "NameIDMappingResponse"))
                            dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
                        else
                            throw new BlackboxException(30408709, "Invalid input data");
                    }

                    // Requests are created through the request base type's GetInstance and
                    // responses through TElSAMLResponseElement.GetInstance; a null result means
                    // the root matched no known element.
                    if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
                    {
                        SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(FLoadedDoc);
                        FLoadedElement = request;
                    }
                    else
                    {
                        SBXMLSAMLProtocol.TElSAMLStatusResponseType response = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance(FLoadedDoc);
                        FLoadedElement = response;
                    }

                    if (FLoadedElement == null)
                        throw new BlackboxException(30408709, "Invalid input data");
                    // The first parse runs with no signature handler, so LoadIssuer reads the
                    // header without any signature processing.
                    FLoadedElement.Handler = null;
                    FLoadedElement.LoadFromXML(FLoadedDoc.DocumentElement);
                    // Header fields are therefore already set when signature events fire during
                    // the second parse, and they stay set even if the second parse throws.
                    _Self.LoadIssuer(FLoadedElement);
                    // With validation off the handler stays null and the second parse again skips
                    // signature processing.
                    if (SignatureValidationEnabled)
                        FLoadedElement.Handler = FSignHandler;
                    // Clear empties the element so the second LoadFromXML builds it fresh with the
                    // handler attached, instead of adding to the first result.
                    FLoadedElement.Clear();
                    FLoadedElement.LoadFromXML(FLoadedDoc.DocumentElement);
                    _Self.LoadData(FLoadedElement);
                }
                finally
                {
                    // The settings are released after parsing whether it succeeded or failed, but
                    // the artifact return above leaves before this block starts.
                    _Self.ReleaseSettings();
                }
            }
            catch (System.Exception ExceptionObject)
            {
                // On any failure the DOM and element are freed, so LoadAssertionAt reports "Data
                // is not loaded" until a later load succeeds.
                FreeField(ref FLoadedElement);
                FreeField(ref FLoadedDoc);
                throw new BlackboxException(ExceptionObject);
            }
        }

        /// <summary>
        /// Copies the bytes into a memory stream, rewinds it and reuses LoadFromStream, so bytes
        /// are taken as UTF-8 text like any stream.
        /// </summary>
        public void LoadFromBytes(byte[] data)
        {
            SamlMessageReader _Self = this;
            MemoryStream B = new MemoryStream();
            try
            {
                SBStreams.__Global.StreamWrite(B, data);
                SBStreams.__Global.StreamSetPosition(B, 0);
                _Self.LoadFromStream(B);
            }
            finally
            {
                FreeField(ref B);
            }
        }

        /// <summary>
        /// The file stream is opened by ErrorUtils and freed in the finally, even when parsing
        /// fails.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            SamlMessageReader _Self = this;
            Stream B;
            B = ErrorUtils.OpenFileStream(fileName);
            try
            {
                _Self.LoadFromStream(B);
            }
            finally
            {
                FreeField(ref B);
            }
        }

        /// <summary>
        /// Loads assertion index of the current message into the assertion view; valid indexes run
        /// from 0 to AssertionCount - 1.
        /// </summary>
        public void LoadAssertionAt(int index)
        {
            SamlMessageReader _Self = this;
            // Both checks are needed: an artifact or failed load leaves FLoadedElement null, and a
            // message without assertions leaves the count at 0.
            if ((FLoadedElement == null) || (AssertionCountValue == 0))
                throw new BlackboxException(30408710, "Data is not loaded");
            // For example with AssertionCount 2, index 2 or -1 raises an index error and 0 or 1 is
            // accepted.
            if ((index < 0) || (index >= AssertionCountValue))
                ErrorUtils.RaiseIndexError(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType B = FAssertionsList[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            _Self.LoadAssertion(B);
        }

        /// <summary>
        /// Loads one advice assertion nested inside top-level assertion index, using the same view
        /// fields as LoadAssertionAt and replacing what they held.
        /// </summary>
        public void LoadAdviceAssertion(int index, int adviceIndex)
        {
            SamlMessageReader _Self = this;
            if ((FLoadedElement == null) || (AssertionCountValue == 0))
                throw new BlackboxException(30408710, "Data is not loaded");
            if ((index < 0) || (index >= AssertionCountValue))
                ErrorUtils.RaiseIndexError(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType C = FAssertionsList[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            // Only a plain or decrypted assertion has advice; for ID or URI references nothing is
            // loaded and no error is raised.
            if (C is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                // The advice index is checked against the live advice count, not
                // AssertionDetails.AdviceAssertionCount, so the top-level assertion need not be
                // viewed first.
                if ((adviceIndex < 0) || (adviceIndex >= ((SBXMLSAMLCore.TElSAMLAssertionElement)C).Advice.AssertionCount))
                    ErrorUtils.RaiseIndexError(adviceIndex, "Advice assertion index is out of bounds");
                C = ((SBXMLSAMLCore.TElSAMLAssertionElement)C).Advice[adviceIndex];
                _Self.LoadAssertion(C);
            }
        }

        public BindingOptions RedirectSettingsView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetRedirectSettings();
            }
        }

        public CertificateInfo SigningCertificateView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSigningCertificate();
            }
        }

        /// <summary>
        /// Assertion subject, valid after LoadAssertionAt or LoadAdviceAssertion.
        /// </summary>
        public string SubjectNameId
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSubjectNameId();
            }
        }

        public string IssueInstantText
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetIssueInstant();
            }
        }

        public SamlConditionList AssertionConditions
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetConditions();
            }
        }

        /// <summary>
        /// Query or AuthnRequest subject, valid after a load whose RequestKind is 2 to 6.
        /// </summary>
        public string SubjectId
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSubjectId();
            }
        }

        public string Consent
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetConsent();
            }
        }

        public string Version
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetVersion();
            }
        }

        public SamlReferenceList Attributes
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAttributes();
            }
        }

        /// <summary>
        /// Assertion attributes, while Attributes above holds AttributeQuery attributes.
        /// </summary>
        public SamlReferenceList AttributesAlias
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAttributesView();
            }
        }

        public StatementCollection Statements
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetStatements();
            }
        }

        /// <summary>
        /// AuthnRequest conditions, while AssertionConditions holds those of the viewed assertion.
        /// </summary>
        public SamlConditionList ConditionsAlias
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetConditionsView();
            }
        }

        public LogoutRequestData LogoutRequestView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetLogoutRequest();
            }
        }

        public string RequestId
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetRequestId();
            }
        }

        public AttributeItem AuthnQueryView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAuthnQuery();
            }
        }

        public int BindingCode
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetBindingCode();
            }
        }

        /// <summary>
        /// Must be set before LoadFromString is called; changing it afterwards does not affect the
        /// loaded results.
        /// </summary>
        public bool RedirectEnabled
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.IsRedirectEnabled();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetRedirectEnabled(value);
            }
        }

        /// <summary>
        /// Signed flag of the request or response; the signed flag of an assertion is in
        /// AssertionDetailsView.
        /// </summary>
        public bool IsSigned
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.IsSigned2();
            }
        }

        public ConfirmationList SubjectConfirmationsView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSubjectConfirmations();
            }
        }

        public NameIdItem NameIdMappingView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetNameIdMapping();
            }
        }

        public string RootElement
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetRootElementName();
            }
        }

        public int RequestKindView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetRequestKind();
            }
        }

        public PostBindingInfo PostBindingSettings
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetPostSettings();
            }
        }

        public string InResponseToView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetInResponseTo();
            }
        }

        public string DestinationView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetDestination();
            }
        }

        public SamlStatementList IdpEntriesView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetIdpEntries();
            }
        }

        public string IssuerView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetIssuerId();
            }
        }

        public ConditionItem NameIdManagementView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetNameIdManagement();
            }
        }

        public ConfirmationList SubjectConfirmationsStoreView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSubjectConfirmationsStore();
            }
        }

        public int CertValidityReason
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetCertValidityReason();
            }
        }

        public SamlAssertionIdRequest AssertionIdRequestView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAssertionIdRequest();
            }
        }

        public int SignatureValidityView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSignatureValidity();
            }
        }

        public string Artifact
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetArtifact();
            }
        }

        /// <summary>
        /// Read at the start of each load; turning it off skips building the signature handler, and
        /// SignatureValidityView then reads 0.
        /// </summary>
        public bool SignatureValidation
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.IsSignatureValidation();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetSignatureValidation(value);
            }
        }

        public SamlAuthzDecisionQuery AuthzDecisionView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAuthzDecision();
            }
        }

        public SamlArtifact ArtifactInfoView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetArtifactInfo();
            }
        }

        public CertificateInfo RedirectCertificateView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetRedirectCertificate();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetRedirectCertificate(value);
            }
        }

        public ResponseInfo StatusResponseView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetStatusResponse();
            }
        }

        public int CertValidity
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetCertValidity();
            }
        }

        public SamlAuthnRequest AuthnRequestView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAuthnRequest();
            }
        }

        /// <summary>
        /// Reads the issuer of the viewed assertion through GetNameIdString, not a subject name
        /// identifier.
        /// </summary>
        public string NameIdString
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetNameIdString();
            }
        }

        public AssertionData AssertionDetailsView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAssertionDetails();
            }
        }

        /// <summary>
        /// Zero until a Response or evidence with assertions is loaded; it bounds the indexes
        /// accepted by LoadAssertionAt.
        /// </summary>
        public int AssertionCount
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetAssertionCount();
            }
        }

        public CertificateInfo EncryptionCertificateView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetEncryptionCertificate();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetEncryptionCertificate(value);
            }
        }

        public string ValidationLog
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetValidationLog();
            }
        }

        public ChainValidityResult TrustedCertificates
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetTrustedCertificates();
            }
        }

        public LoggerInfo ValidationLogSink
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetValidationLogSink();
            }
        }

        public TlsOptions KnownCertificates
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetKnownCertificates();
            }
        }

        public CertificateCollection SigningKey
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSigningKey();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetSigningKey(value);
            }
        }

        public CertificateCollection DecryptionKey
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetDecryptionKey();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetDecryptionKey(value);
            }
        }

        public CertificateCollection VerificationKey
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetVerificationKey();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetVerificationKey(value);
            }
        }

        public ChainSettings ValidatorHook
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetValidatorHook();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetValidatorHook(value);
            }
        }

        public CipherNode SettingsHolder
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetSettingsHolder();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetSettingsHolder(value);
            }
        }

        /// <summary>
        /// Text form of the validation moment; an empty value leaves the signature handler's own
        /// moment in place.
        /// </summary>
        public string ValidationMomentView
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetValidationMoment();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetValidationMoment(value);
            }
        }

        public int TimeoutSeconds
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetTimeoutSeconds();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetTimeoutSeconds(value);
            }
        }

        public bool OfflineMode
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetOfflineMode();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetOfflineMode(value);
            }
        }

        public bool ReferenceCheck
        {
            get
            {
                SamlMessageReader _Self = this;
                return _Self.GetReferenceCheck();
            }
            set
            {
                SamlMessageReader _Self = this;
                _Self.SetReferenceCheck(value);
            }
        }

        /// <summary>
        /// Every reader returns the same shared factory instance.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory()
        {
            return SamlMessageReader.SamlMessageReaderFactory.Instance;
        }

        /// <summary>
        /// Tells the component host which managed type it produces and how to create a reader; the
        /// single instance is built in the static constructor.
        /// </summary>
        public class SamlMessageReaderFactory : SamlIdentifier.SamlIdentifierAccessor
        {
            public static readonly SamlMessageReader.SamlMessageReaderFactory Instance;
            protected internal SamlMessageReaderFactory()
            {
            }

            public override System.Type GetManagedType()
            {
                return typeof(SamlMessageReader);
            }

            public override object CreateInstance(object owner, object parent)
            {
                return new SamlMessageReader(owner, parent);
            }
            /// <summary>
            /// Runs once before the first use of the factory, so Instance is set before GetFactory
            /// can return it.
            /// </summary>
            static SamlMessageReaderFactory()
            {
                Instance = new SamlMessageReader.SamlMessageReaderFactory();
            }
        }
    }
}
