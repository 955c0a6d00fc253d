/*
 * Creates, countersigns, upgrades, timestamps and archives CAdES signatures inside CMS messages.
 * Each call builds one TElSignedCMSMessage and wraps one of its signatures in a
 * TElCAdESSignatureProcessor, with every choice read from the component's fields. The signing
 * actions take input from a file name, a byte buffer or a caller stream, take optional detached
 * content the same way, and write to a file, a caller stream or an in-memory stream copied into
 * OutputData; they release only the streams they opened. RunSignature and RunPostProcessing carry
 * the synchronous work, while the asynchronous calls split signing into a pre-sign step that
 * returns serialized state text and a completion step that finds that state again. Timestamp, TLS,
 * chain-validation and external-sign callbacks are relayed to EventSink when the host object
 * implements ITlsClientEvents.
 */
using System;
using System.IO;
using SBCMS;
using SBCAdES;
using SBTSPClient;
using SBX509;
using SBCustomCertStorage;
using SBHTTPSClient;
using SBDC;
using SBDCSec;
namespace CadesSigning
{
    /// <summary>
    ///  Represents the CAdES Signer control.
    /// </summary>
    [ComponentAttribute("CAdESSigner", 281, "")]
    public class CadesSigner : CadesSignerSettings
    {
        /// <summary>
        /// Receives the relayed notifications, TLS and validation events and external-sign
        /// requests. The constructor sets it only when the host object implements ITlsClientEvents,
        /// so every relay method checks it for null and does nothing without it.
        /// </summary>
        protected internal ITlsClientEvents EventSink;
        /// <summary>
        ///  Input file name.
        /// </summary>
        protected internal string InputFileName;
        /// <summary>
        ///  Output file name.
        /// </summary>
        protected internal string OutputFileName;
        /// <summary>
        ///  Content file name.
        /// </summary>
        protected internal string ContentFileName;
        /// <summary>
        ///  Input stream.
        /// </summary>
        protected internal Stream InputStream;
        /// <summary>
        ///  Output stream.
        /// </summary>
        protected internal Stream OutputStream;
        /// <summary>
        ///  Content stream.
        /// </summary>
        protected internal Stream ContentStream;
        /// <summary>
        ///  Input array.
        /// </summary>
        protected internal byte[] InputData;
        /// <summary>
        ///  Output array.
        /// </summary>
        protected internal byte[] OutputData;
        /// <summary>
        ///  Content array.
        /// </summary>
        protected internal byte[] ContentData;
        /// <summary>
        ///  CMS temp path.
        /// </summary>
        protected internal string TempPath;
        /// <summary>
        ///  The signing certificate.
        /// </summary>
        protected internal CertificateInfo SigningCertificate;
        /// <summary>
        ///  The CMS certificate chain.
        /// </summary>
        protected internal CertificateCollection ChainStore;
        /// <summary>
        ///  The signing certificate chain.
        /// </summary>
        protected internal CertificateCollection ChainStoreOverride;
        /// <summary>
        ///  The CMS message digest algorithm.
        /// </summary>
        protected internal string DigestAlgorithm;
        /// <summary>
        ///  Signing time.
        /// </summary>
        protected internal DateTime SigningTime;
        /// <summary>
        ///  Registered timestamping server URL.
        /// </summary>
        protected internal string TimestampServerUrl;
        /// <summary>
        ///  Signature index for countersigning.
        /// </summary>
        protected internal int SignatureIndex;
        /// <summary>
        /// Content type OID as dotted text, read and written through the ContentType setting. When
        /// non-empty, StrToOID converts it and the result is passed as the SigPolicyHash argument
        /// of every Create* call; when empty, an empty array is passed instead.
        /// </summary>
        protected internal string ContentTypeOid;
        /// <summary>
        /// Extra signed attributes copied into the CustomSignedAttributes of each new or updated
        /// signature before the processor runs. The constructor creates it, ReleaseResources
        /// releases it, and it is exposed read-only so callers fill it in place.
        /// </summary>
        protected internal SignatureAttributeList SignedAttributes;
        /// <summary>
        ///  Represent the unsigned Attributes list.
        /// </summary>
        protected internal SignatureAttributeList UnsignedAttributes;
        /// <summary>
        /// Policy identifier as dotted text. It is converted with StrToOID into SigCommitmentOIDs,
        /// which only the EPES-style creation calls (levels 2 and 14, synchronous and asynchronous)
        /// pass on.
        /// </summary>
        protected internal string PolicyIdentifier;
        /// <summary>
        ///  Signature policy hash.
        /// </summary>
        protected internal byte[] PolicyHash;
        /// <summary>
        ///  Signature policy hash algorithm.
        /// </summary>
        protected internal string PolicyHashAlgorithm;
        /// <summary>
        /// Policy URI handed to the EPES-style creation calls; empty by default.
        /// </summary>
        protected internal string PolicyUri;
        /// <summary>
        /// Organization of the policy user notice, passed together with PolicyNoticeNumbers to the
        /// EPES-style creation calls; read and written through the PolicyUNOrganization setting.
        /// </summary>
        protected internal string PolicyOrganization;
        /// <summary>
        /// Notice numbers of the policy user notice. The constructor sets an empty array, and
        /// SetPolicyNoticeNumbersText or the PolicyUNNumbers setting replace the whole array.
        /// </summary>
        protected internal int[] PolicyNoticeNumbers;
        /// <summary>
        /// Signature: policy-explicit-text
        /// </summary>
        protected internal string PolicyExplicitText;
        /// <summary>
        /// Options for remote and asynchronous signing. SignMethod picks PKCS#1 or CMS/PKCS#7
        /// signing. Mode 3 or 4 wraps external-sign requests, and Mode 4 selects JSON instead of
        /// XML for async state. It also carries the key id, key secret, document id, hash and
        /// public-key algorithms and the additional data used by the async begin calls.
        /// </summary>
        protected internal CrlManagerOptions AsyncSettings;
        /// <summary>
        ///  Specifies the targeted profile name.
        /// </summary>
        protected internal string ProfileName;
        /// <summary>
        /// Scheme parameters that ApplyPSSSchemeParamsToCert applies to the signing certificate,
        /// together with DigestAlgorithm, when UsePss is on.
        /// </summary>
        protected internal string SchemeParams;
        /// <summary>
        ///  Use PSS signatures.
        /// </summary>
        protected internal bool UsePss;
        /// <summary>
        /// When true, the content given as input for enveloping or detached signing is flagged as
        /// an already computed hash (Content.ContentIsHash) rather than data to digest; only
        /// RunSignature applies it.
        /// </summary>
        protected internal bool InputIsHash;
        /// <summary>
        /// One TSP client reused for every timestamp. PrepareTimestamping configures it per call,
        /// and the constructor wires its BeforeTimestamp, OnTimestampNeeded and OnTSPError events
        /// to HandleBeforeTimestamp, HandleTimestampRequest and HandleTspError.
        /// </summary>
        protected internal TspClient TimestampClient;
        /// <summary>
        /// Timestamp reply supplied by the host during HandleTimestampRequest. It is cleared at the
        /// start of each request, so only a value set during that request is written back to the
        /// TSP client.
        /// </summary>
        protected internal string TimestampResponse;
        /// <summary>
        /// Hash algorithm name handed to TimestampClient.Configure; empty by default.
        /// </summary>
        protected internal string TspHashAlgorithm;
        /// <summary>
        /// Requested policy for timestamp requests as dotted OID text. HandleBeforeTimestamp
        /// converts it, and an empty value sends an empty policy array.
        /// </summary>
        protected internal string TspReqPolicy;
        /// <summary>
        /// Attempt count set on the TSP client before each request and again after each TSP error;
        /// the constructor sets it to 1.
        /// </summary>
        protected internal int TspAttemptCount;

        protected internal TElCustomTSPClient PrepareTimestamping(string URL)
        {
            TElCustomTSPClient TSPClient = null;
            if (SBStrUtils.__Global.StringStartsWith(URL, "http://", true) || SBStrUtils.__Global.StringStartsWith(URL, "https://", true) || SBStrUtils.__Global.StringStartsWith(URL, "virtual://", true))
            {
                // Each call reconfigures the same TimestampClient instance with the URL,
                // TspHashAlgorithm and DigestAlgorithm; no client is created per signature.
                TimestampClient.Configure(URL, TspHashAlgorithm, DigestAlgorithm, 0);
                TSPClient = TimestampClient;
            }
            else
            {
                ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
            }
            return TSPClient;
        }

        /// <summary>
        /// Prepares a freshly created processor. It copies the validation, reference and revocation
        /// options from the settings, loads certificates and attaches the processor callbacks. When
        /// Remote is true it also switches the processor to remote signing through
        /// HandleRemoteSign. Every signing and update path calls it before setting signature
        /// properties, and it ends by completing State setup and resetting the shared HTTP
        /// connection.
        /// </summary>
        protected internal void PrepareProcessor(TElCAdESSignatureProcessor Processor, bool Remote)
        {
            CadesSigner _this = this;

            // Updating advanced CAdES properties
            Processor.ForceCompleteChainValidation = State.CompleteChainValidation;
            Processor.IgnoreChainValidationErrors = State.IgnoreChainValidationErrors;
            Processor.DeepTimestampValidation = DeepTimestampCheck;
            Processor.DeepCountersignatureValidation = DeepCountersignatureCheck;
            Processor.AllowPartialValidationInfo = AllowPartialValidationInfo;
            Processor.SkipValidationTimestampedSignatures = SkipTimestampedSignatures;
            Processor.ReportInvalidTimestamps = ReportInvalidTimestamps;
            Processor.AddReferenceToSigningCert = AddSigningCertReference;
            Processor.AddReferencesToIrrevocableCerts = AddIrrevocableCertReferences;
            Processor.AddReferencesToAllUsedCertsAndRevInfo = AddAllUsedCertReferences;
            Processor.UseArchivalTimestampV3 = UseArchivalTimestampV3;

            // Revocation check options
            Processor.PerformRevocationCheck = !(State.RevocationCheck == 0);
            Processor.OfflineMode = State.OfflineMode;
            Processor.GracePeriod = State.GracePeriod;

            // Loading certificates
            State.PrepareCertificates();
            // Copies the user-supplied chain (ChainStore) into FNativeSigningChain, the chain that
            // most Create* calls pass along with the signing certificate.
            CertificateCopier.CopyCertificates(ChainStore, (TElCustomCertStorage)FNativeSigningChain, true);
            Processor.TrustedCertificates = State.NativeTrustedCertificates;

            // Each handler is removed before it is added, so preparing the same processor again
            // does not add a second subscription.
            Processor.OnCertValidatorPrepared -= tsbCAdESCertValidatorPreparedEventCallback;
            Processor.OnCertValidatorFinished -= tsbCAdESCertValidatorFinishedEventCallback;
            Processor.OnBeforeSign -= tsbCAdESBeforeSignEventCallback;
            Processor.OnBeforeAddValidationTimestamp -= tsbCAdESBeforeAddValidationTimestampEventCallback;
            Processor.OnCertValidatorPrepared += tsbCAdESCertValidatorPreparedEventCallback;
            Processor.OnCertValidatorFinished += tsbCAdESCertValidatorFinishedEventCallback;
            Processor.OnBeforeSign += tsbCAdESBeforeSignEventCallback;
            Processor.OnBeforeAddValidationTimestamp += tsbCAdESBeforeAddValidationTimestampEventCallback;

            // Configuring external sign methods
            if (Remote)
            {
                // SignMethod 1 asks the external signer for a CMS signature and 0 for a raw PKCS#1
                // signature. Any other value raises an error before remote mode is switched on.
                if (_this.AsyncOptions.SignMethod == 1)
                    Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                else if (_this.AsyncOptions.SignMethod == 0)
                    Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    ErrorUtils.RaiseError(1048578, "Unsupported async sign method");
                // With ExternalHashCalculation on, the data handed to HandleRemoteSign is not a
                // finished hash; FireExternalSign reports this to the host as InputIsHash=0.
                Processor.RemoteSigningParams.ExternalHashCalculation = AsyncSettings.ExternalHashCalculation;
                // Same remove-then-add pattern as the other callbacks, keeping a single
                // HandleRemoteSign subscription.
                Processor.OnRemoteSign -= HandleRemoteSign;
                Processor.OnRemoteSign += HandleRemoteSign;
                Processor.RemoteSigningMode = true;
            }
            // State setup is completed only after all processor options, certificates and
            // callbacks are in place.
            State.CompleteSetup();
            State.HttpConnection.Reset();
        }

