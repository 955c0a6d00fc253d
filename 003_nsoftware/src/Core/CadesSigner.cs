/*
 * Creates, upgrades, timestamps and asynchronously completes CAdES signatures inside a CMS signed
 * message by driving the library's CAdES signature processor. Each operation follows the same
 * frame. It clears SigningData and binds stores, then opens or creates the document and finds or
 * adds the target CMS signature. It wraps that signature in a processor set up by
 * PrepareProcessor, runs one level-specific create or upgrade call, disposes the processor and
 * calls CloseDocument with a success flag. One reusable timestamp client, built by
 * InitializeTimestamper and reconfigured per call by PrepareTimestamping, supplies the timestamps
 * requested here. ActiveNewSignature is shared state that tells the before-sign and
 * before-timestamp hooks whose options to apply, and SignAsyncBegin must run before SignAsyncEnd,
 * which finds the signature it marked.
 */
using System;

namespace Core
{
    /// <summary>
    /// CAdES Signer class
    /// </summary>
    [TypeInfo("CAdESSigner", 281, "")]
    public class CadesSigner : CadesDocument
    {
        #region Declarations, Protected Functions

        /// <summary>
        /// Level codes compared against settings.Level and against the low byte of Upgrade's
        /// SignatureType. The numbering has gaps (10, 13, 21, 24 and 25 have no constant), and any
        /// value without a matching case ends in the default branch of the switch that reads it,
        /// which throws.
        /// </summary>
        private const int LevelGeneric = 1;
        private const int LevelBaselineB = 2;
        private const int LevelBaselineT = 3;
        private const int LevelBaselineLT = 4;
        private const int LevelBaselineLTA = 5;
        private const int LevelBES = 6;
        private const int LevelEPES = 7;
        private const int LevelT = 8;
        private const int LevelC = 9;
        private const int LevelXType1 = 11;
        private const int LevelXType2 = 12;
        private const int LevelXLType1 = 14;
        private const int LevelXLType2 = 15;
        private const int LevelA = 16;
        private const int LevelExtendedBES = 17;
        private const int LevelExtendedEPES = 18;
        private const int LevelExtendedT = 19;
        private const int LevelExtendedC = 20;
        private const int LevelExtendedXType1 = 22;
        private const int LevelExtendedXType2 = 23;
        private const int LevelExtendedXLType1 = 26;
        private const int LevelExtendedXLType2 = 27;
        private const int LevelExtendedA = 28;

        /// <summary>
        /// Timestamp kinds for Timestamp's TimestampType argument. UpdateSignature maps 3 to a
        /// signature timestamp, 5 to a content timestamp and 4 and 6 to 9 to validation timestamp
        /// kinds; every other value throws code 1048577.
        /// </summary>
        private const int TimestampSignature = 3;
        private const int TimestampEsc = 4;
        private const int TimestampContent = 5;
        private const int TimestampCertsAndCrls = 6;
        private const int TimestampArchive = 7;
        private const int TimestampArchive2 = 8;
        private const int TimestampArchive3 = 9;

        /// <summary>
        /// Priority values pick the remote signing method (1 for CMS/PKCS#7, 0 for PKCS#1). Version
        /// values pick the request encoding: 3 or 4 make DoExternalSign wrap requests, 4 means
        /// JSON, and SignAsyncBegin writes XML for every Version other than 4.
        /// </summary>
        private const int AsyncSignMethodPkcs1 = 0;
        private const int AsyncSignMethodPkcs7 = 1;
        private const int AsyncFormatXml = 3;
        private const int AsyncFormatJson = 4;

        /// <summary>
        /// Bit masks cleared from a CMS signature's SigningOptions: bit 4 for countersignatures in
        /// ProcessorBeforeSign, bit 8 in ApplyProfile.
        /// </summary>
        private const int SigningOptionAddSigningTime = 4;
        private const int SigningOptionProfile = 8;

        /// <summary>
        /// The one timestamp client of this instance, handed to every create, upgrade and timestamp
        /// call; InitializeTimestamper replaces it and DisposeManaged releases it.
        /// </summary>
        protected internal FileTspClient TimestampClient;