        /// <summary>
        /// Shared body of Sign, SignExternal, Countersign and CountersignExternal. The parameter a
        /// chooses how the new signature is attached: enveloping, detached, countersignature, or an
        /// extra top-level signature on an existing message. b is the signature level and c is true
        /// for external signing. The method checks its inputs, builds or opens a CMS message,
        /// creates the signature at level b through the processor and writes the whole message to
        /// the chosen output.
        /// </summary>
        protected internal void RunSignature(SignatureForm a, int b, bool c)
        {
            CadesSigner _this = this;
            // At least one input is required: a file name, a stream or a non-empty InputData
            // buffer. A zero-length buffer counts as no input.
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            // A file name together with a stream is refused. InputData is not checked against
            // either; the selection below decides which one is used.
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            // A named input file must exist before anything is opened.
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // A certificate is needed even for external signing. Only the private-key check is
            // skipped when c is true, because the external signer then produces the signature
            // value.
            if (SigningCertificate == null)
                ErrorUtils.RaiseError(1048578, "No signing certificate is provided");
            if (!c && !(SigningCertificate.NativeCertificate.PrivateKeyExists))
                ErrorUtils.RaiseError(1048581, "The certificate does not have an associated private key");
            // The levels listed need a TSP client: for example, 3 calls CreateT and 12 calls
            // CreateBaselineLTA. Countersignatures are exempt from this check. Levels 1, 2, 9, 13
            // and 14 never need a server.
            if (ErrorUtils.IsEmpty(TimestampServerUrl) && (a != SignatureForm.csaCountersign) && (b == 3 || b == 4 || b == 5 || b == 6 || b == 7 || b == 8 || b == 10 || b == 11 || b == 12 || b == 15 || b == 16 || b == 17 || b == 18 || b == 19 || b == 20 || b == 22 || b == 21))
                ErrorUtils.RaiseError(1048578, "No timestamp server specified");
            // OutputData is cleared first, so a call that fails before reaching the output stage
            // leaves it empty instead of holding an earlier result.
            OutputData = ErrorUtils.EmptyBytes();

            Stream InStream;
            Stream OutStream;
            Stream DetachedStream = null;
            // Input precedence: a file name first, then InputData when no stream is set, otherwise
            // the caller's InputStream. The outer finally releases only streams opened here,
            // comparing them with InputStream by reference.
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            try
            {
                // This call owns the message and releases it in the matching finally, after it has
                // been saved.
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                TElCMSSignature Signature;
                try
                {
                    // UseUndefSize from the base settings is set before the message is created or
                    // opened.
                    Msg.UseUndefSize = UseUndefSize;

                    // Hands the still-empty message to FireHook under this name, before any
                    // content is attached.
                    _this.FireHook(0, "CAdESSigner.BeforeCreateSignature.SignedCMSMessage", Msg);

                    // Opening content
                    if ((a == SignatureForm.csaSignEnveloping) || (a == SignatureForm.csaSignDetached))
                    {
                        // For enveloping and detached signing the input is the raw content, read
                        // from offset 0 for its whole Length, so the input stream must report a
                        // length.
                        Msg.CreateNew(InStream, 0, InStream.Length);
                        // When InputIsHash is set, the content is flagged as a precomputed hash
                        // rather than data to be digested.
                        Msg.Content.ContentIsHash = InputIsHash;

                        // A detached signature leaves the content out of the saved message; an
                        // enveloping one keeps it inside.
                        Msg.Detached = a == SignatureForm.csaSignDetached;

                        // Creating empty signature
                        int sigidx = Msg.AddSignature();
                        // AddSignature returns the index of a new empty signature, which the
                        // processor fills in below.
                        Signature = Msg[sigidx];
                    }
                    else
                    {
                        // For countersignatures and added signatures the input is an existing CMS
                        // message. Detached content comes from ContentFileName first, then
                        // ContentData when no ContentStream is set, then ContentStream; an empty
                        // ContentData buffer means no detached content.
                        if (!ErrorUtils.IsEmpty(ContentFileName))
                            DetachedStream = ErrorLogger.OpenInputFile(ContentFileName);
                        else if (ContentStream == null)
                        {
                            if (!(ContentData == null) && ContentData.Length > 0)
                                DetachedStream = ErrorLogger.OpenBuffer(ContentData);
                            else
                                DetachedStream = null;
                        }
                        else
                            DetachedStream = ContentStream;

                        // Opens the existing message together with the optional detached content.
                        // Detached is then set according to whether such content was supplied.
                        Msg.Open(InStream, DetachedStream, 0, 0);
                        Msg.Detached = DetachedStream != null;
                        if (a == SignatureForm.csaCountersign)
                        {
                            // SignatureIndex must address an existing top-level signature; with 2
                            // signatures, only 0 and 1 pass.
                            if (SignatureIndex < 0 || SignatureIndex >= Msg.SignatureCount)
                                ErrorUtils.RaiseError(28311566, "Signature index is out of bounds");
                            // The countersignature is added under the chosen signature and then
                            // addressed by two indexes: the parent first, then the position
                            // returned by AddCountersignature.
                            int sigidx = Msg[SignatureIndex].AddCountersignature();
                            Signature = Msg[SignatureIndex][sigidx];
                        }
                        else
                        {
                            // csaAddSerialSignature adds another top-level signature to the opened
                            // message instead of a countersignature.
                            int sigidx = Msg.AddSignature();
                            Signature = Msg[sigidx];
                        }
                    }
                    // The processor wraps the chosen signature. It is released in the finally
                    // below before the message is saved, so everything it produces must already be
                    // stored in Signature by then.
                    TElCAdESSignatureProcessor Proc = new TElCAdESSignatureProcessor(Signature);
                    try
                    {
                        // Preparing creation parameters
                        _this.PrepareProcessor(Proc, c);

                        // Updating signature properties
                        Signature.DigestAlgorithm = AlgorithmMapper.GetAlgorithmId(DigestAlgorithm);
                        // SigningTime is copied here even when it holds the empty date;
                        // ProcessorBeforeSign later copies it again only when it is set.
                        Signature.SigningTime = SigningTime;

                        // Custom attributes are copied before creation so that the Create* call
                        // includes them: the signed list goes to the signed attributes and the
                        // unsigned list to the unsigned ones.
                        _this.CopyAttributes(SignedAttributes, Signature.CustomSignedAttributes, true);
                        _this.CopyAttributes(UnsignedAttributes, Signature.CustomUnsignedAttributes, true);

                        // PSS scheme parameters are applied only when UsePss is on and a native
                        // certificate exists; ProcessorBeforeSign sets the signature's UsePSS flag
                        // separately.
                        if (UsePss && SigningCertificate.NativeCertificate != null)
                        {
                            AlgorithmMapper.ApplyPSSSchemeParamsToCert(SigningCertificate.NativeCertificate, SchemeParams, DigestAlgorithm);
                        }

                        // Setting custom TSP client
                        TElCustomTSPClient TSPClient = null;
                        // TSPClient stays null when no URL is set; the earlier check refuses that
                        // for timestamped levels unless a countersignature is being made.
                        if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                            TSPClient = _this.PrepareTimestamping(TimestampServerUrl);

                        // The processor and then the signature are handed to FireHook just before
                        // the level-specific creation call.
                        _this.FireHook(0, "CAdESSigner.BeforeSign.SignatureProcessor", Proc);
                        _this.FireHook(0, "CAdESSigner.BeforeSign.CMSSignature", Signature);

                        byte[] SigPolicyHash;
                        // An empty ContentTypeOid passes an empty byte array; otherwise StrToOID
                        // encodes the dotted text.
                        if (ErrorUtils.IsEmpty(ContentTypeOid))
                            SigPolicyHash = SBUtils.__Global.EmptyArray();
                        else
                            SigPolicyHash = SBStrUtils.__Global.StrToOID(ContentTypeOid);

                        byte[] SigCommitmentOIDs;
                        // An empty PolicyIdentifier gives an empty array; otherwise its dotted
                        // text is encoded the same way.
                        if (ErrorUtils.IsEmpty(PolicyIdentifier))
                            SigCommitmentOIDs = SBUtils.__Global.EmptyArray();
                        else
                            SigCommitmentOIDs = SBStrUtils.__Global.StrToOID(PolicyIdentifier);

                        // Starting signing
                        switch (b)
                        {
                            // Levels map to processor calls: 1 BES, 2 EPES, 3 T, 4 C, 5 to 8 the X
                            // and XL types, 9 to 12 baseline B, T, LT and LTA, 13 to 20 the
                            // extended forms of 1 to 8, and 21 extended A.
                            case 1:
                                Proc.CreateBES(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash);
                                break;
                            case 2:
                                // Only the EPES levels pass the policy fields: SigCommitmentOIDs,
                                // the algorithm id of PolicyHashAlgorithm, PolicyHash, PolicyUri,
                                // PolicyOrganization, PolicyNoticeNumbers and PolicyExplicitText.
                                Proc.CreateEPES(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, 
                                    SigCommitmentOIDs, AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText);
                                break;
                            case 3:
                                Proc.CreateT(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient);
                                break;
                            case 4:
                                // C and extended C pass !SuppressValuesInC, so the values are
                                // included unless that setting is on.
                                Proc.CreateC(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, !SuppressValuesInC);
                                break;
                            case 5:
                                // The X and XL variants receive the same client twice, once for
                                // each timestamp-client argument the processor method takes.
                                Proc.CreateXType1(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 6:
                                Proc.CreateXType2(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 7:
                                Proc.CreateXLType1(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 8:
                                Proc.CreateXLType2(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 9:
                                Proc.CreateBaselineB(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash);
                                break;
                            case 10:
                                Proc.CreateBaselineT(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient);
                                break;
                            case 11:
                                Proc.CreateBaselineLT(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient);
                                break;
                            case 12:
                                // Baseline LTA is created without FNativeSigningChain and
                                // SigPolicyHash; it takes only the certificate and the client
                                // twice.
                                Proc.CreateBaselineLTA(SigningCertificate.NativeCertificate, TSPClient, TSPClient);
                                break;
                            case 13:
                                Proc.CreateExtendedBES(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash);
                                break;
                            case 14:
                                Proc.CreateExtendedEPES(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, SigCommitmentOIDs, AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText);
                                break;
                            case 15:
                                Proc.CreateExtendedT(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient);
                                break;
                            case 16:
                                Proc.CreateExtendedC(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, !SuppressValuesInC);
                                break;
                            case 17:
                                Proc.CreateExtendedXType1(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 18:
                                Proc.CreateExtendedXType2(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 19:
                                Proc.CreateExtendedXLType1(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 20:
                                Proc.CreateExtendedXLType2(SigningCertificate.NativeCertificate, FNativeSigningChain, SigPolicyHash, TSPClient, TSPClient);
                                break;
                            case 21:
                                // Extended A takes the chain but not SigPolicyHash, and the client
                                // twice.
                                Proc.CreateExtendedA(SigningCertificate.NativeCertificate, FNativeSigningChain, TSPClient, TSPClient);
                                break;
                            default:
                                // Any other level, such as 0, raises an error here; the finally
                                // blocks still release the processor, the message and the opened
                                // streams.
                                ErrorUtils.RaiseError(28311567, "Unsupported signature level");
                                break;
                        }
                    }
                    finally
                    {
                        // ReleaseObject takes its argument by ref through an object temporary, and
                        // the cast stores back what it leaves there; the same pattern is used for
                        // every release in this class.
                        object released1 = Proc;
                        ErrorUtils.ReleaseObject(ref released1);
                        Proc = (TElCAdESSignatureProcessor)released1;
                    }


                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    // The output was chosen above: a named file, else a new memory stream when no
                    // OutputStream is set, else the caller's stream.
                    try
                    {
                        _this.FireHook(0, "CAdESSigner.BeforeSaveCMSMessage.SignedCMSMessage", Msg);

                        // Save writes the whole message, including the new signature, to
                        // OutStream.
                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        // The memory-stream case is read back into OutputData inside the finally,
                        // so this also runs when Save throws and then holds whatever was written.
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        // Only a stream opened here is released; the caller's OutputStream stays
                        // open for the caller.
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released2 = OutStream;
                            ErrorUtils.ReleaseObject(ref released2);
                            OutStream = (Stream)released2;
                        }
                    }
                }
                finally
                {
                    // The message is released only after it has been saved and the output handled.
                    object released3 = Msg;
                    ErrorUtils.ReleaseObject(ref released3);
                    Msg = (TElSignedCMSMessage)released3;
                }
            }
            finally
            {
                // InStream and DetachedStream are released only when they are not the caller's own
                // streams. DetachedStream stays null for enveloping and detached signing, so
                // nothing is released for it on that path.
                if (InStream != null && InStream != InputStream)
                {
                    object released4 = InStream;
                    ErrorUtils.ReleaseObject(ref released4);
                    InStream = (Stream)released4;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released5 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released5);
                    DetachedStream = (Stream)released5;
                }
            }
        }

        /// <summary>
        /// Shared body of Timestamp, Upgrade and Archive. It opens an existing CMS message and
        /// wraps the signature at SignatureIndex in a processor. Depending on mode a, it then
        /// upgrades that signature to level b, adds a timestamp of type c, or adds a baseline or
        /// extended archive timestamp, and saves the whole message. It never signs remotely, so
        /// PrepareProcessor receives false.
        /// </summary>
        protected internal void RunPostProcessing(ArchiveUpgradeMode a, int b, int c)
        {
            CadesSigner _this = this;
            // The same input and output checks as RunSignature, without the certificate checks,
            // because no new signature value is produced here.
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // A timestamp server is required for every timestamp and archive mode, and for
            // upgrades to any level in the list. For example, Upgrade(11) with no URL fails here
            // before any file is opened.
            if (ErrorUtils.IsEmpty(TimestampServerUrl) && (((a == ArchiveUpgradeMode.cuaUpgrade) && (b == 3 || b == 4 || b == 5 || b == 6 || b == 7 || b == 8 || b == 10 || b == 11 || b == 12 || b == 15 || b == 16 || b == 17 || b == 18 || b == 19 || b == 20 || b == 21 || b == 22)) || (a == ArchiveUpgradeMode.cuaTimestamp) || (a == ArchiveUpgradeMode.cuaArchiveBaseline) || (a == ArchiveUpgradeMode.cuaArchiveExtended)))
                ErrorUtils.RaiseError(1048578, "No timestamp server specified");
            // Upgrades accept only the timestamped levels 3 to 8, 10 to 12 and 15 to 22; levels 1,
            // 2, 9, 13 and 14 are refused.
            if ((a == ArchiveUpgradeMode.cuaUpgrade) && b != 3 && !(b == 4) && !(b == 5) && !(b == 6) && !(b == 7) && !(b == 8) && !(b == 12) && !(b == 21) && !(b == 22) && !(b == 10) && !(b == 11) && !(b == 15) && !(b == 16) && !(b == 17) && !(b == 18) && !(b == 19) && !(b == 20))
                ErrorUtils.RaiseError(28311568, "Cannot upgrade to the specified signature level");
            // Cleared for the same reason as in RunSignature.
            OutputData = ErrorUtils.EmptyBytes();

            Stream InStream;
            Stream OutStream;
            Stream DetachedStream = null;
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            try
            {
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                try
                {
                    Msg.UseUndefSize = UseUndefSize;
                    // The message is handed to FireHook before anything is opened into it.
                    _this.FireHook(0, "CAdESSigner.BeforeOpenCMSMessage.SignedCMSMessage", Msg);

                    // Opening content
                    if (!ErrorUtils.IsEmpty(ContentFileName))
                        DetachedStream = ErrorLogger.OpenInputFile(ContentFileName);
                    else if (ContentStream == null)
                    {
                        // A zero-length ContentData buffer is treated as no detached content.
                        if (!(ContentData == null) && ContentData.Length > 0)
                            DetachedStream = ErrorLogger.OpenBuffer(ContentData);
                        else
                            DetachedStream = null;
                    }
                    else
                        DetachedStream = ContentStream;

                    // Opens the message with the optional detached content chosen above
                    // (ContentFileName, then non-empty ContentData, then ContentStream). Detached
                    // is not changed on this path.
                    Msg.Open(InStream, DetachedStream, 0, 0);
                    // Only top-level signatures can be selected here; a countersignature cannot be
                    // upgraded or timestamped through this method.
                    if (SignatureIndex < 0 || SignatureIndex >= Msg.SignatureCount)
                        ErrorUtils.RaiseError(28311566, "Signature index is out of bounds");
                    TElCMSSignature Signature = Msg[SignatureIndex];

                    // The processor works on the existing signature in place; the message is saved
                    // after the processor has been released.
                    TElCAdESSignatureProcessor Proc = new TElCAdESSignatureProcessor(Signature);

                    try
                    {
                        // Preparing creation parameters
                        _this.PrepareProcessor(Proc, false);

                        // Updating signature properties
                        Signature.DigestAlgorithm = AlgorithmMapper.GetAlgorithmId(DigestAlgorithm);
                        // Digest algorithm, signing time and custom attributes are written onto
                        // the existing signature before the update, as in RunSignature.
                        Signature.SigningTime = SigningTime;

                        _this.CopyAttributes(SignedAttributes, Signature.CustomSignedAttributes, true);
                        _this.CopyAttributes(UnsignedAttributes, Signature.CustomUnsignedAttributes, true);

                        // Setting custom TSP client
                        TElCustomTSPClient TSPClient = null;
                        // A null TSPClient is possible only if the URL is empty, which the check
                        // at the top already refuses for every mode that reaches a timestamp call.
                        if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                            TSPClient = _this.PrepareTimestamping(TimestampServerUrl);

                        // The processor and the signature are handed to FireHook before the
                        // update.
                        _this.FireHook(0, "CAdESSigner.BeforeUpdate.SignatureProcessor", Proc);
                        _this.FireHook(0, "CAdESSigner.BeforeUpdate.CMSSignature", Signature);

                        // Starting update
                        try
                        {
                            // Upgrade targets that share a case use one processor call: 3, 10 and
                            // 15 all call UpgradeToT, 4 and 16 call UpgradeToC, and so on down the
                            // list.
                            if (a == ArchiveUpgradeMode.cuaUpgrade)
                            {
                                switch (b)
                                {
                                    case 3:
                                    case 10:
                                    case 15:
                                        Proc.UpgradeToT(TSPClient);
                                        break;
                                    case 4:
                                    case 16:
                                        Proc.UpgradeToC(TSPClient, !SuppressValuesInC);
                                        break;
                                    case 5:
                                    case 17:
                                        // When Proc.IsT() is true the one-client overload is used;
                                        // otherwise the client is passed twice.
                                        if (Proc.IsT())
                                            Proc.UpgradeToXType1(TSPClient);
                                        else
                                            Proc.UpgradeToXType1(TSPClient, TSPClient);
                                        break;
                                    case 6:
                                    case 18:
                                        if (Proc.IsT())
                                            Proc.UpgradeToXType2(TSPClient);
                                        else
                                            Proc.UpgradeToXType2(TSPClient, TSPClient);
                                        break;
                                    case 7:
                                    case 19:
                                        if (Proc.IsT())
                                            Proc.UpgradeToXLType1(TSPClient);
                                        else
                                            Proc.UpgradeToXLType1(TSPClient, TSPClient);
                                        break;
                                    case 8:
                                    case 20:
                                        if (Proc.IsT())
                                            Proc.UpgradeToXLType2(TSPClient, TSPClient);
                                        else
                                            Proc.UpgradeToXLType2(TSPClient, TSPClient);
                                        break;
                                    case 11:
                                        // The Baseline LT upgrade takes a single client, with no
                                        // IsT check.
                                        Proc.UpgradeToBaselineLT(TSPClient);
                                        break;
                                    case 12:
                                        if (Proc.IsT())
                                            Proc.UpgradeToBaselineLTA(TSPClient);
                                        else
                                            Proc.UpgradeToBaselineLTA(TSPClient, TSPClient);
                                        break;
                                    case 21:
                                        if (Proc.IsT())
                                            Proc.UpgradeToExtendedA(TSPClient);
                                        else
                                            Proc.UpgradeToExtendedA(TSPClient, TSPClient);
                                        break;
                                    case 22:
                                        // Level 22 calls UpgradeToA with a single client.
                                        Proc.UpgradeToA(TSPClient);
                                        break;
                                    default:
                                        ErrorUtils.RaiseError(1048577, "Unsupported signature level");
                                        break;
                                }
                            }
                            else if (a == ArchiveUpgradeMode.cuaArchiveBaseline)
                                Proc.ArchiveBaseline(TSPClient);
                            else if (a == ArchiveUpgradeMode.cuaArchiveExtended)
                                Proc.ArchiveExtended(TSPClient);
                            else if (a == ArchiveUpgradeMode.cuaTimestamp)
                            {
                                // res starts at -1. The code treats a negative result from any
                                // Add* call as failure and raises "Timestamping failed" below.
                                int res = -1;
                                // The SetFlags and ClearFlags bits are applied to the signature
                                // before the timestamp is added.
                                _this.ApplySigOpts(Signature);

                                switch (c)
                                {
                                    // Timestamp types: 3 signature timestamp, 4 cvtESC validation
                                    // timestamp, 5 content timestamp, 6 certificates and CRLs, 7
                                    // to 9 the three archive variants. Types 0 to 2 and anything
                                    // above 9 are refused.
                                    case 3:
                                        res = Signature.AddTimestamp(TSPClient);
                                        break;
                                    case 4:
                                        res = Signature.AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtESC);
                                        break;
                                    case 6:
                                        res = Signature.AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
                                        break;
                                    case 7:
                                        res = Signature.AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtArchive);
                                        break;
                                    case 8:
                                        res = Signature.AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtArchive2);
                                        break;
                                    case 9:
                                        res = Signature.AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtArchive3);
                                        break;
                                    case 5:
                                        res = Signature.AddContentTimestamp(TSPClient);
                                        break;
                                    default:
                                        ErrorUtils.RaiseError(1048577, "Unsupported timestamp type");
                                        break;
                                }

                                if (res < 0)
                                    ErrorUtils.RaiseError(28311555, "Timestamping failed");
                            }
                        }
                        catch (BlackboxException)
                        {
                            // Library exceptions pass through unchanged; any other exception is
                            // handed to RaiseWrapped, so callers receive it in wrapped form.
                            throw;
                        }
                        catch (System.Exception E)
                        {
                            ErrorLogger.RaiseWrapped(E);
                        }
                    }
                    finally
                    {
                        // The processor is released whether the update succeeded or not, before
                        // the message is saved.
                        object released6 = Proc;
                        ErrorUtils.ReleaseObject(ref released6);
                        Proc = (TElCAdESSignatureProcessor)released6;
                    }

                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    // The output is chosen the same way as in RunSignature.
                    try
                    {
                        _this.FireHook(0, "CAdESSigner.BeforeSaveCMSMessage.SignedCMSMessage", Msg);

                        // The whole message is saved, not only the updated signature.
                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        // As in RunSignature, OutputData is filled only when neither an output
                        // file nor a stream was given.
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        // The caller's OutputStream is never released here.
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released7 = OutStream;
                            ErrorUtils.ReleaseObject(ref released7);
                            OutStream = (Stream)released7;
                        }
                    }
                }
                finally
                {
                    // The message is released last, after saving.
                    object released8 = Msg;
                    ErrorUtils.ReleaseObject(ref released8);
                    Msg = (TElSignedCMSMessage)released8;
                }
            }
            finally
            {
                // Only streams this call opened are released; caller-supplied streams are compared
                // by reference and left alone.
                if (InStream != null && InStream != InputStream)
                {
                    object released9 = InStream;
                    ErrorUtils.ReleaseObject(ref released9);
                    InStream = (Stream)released9;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released10 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released10);
                    DetachedStream = (Stream)released10;
                }
            }
        }

        /// <summary>
        /// Remote-sign callback: b is the data to be signed and c receives the signature bytes from
        /// FireExternalSign. A sender that is not a processor becomes null there, and the parameter
        /// text sent to the host stays empty.
        /// </summary>
        protected internal void HandleRemoteSign(object a, byte[] b, ref byte[] c)
        {
            CadesSigner _this = this;
            c = _this.FireExternalSign(a as TElCAdESSignatureProcessor, b);
        }

        /// <summary>
        /// Lets the host answer a timestamp request itself. It reads the request from b, offers it
        /// first through a TimestampRequest notification and then through FireTimestampRequest, and
        /// writes any non-empty TimestampResponse to c. d tells the TSP client whether a reply was
        /// written.
        /// </summary>
        protected internal void HandleTimestampRequest(object a, Stream b, Stream c, ref bool d)
        {
            byte[] req = null;
            // d starts false, so any path that writes no reply reports that no reply was supplied.
            d = false;

            // The whole request is read from position 0 into a buffer sized to b.Length, using a
            // single Read call.
            SBUtils.__Global.SetLength(ref req, (int)b.Length);
            b.Position = 0;
            b.Read(req, 0, req != null ? req.Length : 0);
            // The request bytes are converted to text with BytesToString before they are offered
            // to the host.
            string reqstr = ErrorUtils.BytesToString(req, 0, req != null ? req.Length : 0);
            // Cleared so that a reply left over from an earlier request, or set beforehand through
            // the setting, is not sent back.
            TimestampResponse = "";
            if (EventSink != null)
            {
                EventSink.FireNotification("TimestampRequest", reqstr);
                // FireTimestampRequest is tried only when the notification left TimestampResponse
                // empty; its reply comes back through the headers array, which starts as an empty
                // string.
                if (string.IsNullOrEmpty(TimestampResponse))
                {
                    string[] headers = ErrorUtils.StringToArray("");
                    bool[] cacheable = ErrorUtils.BoolToArray(true);
                    EventSink.FireTimestampRequest(TimestampServerUrl, reqstr, headers, cacheable);
                    TimestampResponse = ErrorUtils.ArrayToString(headers);
                }
            }
            // With no reply, d stays false. A failure while converting or writing the reply is
            // swallowed and also leaves d false.
            if (!string.IsNullOrEmpty(TimestampResponse))
            {
                try
                {
                    byte[] resp = ErrorUtils.StringToBytes(TimestampResponse);
                    c.Write(resp, 0, resp != null ? resp.Length : 0);
                    d = true;
                }
                catch (System.Exception)
                {
                    // silence
                }
            }
        }