        internal void InitializeTimestamper()
        {
            // The previous client is disposed first, so ClearState can call this again without
            // leaving the old one alive. On the new client, BeforeAttempt and OnTimestampNeeded
            // both run HandleTimestampNeeded, so the URL, attempt count, policy and HTTP settings
            // are read again before each attempt; TSP errors go to HandleTspError.
            object client = TimestampClient; ValueUtilities.DisposeAndNull(ref client); TimestampClient = (FileTspClient)client; TimestampClient = new FileTspClient(); TimestampClient.BeforeAttempt += new NotifyEvent(HandleTimestampNeeded); TimestampClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded); TimestampClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError); Closing = false;
        }

        /// <summary>
        /// Passes the request to the listener, which may write into the reply and handled arrays;
        /// with no listener, nothing happens and both arrays keep the values the caller put in
        /// them.
        /// </summary>
        protected internal override void RequestTimestampFromServer(string url, string hash, string[] reply, bool[] handled) { if (Listener != null) { (Listener as ITimestampRequestEvents).FireTimestampRequest(url, hash, reply, handled); } }
        /// <summary>
        /// DoExternalSign passes its response array as signedData and reads it back afterwards, so
        /// the signed value exists only if the listener writes it there.
        /// </summary>
        protected internal override void NotifyContainerInfo(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) { if (Listener != null) { (Listener as ITimestampRequestEvents).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData); } }
        #endregion

        #region Internal Functions
        protected internal SBTSPClient.TElCustomTSPClient PrepareTimestamping(string URL)
        {
            SBTSPClient.TElCustomTSPClient _result = null;
            if ((SBStrUtils.__Global.StringStartsWith(URL, "http://", true)) || (SBStrUtils.__Global.StringStartsWith(URL, "https://", true)) || (SBStrUtils.__Global.StringStartsWith(URL, "virtual://", true)))
            {
                // This reads ActiveNewSignature.DigestAlgorithm, so the caller must set
                // ActiveNewSignature first; SignCore and UpdateSignature both assign it before
                // they get here.
                TimestampClient.Configure(URL, TspHashAlgorithmName, ActiveNewSignature.DigestAlgorithm, 0);
                _result = TimestampClient;
            }
            else
                ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
            return _result;
        }

        protected internal void PrepareProcessor(SBCAdES.TElCAdESSignatureProcessor Processor, bool ARemoteSign)
        {
            // Copies the component's validation and reference options onto the processor before
            // any create or upgrade call runs, so the processor works with the current property
            // values.
            Processor.ForceCompleteChainValidation = ForceCompleteChainValidation;
            Processor.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
            Processor.DeepTimestampValidation = DeepTimestampValidation;
            Processor.DeepCountersignatureValidation = DeepCountersignatureValidation;
            Processor.AllowPartialValidationInfo = AllowPartialValidationInfo;
            Processor.SkipValidationTimestampedSignatures = SkipValidationTimestampedSignatures;
            Processor.ReportInvalidTimestamps = ReportInvalidTimestamps;
            Processor.AddReferenceToSigningCert = AddReferenceToSigningCert;
            Processor.AddReferencesToIrrevocableCerts = AddReferencesToIrrevocableCerts;
            Processor.AddReferencesToAllUsedCertsAndRevInfo = AddReferencesToAllUsedCertsAndRevInfo;
            Processor.UseArchivalTimestampV3 = UseArchivalTimestampV3;
            // Revocation checking is on for any RevocationOption other than 0.
            Processor.PerformRevocationCheck = !(RevocationOption == 0);
            Processor.OfflineMode = AllowIncompleteChainFlag;
            Processor.GracePeriod = GracePeriod;
            // Storages are copied into their native form first, so FNativeTrustedCertificates
            // matches the current trusted list when the processor takes it.
            CopyStoragesToNative();
            Processor.TrustedCertificates = FNativeTrustedCertificates;

            // Each handler is removed before it is added, so a processor prepared twice still has
            // one subscription per event; in C#, removing a handler that isn't attached does
            // nothing.
            Processor.OnCertValidatorPrepared -= new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
            Processor.OnCertValidatorFinished -= new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
            Processor.OnBeforeSign -= new SBCAdES.TSBCAdESBeforeSignEvent(tsbCAdESBeforeSignEventCallback);
            Processor.OnBeforeAddValidationTimestamp -= new SBCAdES.TSBCAdESBeforeAddValidationTimestampEvent(tsbCAdESBeforeAddValidationTimestampEventCallback);
            Processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
            Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
            Processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(tsbCAdESBeforeSignEventCallback);
            Processor.OnBeforeAddValidationTimestamp += new SBCAdES.TSBCAdESBeforeAddValidationTimestampEvent(tsbCAdESBeforeAddValidationTimestampEventCallback);

            if (ARemoteSign)
            {
                // Remote mode is used only when the caller passes true, which SignExternal does
                // through SignCore. Priority 1 selects a CMS remote signature and 0 selects
                // PKCS#1; any other value throws before the processor enters remote mode.
                if (AsyncDocument.Priority == AsyncSignMethodPkcs7)
                    Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                else if (AsyncDocument.Priority == AsyncSignMethodPkcs1)
                    Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");

                // The Enabled flag becomes ExternalHashCalculation, which DoExternalSign later
                // reports to the listener as InputIsHash=0 when true and InputIsHash=1 when false.
                Processor.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;

                // Same remove-then-add pattern, so HandleRemoteSign runs only once per remote
                // signing request.
                Processor.OnRemoteSign -= new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);
                Processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);

                Processor.RemoteSigningMode = true;
            }

            // Resets the per-operation chain state on the active settings and the TLS session info
            // before the processor is used.
            ActiveNewSignature.ResetChainState();
            TlsSessionInfo.Initialize();
        }

        protected internal void SignCore(bool external)
        {
            // First the output buffer and per-signature state are reset and the new settings
            // become active. Then the certificate, level and timestamp source are checked before
            // the document is touched, and only after that is a signature added and built at the
            // requested level.
            SigningData = ValueUtilities.EmptyBytes();
            BindActiveStores();
            SBCMS.TElCMSSignature signature, parent;
            CadesSignatureSettings settings = (CadesSignatureSettings)NewSignature;
            settings.ResetChainState();
            settings.SignedDataBytes = ValueUtilities.EmptyBytes();
            ActiveNewSignature = NewSignature;
            if (SigningCertificateEntry == null)
            {
                ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
            }
            // A missing private key is allowed only when external is true, because the signature
            // value then comes from HandleRemoteSign rather than from the local key.
            if (!external && !SigningCertificateEntry.NativeCertificate.PrivateKeyExists)
            {
                ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
            }
            int index;
            int level = settings.Level;
            // A Level of 0 counts as unset and becomes BaselineB (2). For example, Level 0 signs
            // through CreateBaselineB, while Level 6 goes through CreateBES.
            if (level == 0)
            {
                level = LevelBaselineB;
            }
            // Levels the helper does not accept are rejected with code 1048578 before any document
            // is opened.
            if (!TspHelpers.IsSafeChar(level))
            {
                ValueUtilities.ThrowWithCode(1048578, "Invalid CAdES level");
            }
            bool timestampRequired;
            // With no timestamp URL, every level whose create call passes a timestamp client is
            // refused up front: T, C, X, XL, A and their Extended forms, plus BaselineT, LT and
            // LTA. Generic, BES, EPES, BaselineB and the Extended BES/EPES forms need no URL. For
            // example, Level 8 with an empty URL throws "No timestamp server specified".
            if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
            {
                timestampRequired = (level == LevelT) || (level == LevelC) || (level == LevelXType1) || (level == LevelXType2)
                    || (level == LevelXLType1) || (level == LevelXLType2) || (level == LevelBaselineT) || (level == LevelBaselineLT)
                    || (level == LevelBaselineLTA) || (level == LevelExtendedT) || (level == LevelExtendedC) || (level == LevelExtendedXType1)
                    || (level == LevelExtendedXType2) || (level == LevelExtendedXLType1) || (level == LevelExtendedXLType2)
                    || (level == LevelA) || (level == LevelExtendedA);
            }
            else
            {
                timestampRequired = false;
            }
            if (timestampRequired)
            {
                ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
            }
            SBCAdES.TElCAdESSignatureProcessor processor;
            byte[] contentType, policyId;
            SBTSPClient.TElCustomTSPClient tspClient;
            bool success = false;
            // OpenOrCreate is paired with CloseDocument in the outer finally. success stays false
            // unless the level switch finishes, and that outcome is what CloseDocument receives.
            OpenOrCreate();
            try
            {
                // A non-empty Uri names an existing signature to countersign. An unknown name, or
                // an index with no native signature, raises the invalid-parent error; otherwise
                // the countersignature is added under that parent.
                if (!ValueUtilities.IsNullOrEmptyString(settings.Uri))
                {
                    index = NewSignatures.IndexOfName(settings.Uri);
                    if (index < 0)
                    {
                        TspHelpers.RaiseInvalidParentEntity();
                    }
                    parent = GetNativeSignature(index);
                    if (!StreamUtils.IsNotNull(parent))
                    {
                        TspHelpers.RaiseInvalidParentEntity();
                    }
                    index = parent.AddCountersignature();
                    signature = parent[index];
                }
                else
                {
                    // With no Uri, a new top-level signature is appended to the signed message.
                    index = SignedMessage.AddSignature();
                    signature = SignedMessage[index];
                }
                // The processor works on the newly added signature and is disposed in the inner
                // finally, whether creation succeeds or not.
                processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
                try
                {
                    // The signing chain is rebuilt after the processor is prepared. Every create
                    // call below passes FNativeSigningChain, and the storages it draws on were
                    // synced just before by PrepareProcessor.
                    PrepareProcessor(processor, external);
                    RebuildSigningChain(false);
                    signature.DigestAlgorithm = CryptoHelpers.GetHashAlgorithmId(settings.DigestAlgorithmName);
                    signature.SigningTime = settings.CreationDate;
                    // Attributes added through AddAttribute are copied into each new signature:
                    // the signed defaults into its signed set and the unsigned defaults into its
                    // unsigned set.
                    RawAttributeList.CopyAttributes(DefaultSignedAttributes, signature.CustomSignedAttributes, true, true);
                    RawAttributeList.CopyAttributes(DefaultUnsignedAttributes, signature.CustomUnsignedAttributes, false, true);
                    // For PSS, the scheme parameters are applied to the certificate object itself,
                    // using the signature's digest algorithm name.
                    if (settings.PssUsed && StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))
                    {
                        CryptoHelpers.ApplyPSSSchemeParamsToCert(SigningCertificateEntry.NativeCertificate, SchemeParameters, settings.DigestAlgorithmName);
                    }
                    // tspClient stays null when no URL is set; the earlier check lets that happen
                    // only for levels whose create call takes no client.
                    if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
                    {
                        tspClient = PrepareTimestamping(TimestampHashOid);
                    }
                    else
                    {
                        tspClient = null;
                    }
                    // Intercept hooks see the configured processor and CMS signature before the
                    // level-specific creation runs.
                    RaiseIntercept(0, Label + ".BeforeSign.SignatureProcessor", processor);
                    RaiseIntercept(0, Label + ".BeforeSign.CMSSignature", signature);
                    // An empty ContentType or policy identifier becomes an empty array; otherwise
                    // the string is converted to OID bytes.
                    if (ValueUtilities.IsNullOrEmptyString(settings.ContentType))
                    {
                        contentType = SBUtils.__Global.EmptyArray();
                    }
                    else
                    {
                        contentType = SBStrUtils.__Global.StrToOID(settings.ContentType);
                    }
                    if (ValueUtilities.IsNullOrEmptyString(settings.SigPolicyIdentifier))
                    {
                        policyId = SBUtils.__Global.EmptyArray();
                    }
                    else
                    {
                        policyId = SBStrUtils.__Global.StrToOID(settings.SigPolicyIdentifier);
                    }
                    SBX509.TElX509Certificate certificate = SigningCertificateEntry.NativeCertificate;
                    // Each level maps to one create call, and Generic shares the BES path. Where
                    // two client parameters are taken, both receive the same tspClient.
                    // BaselineLTA and ExtendedA take no content type.
                    switch (level)
                    {
                        case LevelGeneric:
                        case LevelBES:
                            processor.CreateBES(certificate, FNativeSigningChain, contentType);
                            break;
                        case LevelEPES:
                            processor.CreateEPES(certificate, FNativeSigningChain, contentType, policyId, CryptoHelpers.GetHashAlgorithmId(settings.PolicyHashAlgorithmName), settings.PolicyHashBytes, settings.SigPolicyUriText, settings.PolicyUnOrganization, settings.PolicyNoticeNumbers, settings.PolicyExplicitText);
                            break;
                        case LevelT:
                            processor.CreateT(certificate, FNativeSigningChain, contentType, tspClient);
                            break;
                        case LevelC:
                            processor.CreateC(certificate, FNativeSigningChain, contentType, tspClient, !SuppressValuesInC);
                            break;
                        case LevelXType1:
                            processor.CreateXType1(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelXType2:
                            processor.CreateXType2(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelXLType1:
                            processor.CreateXLType1(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelXLType2:
                            processor.CreateXLType2(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelA:
                            processor.CreateA(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelBaselineB:
                            processor.CreateBaselineB(certificate, FNativeSigningChain, contentType);
                            break;
                        case LevelBaselineT:
                            processor.CreateBaselineT(certificate, FNativeSigningChain, contentType, tspClient);
                            break;
                        case LevelBaselineLT:
                            processor.CreateBaselineLT(certificate, FNativeSigningChain, contentType, tspClient);
                            break;
                        case LevelBaselineLTA:
                            processor.CreateBaselineLTA(certificate, FNativeSigningChain, tspClient, tspClient);
                            break;
                        case LevelExtendedBES:
                            processor.CreateExtendedBES(certificate, FNativeSigningChain, contentType);
                            break;
                        case LevelExtendedEPES:
                            processor.CreateExtendedEPES(certificate, FNativeSigningChain, contentType, policyId, CryptoHelpers.GetHashAlgorithmId(settings.PolicyHashAlgorithmName), settings.PolicyHashBytes, settings.SigPolicyUriText, settings.PolicyUnOrganization, settings.PolicyNoticeNumbers, settings.PolicyExplicitText);
                            break;
                        case LevelExtendedT:
                            processor.CreateExtendedT(certificate, FNativeSigningChain, contentType, tspClient);
                            break;
                        case LevelExtendedC:
                            processor.CreateExtendedC(certificate, FNativeSigningChain, contentType, tspClient, !SuppressValuesInC);
                            break;
                        case LevelExtendedXType1:
                            processor.CreateExtendedXType1(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelExtendedXType2:
                            processor.CreateExtendedXType2(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelExtendedXLType1:
                            processor.CreateExtendedXLType1(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelExtendedXLType2:
                            processor.CreateExtendedXLType2(certificate, FNativeSigningChain, contentType, tspClient, tspClient);
                            break;
                        case LevelExtendedA:
                            processor.CreateExtendedA(certificate, FNativeSigningChain, tspClient, tspClient);
                            break;
                        default:
                            ValueUtilities.ThrowWithCode(28311567, "Unsupported signature level");
                            break;
                    }
                    // Reached only when the create call returns normally; the default branch
                    // throws first.
                    success = true;
                }
                finally
                {
                    // Disposing through an object reference and copying it back leaves the local
                    // variable null; the same pattern is used for every disposable in this class.
                    object processorObject = processor;
                    ValueUtilities.DisposeAndNull(ref processorObject);
                    processor = (SBCAdES.TElCAdESSignatureProcessor)processorObject;
                }
            }
            finally
            {
                // Runs on failure too, so the document opened above is always closed.
                CloseDocument(success);
            }
        }

        protected internal void UpdateSignature(string sigLabel, UpgradeAction action, int levelFlags, int timestampType)
        {
            // Serves Upgrade, Archive and Timestamp. It finds an existing signature by label and
            // adds timestamps or validation data to it instead of creating a signature. While it
            // runs, the target's own settings are the active ones; NewSignature is restored in the
            // finally.
            SigningData = ValueUtilities.EmptyBytes();
            BindActiveStores();
            CadesSignatureSettings settings;
            SBCMS.TElCMSSignature signature;
            SBCAdES.TElCAdESSignatureProcessor processor;
            SBTSPClient.TElCustomTSPClient tspClient, validationTspClient;
            int timestampIndex, index;
            // levelFlags carries the level in its low byte and attribute-copy switches in bits 256
            // and 512. For example, 268 (256 + 12) asks for XType2 with bit 256 set, and 268 & 255
            // gives level 12.
            int level = levelFlags & 255;
            if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
            {
                // Unlike SignCore, this list leaves out C, ExtendedC and BaselineLT, so those
                // upgrades run without a URL and get a null client. Timestamp and both archive
                // actions require a URL whatever the level.
                bool levelNeedsTimestamp = (level == LevelT) || (level == LevelXType1) || (level == LevelXType2) || (level == LevelXLType1)
                    || (level == LevelXLType2) || (level == LevelBaselineT) || (level == LevelBaselineLTA) || (level == LevelExtendedT)
                    || (level == LevelExtendedXType1) || (level == LevelExtendedXType2) || (level == LevelExtendedXLType1)
                    || (level == LevelExtendedXLType2) || (level == LevelExtendedA) || (level == LevelA);
                if (((action == UpgradeAction.cuaUpgrade) && levelNeedsTimestamp) || (action == UpgradeAction.cuaTimestamp) || (action == UpgradeAction.cuaArchiveBaseline) || (action == UpgradeAction.cuaArchiveExtended))
                {
                    ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
                }
            }
            // The level is checked only for upgrades; Timestamp and Archive pass 0 as levelFlags.
            if ((action == UpgradeAction.cuaUpgrade) && !TspHelpers.IsSafeChar(level))
            {
                ValueUtilities.ThrowWithCode(28311568, "Invalid CAdES level");
            }
            bool success = false;
            // Opens the existing document; nothing is created here.
            OpenDocument(false);
            try
            {
                try
                {
                    // The label is converted to a sequence name before lookup, and an unknown
                    // label raises the invalid-label error. The bounds check then guards the index
                    // used for GetSignatureAt and GetNativeSignature.
                    index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(sigLabel));
                    if (index < 0)
                    {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }
                    if ((index < 0) || (index >= NewSignatures.Count))
                    {
                        ValueUtilities.ThrowWithCode(28311566, "Signature index is out of bounds");
                    }
                    settings = ((InternalSignatureList)NewSignatures).GetSignatureAt(index);
                    // A Scope2 of 3 is refused with the code and wording in the message. Top-level
                    // signatures and countersignatures go on.
                    if (settings.Scope2 == 3)
                    {
                        ValueUtilities.ThrowFormattedWithCode(28311568, "Failed to upgrade signature with entity label {0}. Upgrading inner timestamp signatures is not supported. Only top-level signatures (S0, S1, ...) or countersignatures (S0:S0, S0:S1, S0:S0:S1, ...) can be upgraded.", new object[] { settings.FullUri });
                    }
                    // Makes this signature's settings active, so ProcessorBeforeSign and
                    // ProcessorBeforeAddValidationTimestamp apply its options rather than those of
                    // NewSignature.
                    ActiveNewSignature = settings;
                    signature = GetNativeSignature(index);
                    processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
                    try
                    {
                        // Passing false means upgrades never run in remote signing mode.
                        PrepareProcessor(processor, false);
                        signature.DigestAlgorithm = CryptoHelpers.GetHashAlgorithmId(settings.DigestAlgorithmName);
                        signature.SigningTime = settings.CreationDate;
                        // Bit 256 copies the default unsigned attributes with a final argument of
                        // false. Only when bit 256 is clear does bit 512 copy them with true. For
                        // example, 268 takes the first branch, 524 (512 + 12) the second, and a
                        // plain 12 copies nothing.
                        if ((levelFlags & 256) > 0)
                        {
                            RawAttributeList.CopyAttributes(DefaultUnsignedAttributes, signature.CustomUnsignedAttributes, false, false);
                        }
                        else if ((levelFlags & 512) > 0)
                        {
                            RawAttributeList.CopyAttributes(DefaultUnsignedAttributes, signature.CustomUnsignedAttributes, false, true);
                        }
                        if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
                        {
                            tspClient = PrepareTimestamping(TimestampHashOid);
                        }
                        else
                        {
                            tspClient = null;
                        }
                        RaiseIntercept(0, Label + ".BeforeUpdate.SignatureProcessor", processor);
                        RaiseIntercept(0, Label + ".BeforeUpdate.CMSSignature", signature);
                        if (action == UpgradeAction.cuaUpgrade)
                        {
                            // When the processor already reports T level, null goes to the first
                            // client parameter of the validation-data upgrades. Otherwise that
                            // parameter gets the same client as the second.
                            if (processor.IsT())
                            {
                                validationTspClient = null;
                            }
                            else
                            {
                                validationTspClient = tspClient;
                            }
                            // The Baseline, plain and Extended forms share one call for T, and the
                            // plain and Extended forms share one each for C, X and XL. BaselineLT,
                            // BaselineLTA, ExtendedA and A have their own calls, and every other
                            // level, BES and EPES among them, throws code 1048577.
                            switch (level)
                            {
                                case LevelBaselineT:
                                case LevelT:
                                case LevelExtendedT:
                                    processor.UpgradeToT(tspClient);
                                    break;
                                case LevelC:
                                case LevelExtendedC:
                                    processor.UpgradeToC(validationTspClient, !SuppressValuesInC);
                                    break;
                                case LevelXType1:
                                case LevelExtendedXType1:
                                    processor.UpgradeToXType1(validationTspClient, tspClient);
                                    break;
                                case LevelXType2:
                                case LevelExtendedXType2:
                                    processor.UpgradeToXType2(validationTspClient, tspClient);
                                    break;
                                case LevelXLType1:
                                case LevelExtendedXLType1:
                                    processor.UpgradeToXLType1(validationTspClient, tspClient);
                                    break;
                                case LevelXLType2:
                                case LevelExtendedXLType2:
                                    processor.UpgradeToXLType2(validationTspClient, tspClient);
                                    break;
                                case LevelBaselineLT:
                                    processor.UpgradeToBaselineLT(validationTspClient);
                                    break;
                                case LevelBaselineLTA:
                                    processor.UpgradeToBaselineLTA(validationTspClient, tspClient);
                                    break;
                                case LevelExtendedA:
                                    processor.UpgradeToExtendedA(validationTspClient, tspClient);
                                    break;
                                case LevelA:
                                    processor.UpgradeToA(tspClient);
                                    break;
                                default:
                                    ValueUtilities.ThrowWithCode(1048577, "Unsupported signature level");
                                    break;
                            }
                        }
                        else if (action == UpgradeAction.cuaArchiveBaseline)
                        {
                            // Both archive actions hand the whole job to the processor with the
                            // one client; no level is involved.
                            processor.ArchiveBaseline(tspClient);
                        }
                        else if (action == UpgradeAction.cuaArchiveExtended)
                        {
                            processor.ArchiveExtended(tspClient);
                        }
                        else if (action == UpgradeAction.cuaTimestamp)
                        {
                            timestampIndex = -1;
                            // The component-wide options are applied first and this signature's
                            // options second, before the timestamp is added.
                            Settings.ApplySigOpts(signature);
                            settings.ApplySigOpts(signature);
                            switch (timestampType)
                            {
                                case TimestampSignature:
                                    timestampIndex = signature.AddTimestamp(tspClient);
                                    break;
                                case TimestampEsc:
                                    timestampIndex = signature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
                                    break;
                                case TimestampCertsAndCrls:
                                    timestampIndex = signature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
                                    break;
                                case TimestampArchive:
                                    timestampIndex = signature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
                                    break;
                                case TimestampArchive2:
                                    timestampIndex = signature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
                                    break;
                                case TimestampArchive3:
                                    timestampIndex = signature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
                                    break;
                                case TimestampContent:
                                    timestampIndex = signature.AddContentTimestamp(tspClient);
                                    break;
                                default:
                                    ValueUtilities.ThrowWithCode(1048577, "Unsupported timestamp type");
                                    break;
                            }
                            // timestampIndex starts at -1, and a negative index from the add call
                            // is reported as "Timestamping failed" with code 28311555.
                            if (timestampIndex < 0)
                            {
                                ValueUtilities.ThrowWithCode(28311555, "Timestamping failed");
                            }
                        }
                    }
                    finally
                    {
                        object processorObject = processor;
                        ValueUtilities.DisposeAndNull(ref processorObject);
                        processor = (SBCAdES.TElCAdESSignatureProcessor)processorObject;
                    }
                    // Set only after the processor is disposed and no branch has thrown.
                    success = true;
                }
                catch (SecureBlackboxErrorBase)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Errors from the library pass through unchanged; any other exception is
                    // rethrown with the message "Operation failed".
                    StreamUtils.ThrowWithMessage(ex, "Operation failed");
                }
            }
            finally
            {
                // Restoring NewSignature even on failure keeps a later Sign call from using this
                // signature's settings.
                ActiveNewSignature = NewSignature;
                CloseDocument(success);
            }
        }

        protected internal void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
        {
            // The processor is passed on only when the sender is one; otherwise null is passed.
            // Whatever DoExternalSign returns, including the empty array it gives after a
            // swallowed error, becomes the signed hash.
            SBCAdES.TElCAdESSignatureProcessor processor; if (sender is SBCAdES.TElCAdESSignatureProcessor) { processor = sender as SBCAdES.TElCAdESSignatureProcessor; } else { processor = null; } signedHash = DoExternalSign(processor, hash);
        }

        protected internal void HandleTimestampNeeded(object sender)
        {
            // Senders other than FileTspClient are ignored. The BeforeTimestamp notification fires
            // first, and only then are the attempt count, URL and request policy read from the
            // current properties; with no policy set, the policy is an empty array. For network
            // URLs, the TLS session info is reset and the HTTP client gets its events, settings
            // and cookie caching.
            if (!(sender is FileTspClient)) { return; } FileTspClient client; client = sender as FileTspClient; if (Listener != null) { Listener.FireNotification("BeforeTimestamp", ""); } client.MaxAttempts = TspAttemptCount; if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid)) { client.Url = TimestampHashOid; } if (!ValueUtilities.IsNullOrEmptyString(TspRequestPolicy)) { client.ReqPolicy = SBStrUtils.__Global.StrToOID(TspRequestPolicy); } else { client.ReqPolicy = SBUtils.__Global.EmptyArray(); } if (client.IsNetworkUrl()) { TlsSessionInfo.Initialize(); SBHTTPSClient.TElHTTPSClient httpClient = client.HTTPClient; SetupHTTPClientEvents(httpClient); ApplyHTTPClientSettings(httpClient); SetupCookieCaching(httpClient); }
        }

        protected internal byte[] DoExternalSign(SBCAdES.TElCAdESSignatureProcessor Processor, byte[] Hash)
        {
            // Builds the parameter string for the listener: ExternalHashCalculation false without
            // PSS gives "InputIsHash=1;Scheme=PKCS1", and PSS gives ";Scheme=PSS" plus the
            // certificate's scheme parameters. With a null processor, the hash algorithm and
            // parameters stay empty. For Version 3 or 4 the encoded hash is wrapped into an async
            // request and the reply is unwrapped; otherwise the hash and reply are encoded and
            // decoded directly. If the default handler does not rethrow an error, an empty array
            // is returned.
            try { string[] response; string pars = ""; string hashAlgorithm = ""; if (StreamUtils.IsNotNull(Processor)) { hashAlgorithm = NewSignature.DigestAlgorithm; if (Processor.RemoteSigningParams.ExternalHashCalculation) { pars = "InputIsHash=0"; } else { pars = "InputIsHash=1"; } if (Processor.Signature.UsePSS) { pars = pars + ";Scheme=PSS"; pars = pars + CryptoHelpers.GetPSSSchemeParamsFromCert(SigningCertificateEntry.NativeCertificate); } else { pars = pars + ";Scheme=PKCS1"; } } int hashLength = (Hash != null) ? Hash.Length : 0; string request; if ((AsyncDocumentState.Version == AsyncFormatXml) || (AsyncDocumentState.Version == AsyncFormatJson)) { request = CryptoHelpers.BuildAsyncSignRequest(AsyncDocumentState, "", hashAlgorithm, pars, ValueUtilities.EncodeBytes(Hash, 0, hashLength)); } else { request = ValueUtilities.EncodeBytes(Hash, 0, hashLength); } response = ValueUtilities.PackString(""); NotifyContainerInfo("", hashAlgorithm, pars, request, response); if ((AsyncDocumentState.Version == AsyncFormatXml) || (AsyncDocumentState.Version == AsyncFormatJson)) { return ValueUtilities.DecodeBytes(CryptoHelpers.ProcessAsyncSignResponse(AsyncDocumentState, ValueUtilities.UnpackString(response))); } else { return ValueUtilities.DecodeBytes(ValueUtilities.UnpackString(response)); } } catch (Exception ex) { if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) { throw; } return ValueUtilities.EmptyBytes(); }
        }

        protected internal void ApplyProfile(SBCMS.TElCMSSignature Signature)
        {
            // Clears option bit 8 only when CertificateFilterValue equals this literal, so
            // SigningOptions 12 becomes 4; for any other filter value the options stay as they
            // are.
            if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "ECDSS"))
            {
                Signature.SigningOptions = Signature.SigningOptions & ~SigningOptionProfile;
            }
        }

        protected internal override void ProcessorBeforeSign(SBCAdES.TElCAdESSignatureProcessor Processor, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain)
        {
            base.ProcessorBeforeSign(Processor, Signature, Cert, Chain);
            // After the base hook, nothing more is applied when no CMS signature is given.
            if (Signature == null)
                return;
            // This reads ActiveNewSignature rather than NewSignature, so during UpdateSignature
            // the options of the signature being upgraded are used.
            CadesSignatureSettings Meta = (CadesSignatureSettings)ActiveNewSignature;
            if (!SBDateUtils.__Global.IsEmptyDateTime(Meta.CreationDate))
                Signature.SigningTime = Meta.CreationDate;
            // A non-empty Uri marks a countersignature, which has bit 4 cleared: SigningOptions 12
            // becomes 12 & ~4 = 8.
            string uri = Meta.Uri; if (((uri != null) ? uri.Length : 0) > 0)
                Signature.SigningOptions = Signature.SigningOptions & ~SigningOptionAddSigningTime;
            // The component options, then the per-signature options, then the profile mask are
            // applied in that order, so each later step can change what an earlier one set.
            Settings.ApplySigOpts(Signature);
            Meta.ApplySigOpts(Signature);
            ApplyProfile(Signature);
            // Taken from the active settings, so the PSS choice matches what SignCore used to
            // prepare the certificate.
            Signature.UsePSS = Meta.PssUsed;
        }

        protected internal override void ProcessorBeforeAddValidationTimestamp(SBCAdES.TElCAdESSignatureProcessor Processor, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient)
        {
            // Before each validation timestamp, the component options and then the active
            // signature's options are applied to the CMS signature, in the same order as before
            // signing.
            base.ProcessorBeforeAddValidationTimestamp(Processor, Signature, TimestampType, TSPClient);
            if (Signature == null)
                return;
            Settings.ApplySigOpts(Signature);
            CadesSignatureSettings meta = (CadesSignatureSettings)ActiveNewSignature;
            meta.ApplySigOpts(Signature);
        }

        #endregion

        #region Public Functions

        protected internal override string GetConfig(string name)
        {
            // Adds nothing to the base lookup; the overrides only pass calls on.
            string value = base.GetConfig(name);
            return value;
        }

        protected internal override void SetConfig(string name, string value)
        {
            base.SetConfig(name, value);
        }

        protected internal override void ClearState()
        {
            // After the base state is cleared, a fresh timestamp client is built, so its event
            // wiring and Closing flag start over.
            base.ClearState(); InitializeTimestamper();
        }

        public CadesSignatureSettings GetSettings()
        {
            // Returns the live NewSignature object rather than a copy, so changes made through it
            // take effect on the next signing.
            CadesSignatureSettings settings = (CadesSignatureSettings)NewSignature;
            return settings;
        }

        public void SetSettings(CadesSignatureSettings settings)
        {
            // Copies values into the existing object instead of replacing it, so references
            // obtained earlier from GetSettings or Settings stay current.
            NewSignature.CopyFrom(settings);
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the CadesSigner class.
        /// </summary>
        public CadesSigner(object owner, object context) : base(owner, context)
        {
            // Listener is set only when the owner implements ITimestampRequestEvents; otherwise
            // the listener calls in this class do nothing.
            if (owner is ITimestampRequestEvents)
            {
                Listener = (owner as ITimestampRequestEvents) as ISignatureValidationEvents2;
            }

            // Label is the prefix of every intercept name, for example
            // "CAdESSigner.BeforeSign.CMSSignature".
            Label = "CAdESSigner";

            // The timestamp client exists from construction on, so PrepareTimestamping can
            // configure it without a null check.
            InitializeTimestamper();
        }

        /// <summary>
        ///	Releases resources.
        /// </summary>
        public override void DisposeManaged()
        {
            // The timestamp client is released before the base class disposes its own resources.
            object client = TimestampClient; ValueUtilities.DisposeAndNull(ref client); TimestampClient = (FileTspClient)client; base.DisposeManaged();
        }

        /// <summary>
        /// Adds a custom signed or unsigned attribute for the signer.
        /// </summary>
        /// <param name="AttributeOID">OID of the attribute to add.</param>
        /// <param name="Ptr">Attribute value to store.</param>
        /// <param name="ASigned">Is the value part of the signed or unsigned attributes array.</param>
        /// <returns>The index of the added attribute.</returns>
        [MethodInfo("AddAttribute")]
        public int AddAttribute(string AttributeOID, byte[] Ptr, bool ASigned)
        {
            // Builds an attribute with the OID as Tag and the bytes as Content and appends it by
            // reference to the component-wide signed or unsigned list; the index in that list is
            // returned. If the append throws, the new attribute is disposed before the error is
            // rethrown. The lists feed every signature made later, and upgrades when their flags
            // ask for it.
            int attributeIndex = -1; try { BindActiveStores(); Signature2 attribute; attribute = new Signature2(); try { attribute.Tag = AttributeOID; attribute.Content = Ptr; if (ASigned) { attributeIndex = DefaultSignedAttributes.AppendReference(attribute); } else { attributeIndex = DefaultUnsignedAttributes.AppendReference(attribute); } } catch (Exception) { object attributeObject = attribute; ValueUtilities.DisposeAndNull(ref attributeObject); attribute = (Signature2)attributeObject; throw; } } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Operation failed"); }
            return attributeIndex;
        }

        /// <summary>
        /// Creates a new signature document.
        /// </summary>
        [MethodInfo("CreateNew")]
        public void CreateNew()
        {
            // Refused when an input source is already set (ServerUrl, CertificateStream, or a
            // non-empty RawCertificate) and when a document is already open (OpenCount above 0).
            // After CreateDocument succeeds, the new document counts as open.
            if (((!ValueUtilities.IsNullOrEmptyString(ServerUrl)) || (CertificateStream != null)) || ((RawCertificate != null) && (RawCertificate.Length > 0))) { ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both"); } if (OpenCount > 0) { ValueUtilities.ThrowWithCode(1048579, "Invalid component state"); } try { CreateDocument(); OpenCount++; } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Operation failed"); }
        }

        /// <summary>
        /// Signs the document with the signing certificate.
        /// </summary>
        [MethodInfo("Sign")]
        public void Sign()
        {
            // Local-key signing: the private key check in SignCore applies. Library errors pass
            // through, and any other error is rethrown as "Failed to sign data".
            try { SignCore(false); } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Failed to sign data"); }
        }

        /// <summary>
        /// Signs the document, delegating the signing operation to an external handler.
        /// </summary>
        [MethodInfo("SignExternal")]
        public void SignExternal()
        {
            // Remote signing: the private key check is skipped, and the signature value comes
            // through HandleRemoteSign and DoExternalSign from the listener.
            try { SignCore(true); } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Failed to sign data"); }
        }

        /// <summary>
        /// Perform first phase of asynchronous sign operation.
        /// </summary>
        /// <returns>The asynchronous state to be signed remotely.</returns>
        [MethodInfo("SignAsyncBegin")]
        public string SignAsyncBegin()
        {
            string result = default(string);
            try
            {
                // Resets state the same way SignCore does, then refuses any timestamp URL and
                // every level except BES, EPES, BaselineB and the Extended BES and EPES forms.
                SigningData = ValueUtilities.EmptyBytes();
                BindActiveStores();
                CadesSignatureSettings settings = (CadesSignatureSettings)NewSignature;
                settings.ResetChainState();
                settings.SignedDataBytes = ValueUtilities.EmptyBytes();
                ActiveNewSignature = NewSignature;
                if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
                {
                    throw new SecureBlackboxErrorBase(28311570, "Asynchronous signing cannot apply timestamping on the pre-signing stage.");
                }
                int level = settings.Level;
                // Unlike SignCore, a Level of 0 is not turned into BaselineB here, so it fails
                // this check.
                if ((level != LevelBES) && (level != LevelEPES) && (level != LevelBaselineB) && (level != LevelExtendedBES) && (level != LevelExtendedEPES))
                {
                    ValueUtilities.ThrowWithCode(28311569, "Asynchronous pre-signing can only produce BES and EPES signatures");
                }
                Messaging.TSBDCAsyncSignMethod signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
                // The sign method follows the async state's Priority: 1 gives PKCS#7 and 0 gives
                // PKCS#1, and any other value throws before the document is opened.
                if (AsyncDocumentState.Priority == AsyncSignMethodPkcs7)
                    signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
                else if (AsyncDocumentState.Priority == AsyncSignMethodPkcs1)
                    signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
                else
                    ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
                bool success = false;
                OpenOrCreate();
                try
                {
                    SBCMS.TElCMSSignature parent, signature;
                    // From here the steps mirror SignCore: a countersignature under the named Uri
                    // or a new top-level signature, a processor prepared without remote mode, a
                    // rebuilt chain and the default attributes copied in.
                    if (!ValueUtilities.IsNullOrEmptyString(settings.Uri))
                    {
                        int index = NewSignatures.IndexOfName(settings.Uri);
                        if (index < 0)
                        {
                            TspHelpers.RaiseInvalidParentEntity();
                        }
                        parent = GetNativeSignature(index);
                        if (!StreamUtils.IsNotNull(parent))
                        {
                            TspHelpers.RaiseInvalidParentEntity();
                        }
                        index = parent.AddCountersignature();
                        signature = parent[index];
                    }
                    else
                    {
                        int index = SignedMessage.AddSignature();
                        signature = SignedMessage[index];
                    }
                    SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
                    try
                    {
                        PrepareProcessor(processor, false);
                        RebuildSigningChain(false);
                        signature.DigestAlgorithm = CryptoHelpers.GetHashAlgorithmId(settings.DigestAlgorithmName);
                        signature.SigningTime = settings.CreationDate;
                        RawAttributeList.CopyAttributes(DefaultSignedAttributes, signature.CustomSignedAttributes, true, true);
                        RawAttributeList.CopyAttributes(DefaultUnsignedAttributes, signature.CustomUnsignedAttributes, false, true);
                        RaiseIntercept(0, Label + ".BeforePreSign.SignatureProcessor", processor);
                        RaiseIntercept(0, Label + ".BeforePreSign.CMSSignature", signature);
                        byte[] contentType, policyId;
                        if (ValueUtilities.IsNullOrEmptyString(settings.ContentType))
                        {
                            contentType = SBUtils.__Global.EmptyArray();
                        }
                        else
                        {
                            contentType = SBStrUtils.__Global.StrToOID(settings.ContentType);
                        }
                        if (ValueUtilities.IsNullOrEmptyString(settings.SigPolicyIdentifier))
                        {
                            policyId = SBUtils.__Global.EmptyArray();
                        }
                        else
                        {
                            policyId = SBStrUtils.__Global.StrToOID(settings.SigPolicyIdentifier);
                        }
                        Messaging.TElDCAsyncState asyncState = null;
                        // The handler and parameters carry the request settings for the async
                        // state; both are disposed in the finally once the state is built.
                        SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                        SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
                        try
                        {
                            // When the state's Tag is not empty, it is added in UTF-8 under the
                            // literal key; an empty Tag adds no parameter.
                            string tag = AsyncDocumentState.Tag;
                            if ((tag != null) && (tag.Length > 0))
                            {
                                parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
                            }
                            // The key ID and secret, hash algorithm, public key algorithm and
                            // document ID come from the state's Title, Url, CodePage, Code and
                            // Notes, and the full certificate chain is requested. The same Notes
                            // value is what SignAsyncEnd and ExtractAsyncData later use to find
                            // the state in a reply.
                            signatureHandler.KeyID = AsyncDocumentState.Title;
                            signatureHandler.KeySecret = AsyncDocumentState.Url;
                            parameters.AsyncSignMethod = signMethod;
                            parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
                            parameters.SecurityParameters.SignatureHandler = signatureHandler;
                            parameters.SecurityParameters.UseAuthenticatedRequests = true;
                            parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
                            parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
                            parameters.DocumentID = AsyncDocumentState.Notes;
                            SBX509.TElX509Certificate certificate;
                            // A signing certificate is optional here; null is passed when there is
                            // none, and PSS parameters are applied only when there is one.
                            if (SigningCertificateEntry != null)
                            {
                                certificate = SigningCertificateEntry.NativeCertificate;
                                if (settings.PssUsed && StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))
                                {
                                    CryptoHelpers.ApplyPSSSchemeParamsToCert(SigningCertificateEntry.NativeCertificate, SchemeParameters, settings.DigestAlgorithmName);
                                }
                            }
                            else
                            {
                                certificate = null;
                            }
                            // Each allowed level has its own async create call, and every one gets
                            // the Description in UTF-8 as its last argument; the EPES forms also
                            // take the policy fields and put the content type after them.
                            switch (level)
                            {
                                case LevelBES:
                                    asyncState = processor.CreateBESAsync(certificate, FNativeSigningChain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
                                    break;
                                case LevelEPES:
                                    asyncState = processor.CreateEPESAsync(certificate, FNativeSigningChain, policyId, CryptoHelpers.GetHashAlgorithmId(settings.PolicyHashAlgorithmName), settings.PolicyHashBytes, settings.SigPolicyUriText, settings.PolicyUnOrganization, settings.PolicyNoticeNumbers, settings.PolicyExplicitText, contentType, parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
                                    break;
                                case LevelBaselineB:
                                    asyncState = processor.CreateBaselineBAsync(certificate, FNativeSigningChain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
                                    break;
                                case LevelExtendedBES:
                                    asyncState = processor.CreateExtendedBESAsync(certificate, FNativeSigningChain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
                                    break;
                                case LevelExtendedEPES:
                                    asyncState = processor.CreateExtendedEPESAsync(certificate, FNativeSigningChain, policyId, CryptoHelpers.GetHashAlgorithmId(settings.PolicyHashAlgorithmName), settings.PolicyHashBytes, settings.SigPolicyUriText, settings.PolicyUnOrganization, settings.PolicyNoticeNumbers, settings.PolicyExplicitText, contentType, parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
                                    break;
                                default:
                                    ValueUtilities.ThrowWithCode(28311567, "Unsupported signature level");
                                    break;
                            }
                        }
                        finally
                        {
                            object disposable = parameters;
                            ValueUtilities.DisposeAndNull(ref disposable);
                            parameters = (SBDCSec.TElDCParameters)disposable;
                            disposable = signatureHandler;
                            ValueUtilities.DisposeAndNull(ref disposable);
                            signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)disposable;
                        }
                        // The state is written as JSON for Version 4 and as XML otherwise, and the
                        // stream is read back as UTF-8 text to form the method's result.
                        System.IO.MemoryStream stream = new System.IO.MemoryStream();
                        try
                        {
                            if (AsyncDocumentState.Version == AsyncFormatJson)
                            {
                                asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                            }
                            else
                            {
                                asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                            }
                            result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                        }
                        finally
                        {
                            object streamObject = stream;
                            ValueUtilities.DisposeAndNull(ref streamObject);
                            stream = (System.IO.MemoryStream)streamObject;
                        }
                        // The state is disposed once it is serialized, and only then is the
                        // operation counted as a success.
                        object stateObject = asyncState;
                        ValueUtilities.DisposeAndNull(ref stateObject);
                        asyncState = (Messaging.TElDCAsyncState)stateObject;
                        success = true;
                    }
                    finally
                    {
                        object processorObject = processor;
                        ValueUtilities.DisposeAndNull(ref processorObject);
                        processor = (SBCAdES.TElCAdESSignatureProcessor)processorObject;
                    }
                }
                finally
                {
                    // Closes the document in every case and passes it the outcome of the
                    // pre-signing stage.
                    CloseDocument(success);
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (Exception ex)
            {
                StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
            }
            return result;
        }

        /// <summary>
        /// Completes asynchronous signing with the specified result.
        /// </summary>
        /// <param name="AsyncReply">The reply received from the remote signing service.</param>
        [MethodInfo("SignAsyncEnd")]
        public void SignAsyncEnd(string AsyncReply)
        {
            // Refuses any timestamp URL, opens the existing document and searches depth-first for
            // the first signature that has the async-id attribute. For each top-level signature it
            // checks the signature itself, then signatures inside its timestamps, then its
            // countersignatures; with no match it throws code 28311583. The reply is searched for
            // the state with the matching document ID (Notes), in JSON when Version is 4. The
            // signature is completed from that state between two intercepts, and the state is
            // disposed afterwards.
            try { SigningData = ValueUtilities.EmptyBytes(); BindActiveStores(); CadesSignatureSettings settings = (CadesSignatureSettings)NewSignature; settings.ResetChainState(); settings.SignedDataBytes = ValueUtilities.EmptyBytes(); ActiveNewSignature = NewSignature; if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid)) { throw new SecureBlackboxErrorBase(28311570, "Asynchronous signing cannot apply timestamping on the completion stage."); } bool success = false; OpenDocument(false); try { SBCMS.TElCMSSignature signature = null; int count = SignedMessage.SignatureCount - 1; int index = 0; if (index <= count) { count++; do { SBCMS.TElCMSSignature candidate = SignedMessage[index]; if (HasAsyncId(candidate)) { signature = candidate; break; } signature = FindInTimestamps(candidate); if (StreamUtils.IsNotNull(signature)) { break; } signature = FindInCountersignatures(candidate); if (StreamUtils.IsNotNull(signature)) { break; } index++; } while (index != count); } if (signature == null) { ValueUtilities.ThrowWithCode(28311583, "Signature index is out of bounds"); } Messaging.TElDCAsyncState asyncState = AsyncStateReplyHelper.FindStateByDocumentID(AsyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == AsyncFormatJson); try { RaiseIntercept(0, Label + ".BeforeCompleteSign.SignedCMSMessage", SignedMessage); signature.CompleteAsyncSign(asyncState); RaiseIntercept(0, Label + ".AfterCompleteSign.SignedCMSMessage", SignedMessage); } finally { object stateObject = asyncState; ValueUtilities.DisposeAndNull(ref stateObject); asyncState = (Messaging.TElDCAsyncState)stateObject; } success = true; } finally { CloseDocument(success); } } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Failed to sign data"); }
        }

        /// <summary>
        /// Extracts the additional data embedded into the asynchronous state of the specified reply.
        /// </summary>
        /// <param name="AsyncReply">The reply received from the remote signing service.</param>
        [MethodInfo("ExtractAsyncData")]
        public string ExtractAsyncData(string AsyncReply)
        {
            // Needs no open document: it finds the state by document ID, raises an intercept, and
            // returns the state's additional data decoded from UTF-8; the state is disposed in
            // every case.
            string result = default(string); try { Messaging.TElDCAsyncState asyncState = AsyncStateReplyHelper.FindStateByDocumentID(AsyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == AsyncFormatJson); try { RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", asyncState); result = SBStrUtils.__Global.UTF8ToStr(SBCMS.TElCMSSignature.ExtractAdditionalDataFromAsyncState(asyncState)); } finally { object stateObject = asyncState; ValueUtilities.DisposeAndNull(ref stateObject); asyncState = (Messaging.TElDCAsyncState)stateObject; } } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Operation failed"); }
            return result;
        }

        /// <summary>
        /// Timestamps the specified signature.
        /// </summary>
        /// <param name="SigLabel">Label of the signature to timestamp.</param>
        /// <param name="TimestampType">The type of timestamp to add.</param>
        [MethodInfo("Timestamp")]
        public void Timestamp(string SigLabel, [Label("CAdESTimestampType")] int TimestampType)
        {
            // Passes levelFlags 0, so the level check is skipped and only timestamp types 3 to 9
            // get through UpdateSignature.
            try { UpdateSignature(SigLabel, UpgradeAction.cuaTimestamp, 0, TimestampType); } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Timestamping failed"); }
        }

        /// <summary>
        /// Upgrades the specified signature to a higher CAdES level.
        /// </summary>
        /// <param name="SigLabel">Label of the signature to upgrade.</param>
        /// <param name="SignatureType">The resulting signature level.</param>
        [MethodInfo("Upgrade")]
        public void Upgrade(string SigLabel, int SignatureType)
        {
            // SignatureType is passed whole as levelFlags, so its low byte picks the level and
            // bits 256 and 512 control attribute copying.
            try { UpdateSignature(SigLabel, UpgradeAction.cuaUpgrade, SignatureType, 0); } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Operation failed"); }
        }

        /// <summary>
        /// Archives the specified signature.
        /// </summary>
        /// <param name="SigLabel">Label of the signature to archive.</param>
        /// <param name="MakeBaseline">True to create a baseline archive, false to create an extended archive.</param>
        [MethodInfo("Archive")]
        public void Archive(string SigLabel, bool MakeBaseline)
        {
            // Both branches need a timestamp URL. MakeBaseline picks the baseline archive and
            // false picks the extended archive.
            try { if (MakeBaseline) UpdateSignature(SigLabel, UpgradeAction.cuaArchiveBaseline, 0, 0); else UpdateSignature(SigLabel, UpgradeAction.cuaArchiveExtended, 0, 0); } catch (SecureBlackboxErrorBase) { throw; } catch (Exception ex) { StreamUtils.ThrowWithMessage(ex, "Operation failed"); }
        }

        /// <summary>
        /// Read by ApplySigOpts callers as the component-wide options, applied before the
        /// per-signature ones.
        /// </summary>
        public CadesSignatureSettings Settings { get { return GetSettings(); } }
        /// <summary>
        /// Every instance returns the one shared factory object.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() { return CadesSignerFactory.Instance17; }

        public class CadesSignerFactory : CadesDocument.DocumentFactory
        {
            /// <summary>
            /// Single shared factory; CreateComponent builds a new signer with the given owner and
            /// context.
            /// </summary>
            public static readonly CadesSignerFactory Instance17 = new CadesSignerFactory();
            protected internal CadesSignerFactory()
            {
            }

            public override Type GetComponentType()
            {
                return typeof(CadesSigner);
            }

            public override object CreateComponent(object owner, object context)
            {
                return new CadesSigner(owner, context);
            }
        }

        internal static bool HasAsyncId(SBCMS.TElCMSSignature Sig)
        {
            bool _result = false;
            int index;
            index = 0;
            int count;
            // The loop pattern (count minus one, a guard, an increment, then a do-while) visits
            // indices 0 to Count-1 and skips an empty list. For example, 3 attributes give count
            // 2, which becomes 3, and indices 0, 1 and 2 are visited.
            count = Sig.CustomUnsignedAttributes.Count - 1;
            if (index <= count)
            {
                count++;
                do
                {
                    // Stops at the first unsigned attribute whose content matches the async-id OID
                    // constant; with no match the result stays false.
                    if (SBBufferUtils.__Global.CompareContent(Sig.CustomUnsignedAttributes[index], SBCMS.__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID))
                    {
                        _result = true;
                        break;
                    }
                    ++index;
                } while (index != count);
            }
            return _result;
        }

        internal SBCMS.TElCMSSignature FindInCountersignatures(SBCMS.TElCMSSignature Sig)
        {
            SBCMS.TElCMSSignature _result = null;
            int count;
            int index;
            // Each countersignature is checked in order: the signature itself, then its
            // timestamps, then its own countersignatures. The first match is returned and null
            // means none.
            count = Sig.CountersignatureCount - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    SBCMS.TElCMSSignature countersignature;
                    countersignature = Sig[index];
                    if (HasAsyncId(countersignature))
                    {
                        _result = countersignature;
                        break;
                    }
                    // Recursing through FindInTimestamps and FindInCountersignatures reaches
                    // countersignatures and timestamp signatures at any depth.
                    _result = FindInTimestamps(countersignature);
                    if (StreamUtils.IsNotNull(_result))
                        break;
                    _result = FindInCountersignatures(countersignature);
                    if (StreamUtils.IsNotNull(_result))
                        break;
                    ++index;
                } while (index != count);
            }
            return _result;
        }

        internal SBCMS.TElCMSSignature FindInTimestamps(SBCMS.TElCMSSignature Sig)
        {
            SBCMS.TElCMSSignature _result = null;
            int count;
            int index;
            SBCMS.TElCMSTimestamp timestamp;
            // The signature timestamps are searched first, then the content timestamps, then the
            // validation timestamps; the first hit returns at once.
            count = Sig.TimestampCount - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    timestamp = Sig.get_Timestamps(index);
                    _result = FindInTimestamp(timestamp);
                    if (StreamUtils.IsNotNull(_result))
                        return _result;
                    ++index;
                } while (index != count);
            }
            count = Sig.ContentTimestampCount - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    timestamp = Sig.get_ContentTimestamps(index);
                    _result = FindInTimestamp(timestamp);
                    if (StreamUtils.IsNotNull(_result))
                        return _result;
                    ++index;
                } while (index != count);
            }
            count = Sig.ValidationTimestampCount - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    timestamp = Sig.get_ValidationTimestamps(index);
                    _result = FindInTimestamp(timestamp);
                    if (StreamUtils.IsNotNull(_result))
                        return _result;
                    ++index;
                } while (index != count);
            }
            // Reached only when every probe missed, so _result is null here, or was never set when
            // all three lists are empty.
            return _result;
        }

        internal SBCMS.TElCMSSignature FindInTimestamp(SBCMS.TElCMSTimestamp Tsp)
        {
            SBCMS.TElCMSSignature _result = null;
            int count;
            int index;
            SBCMS.TElCMSSignature signature;
            // Each signature inside the timestamp token is checked the same way: itself, then its
            // timestamps, then its countersignatures.
            count = Tsp.SignatureCount - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    signature = Tsp[index];
                    if (HasAsyncId(signature))
                    {
                        _result = signature;
                        break;
                    }
                    // This recursion together with FindInTimestamps lets the search go down
                    // through nested timestamps of any depth.
                    _result = FindInTimestamps(signature);
                    if (StreamUtils.IsNotNull(_result))
                        break;
                    _result = FindInCountersignatures(signature);
                    if (StreamUtils.IsNotNull(_result))
                        break;
                    ++index;
                } while (index != count);
            }
            return _result;
        }
    }
}