        /// <summary>
        /// Reports a TSP error as a TimestampError notification whose text comes from
        /// TspClient.FormatError, then resets AttemptCount on the sending client to
        /// TspAttemptCount.
        /// </summary>
        protected internal void HandleTspError(object a, int b, int c, int d, string e)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("TimestampError", TspClient.FormatError(b, c, d, e));
            }
            if (a is TspClient)
                (a as TspClient).AttemptCount = TspAttemptCount;
        }

        /// <summary>
        /// Runs before each timestamp request. It ignores senders other than a TspClient, raises
        /// BeforeTimestamp, and then sets the attempt count, the server URL and the request policy
        /// on the client. For HTTP transports it also applies the component's HTTP events, settings
        /// and cookie caching.
        /// </summary>
        protected internal void HandleBeforeTimestamp(object a)
        {
            if (!(a is TspClient))
                return;
            TspClient TSPClient = a as TspClient;
            if (EventSink != null)
                EventSink.FireNotification("BeforeTimestamp", "");
            TSPClient.AttemptCount = TspAttemptCount;
            if (!ErrorUtils.IsEmpty(TimestampServerUrl))
            {
                // A non-empty TimestampServerUrl replaces the client's URL; an empty one leaves
                // the client's current URL in place.
                TSPClient.ServerUrl = TimestampServerUrl;
            }
            if (!ErrorUtils.IsEmpty(TspReqPolicy))
            {
                // The policy is set on every request, so clearing TspReqPolicy takes effect by
                // sending an empty array.
                TSPClient.ReqPolicy = SBStrUtils.__Global.StrToOID(TspReqPolicy);
            }
            else
                TSPClient.ReqPolicy = SBUtils.__Global.EmptyArray();
            if (TSPClient.UsesHttp())
            {
                // The shared connection is reset, and the client's own HTTPS client receives the
                // component's events, settings and cookie caching before the request goes out.
                State.HttpConnection.Reset();
                TElHTTPSClient HTTPClient = TSPClient.HTTPClient;
                State.SetupHTTPClientEvents(HTTPClient);
                State.ApplyHTTPClientSettings(HTTPClient);
                SetupCookieCaching(HTTPClient);
            }
        }

        /// <summary>
        /// Relays TLS certificate validation to the host; the array c is passed through so the host
        /// can write its decision into it.
        /// </summary>
        protected internal void ForwardTlsCertValidate(string a, string b, bool[] c)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSCertValidate(a, b, c);
            }
        }

        /// <summary>
        /// Relays a chain-element-needed event from the validator to the host.
        /// </summary>
        protected internal void ForwardChainElementNeeded(int a, string b, string c)
        {
            if (EventSink != null)
            {
                EventSink.FireChainElementNeeded(a, b, c);
            }
        }

        /// <summary>
        /// Relays a chain-element download event from the validator; the array e is passed through
        /// so the host can answer through it.
        /// </summary>
        protected internal void ForwardChainElementDownload(int a, string b, string c, string d, int[] e)
        {
            if (EventSink != null)
            {
                EventSink.FireChainElementDownload(a, b, c, d, e);
            }
        }

        /// <summary>
        /// Relays chain validation progress; the array d is passed through so the host can answer
        /// through it.
        /// </summary>
        protected internal void ForwardChainValidationProgress(string a, string b, string c, int[] d)
        {
            if (EventSink != null)
            {
                EventSink.FireChainValidationProgress(a, b, c, d);
            }
        }

        /// <summary>
        /// Relays validator errors to the host's error event.
        /// </summary>
        protected internal void ForwardError(int a, string b)
        {
            if (EventSink != null)
            {
                EventSink.FireError(a, b);
            }
        }

        /// <summary>
        /// Builds the request for the host's external signer. PkcsAlgIds carries the digest name,
        /// and the local string InputIsHash, which hides the field of the same name, carries
        /// ';'-separated parameters. Example: with ExternalHashCalculation off and no PSS, it
        /// becomes "InputIsHash=1;Scheme=PKCS1". For Mode 3 or 4 the hash is wrapped into a request
        /// and the reply unwrapped; otherwise both travel as converted text. Missing EventSink or
        /// any exception yields an empty byte array.
        /// </summary>
        protected internal byte[] FireExternalSign(TElCAdESSignatureProcessor Processor, byte[] Hash)
        {
            // With no host to ask, an empty signature value is returned instead of raising an
            // error.
            if (EventSink == null)
                return ErrorUtils.EmptyBytes();
            try
            {
                string PkcsAlgIds = "";
                string InputIsHash = "";
                if (Processor != null)
                {
                    PkcsAlgIds = DigestAlgorithm;
                    // ExternalHashCalculation means the data has not been hashed yet, hence
                    // InputIsHash=0; otherwise the data already is the hash, hence InputIsHash=1.
                    if (Processor.RemoteSigningParams.ExternalHashCalculation)
                        InputIsHash = "InputIsHash=0";
                    else
                        InputIsHash = "InputIsHash=1";
                    if (Processor.Signature.UsePSS)
                    {
                        InputIsHash = InputIsHash + ";Scheme=PSS";
                        // Appends the PSS parameters read back from the signing certificate to the
                        // parameter string.
                        InputIsHash = InputIsHash + AlgorithmMapper.GetPSSSchemeParamsFromCert(SigningCertificate.NativeCertificate);
                    }
                    else
                    {
                        InputIsHash = InputIsHash + ";Scheme=PKCS1";
                    }
                }
                string data;
                // Modes 3 and 4 wrap the hash text with AsyncSettings into a request; other modes
                // send the hash text as it is.
                if (AsyncSettings.Mode == 3 || AsyncSettings.Mode == 4)
                {
                    data = AlgorithmMapper.WrapExternalRequest(AsyncSettings, "", PkcsAlgIds, InputIsHash, ErrorUtils.BytesToString(Hash, 0, Hash != null ? Hash.Length : 0));
                }
                else
                    data = ErrorUtils.BytesToString(Hash, 0, Hash != null ? Hash.Length : 0);
                
                // dataOut starts as an empty string; the host writes the signature into it, and it
                // is converted back to bytes below.
                string[] dataOut = ErrorUtils.StringToArray("");
                EventSink.FireExternalSign("", PkcsAlgIds, InputIsHash, data, dataOut);
                byte[] Result;
                if (AsyncSettings.Mode == 3 || AsyncSettings.Mode == 4)
                    Result = ErrorUtils.StringToBytes(AlgorithmMapper.UnwrapExternalResponse(AsyncSettings, ErrorUtils.ArrayToString(dataOut)));
                else
                    Result = ErrorUtils.StringToBytes(ErrorUtils.ArrayToString(dataOut));
                return Result;
            }
            catch (System.Exception)
            {
                // Failures in the host handler or in conversion are swallowed and reported as an
                // empty result.
                return ErrorUtils.EmptyBytes();
            }
        }

        /// <summary>
        /// Passes each of the 19 single-bit flags 1 to 262144 (2^0 to 2^18) to ApplyOptionFlag, so
        /// the SetFlags and ClearFlags settings decide each of those bits of the signature's
        /// SigningOptions. Bits above 2^18 are left alone, and a null signature is skipped.
        /// </summary>
        protected internal void ApplySigOpts(TElCMSSignature Signature)
        {
            SigningOptionsState opts = default(SigningOptionsState);

            opts.Owner = this;
            opts.Signature = Signature;
            if (opts.Signature != null)
            {
                ApplyOptionFlag(ref opts, 1);
                ApplyOptionFlag(ref opts, 2);
                ApplyOptionFlag(ref opts, 4);
                ApplyOptionFlag(ref opts, 8);
                ApplyOptionFlag(ref opts, 16);
                ApplyOptionFlag(ref opts, 32);
                ApplyOptionFlag(ref opts, 64);
                ApplyOptionFlag(ref opts, 128);
                ApplyOptionFlag(ref opts, 256);
                ApplyOptionFlag(ref opts, 512);
                ApplyOptionFlag(ref opts, 1024);
                ApplyOptionFlag(ref opts, 2048);
                ApplyOptionFlag(ref opts, 4096);
                ApplyOptionFlag(ref opts, 8192);
                ApplyOptionFlag(ref opts, 16384);
                ApplyOptionFlag(ref opts, 32768);
                ApplyOptionFlag(ref opts, 65536);
                ApplyOptionFlag(ref opts, 131072);
                ApplyOptionFlag(ref opts, 262144);
            }
        }

        /// <summary>
        /// Clears bit 8 of SigningOptions when ProfileName is "ECDSS"; any other name, including an
        /// empty one, changes nothing. ProcessorBeforeSign calls it after ApplySigOpts, so the
        /// profile overrides a SetFlags request for that bit.
        /// </summary>
        protected internal void ApplyProfile(TElCMSSignature Signature)
        {
            if (SBStrUtils.__Global.StringEquals(ProfileName, "ECDSS"))
            {
                Signature.SigningOptions = Signature.SigningOptions & ~8;
            }
        }

        /// <summary>
        /// Runs the base handling first, then reapplies to the signature about to be signed: the
        /// signing time when it is set, the SetFlags/ClearFlags bits, the profile adjustment and
        /// the UsePSS flag. ApplyProfile has to follow ApplySigOpts so that it decides bit 8.
        /// </summary>
        protected internal override void ProcessorBeforeSign(TElCAdESSignatureProcessor Proc, TElCMSSignature Signature, SBX509.TElX509Certificate Cert, TElCustomCertStorage Chain)
        {
            CadesSigner _this = this;
            base.ProcessorBeforeSign(Proc, Signature, Cert, Chain);
            if (Signature == null)
                return;
            // The empty date means the signing time is not set, and then the signature's own time
            // is kept.
            if (!SBDateUtils.__Global.IsEmptyDateTime(SigningTime))
                Signature.SigningTime = SigningTime;
            _this.ApplySigOpts(Signature);
            _this.ApplyProfile(Signature);
            Signature.UsePSS = UsePss;
        }

        /// <summary>
        /// Applies the option bits to the signature before each validation timestamp as well, after
        /// the base handling.
        /// </summary>
        protected internal override void ProcessorBeforeAddValidationTimestamp(TElCAdESSignatureProcessor Proc, TElCMSSignature Signature, TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient)
        {
            CadesSigner _this = this;
            base.ProcessorBeforeAddValidationTimestamp(Proc, Signature, TimestampType, TSPClient);
            if (Signature != null)
                _this.ApplySigOpts(Signature);
        }

        /// <summary>
        /// Joins PolicyNoticeNumbers with commas. Each number is appended after a comma, giving
        /// ",1,2,3" for [1,2,3]; the leading comma is then cut off to return "1,2,3". A null or
        /// empty array returns "".
        /// </summary>
        public string GetPolicyNoticeNumbersText()
        {
            int i;

            string Result = "";
            int last = (PolicyNoticeNumbers != null ? PolicyNoticeNumbers.Length : 0) - 1;
            i = 0;
            // The do-while runs i from 0 up to the original last index: last is first raised by
            // one and the loop stops when i reaches it. The surrounding if skips the loop for an
            // empty array. The same loop shape is used elsewhere in this class.
            if (i <= last)
            {
                last++;
                do
                {
                    Result = Result + "," + ErrorUtils.IntToString(PolicyNoticeNumbers[i]);
                    i++;
                }
                while (i != last);
            }
            // Only a non-empty result has a leading comma to remove.
            if (Result.Length > 0)
                Result = ErrorUtils.SubString(Result, ErrorUtils.FirstCharIndex() + 1, Result.Length - 1);
            return Result;
        }

        /// <summary>
        /// Parses comma-separated integers into a new array that grows by one element per token.
        /// "1,2,3" gives [1,2,3], a trailing comma as in "1,2," gives [1,2], and null or "" gives
        /// an empty array. The parameter a is reused to hold each token.
        /// </summary>
        public void SetPolicyNoticeNumbersText(string a)
        {
            string s = "";
            int p, len;
            int[] vals = null;
            vals = ErrorUtils.ResizeIntArray(vals, 0);
            s = a;
            while (s != null && s.Length > 0)
            {
                // CharPos returns a position at or above FirstCharIndex when a comma exists; the
                // token is the text before that comma and s keeps the text after it.
                p = ErrorUtils.CharPos(s, ",");
                if (p >= ErrorUtils.FirstCharIndex())
                {
                    a = ErrorUtils.SubString(s, ErrorUtils.FirstCharIndex(), p - ErrorUtils.FirstCharIndex());
                    s = ErrorUtils.SubStringFrom(s, p + 1);
                }
                else
                {
                    // Without a comma, the rest of the string is the last token and the loop ends.
                    a = s;
                    s = "";
                }

                // Each token is converted by StrToInt and appended by resizing the array, so
                // parsing n numbers reallocates it n times.
                int val = ErrorUtils.StrToInt(a);
                len = vals != null ? vals.Length : 0;
                vals = ErrorUtils.ResizeIntArray(vals, len + 1);
                vals[len] = val;
            }
            // The field is replaced only once the whole string has been parsed.
            PolicyNoticeNumbers = vals;
        }

        public string GetPolicyExplicitText()
        {
            string Result = PolicyExplicitText;
            return Result;
        }

        public void SetPolicyExplicitText(string a)
        {
            PolicyExplicitText = a;
        }

        public string GetProfileName()
        {
            string Result = ProfileName;
            return Result;
        }

        public void SetProfileName(string a)
        {
            ProfileName = a;
        }

        /// <summary>
        /// Returns this component's named settings as text, converting each field through the
        /// converter returned by GetFactory; names not listed here fall through to the base
        /// settings. For example, "TspAttemptCount" returns the count through FromInt.
        /// </summary>
        protected internal override string GetSetting(string a)
        {
            string Result;
            if (ErrorUtils.SameText(a, "ContentType"))
            {
                Result = GetFactory().FromString(ContentTypeOid);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNOrganization"))
            {
                Result = GetFactory().FromString(PolicyOrganization);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNNumbers"))
            {
                Result = GetFactory().FromIntArray(PolicyNoticeNumbers);
            }
            else if (ErrorUtils.SameText(a, "PolicyExplicitText"))
            {
                Result = GetFactory().FromString(PolicyExplicitText);
            }
            else if (ErrorUtils.SameText(a, "TempPath"))
            {
                Result = GetFactory().FromString(TempPath);
            }
            else if (ErrorUtils.SameText(a, "UsePSS"))
            {
                Result = GetFactory().FromBool(UsePss);
            }
            else if (ErrorUtils.SameText(a, "SchemeParams"))
            {
                Result = GetFactory().FromString(SchemeParams);
            }
            else if (ErrorUtils.SameText(a, "AsyncDocumentID"))
            {
                // AsyncDocumentID is stored inside AsyncSettings rather than in a field of its
                // own.
                Result = GetFactory().FromString(AsyncSettings.DocumentId);
            }
            else if (ErrorUtils.SameText(a, "InputIsHash"))
            {
                Result = GetFactory().FromBool(InputIsHash);
            }
            else if (ErrorUtils.SameText(a, "TimestampResponse"))
            {
                Result = GetFactory().FromString(TimestampResponse);
            }
            else if (ErrorUtils.SameText(a, "TspHashAlgorithm"))
            {
                Result = GetFactory().FromString(TspHashAlgorithm);
            }
            else if (ErrorUtils.SameText(a, "TspReqPolicy"))
            {
                Result = GetFactory().FromString(TspReqPolicy);
            }
            else if (ErrorUtils.SameText(a, "TspAttemptCount"))
            {
                Result = GetFactory().FromInt(TspAttemptCount);
            }
            else
            {
                Result = base.GetSetting(a);
            }
            return Result;
        }

        /// <summary>
        /// Counterpart of GetSetting: parses b into the matching field. It passes false as the
        /// default for the two boolean settings and an empty array for PolicyUNNumbers, and leaves
        /// unknown names to the base.
        /// </summary>
        protected internal override void SetSetting(string a, string b)
        {
            if (ErrorUtils.SameText(a, "ContentType"))
            {
                ContentTypeOid = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNOrganization"))
            {
                PolicyOrganization = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNNumbers"))
            {
                PolicyNoticeNumbers = GetFactory().ParseIntArray(b, new int[0]);
            }
            else if (ErrorUtils.SameText(a, "PolicyExplicitText"))
            {
                PolicyExplicitText = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TempPath"))
            {
                TempPath = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "UsePSS"))
            {
                UsePss = GetFactory().ParseBool(b, false);
            }
            else if (ErrorUtils.SameText(a, "SchemeParams"))
            {
                SchemeParams = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "AsyncDocumentID"))
            {
                // The document id set here is what the async begin calls put into the request
                // parameters and what the completion and extraction calls use to find the state.
                AsyncSettings.DocumentId = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "InputIsHash"))
            {
                InputIsHash = GetFactory().ParseBool(b, false);
            }
            else if (ErrorUtils.SameText(a, "TimestampResponse"))
            {
                // A value set here is cleared again when the next timestamp request starts.
                TimestampResponse = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspHashAlgorithm"))
            {
                TspHashAlgorithm = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspReqPolicy"))
            {
                TspReqPolicy = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspAttemptCount"))
            {
                TspAttemptCount = GetFactory().ParseInt(b);
            }
            else
            {
                base.SetSetting(a, b);
            }
        }

        /// <summary>
        /// Relays the TLS handshake event from State and its validator to the host as
        /// FireTLSHandshake.
        /// </summary>
        protected internal override void OnBoolArrayOption(string a, bool[] b)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSHandshake(a, b);
            }
        }

        /// <summary>
        /// Relays the TLS-established event with its details to the host as FireTLSEstablished.
        /// </summary>
        protected internal override void OnBinaryOption(string a, string b, string c, byte[] d, bool[] e)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSEstablished(a, b, c, d, e);
            }
        }

        /// <summary>
        /// Relays the TLS shutdown event to the host as FireTLSShutdown.
        /// </summary>
        protected internal override void OnStringOption(string a)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSShutdown(a);
            }
        }

        /// <summary>
        /// Relays a TLS client-certificate request, then adds every certificate in
        /// State.ClientCertificates to the validator's ClientChain. The copy runs after the event,
        /// so it sees the collection as the handler left it; with no certificates, nothing is
        /// added.
        /// </summary>
        protected internal override void OnStringPairOption(string a, string b)
        {
            int i;
            if (EventSink != null)
            {
                EventSink.FireTLSCertNeeded(a, b);
            }
            int last = State.ClientCertificates.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    State.Validator.ClientChain.Add(State.ClientCertificates[i].NativeCertificate, true);
                    i++;
                }
                while (i != last);
            }
        }

        /// <summary>
        /// Returns the component's own CertificateInfo, not the object that was passed to the
        /// setter.
        /// </summary>
        public CertificateInfo GetSigningCertificate()
        {
            CertificateInfo Result = SigningCertificate;
            return Result;
        }

        /// <summary>
        /// Releases the current certificate. For a non-null argument it then stores a new
        /// CertificateInfo whose native certificate is filled by Clone from the argument, so the
        /// component keeps its own object rather than the caller's.
        /// </summary>
        public void SetSigningCertificate(CertificateInfo a)
        {
            object released = SigningCertificate;
            ErrorUtils.ReleaseObject(ref released);
            SigningCertificate = (CertificateInfo)released;
            if (a != null)
            {
                SigningCertificate = new CertificateInfo();
                a.NativeCertificate.Clone(SigningCertificate.NativeCertificate, true);
            }
        }

        /// <summary>
        /// Returns the override: ChainStore after construction or after any non-null set, and null
        /// after setting null.
        /// </summary>
        public CertificateCollection GetChainStore()
        {
            CertificateCollection Result = ChainStoreOverride;
            return Result;
        }

        /// <summary>
        /// A non-null collection is copied into the owned ChainStore with Assign, and the override
        /// then points at ChainStore. Null clears ChainStore and sets the override to null. Passing
        /// back the value the getter returned does nothing, which avoids assigning the store onto
        /// itself.
        /// </summary>
        public void SetChainStore(CertificateCollection a)
        {
            if (a != ChainStoreOverride)
            {
                if (a != null)
                {
                    ChainStore.Assign(a);
                    ChainStoreOverride = ChainStore;
                }
                else
                {
                    ChainStore.Clear();
                    ChainStoreOverride = null;
                }
            }
        }

        public string GetDigestAlgorithm()
        {
            string Result = DigestAlgorithm;
            return Result;
        }

        public void SetDigestAlgorithm(string a)
        {
            DigestAlgorithm = a;
        }

        /// <summary>
        /// The signing time is converted to text by DateTimeToText and parsed back by
        /// TextToDateTime in the setter.
        /// </summary>
        public string GetSigningTimeText()
        {
            string Result = ErrorUtils.DateTimeToText(SigningTime);
            return Result;
        }

        public void SetSigningTimeText(string a)
        {
            SigningTime = ErrorUtils.TextToDateTime(a);
        }

        public string GetTimestampUrl()
        {
            string Result = TimestampServerUrl;
            return Result;
        }

        public void SetTimestampUrl(string a)
        {
            TimestampServerUrl = a;
        }

        /// <summary>
        /// The index of the top-level signature that countersigning, updating and asynchronous
        /// completion work on; it is checked against the message's signature count at use, not
        /// here.
        /// </summary>
        public int GetSignatureNumber()
        {
            int Result = SignatureIndex;
            return Result;
        }

        public void SetSignatureNumber(int a)
        {
            SignatureIndex = a;
        }

        public string GetInputFilePath()
        {
            string Result = InputFileName;
            return Result;
        }

        public void SetInputFilePath(string a)
        {
            InputFileName = a;
        }

        public string GetOutputFilePath()
        {
            string Result = OutputFileName;
            return Result;
        }

        public void SetOutputFilePath(string a)
        {
            OutputFileName = a;
        }

        public string GetContentFilePath()
        {
            string Result = ContentFileName;
            return Result;
        }

        public void SetContentFilePath(string a)
        {
            ContentFileName = a;
        }

        public Stream GetInputStream()
        {
            Stream Result = InputStream;
            return Result;
        }

        public void SetInputStream(Stream a)
        {
            InputStream = a;
        }

        public Stream GetOutputStream()
        {
            Stream Result = OutputStream;
            return Result;
        }

        public void SetOutputStream(Stream a)
        {
            OutputStream = a;
        }

        public Stream GetContentStream()
        {
            Stream Result = ContentStream;
            return Result;
        }

        public void SetContentStream(Stream a)
        {
            ContentStream = a;
        }

        public byte[] GetInputData()
        {
            byte[] Result = InputData;
            return Result;
        }

        public void SetInputData(byte[] a)
        {
            InputData = ErrorUtils.CopyBytes(a);
        }

        /// <summary>
        /// Filled only when neither an output file nor an output stream is set; each operation
        /// empties it at its start.
        /// </summary>
        public byte[] GetOutputData()
        {
            byte[] Result = OutputData;
            return Result;
        }

        public byte[] GetContentData()
        {
            byte[] Result = ContentData;
            return Result;
        }

        public void SetContentData(byte[] a)
        {
            ContentData = ErrorUtils.CopyBytes(a);
        }

        /// <summary>
        /// The list object itself is returned so callers can add attributes in place; there is no
        /// setter.
        /// </summary>
        public SignatureAttributeList GetSignedAttributes()
        {
            SignatureAttributeList Result = SignedAttributes;
            return Result;
        }

        public SignatureAttributeList GetUnsignedAttributes()
        {
            SignatureAttributeList Result = UnsignedAttributes;
            return Result;
        }

        public string GetPolicyIdentifier()
        {
            string Result = PolicyIdentifier;
            return Result;
        }

        public void SetPolicyIdentifier(string a)
        {
            PolicyIdentifier = a;
        }

        /// <summary>
        /// The policy hash is handled as text, converted with BytesToString here and StringToBytes
        /// in the setter.
        /// </summary>
        public string GetPolicyHashText()
        {
            string Result = ErrorUtils.BytesToString(PolicyHash, 0, PolicyHash != null ? PolicyHash.Length : 0);
            return Result;
        }

        public void SetPolicyHashText(string a)
        {
            PolicyHash = ErrorUtils.StringToBytes(a);
        }

        public string GetPolicyHashAlgorithm()
        {
            string Result = PolicyHashAlgorithm;
            return Result;
        }

        public void SetPolicyHashAlgorithm(string a)
        {
            PolicyHashAlgorithm = a;
        }

        public string GetPolicyUrl()
        {
            string Result = PolicyUri;
            return Result;
        }

        public void SetPolicyUrl(string a)
        {
            PolicyUri = a;
        }

        public bool GetInputIsHash()
        {
            bool Result = InputIsHash;
            return Result;
        }

        public void SetInputIsHash(bool a)
        {
            InputIsHash = a;
        }

        /// <summary>
        /// Returns the live options object, so changes made by the host apply to the next call.
        /// </summary>
        public CrlManagerOptions GetAsyncSettings()
        {
            CrlManagerOptions Result = AsyncSettings;
            return Result;
        }
        /// <summary>
        /// Passes a and b to the base. a becomes EventSink only if it implements ITlsClientEvents.
        /// The constructor sets defaults (SHA256 for the digest and the policy hash, one timestamp
        /// attempt, empty strings and arrays), creates the owned collections and the TSP client,
        /// and subscribes the relay methods to events of State and State.Validator.
        /// </summary>
        public CadesSigner(object a, object b) :
             base(a, b)
        {

            if (a is ITlsClientEvents)
                EventSink = (ITlsClientEvents)a;
            SignedAttributes = new SignatureAttributeList();
            UnsignedAttributes = new SignatureAttributeList();
            InputFileName = "";
            OutputFileName = "";
            ContentFileName = "";
            InputStream = null;
            OutputStream = null;
            ContentStream = null;
            TempPath = "";
            SigningCertificate = null;
            ChainStore = new CertificateCollection();
            // The override starts out pointing at the owned store, so CertificateChain returns a
            // usable collection before anything is set.
            ChainStoreOverride = ChainStore;
            DigestAlgorithm = "SHA256";
            // The empty date marks the signing time as not set; ProcessorBeforeSign copies
            // SigningTime only when it differs from this value.
            SigningTime = SBDateUtils.__Global.EmptyDateTime();
            TimestampServerUrl = "";
            SignatureIndex = 0;
            // TLS events from State and from its validator are routed to the same relay methods.
            State.TlsCertValidate += ForwardTlsCertValidate;
            State.TlsHandshake += OnBoolArrayOption;
            State.TlsEstablished += OnBinaryOption;
            State.TlsShutdown += OnStringOption;
            State.TlsCertNeeded += OnStringPairOption;
            State.Validator.ChainElementNeeded += ForwardChainElementNeeded;
            State.Validator.ChainElementDownload += ForwardChainElementDownload;
            State.Validator.ChainValidationProgress += ForwardChainValidationProgress;
            State.Validator.Error += ForwardError;
            State.Validator.TlsHandshake += OnBoolArrayOption;
            State.Validator.TlsEstablished += OnBinaryOption;
            State.Validator.TlsShutdown += OnStringOption;
            State.Validator.TlsCertNeeded += OnStringPairOption;
            // The TSP client is created once, and its events are routed to this component's
            // handlers for its whole life.
            TimestampClient = new TspClient();
            TimestampClient.BeforeTimestamp += HandleBeforeTimestamp;
            TimestampClient.OnTimestampNeeded += HandleTimestampRequest;
            TimestampClient.OnTSPError += HandleTspError;
            TspHashAlgorithm = "";
            TspReqPolicy = "";
            TspAttemptCount = 1;
            TimestampResponse = "";
            PolicyIdentifier = "";
            PolicyHash = ErrorUtils.EmptyBytes();
            PolicyHashAlgorithm = "SHA256";
            PolicyUri = "";
            PolicyOrganization = "";
            PolicyNoticeNumbers = new int[0];
            PolicyExplicitText = "";
            ContentTypeOid = "";
            AsyncSettings = new CrlManagerOptions();
            ProfileName = "";
            SchemeParams = "";
            UsePss = false;
            InputIsHash = false;
        }

        /// <summary>
        /// Releases the objects this component created or cloned, then calls the base.
        /// ChainStoreOverride is not released separately because it is either ChainStore or null.
        /// </summary>
        public override void ReleaseResources()
        {
            object released2 = AsyncSettings;
            ErrorUtils.ReleaseObject(ref released2);
            AsyncSettings = (CrlManagerOptions)released2;
            object released3 = SignedAttributes;
            ErrorUtils.ReleaseObject(ref released3);
            SignedAttributes = (SignatureAttributeList)released3;
            object released4 = UnsignedAttributes;
            ErrorUtils.ReleaseObject(ref released4);
            UnsignedAttributes = (SignatureAttributeList)released4;
            object released5 = SigningCertificate;
            ErrorUtils.ReleaseObject(ref released5);
            SigningCertificate = (CertificateInfo)released5;
            object released6 = ChainStore;
            ErrorUtils.ReleaseObject(ref released6);
            ChainStore = (CertificateCollection)released6;
            object released7 = TimestampClient;
            ErrorUtils.ReleaseObject(ref released7);
            TimestampClient = (TspClient)released7;
            base.ReleaseResources();
        }

/// <summary>
/// Signs with the local private key at level a; b true makes a detached signature and false an
/// enveloping one.
/// </summary>
[ActionAttribute("Sign")]
        public void Sign([ElementNameAttribute("CAdESSignatureLevel")] int a, bool b)
        {
            CadesSigner _this = this;
            SignatureForm c;
            if (b)
                c = SignatureForm.csaSignDetached;
            else
                c = SignatureForm.csaSignEnveloping;
            _this.RunSignature(c, a, false);
        }

/// <summary>
/// Same as Sign, but the processor runs in remote mode: the private-key check is skipped and the
/// signature value comes from the host's external-sign event through HandleRemoteSign.
/// </summary>
[ActionAttribute("SignExternal")]
        public void SignExternal([ElementNameAttribute("CAdESSignatureLevel")] int a, bool b)
        {
            CadesSigner _this = this;
            SignatureForm c;
            if (b)
                c = SignatureForm.csaSignDetached;
            else
                c = SignatureForm.csaSignEnveloping;
            _this.RunSignature(c, a, true);
        }

/// <summary>
/// First half of asynchronous signing. It builds a new message over the input (detached when b is
/// true), prepares a pending signature at level a, saves that message to the output and returns the
/// serialized async state as text. Only levels 1, 2, 9, 13 and 14 are allowed, and no timestamp URL
/// may be set. SignAsyncEnd later takes the saved message as its input, together with a string from
/// which the state is found again.
/// </summary>
[ActionAttribute("SignAsyncBegin")]
        public string SignAsyncBegin([ElementNameAttribute("CAdESSignatureLevel")] int a, bool b)
        {
            CadesSigner _this = this;
            // The same input and output checks as the synchronous paths; there is no certificate
            // or private-key check here.
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // The URL must be empty for pre-signing; this check throws BlackboxException directly
            // rather than going through RaiseError.
            if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                throw new BlackboxException(28311570, "Asynchronous signing cannot apply timestamping on the pre-signing stage.");
            if (!(a == 1 || a == 2 || a == 9 || a == 13 || a == 14))
                ErrorUtils.RaiseError(28311569, "Asynchronous pre-signing can only produce BES and EPES signatures");

            // SignMethod 1 maps to asmPKCS7 and 0 to asmPKCS1; any other value raises an error.
            TSBDCAsyncSignMethod method = TSBDCAsyncSignMethod.asmPKCS1;
            if (AsyncSettings.SignMethod == 1)
                method = TSBDCAsyncSignMethod.asmPKCS7;
            else if (AsyncSettings.SignMethod == 0)
                method = TSBDCAsyncSignMethod.asmPKCS1;
            else
                ErrorUtils.RaiseError(1048578, "Unsupported async sign method");

            // Emptied first, so OutputData holds only this call's message.
            OutputData = ErrorUtils.EmptyBytes();
            Stream DetachedStream; 
            DetachedStream = null;

            Stream InStream;
            Stream OutStream;
            string AsyncData;
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            try
            {
                // Owned by this call and released after saving, as in the synchronous paths.
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                TElCMSSignature Signature;
                try
                {
                    Msg.UseUndefSize = UseUndefSize;
                    _this.FireHook(0, "CAdESSigner.BeforeCreateSignature.SignedCMSMessage", Msg);

                    // Opening content
                    Msg.CreateNew(InStream, 0, InStream.Length);
                    // Detachment comes straight from b here; InputIsHash is not applied on this
                    // path.
                    Msg.Detached = b;

                    // Creating empty signature
                    int sigidx = Msg.AddSignature();
                    // The new signature is the only one in a fresh message.
                    Signature = Msg[sigidx];

                    // The processor is prepared without remote mode, since the signature value is
                    // produced by the asynchronous exchange rather than by a callback.
                    TElCAdESSignatureProcessor Proc = new TElCAdESSignatureProcessor(Signature);

                    try
                    {
                        // Preparing creation parameters
                        _this.PrepareProcessor(Proc, false);

                        // Updating signature properties
                        Signature.DigestAlgorithm = AlgorithmMapper.GetAlgorithmId(DigestAlgorithm);
                        Signature.SigningTime = SigningTime;

                        // Custom attributes are copied before pre-signing so that they are part of
                        // the pending signature.
                        _this.CopyAttributes(SignedAttributes, Signature.CustomSignedAttributes, true);
                        _this.CopyAttributes(UnsignedAttributes, Signature.CustomUnsignedAttributes, true);

                        // The processor and the signature are handed to FireHook before
                        // pre-signing.
                        _this.FireHook(0, "CAdESSigner.BeforePreSign.SignatureProcessor", Proc);
                        _this.FireHook(0, "CAdESSigner.BeforePreSign.CMSSignature", Signature);

                        byte[] SigPolicyHash;
                        // Same OID conversion as the synchronous path: empty text gives an empty
                        // array.
                        if (ErrorUtils.IsEmpty(ContentTypeOid))
                            SigPolicyHash = SBUtils.__Global.EmptyArray();
                        else
                            SigPolicyHash = SBStrUtils.__Global.StrToOID(ContentTypeOid);

                        byte[] SigCommitmentOIDs;
                        if (ErrorUtils.IsEmpty(PolicyIdentifier))
                            SigCommitmentOIDs = SBUtils.__Global.EmptyArray();
                        else
                            SigCommitmentOIDs = SBStrUtils.__Global.StrToOID(PolicyIdentifier);

                        // Starting signing
                        TElDCAsyncState AsyncState = null;

                        // Request parameters for the asynchronous exchange: an optional extra
                        // parameter from CpsValue, a PSK request-signature handler built from
                        // KeyId and KeySecret, authenticated requests using
                        // AsyncSettings.HashAlgorithm, the full chain requested, and the
                        // public-key algorithm and document id.
                        TElDCParameters Params = new TElDCParameters();

                        TElDCClientPSKRequestSignatureHandler psk = new TElDCClientPSKRequestSignatureHandler();

                        try
                        {
                            // The extra parameter is added only when CpsValue is non-empty.
                            if (AsyncSettings.CpsValue != null && AsyncSettings.CpsValue.Length > 0)
                            {
                                Params.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncSettings.CpsValue), 0);
                            }
                            psk.KeyID = AsyncSettings.KeyId;
                            psk.KeySecret = AsyncSettings.KeySecret;
                            Params.AsyncSignMethod = method;
                            Params.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
                            Params.SecurityParameters.SignatureHandler = psk;
                            Params.SecurityParameters.UseAuthenticatedRequests = true;
                            Params.SecurityParameters.HashAlgorithm = AsyncSettings.HashAlgorithm;
                            Params.PublicKeyAlgorithm = AsyncSettings.PublicKeyAlgorithm;
                            Params.DocumentID = AsyncSettings.DocumentId;
                            TElX509Certificate signerCertificate;
                            // A missing SigningCertificate is passed on as null to the
                            // Create*Async call; PSS parameters are applied only when a
                            // certificate is present and UsePss is on.
                            if (SigningCertificate != null)
                            {
                                signerCertificate = SigningCertificate.NativeCertificate;
                                if (UsePss && SigningCertificate.NativeCertificate != null)
                                {
                                    AlgorithmMapper.ApplyPSSSchemeParamsToCert(SigningCertificate.NativeCertificate, SchemeParams, DigestAlgorithm);
                                }
                            }
                            else
                                signerCertificate = null;
                            // Async levels: 1 BES, 2 EPES, 9 baseline B, 13 extended BES and 14
                            // extended EPES. The EPES variants take the policy fields before
                            // SigPolicyHash. AdditionalData is UTF-8 encoded and stored in the
                            // state, from which ExtractAsyncData returns it.
                            switch (a)
                            {
                                case 1:
                                    AsyncState = Proc.CreateBESAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 2:
                                    AsyncState = Proc.CreateEPESAsync(signerCertificate, FNativeSigningChain, SigCommitmentOIDs,
                                        AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 9:
                                    AsyncState = Proc.CreateBaselineBAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 13:
                                    AsyncState = Proc.CreateExtendedBESAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 14:
                                    AsyncState = Proc.CreateExtendedEPESAsync(signerCertificate, FNativeSigningChain, SigCommitmentOIDs, 
                                        AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                default:
                                    ErrorUtils.RaiseError(28311567, "Unsupported signature level");
                                    break;
                            }
                        }
                        finally
                        {
                            // Params and psk are released once the state has been produced, and
                            // also when creation failed.
                            object released1 = Params;
                            ErrorUtils.ReleaseObject(ref released1);
                            Params = (TElDCParameters)released1;
                            object released2 = psk;
                            ErrorUtils.ReleaseObject(ref released2);
                            psk = (TElDCClientPSKRequestSignatureHandler)released2;
                        }
                        // The state is serialized as JSON when Mode is 4 and as XML otherwise,
                        // then decoded as UTF-8 into the string that is returned.
                        MemoryStream StateStream = new MemoryStream();
                        try
                        {
                            if (AsyncSettings.Mode == 4)
                            {
                                AsyncState.SaveToStream(StateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
                            }
                            else
                            {
                                AsyncState.SaveToStream(StateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
                            }
                            AsyncData = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(StateStream));
                        }
                        finally
                        {
                            object released3 = StateStream;
                            ErrorUtils.ReleaseObject(ref released3);
                            StateStream = (MemoryStream)released3;
                        }
                        // Only the text form of the state survives; the state object is released
                        // here.
                        object released4 = AsyncState;
                        ErrorUtils.ReleaseObject(ref released4);
                        AsyncState = (TElDCAsyncState)released4;
                    }
                    finally
                    {
                        // The processor is released before the pending message is saved.
                        object released5 = Proc;
                        ErrorUtils.ReleaseObject(ref released5);
                        Proc = (TElCAdESSignatureProcessor)released5;
                    }
                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    // The message, now holding the pending signature, is saved to the output so it
                    // can be the input of the completion call.
                    try
                    {
                        _this.FireHook(0, "CAdESSigner.BeforeSaveCMSMessage.SignedCMSMessage", Msg);

                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        // As elsewhere, the in-memory result goes to OutputData only when no
                        // output file or stream was given.
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released6 = OutStream;
                            ErrorUtils.ReleaseObject(ref released6);
                            OutStream = (Stream)released6;
                        }
                    }
                }
                finally
                {
                    object released7 = Msg;
                    ErrorUtils.ReleaseObject(ref released7);
                    Msg = (TElSignedCMSMessage)released7;
                }
            }
            finally
            {
                // Only streams opened here are released; DetachedStream stays null on this path.
                if (InStream != null && InStream != InputStream)
                {
                    object released8 = InStream;
                    ErrorUtils.ReleaseObject(ref released8);
                    InStream = (Stream)released8;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released9 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released9);
                    DetachedStream = (Stream)released9;
                }
            }
            // The state text is returned only after the message has been written and the streams
            // released.
            return AsyncData;
        }
/// <summary>
/// Second half of asynchronous signing. It opens the message saved by SignAsyncBegin without
/// detached content, finds the async state from a using AsyncSettings.DocumentId (JSON when Mode is
/// 4), completes the signature at SignatureIndex and saves the message to the output.
/// </summary>
[ActionAttribute("SignAsyncEnd")]
        public void SignAsyncEnd(string a)
        {
            CadesSigner _this = this;
            // Input and output rules are the same as for pre-signing.
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // Completion also refuses a timestamp URL, throwing BlackboxException directly.
            if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                throw new BlackboxException(28311570, "Asynchronous signing cannot apply timestamping on the completion stage.");
            Stream InStream;
            Stream OutStream;
            Stream DetachedStream = null;
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            try
            {
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                try
                {
                    Msg.UseUndefSize = UseUndefSize;
                    _this.FireHook(0, "CAdESSigner.BeforeOpen.SignedCMSMessage", Msg);
                    // Opened without detached content; the pending signature is completed inside
                    // the message as saved by the begin call.
                    Msg.Open(InStream, null, 0, 0);
                    // SignatureIndex must point at the pending signature; SignAsyncEndAny finds it
                    // without an index.
                    if (SignatureIndex < 0 || SignatureIndex >= Msg.SignatureCount)
                        ErrorUtils.RaiseError(28311566, "Signature index is out of bounds");
                    int idx = SignatureIndex;
                    TElCMSSignature Sig = Msg[idx];
                    // The state is found from a together with the current AsyncSettings.DocumentId
                    // and the JSON flag, so these settings are read at completion as well as at
                    // pre-signing.
                    TElDCAsyncState AsyncState = AsyncStateRegistry.FindStateByDocumentID(a, AsyncSettings.DocumentId, AsyncSettings.Mode == 4);
                    try
                    {
                        _this.FireHook(0, "CAdESSigner.BeforeCompleteSign.SignedCMSMessage", Msg);

                        // The hooks fire on either side of CompleteAsyncSign, which writes the
                        // result from the state into the selected signature.
                        Sig.CompleteAsyncSign(AsyncState);

                        _this.FireHook(0, "CAdESSigner.AfterCompleteSign.SignedCMSMessage", Msg);
                    }
                    finally
                    {
                        // The state is released even if completion throws.
                        object released2 = AsyncState;
                        ErrorUtils.ReleaseObject(ref released2);
                        AsyncState = (TElDCAsyncState)released2;
                    }
                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    // The completed message is saved through the same output rules as the other
                    // paths.
                    try
                    {
                        _this.FireHook(0, "CAdESSigner.BeforeSaveCMSMessage.SignedCMSMessage", Msg);

                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released3 = OutStream;
                            ErrorUtils.ReleaseObject(ref released3);
                            OutStream = (Stream)released3;
                        }
                    }
                }
                finally
                {
                    object released4 = Msg;
                    ErrorUtils.ReleaseObject(ref released4);
                    Msg = (TElSignedCMSMessage)released4;
                }
            }
            finally
            {
                // The caller's InputStream is left open; a stream opened from a file or buffer is
                // released.
                if (InStream != null && InStream != InputStream)
                {
                    object released5 = InStream;
                    ErrorUtils.ReleaseObject(ref released5);
                    InStream = (Stream)released5;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released6 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released6);
                    DetachedStream = (Stream)released6;
                }
            }
        }

/// <summary>
/// Adds a timestamp of type a to the signature at SignatureIndex through RunPostProcessing; the
/// level argument is passed as 0 and is not consulted in timestamp mode.
/// </summary>
[ActionAttribute("Timestamp")]
        public void Timestamp([ElementNameAttribute("CAdESTimestampType")] int a)
        {
            CadesSigner _this = this;
            _this.RunPostProcessing(ArchiveUpgradeMode.cuaTimestamp, 0, a);
        }

/// <summary>
/// b true adds another top-level signature to the existing message (csaAddSerialSignature); false
/// adds a countersignature under the signature at SignatureIndex. Both read the existing message
/// from the input, plus optional detached content.
/// </summary>
[ActionAttribute("Countersign")]
        public void Countersign([ElementNameAttribute("CAdESSignatureLevel")] int a, bool b)
        {
            CadesSigner _this = this;
            SignatureForm c;
            if (b)
                c = SignatureForm.csaAddSerialSignature;
            else
                c = SignatureForm.csaCountersign;
            _this.RunSignature(c, a, false);
        }

/// <summary>
/// Remote-mode version of Countersign: the private-key check is skipped and the signature value
/// comes from the host through HandleRemoteSign.
/// </summary>
[ActionAttribute("CountersignExternal")]
        public void CountersignExternal([ElementNameAttribute("CAdESSignatureLevel")] int a, bool b)
        {
            CadesSigner _this = this;
            SignatureForm c;
            if (b)
                c = SignatureForm.csaAddSerialSignature;
            else
                c = SignatureForm.csaCountersign;
            _this.RunSignature(c, a, true);
        }

/// <summary>
/// Upgrades the signature at SignatureIndex to level a; RunPostProcessing accepts only the
/// timestamped levels as targets.
/// </summary>
[ActionAttribute("Upgrade")]
        public void Upgrade([ElementNameAttribute("CAdESSignatureLevel")] int a)
        {
            CadesSigner _this = this;
            _this.RunPostProcessing(ArchiveUpgradeMode.cuaUpgrade, a, 0);
        }

/// <summary>
/// true adds a baseline archive timestamp and false an extended one, both to the signature at
/// SignatureIndex.
/// </summary>
[ActionAttribute("Archive")]
        public void Archive(bool a)
        {
            CadesSigner _this = this;
            if (a)
                _this.RunPostProcessing(ArchiveUpgradeMode.cuaArchiveBaseline, 0, 0);
            else
                _this.RunPostProcessing(ArchiveUpgradeMode.cuaArchiveExtended, 0, 0);
        }

/// <summary>
/// Finds the async state from a in the same way as the completion calls and returns its additional
/// data as UTF-8 text; this is the counterpart of the AdditionalData passed at pre-signing.
/// </summary>
[ActionAttribute("ExtractAsyncData")]
        public string ExtractAsyncData(string a)
        {
            CadesSigner _this = this;
            TElDCAsyncState AsyncState = AsyncStateRegistry.FindStateByDocumentID(a, AsyncSettings.DocumentId, AsyncSettings.Mode == 4);
            try
            {
                // The state is handed to FireHook before the data is extracted; it is released in
                // the finally either way.
                _this.FireHook(0, "CAdESSigner.BeforeExtractAsyncData.AsyncState", AsyncState);
                byte[] AdditionalData = TElCMSSignature.ExtractAdditionalDataFromAsyncState(AsyncState);
                return SBStrUtils.__Global.UTF8ToStr(AdditionalData);
            }
            finally
            {
                object released2 = AsyncState;
                ErrorUtils.ReleaseObject(ref released2);
                AsyncState = (TElDCAsyncState)released2;
            }
        }

        /// <summary>
        /// Asynchronous counterpart of Countersign. It opens the existing message (with detached
        /// content when b is true) and adds either another top-level signature (b true) or a
        /// countersignature under SignatureIndex (b false). It then prepares that signature at
        /// level a, saves the message and returns the serialized async state. Unlike
        /// SignAsyncBegin, it fires no hooks, accepts only SignMethod 0 and applies no PSS
        /// parameters.
        /// </summary>
        public string CountersignAsyncBegin(int a, bool b)
        {

            CadesSigner _this = this;
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // As in SignAsyncBegin, timestamping is refused at pre-signing.
            if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                throw new BlackboxException(28311570, "Asynchronous signing cannot apply timestamping on the pre-signing stage.");

            // Only the BES and EPES style levels 1, 2, 9, 13 and 14 can be pre-signed.
            if (a != 1 && a != 2 && a != 9 && a != 13 && a != 14)
                ErrorUtils.RaiseError(28311569, "Asynchronous pre-signing can only produce BES and EPES signatures");

            TSBDCAsyncSignMethod method = TSBDCAsyncSignMethod.asmPKCS1;
            // Only SignMethod 0 (asmPKCS1) is accepted here; 1 raises an error on this path.
            if (AsyncSettings.SignMethod == 0)
                method = TSBDCAsyncSignMethod.asmPKCS1;
            else
                ErrorUtils.RaiseError(1048578, "Unsupported async sign method");

            // Emptied first so OutputData holds only this call's result.
            OutputData = ErrorUtils.EmptyBytes();
            Stream DetachedStream; 
            DetachedStream = null;

            Stream InStream;
            Stream OutStream;
            string AsyncData;
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            // Detached content is opened only when b is true; for a countersignature the message
            // is opened without it.
            if (b)
            {
                if (!ErrorUtils.IsEmpty(ContentFileName))
                    DetachedStream = ErrorLogger.OpenInputFile(ContentFileName);
                else if (ContentStream == null)
                {
                    if (!(ContentData == null) && ContentData.Length > 0)
                        DetachedStream = ErrorLogger.OpenBuffer(ContentData);
                    else
                        DetachedStream = null;
                }
                else
                    DetachedStream = ContentStream;
            }
            try
            {
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                try
                {
                    Msg.UseUndefSize = UseUndefSize;
                    // The input is an existing CMS message here, not raw content as in
                    // SignAsyncBegin.
                    Msg.Open(InStream, DetachedStream, 0, 0);
                    TElCMSSignature Signature;
                    int sigidx;
                    if (b)
                    {
                        sigidx = Msg.AddSignature();
                        Signature = Msg[sigidx];
                    }
                    else
                    {
                        // The parent signature must exist; with 3 top-level signatures, only
                        // indexes 0 to 2 pass.
                        if (SignatureIndex < 0 || SignatureIndex >= Msg.SignatureCount)
                            ErrorUtils.RaiseError(28311566, "Signature index is out of bounds");
                        sigidx = Msg[SignatureIndex].AddCountersignature();
                        Signature = Msg[SignatureIndex][sigidx];
                    }
                    // The processor wraps the new signature or countersignature, not its parent.
                    TElCAdESSignatureProcessor Proc = new TElCAdESSignatureProcessor(Signature);
                    try
                    {
                        // Preparing creation parameters
                        _this.PrepareProcessor(Proc, false);

                        // Updating signature properties
                        Signature.DigestAlgorithm = AlgorithmMapper.GetAlgorithmId(DigestAlgorithm);
                        Signature.SigningTime = SigningTime;

                        // Custom attributes are copied into the new signature before pre-signing.
                        _this.CopyAttributes(SignedAttributes, Signature.CustomSignedAttributes, true);
                        _this.CopyAttributes(UnsignedAttributes, Signature.CustomUnsignedAttributes, true);

                        byte[] SigPolicyHash;
                        if (ErrorUtils.IsEmpty(ContentTypeOid))
                            SigPolicyHash = SBUtils.__Global.EmptyArray();
                        else
                            SigPolicyHash = SBStrUtils.__Global.StrToOID(ContentTypeOid);

                        byte[] SigCommitmentOIDs;
                        if (ErrorUtils.IsEmpty(PolicyIdentifier))
                            SigCommitmentOIDs = SBUtils.__Global.EmptyArray();
                        else
                            SigCommitmentOIDs = SBStrUtils.__Global.StrToOID(PolicyIdentifier);

                        // Starting signing
                        TElDCAsyncState AsyncState = null;

                        // Parameters are built as in SignAsyncBegin, including the optional extra
                        // parameter, the PSK handler and the document id.
                        TElDCParameters Params = new TElDCParameters();

                        TElDCClientPSKRequestSignatureHandler psk = new TElDCClientPSKRequestSignatureHandler();

                        try
                        {
                            if (AsyncSettings.CpsValue != null && AsyncSettings.CpsValue.Length > 0)
                            {
                                Params.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncSettings.CpsValue), 0);
                            }
                            psk.KeyID = AsyncSettings.KeyId;
                            psk.KeySecret = AsyncSettings.KeySecret;
                            Params.AsyncSignMethod = method;
                            Params.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
                            Params.SecurityParameters.SignatureHandler = psk;
                            Params.SecurityParameters.UseAuthenticatedRequests = true;
                            Params.SecurityParameters.HashAlgorithm = AsyncSettings.HashAlgorithm;
                            Params.PublicKeyAlgorithm = AsyncSettings.PublicKeyAlgorithm;
                            Params.DocumentID = AsyncSettings.DocumentId;
                            TElX509Certificate signerCertificate;
                            // The certificate may be null here as well; it is passed on unchanged.
                            if (SigningCertificate != null)
                                signerCertificate = SigningCertificate.NativeCertificate;
                            else
                                signerCertificate = null;
                            // Same level-to-call mapping as SignAsyncBegin.
                            switch (a)
                            {
                                case 1:
                                    AsyncState = Proc.CreateBESAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 2:
                                    AsyncState = Proc.CreateEPESAsync(signerCertificate, FNativeSigningChain, SigCommitmentOIDs,
                                                AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 9:
                                    AsyncState = Proc.CreateBaselineBAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 13:
                                    AsyncState = Proc.CreateExtendedBESAsync(signerCertificate, FNativeSigningChain, SigPolicyHash, Params, SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                case 14:
                                    AsyncState = Proc.CreateExtendedEPESAsync(signerCertificate, FNativeSigningChain, SigCommitmentOIDs,
                                        AlgorithmMapper.GetAlgorithmId(PolicyHashAlgorithm), PolicyHash, PolicyUri, PolicyOrganization, PolicyNoticeNumbers, PolicyExplicitText, SigPolicyHash, Params,  SBStrUtils.__Global.StrToUTF8(AsyncSettings.AdditionalData));
                                    break;
                                default:
                                    ErrorUtils.RaiseError(28311567, "Unsupported signature level");
                                    break;
                            }
                        }
                        finally
                        {
                            object released1 = Params;
                            ErrorUtils.ReleaseObject(ref released1);
                            Params = (TElDCParameters)released1;
                            object released2 = psk;
                            ErrorUtils.ReleaseObject(ref released2);
                            psk = (TElDCClientPSKRequestSignatureHandler)released2;
                        }
                        // Serialized as JSON for Mode 4 and as XML otherwise, then returned as
                        // UTF-8 text.
                        MemoryStream StateStream = new MemoryStream();
                        try
                        {
                            if (AsyncSettings.Mode == 4)
                            {
                                AsyncState.SaveToStream(StateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
                            }
                            else
                            {
                                AsyncState.SaveToStream(StateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
                            }
                            AsyncData = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(StateStream));
                        }
                        finally
                        {
                            object released3 = StateStream;
                            ErrorUtils.ReleaseObject(ref released3);
                            StateStream = (MemoryStream)released3;
                        }
                        // The state object is released once its text form has been read.
                        object released4 = AsyncState;
                        ErrorUtils.ReleaseObject(ref released4);
                        AsyncState = (TElDCAsyncState)released4;
                    }
                    finally
                    {
                        object released5 = Proc;
                        ErrorUtils.ReleaseObject(ref released5);
                        Proc = (TElCAdESSignatureProcessor)released5;
                    }
                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    // No hook fires before saving on this path.
                    try
                    {
                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released6 = OutStream;
                            ErrorUtils.ReleaseObject(ref released6);
                            OutStream = (Stream)released6;
                        }
                    }
                }
                finally
                {
                    object released7 = Msg;
                    ErrorUtils.ReleaseObject(ref released7);
                    Msg = (TElSignedCMSMessage)released7;
                }
            }
            finally
            {
                // DetachedStream, opened only when b is true, is released here unless it is the
                // caller's ContentStream.
                if (InStream != null && InStream != InputStream)
                {
                    object released8 = InStream;
                    ErrorUtils.ReleaseObject(ref released8);
                    InStream = (Stream)released8;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released9 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released9);
                    DetachedStream = (Stream)released9;
                }
            }
            // Returns the state text after the message has been written.
            return AsyncData;
        }

        /// <summary>
        /// Completion step that locates the pending signature itself instead of using
        /// SignatureIndex. It scans the top-level signatures in order and, for each one without the
        /// async id attribute, checks its countersignatures, taking the first match. Example: if
        /// signature 0 lacks the attribute but its countersignature 1 has it, that countersignature
        /// is completed. No match raises an error.
        /// </summary>
        public void SignAsyncEndAny(string a)
        {
            if (ErrorUtils.IsEmpty(InputFileName) && InputStream == null && (InputData == null || InputData.Length == 0))
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFileName) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFileName) && !File.Exists(InputFileName))
                ErrorUtils.RaiseError(28311553, "The input file does not exist");
            if (!ErrorUtils.IsEmpty(OutputFileName) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            // Timestamping is refused at completion, as in SignAsyncEnd.
            if (!ErrorUtils.IsEmpty(TimestampServerUrl))
                throw new BlackboxException(28311570, "Asynchronous signing cannot apply timestamping on the completion stage.");
            Stream InStream;
            Stream OutStream;
            Stream DetachedStream = null;
            if (!ErrorUtils.IsEmpty(InputFileName))
                InStream = ErrorLogger.OpenInputFile(InputFileName);
            else if (InputStream == null)
                InStream = ErrorLogger.OpenBuffer(InputData);
            else
                InStream = InputStream;
            try
            {
                TElSignedCMSMessage Msg = new TElSignedCMSMessage();
                try
                {
                    Msg.UseUndefSize = UseUndefSize;
                    // Opened without detached content, as in SignAsyncEnd.
                    Msg.Open(InStream, null, 0, 0);
                    TElCMSSignature Sig = null;
                    int i;
                    // The loop covers indexes 0 to SignatureCount-1; an empty message skips it and
                    // reaches the error below.
                    int lastSig = Msg.SignatureCount - 1;
                    i = 0;
                    if (i <= lastSig)
                    {
                        lastSig++;
                        do
                        {
                            // A top-level match ends the search; otherwise that signature's
                            // countersignatures are checked.
                            if (HasAsyncIdAttribute(Msg[i]))
                            {
                                Sig = Msg[i];
                            }
                            else
                            {
                                int lastCounter = Msg[i].CountersignatureCount - 1;
                                int k;
                                k = 0;
                                if (k <= lastCounter)
                                {
                                    lastCounter++;
                                    do
                                    {
                                        if (HasAsyncIdAttribute(Msg[i][k]))
                                        {
                                            Sig = Msg[i][k];
                                            // This break leaves only the inner loop; the Sig check
                                            // below stops the outer one.
                                            break;
                                        }
                                        k++;
                                    }
                                    while (k != lastCounter);
                                }
                            }
                            if (Sig != null)
                            {
                                break;
                            }
                            i++;
                        }
                        while (i != lastSig);
                    }
                    // Raised when no signature or countersignature carries the async id attribute.
                    if (Sig == null)
                        ErrorUtils.RaiseError(28311589, "Signature index is out of bounds");
                    // The state is found from a and the current document id settings, as in
                    // SignAsyncEnd.
                    TElDCAsyncState AsyncState = AsyncStateRegistry.FindStateByDocumentID(a, AsyncSettings.DocumentId, AsyncSettings.Mode == 4);
                    try
                    {
                        // The state is applied to whichever signature the scan found.
                        Sig.CompleteAsyncSign(AsyncState);
                    }
                    finally
                    {
                        object released1 = AsyncState;
                        ErrorUtils.ReleaseObject(ref released1);
                        AsyncState = (TElDCAsyncState)released1;
                    }
                    // Writing generated CMS
                    if (!ErrorUtils.IsEmpty(OutputFileName))
                        OutStream = ErrorLogger.CreateOutputFile(OutputFileName);
                    else if (OutputStream == null)
                        OutStream = new MemoryStream();
                    else
                        OutStream = OutputStream;
                    try
                    {
                        Msg.Save(OutStream);
                    }
                    finally
                    {
                        // OutputData is filled only when no output file or stream was given.
                        if (ErrorUtils.IsEmpty(OutputFileName) && OutputStream == null)
                        {
                            OutputData = ErrorLogger.ReadStreamData(OutStream);
                        }
                        if (OutStream != null && OutStream != OutputStream)
                        {
                            object released2 = OutStream;
                            ErrorUtils.ReleaseObject(ref released2);
                            OutStream = (Stream)released2;
                        }
                    }
                }
                finally
                {
                    object released3 = Msg;
                    ErrorUtils.ReleaseObject(ref released3);
                    Msg = (TElSignedCMSMessage)released3;
                }
            }
            finally
            {
                // Only streams opened by this call are released.
                if (InStream != null && InStream != InputStream)
                {
                    object released4 = InStream;
                    ErrorUtils.ReleaseObject(ref released4);
                    InStream = (Stream)released4;
                }
                if (DetachedStream != null && DetachedStream != ContentStream)
                {
                    object released5 = DetachedStream;
                    ErrorUtils.ReleaseObject(ref released5);
                    DetachedStream = (Stream)released5;
                }
            }
        }

        /// <summary>
        /// The properties below forward to the Get/Set methods above and add no logic of their own.
        /// </summary>
        public string InputFilePath
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetInputFilePath();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetInputFilePath(value);
            }
        }

        public string OutputFilePath
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetOutputFilePath();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetOutputFilePath(value);
            }
        }

        public string ContentFilePath
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetContentFilePath();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetContentFilePath(value);
            }
        }

        public Stream InputSource
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetInputStream();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetInputStream(value);
            }
        }

        public Stream OutputSink
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetOutputStream();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetOutputStream(value);
            }
        }

        public Stream ContentSource
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetContentStream();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetContentStream(value);
            }
        }

        public byte[] InputBytes
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetInputData();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetInputData(value);
            }
        }

        /// <summary>
        /// Read-only: set by the operations, and filled only when neither an output file nor an
        /// output stream was given.
        /// </summary>
        public byte[] OutputBytes
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetOutputData();
            }
        }

        public byte[] ContentBytes
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetContentData();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetContentData(value);
            }
        }

        public CertificateInfo Certificate
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetSigningCertificate();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetSigningCertificate(value);
            }
        }

        /// <summary>
        /// Returns the override, so it becomes null after null is assigned, although ChainStore
        /// itself remains.
        /// </summary>
        public CertificateCollection CertificateChain
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetChainStore();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetChainStore(value);
            }
        }
        public string DigestName
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetDigestAlgorithm();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetDigestAlgorithm(value);
            }
        }

        public string SigningTimeText
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetSigningTimeText();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetSigningTimeText(value);
            }
        }

        public string TimestampUrl
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetTimestampUrl();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetTimestampUrl(value);
            }
        }

        public int SignatureNumber
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetSignatureNumber();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetSignatureNumber(value);
            }
        }

        /// <summary>
        /// Read-only access to the list object; callers add signed attributes to it in place.
        /// </summary>
        public SignatureAttributeList SignedAttributeList
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetSignedAttributes();
            }
        }

        public SignatureAttributeList UnsignedAttributeList
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetUnsignedAttributes();
            }
        }

        public string PolicyId
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetPolicyIdentifier();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetPolicyIdentifier(value);
            }
        }

        public string PolicyDigest
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetPolicyHashText();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetPolicyHashText(value);
            }
        }

        public string PolicyDigestAlgorithm
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetPolicyHashAlgorithm();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetPolicyHashAlgorithm(value);
            }
        }

        public string PolicyUrl
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetPolicyUrl();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetPolicyUrl(value);
            }
        }

        /// <summary>
        /// Read-only, but it returns the live options object, so setting its members changes later
        /// calls.
        /// </summary>
        public CrlManagerOptions AsyncOptions
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetAsyncSettings();
            }
        }

        public string Profile
        {
            get
            {
                CadesSigner _this = this;
                return _this.GetProfileName();
            }
            set
            {
                CadesSigner _this = this;
                _this.SetProfileName(value);
            }
        }
        /// <summary>
        /// Singleton factory for this component. Instance17 is created once in the static
        /// constructor, CreateInstance builds a CadesSigner for a host, and GetFactory returns the
        /// same instance as the value converter that GetSetting and SetSetting use.
        /// </summary>
        public class Factory :
             CadesSignerSettings.SettingsFactory
        {

            public static readonly Factory Instance17;

            protected internal Factory()
            {
            }
            static Factory()

             {
                Instance17 = new Factory();
            }
            public override Type GetManagedType()
            {
                return typeof(CadesSigner);
            }

            public override object CreateInstance(object a, object b)
            {
                return new CadesSigner(a, b);
            }
        }
        /// <summary>
        /// The value converter used by GetSetting and SetSetting for every text conversion.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory()
        {
            return Factory.Instance17;
        }

        /// <summary>
        /// Pairs the component with a signature so that the static ApplyOptionFlag can read
        /// SetFlags and ClearFlags and write SigningOptions.
        /// </summary>
        internal struct SigningOptionsState
        {
            public CadesSigner Owner;

            public TElCMSSignature Signature;
        }

        /// <summary>
        /// For one bit b: set it when b is in SetFlags, otherwise clear it when b is in ClearFlags,
        /// otherwise leave it. Example: SetFlags 8, ClearFlags 24 and SigningOptions 16 give bit 8
        /// set and bit 16 cleared, so the result is 8. When a bit is in both masks, SetFlags wins.
        /// </summary>
        internal static void ApplyOptionFlag(ref SigningOptionsState a, int b)
        {
            CadesSigner _this = a.Owner;
            TElCMSSignature Signature = a.Signature;

            if ((_this.SetFlags & b) == b)
                Signature.SigningOptions = Signature.SigningOptions | b;
            else if ((_this.ClearFlags & b) == b)
                Signature.SigningOptions = Signature.SigningOptions & ~b;
        }

        /// <summary>
        /// Reports whether any entry of Sig.CustomUnsignedAttributes has the same content as the
        /// async id OID constant, comparing with CompareContent and stopping at the first match; an
        /// empty list returns false.
        /// </summary>
        internal static bool HasAsyncIdAttribute(TElCMSSignature Sig)
        {
            int i;

            bool Result = false;
            int last = Sig.CustomUnsignedAttributes.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(Sig.CustomUnsignedAttributes[i], SBCMS.__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID))
                    {
                        Result = true;
                        break;
                    }
                    i++;
                }
                while (i != last);
            }
            return Result;
        }
    }
}
