/*
 * Verifies PKCS#7 signed or MAC-authenticated messages through a TElMessageVerifier, or checks a
 * raw RSA signature when the input is not a detached PKCS#7 message, and exposes the outcome as a
 * validity code, certificates, attributes, signer and timestamp details. Verify and VerifyDetached
 * each follow the same sequence: check the arguments, call ResetOutputs, run the verifier, then
 * call ExtractSignerInfo, CopyAttributesAndHash and RaiseResultEvents. While the verifier runs,
 * its OnCertIDs callback raises SignatureFound or RecipientFound through EventSink, and the
 * handler's answers steer the result mapping. Input comes from a file path, a caller stream or a
 * byte array, in that order of preference. Streams the component opens are disposed, and caller
 * streams are left open.
 */
using System;
using System.IO;

namespace Core
{
    [TypeInfo("MessageVerifier", 278, "")]
    public class MessageVerifierComponent : ProviderSettings
    {
        /// <summary>
        /// Sentinel held in HashAlgorithm until a verification supplies a real algorithm.
        /// VerifyRsaDetached adopts the crypto object's algorithm only while the field still holds
        /// this value.
        /// </summary>
        private const int UnknownAlgorithm = 32767;
        /// <summary>
        /// Criteria values given to TElCertificateLookup, chosen by whether a cert ID carries
        /// issuer and serial or a subject key identifier.
        /// </summary>
        private const int LookupByIssuerAndSerial = 1025;
        private const int LookupBySubjectKeyId = 128;

        /// <summary>
        /// Codes exposed through SignatureValidity. PrepareVerification sets Unknown, and
        /// RaiseResultEvents or VerifyRsaDetached replace it with the outcome.
        /// </summary>
        private const int ValidityValid = 0;
        private const int ValidityUnknown = 1;
        private const int ValidityCorrupted = 2;
        private const int ValiditySignerNotFound = 3;
        private const int ValidityFailure = 4;

        /// <summary>
        /// SignatureFormat is Mac when the verifier reports a MAC, Signed for any other PKCS#7
        /// result, and stays Unknown on the raw RSA path.
        /// </summary>
        private const int FormatUnknown = 0;
        private const int FormatSigned = 3;
        private const int FormatMac = 5;

        /// <summary>
        /// Results of DetectSignatureKind: Raw when the input does not load as PKCS#7, OtherContent
        /// for content types other than signed or authenticated data, and Detached or Embedded
        /// depending on whether the carried data is empty.
        /// </summary>
        private const int KindOtherContent = 0;
        private const int KindRaw = 1;
        private const int KindDetached = 2;
        private const int KindEmbedded = 3;
        private const int KindDetachedOther = 4;

        /// <summary>
        /// Error codes raised by the argument checks, and by RaiseResultEvents when a handler asks
        /// for chain validation.
        /// </summary>
        private const int ErrorBadParameter = 1048578;
        private const int ErrorInputFileMissing = 28311553;
        private const int ErrorDataFileMissing = 28311554;
        private const int ErrorChainNotSupported = 28311568;

        /// <summary>
        /// Nonzero TElMessageVerifier results that RaiseResultEvents maps to validity codes. Zero
        /// means success, and any other value is raised as an error.
        /// </summary>
        private const int VerifierSignerNotFound = 8194;
        private const int VerifierInvalidSignature = 8204;
        private const int VerifierInvalidDigest = 8205;

        protected internal int Validity;
        /// <summary>
        /// Replaced by a fresh instance on every ResetState, which also wires its progress and
        /// cert-ID handlers and its certificate storage.
        /// </summary>
        protected internal SBMessages.TElMessageVerifier FMessageVerifier;
        /// <summary>
        /// Certificate storage the verifier searches. It is refilled from CertificateSource before
        /// each verification and after each cert-ID notification.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;
        /// <summary>
        /// Delegate chains kept by the SignatureFound and SignatureValidated event accessors.
        /// </summary>
        protected internal CertificateSignatureEventHandler SignatureFoundSubscribers;
        protected internal SignatureValidatedEvent SignatureValidatedSubscribers;
        /// <summary>
        /// Set in the constructor only when the owner implements ISignatureEvents. While it is
        /// null, no found, validated or progress notifications are fired.
        /// </summary>
        protected internal ISignatureEvents EventSink;
        /// <summary>
        /// Input sources. Setting both a path and a stream is rejected, and the bytes are used only
        /// when neither a path nor a stream is set.
        /// </summary>
        protected internal string InputFilePath;
        protected internal string OutputFilePath;
        protected internal string DataFilePath;
        protected internal Stream UserInputStream;
        protected internal Stream UserOutputStream;
        protected internal Stream UserDataStream;
        /// <summary>
        /// SetInputBytes and SetDataBytes store clones. OutputBytes is filled by Verify only when
        /// neither an output path nor an output stream is given.
        /// </summary>
        protected internal byte[] InputBytes;
        protected internal byte[] OutputBytes;
        protected internal byte[] DataBuffer;
        protected internal int HashAlgorithm;
        /// <summary>
        /// Certificates found in the message and in its first timestamp, refilled on each
        /// verification.
        /// </summary>
        protected internal CertificateList2 CertificateList;
        protected internal RawAttributeList AuthAttributeSet;
        protected internal RawAttributeList UnauthAttributeSet;
        /// <summary>
        /// The holder is a reusable entry that receives a clone of the signer. ResolvedSigner
        /// points to it after a successful lookup and is null otherwise.
        /// </summary>
        protected internal CertificateEntry SignerCertificateHolder;
        protected internal CertificateEntry ResolvedSigner;
        /// <summary>
        /// Same arrangement as the signer holder, used for the timestamp's signing certificate.
        /// </summary>
        protected internal CertificateEntry TimestampSignerHolder;
        protected internal CertificateEntry TimestampSigner;
        protected internal bool HasTimestamp;
        protected internal TimestampDetails TimestampInfo;
        /// <summary>
        /// SigningCertificates is the component's own copy of the active certificates.
        /// CertificateSource points to it, or is null after SetActiveCertificates(null).
        /// </summary>
        protected internal CertificateList2 SigningCertificates;
        protected internal CertificateList2 CertificateSource;
        protected internal string TempPath;
        /// <summary>
        /// ResetOutputs sets this to true, and it is ANDed with each SignatureFound handler's
        /// answer. Once it is false, RaiseResultEvents leaves Validity unmapped and fires nothing.
        /// </summary>
        protected internal bool SignaturesValid;
        /// <summary>
        /// Holds the handler's latest validateChain answer. When it is true, RaiseResultEvents
        /// raises ErrorChainNotSupported after Validity has been set.
        /// </summary>
        protected internal bool ChainUnsupported;
        protected internal bool InputIsDigest;
        protected internal int SignatureFormat;

        /// <summary>
        /// Returns the component to its defaults. It is called from the constructor and from
        /// ClearState. SignaturesValid and ChainUnsupported are reset by ResetOutputs instead.
        /// </summary>
        internal void ResetState()
        {
            FCertStorage.Clear();
            SigningCertificates.Clear();
            CertificateList.Clear();
            AuthAttributeSet.Clear();
            UnauthAttributeSet.Clear();
            TimestampInfo.ResetAll();
            SigningCertificates.Clear();
            if (FMessageVerifier != null)
            {
                // The field passes through an object local because DisposeAndNull takes a ref
                // object, and the local is then written back.
                object disposable = FMessageVerifier;
                ValueUtilities.DisposeAndNull(ref disposable);
                FMessageVerifier = (SBMessages.TElMessageVerifier)disposable;
            }
            // A new verifier is created so that the handlers and CertStorage wired below belong to
            // an instance with no state from earlier runs.
            FMessageVerifier = new SBMessages.TElMessageVerifier((SBBaseClasses.TSBComponentBase)null);
            FMessageVerifier.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
            FMessageVerifier.CertStorage = FCertStorage;
            FMessageVerifier.OnCertIDs += new SBMessages.TSBCertIDsEvent(tsbCertIDsEventCallback);
            SignerCertificateHolder.Reset();
            ResolvedSigner = null;
            TimestampSignerHolder.Reset();
            TimestampSigner = null;
            InputFilePath = "";
            OutputFilePath = "";
            DataFilePath = "";
            TempPath = "";
            UserInputStream = null;
            UserOutputStream = null;
            UserDataStream = null;
            InputBytes = ValueUtilities.EmptyBytes();
            DataBuffer = ValueUtilities.EmptyBytes();
            OutputBytes = ValueUtilities.EmptyBytes();
            // These defaults mean that a component which has never verified anything reports
            // Unknown validity, an unknown hash and an unknown format.
            Validity = ValidityUnknown;
            HashAlgorithm = UnknownAlgorithm;
            HasTimestamp = false;
            InputIsDigest = false;
            SignatureFormat = FormatUnknown;
        }

        /// <summary>
        /// Clears the storage and re-adds the native certificate of each entry in
        /// CertificateSource. A null source leaves the storage empty.
        /// </summary>
        protected internal void RebuildCertStorage()
        {
            FCertStorage.Clear();
            if (CertificateSource != null)
            {
                int count = CertificateSource.Count;
                for (int i = 0; i < count; i++)
                {
                    FCertStorage.Add((SBX509.TElX509Certificate)CertificateSource.GetItem2(i).NativeCertificate, true);
                }
            }
        }

        /// <summary>
        /// Must run before the verifier starts, so that it searches the current active certificates
        /// and uses the current InputIsHash setting. Validity returns to Unknown until the result
        /// is mapped.
        /// </summary>
        protected internal void PrepareVerification()
        {
            RebuildCertStorage();
            Validity = ValidityUnknown;
            FMessageVerifier.InputIsDigest = InputIsDigest;
        }

        /// <summary>
        /// Called by the verifier with the signer or recipient IDs found in the message, and does
        /// nothing without an EventSink. For a public-key signature, only the first ID is reported
        /// through SignatureFound, and the handler answers through one-element bool arrays. For a
        /// MAC, each ID is reported through RecipientFound. For example, three IDs give one
        /// SignatureFound event, or three RecipientFound events.
        /// </summary>
        protected internal void tsbCertIDsEventCallback(object Sender, SBLists.ArrayList CertIDs)
        {
            if (EventSink == null)
            {
                return;
            }
            SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
            try
            {
                int count = CertIDs.Count;
                for (int i = 0; i < count; i++)
                {
                    SBPKCS7Utils.TElPKCS7Issuer issuer = CertIDs[i] as SBPKCS7Utils.TElPKCS7Issuer;
                    if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
                    {
                        lookup.SerialNumber = issuer.SerialNumber;
                        lookup.IssuerRDN.Assign(issuer.Issuer);
                        lookup.Criteria = LookupByIssuerAndSerial;
                    }
                    else
                    {
                        lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
                        lookup.Criteria = LookupBySubjectKeyId;
                    }
                    // certificateFound tells the handler whether the active certificates already
                    // hold a match for this ID.
                    bool certificateFound = FCertStorage.FindFirst(lookup) >= 0;
                    if (EventSink != null)
                    {
                        if (FMessageVerifier.SignatureType == SBMessages.TSBMessageSignatureType.mstPublicKey)
                        {
                            // The handler can change these defaults: true means validate the
                            // signature, and false means don't validate the chain.
                            bool[] validateSignature = ValueUtilities.PackBool(true);
                            bool[] validateChain = ValueUtilities.PackBool(false);
                            EventSink.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certificateFound, validateSignature, validateChain);
                            // The answer is ANDed rather than assigned, so a single false answer
                            // holds until the next ResetOutputs.
                            SignaturesValid = SignaturesValid && ValueUtilities.UnpackBool(validateSignature);
                            ChainUnsupported = ValueUtilities.UnpackBool(validateChain);
                        }
                        else
                        {
                            EventSink.FireRecipientFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certificateFound);
                        }
                    }
                    // Reloads the storage from CertificateSource, so any change made to that list
                    // during the event is visible to the verifier.
                    RebuildCertStorage();
                    if (FMessageVerifier.SignatureType == SBMessages.TSBMessageSignatureType.mstPublicKey)
                    {
                        break;
                    }
                }
            }
            finally
            {
                object disposable = lookup;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Forwards verifier progress as a "Progress" notification whose text is built from total
        /// and current. The cancel flag is left unchanged.
        /// </summary>
        protected internal void HandleProgress(object sender, long total, long current, ref bool cancel)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("Progress", StreamUtils.BuildRangePath(total, current));
            }
        }

        /// <summary>
        /// Verifies a detached PKCS#7 message, with dataStream as the signed content and
        /// signatureStream as the message. ExtractSignerInfo must run before RaiseResultEvents,
        /// because the timestamp and signer fields that RaiseResultEvents reads are filled there.
        /// </summary>
        protected internal void VerifyDetachedCore(Stream dataStream, Stream signatureStream)
        {
            PrepareVerification();
            // Interception hooks receive the verifier just before and just after it runs.
            RaiseIntercept(0, "MessageVerifier.BeforeVerify.MessageVerifier", FMessageVerifier);
            int result = FMessageVerifier.VerifyDetached(dataStream, signatureStream, 0L, 0L);
            RaiseIntercept(0, "MessageVerifier.AfterVerify.MessageVerifier", FMessageVerifier);
            if (FMessageVerifier.SignatureType == SBMessages.TSBMessageSignatureType.mstMAC)
            {
                SignatureFormat = FormatMac;
            }
            else
            {
                SignatureFormat = FormatSigned;
            }
            ExtractSignerInfo();
            CopyAttributesAndHash();
            RaiseResultEvents(result);
        }

        /// <summary>
        /// Checks a bare signature against the data using the key of the first active certificate,
        /// with no PKCS#7 structure and no events. Without a source or with an empty list, it
        /// reports SignerNotFound and clears the signer.
        /// </summary>
        protected internal void VerifyRsaDetached(Stream dataStream, Stream signatureStream)
        {
            if (CertificateSource == null || SigningCertificates.Count < 1)
            {
                Validity = ValiditySignerNotFound;
                ResolvedSigner = null;
                return;
            }
            SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
            try
            {
                // The hash algorithm is the one set through HashAlgorithmName, and InputIsHash
                // marks the data as an already computed digest.
                crypto.InputIsHash = InputIsDigest;
                crypto.KeyMaterial = CertificateSource[0].NativeCertificate.KeyMaterial;
                crypto.HashAlgorithm = HashAlgorithm;
                RaiseIntercept(0, "MessageVerifier.BeforeVerify.RSAPublicKeyCrypto", crypto);
                // Maps the crypto result to a validity code: success gives Valid, a bad signature
                // gives Corrupted, a missing key gives SignerNotFound, and anything else gives
                // Failure.
                switch (crypto.VerifyDetached(dataStream, signatureStream, 0, 0))
                {
                    case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
                        Validity = ValidityValid;
                        break;
                    case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
                        Validity = ValidityCorrupted;
                        break;
                    case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
                        Validity = ValiditySignerNotFound;
                        break;
                    default:
                        Validity = ValidityFailure;
                        break;
                }
                // For example, if no hash name was set, the field still holds 32767 and takes the
                // algorithm the crypto object reports after verifying.
                if (HashAlgorithm == UnknownAlgorithm)
                {
                    HashAlgorithm = crypto.HashAlgorithm;
                }
            }
            finally
            {
                object disposable = crypto;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
            // Runs after the crypto object is disposed and publishes a clone of the first signing
            // certificate as the signer, whatever the validity turned out to be.
            SigningCertificates[0].NativeCertificate.Clone((SBX509.TElX509Certificate)SignerCertificateHolder.NativeCertificate, true);
            ResolvedSigner = SignerCertificateHolder;
        }

        /// <summary>
        /// Sorts the input by trying to parse it as PKCS#7. A nonzero load result or any exception
        /// leaves the Raw default. Signed or authenticated data whose data source size is 0 counts
        /// as Detached, and a larger size counts as Embedded.
        /// </summary>
        protected internal int DetectSignatureKind(Stream stream)
        {
            int kind = KindRaw;
            try
            {
                SBPKCS7.TElPKCS7Message message = new SBPKCS7.TElPKCS7Message();
                try
                {
                    if (message.LoadFromStream(stream, true, 0) == 0)
                    {
                        if (message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctSignedData)
                        {
                            kind = message.SignedData.DataSource.Size == 0L ? KindDetached : KindEmbedded;
                        }
                        else if (message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthenticatedData)
                        {
                            kind = message.AuthenticatedData.DataSource.Size == 0L ? KindDetached : KindEmbedded;
                        }
                        else
                        {
                            kind = KindOtherContent;
                        }
                    }
                }
                finally
                {
                    object disposable = message;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
            catch (Exception)
            {
            }
            // Rewinds the stream so callers can read it again from the start. This needs a
            // seekable stream.
            stream.Position = 0L;
            return kind;
        }

        /// <summary>
        /// Clears the results of the previous run before each Verify or VerifyDetached. Setting
        /// SignaturesValid to true gives the cert-ID callback a fresh value to AND into.
        /// </summary>
        protected internal void ResetOutputs()
        {
            ClearCertificates();
            ClearAttributes();
            ResolvedSigner = null;
            TimestampSigner = null;
            HasTimestamp = false;
            SignatureFormat = FormatUnknown;
            SignaturesValid = true;
            ChainUnsupported = false;
            OutputBytes = ValueUtilities.EmptyBytes();
        }

        protected internal void ClearCertificates()
        {
            CertificateList.Clear();
        }

        protected internal void ClearAttributes()
        {
            AuthAttributeSet.Clear();
            UnauthAttributeSet.Clear();
        }

        /// <summary>
        /// Copies the message's certificates into CertificateList, then resolves the signer from
        /// the first cert ID. The message's own certificates are searched first, and the active
        /// certificates second. When a timestamp exists, only the first is used: its certificates
        /// are added, its signer is cloned, and the signer's position in CertificateList is stored
        /// in TimestampInfo, or -1 when there is no signer.
        /// </summary>
        protected internal void ExtractSignerInfo()
        {
            StorageCopier.CopyCertificates(FMessageVerifier.Certificates, CertificateList, false, false, false);
            ResolvedSigner = null;
            if (FMessageVerifier.CertIDCount > 0)
            {
                SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                try
                {
                    SBPKCS7Utils.TElPKCS7Issuer issuer = FMessageVerifier[0];
                    if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
                    {
                        lookup.IssuerRDN.Assign(issuer.Issuer);
                        lookup.SerialNumber = issuer.SerialNumber;
                        lookup.Criteria = LookupByIssuerAndSerial;
                    }
                    else
                    {
                        lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
                        lookup.Criteria = LookupBySubjectKeyId;
                    }
                    SBX509.TElX509Certificate signer = null;
                    // Certificates embedded in the message take precedence over those supplied as
                    // active certificates.
                    int index = FMessageVerifier.Certificates.FindFirst(lookup);
                    if (index >= 0)
                    {
                        signer = FMessageVerifier.Certificates[index];
                    }
                    else
                    {
                        index = FCertStorage.FindFirst(lookup);
                        if (index >= 0)
                        {
                            signer = FCertStorage[index];
                        }
                    }
                    if (signer != null)
                    {
                        signer.Clone((SBX509.TElX509Certificate)SignerCertificateHolder.NativeCertificate, false);
                        ResolvedSigner = SignerCertificateHolder;
                    }
                    else
                    {
                        ResolvedSigner = null;
                    }
                }
                finally
                {
                    object disposable = lookup;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
            if (FMessageVerifier.TimestampCount > 0)
            {
                HasTimestamp = true;
                SBTSPClient.TElClientTSPInfo timestamp = FMessageVerifier.get_Timestamps(0);
                // The timestamp certificates are copied before FindIndex, so the stored index
                // refers to the combined list.
                StorageCopier.CopyCertificates(timestamp.Certificates, CertificateList, false, false, false);
                int signerIndex = -1;
                SBX509.TElX509Certificate timestampSigner = timestamp.GetSignerCertificate();
                if (timestampSigner != null)
                {
                    timestampSigner.Clone((SBX509.TElX509Certificate)TimestampSignerHolder.NativeCertificate, false);
                    TimestampSigner = TimestampSignerHolder;
                    signerIndex = CertificateList.FindIndex(timestampSigner);
                }
                else
                {
                    TimestampSigner = null;
                }
                TimestampInfo.AssignTSPInfo(timestamp);
                TimestampInfo.CertificateIndex = signerIndex;
            }
        }

        /// <summary>
        /// Copies the signed and unsigned attributes. The verifier's hash algorithm overwrites any
        /// value set through HashAlgorithmName before the run.
        /// </summary>
        protected internal void CopyAttributesAndHash()
        {
            RawAttributeList.CopyAttributes(FMessageVerifier.AuthenticatedAttributes, AuthAttributeSet, true);
            RawAttributeList.CopyAttributes(FMessageVerifier.UbribemexatedAttributes, UnauthAttributeSet, true);
            HashAlgorithm = FMessageVerifier.HashAlgorithm;
        }

        /// <summary>
        /// Does nothing while SignaturesValid is false, so Validity stays Unknown and no events
        /// fire. Otherwise it maps result: 0 gives Valid, 8194 gives SignerNotFound, and 8204 or
        /// 8205 give Corrupted. For example, 8205 sets Corrupted without raising. Any other code
        /// sets Failure and raises that code.
        /// </summary>
        protected internal void RaiseResultEvents(int result)
        {
            if (SignaturesValid)
            {
                if (result == 0)
                {
                    Validity = ValidityValid;
                }
                else if (result == VerifierSignerNotFound)
                {
                    Validity = ValiditySignerNotFound;
                }
                else if (result == VerifierInvalidSignature || result == VerifierInvalidDigest)
                {
                    Validity = ValidityCorrupted;
                }
                else
                {
                    Validity = ValidityFailure;
                    ValueUtilities.ThrowWithCode(result, "Failed to verify the file");
                }
                // Raised after mapping, so Validity already reflects the result when the error
                // reaches the caller.
                if (ChainUnsupported)
                {
                    ValueUtilities.ThrowWithCode(ErrorChainNotSupported, "Certificate chain validation is not supported");
                }
                // Timestamp and validated events are fired only for public-key signatures. A MAC
                // ends after the mapping.
                if (EventSink != null && FMessageVerifier.SignatureType == SBMessages.TSBMessageSignatureType.mstPublicKey)
                {
                    if (HasTimestamp)
                    {
                        bool[] validateSignature = ValueUtilities.PackBool(true);
                        bool[] validateChain = ValueUtilities.PackBool(false);
                        EventSink.FireTimestampFound(TimestampInfo.SignerIssuerRdn, TimestampInfo.SignerSerialNumber2, TimestampInfo.SignerKeyId, TimestampSigner != null, validateSignature, validateChain);
                        // As with signatures, asking for chain validation on the timestamp is
                        // answered with an error.
                        if (ValueUtilities.UnpackBool(validateChain))
                        {
                            ValueUtilities.ThrowWithCode(ErrorChainNotSupported, "Certificate chain validation is not supported");
                        }
                        if (ValueUtilities.UnpackBool(validateSignature))
                        {
                            EventSink.FireTimestampValidated(TimestampInfo.SignerIssuerRdn, TimestampInfo.SignerSerialNumber2, TimestampInfo.SignerKeyId, TimestampInfo.Time, TimestampInfo.SignatureValidity, TimestampInfo.ChainValidityCode, TimestampInfo.ChainValidationDetails);
                        }
                    }
                    if (EventSink != null)
                    {
                        // Reports the first cert ID's issuer, serial and key identifier together
                        // with the mapped validity.
                        EventSink.FireSignatureValidated(FMessageVerifier[0].Issuer.SaveToDNString(), FMessageVerifier[0].SerialNumber, FMessageVerifier[0].SubjectKeyIdentifier, Validity);
                    }
                }
            }
        }

        public int GetValidity()
        {
            return Validity;
        }

        public CertificateList2 GetCertificates()
        {
            return CertificateList;
        }

        public RawAttributeList GetAuthAttributes()
        {
            return AuthAttributeSet;
        }

        public RawAttributeList GetUnauthAttributes()
        {
            return UnauthAttributeSet;
        }

        /// <summary>
        /// Converts the stored algorithm ID to its name. The result is the sentinel's name until a
        /// run or a setter supplies a value.
        /// </summary>
        public string GetHashAlgorithmName()
        {
            return CryptoHelpers.GetHashAlgorithmName(HashAlgorithm);
        }

        /// <summary>
        /// Affects the raw RSA path. On the PKCS#7 paths, CopyAttributesAndHash replaces the value.
        /// </summary>
        public void SetHashAlgorithmName(string value)
        {
            HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(value);
        }

        /// <summary>
        /// Read straight from the live verifier, so it reflects the last run, or the fresh instance
        /// after ResetState.
        /// </summary>
        public string GetMacAlgorithmName()
        {
            return CryptoHelpers.GetDigestAlgorithmName(FMessageVerifier.MacAlgorithm);
        }

        /// <summary>
        /// Reads the content-type attribute from the verifier's signed attributes and returns its
        /// first value as an OID string. It returns "" when the attribute is absent or has no
        /// values.
        /// </summary>
        public string GetContentType()
        {
            int index = FMessageVerifier.AuthenticatedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE);
            if (index >= 0 && FMessageVerifier.AuthenticatedAttributes.get_Values(index).Count > 0)
            {
                return SBStrUtils.__Global.OIDToStr(FMessageVerifier.AuthenticatedAttributes.get_Values(index)[0]);
            }
            return "";
        }

        public string GetSigningTime()
        {
            return ValueUtilities.FormatDateTime(FMessageVerifier.SigningTime);
        }

        /// <summary>
        /// Uses only the first timestamp and returns "" when the message has none.
        /// </summary>
        public string GetTimestampTime()
        {
            if (FMessageVerifier.TimestampCount > 0)
            {
                return ValueUtilities.FormatDateTime(FMessageVerifier.get_Timestamps(0).Time);
            }
            return "";
        }

        public string GetInputFileName()
        {
            return InputFilePath;
        }

        public void SetInputFileName(string value)
        {
            InputFilePath = value;
        }

        public string GetOutputFileName()
        {
            return OutputFilePath;
        }

        public void SetOutputFileName(string value)
        {
            OutputFilePath = value;
        }

        public string GetDataFileName()
        {
            return DataFilePath;
        }

        public void SetDataFileName(string value)
        {
            DataFilePath = value;
        }

        public Stream GetInputStream()
        {
            return UserInputStream;
        }

        public void SetInputStream(Stream value)
        {
            UserInputStream = value;
        }

        public Stream GetOutputStream()
        {
            return UserOutputStream;
        }

        public void SetOutputStream(Stream value)
        {
            UserOutputStream = value;
        }

        public Stream GetDataStream()
        {
            return UserDataStream;
        }

        public void SetDataStream(Stream value)
        {
            UserDataStream = value;
        }

        public byte[] GetInputBytes()
        {
            return InputBytes;
        }

        /// <summary>
        /// Stores a clone, so later changes to the caller's array do not affect verification. The
        /// getter returns the stored array itself.
        /// </summary>
        public void SetInputBytes(byte[] value)
        {
            InputBytes = ValueUtilities.CloneBytes(value);
        }

        public byte[] GetOutputBytes()
        {
            return OutputBytes;
        }

        public byte[] GetDataBytes()
        {
            return DataBuffer;
        }

        public void SetDataBytes(byte[] value)
        {
            DataBuffer = ValueUtilities.CloneBytes(value);
        }

        public CertificateList2 GetActiveCertificates()
        {
            return CertificateSource;
        }

        /// <summary>
        /// A list that is already the source is ignored. Any other non-null list is copied into the
        /// component's own SigningCertificates, so the getter returns that copy rather than the
        /// caller's list. Null leaves no source, which empties the storage on the next rebuild and
        /// makes the raw RSA path report SignerNotFound.
        /// </summary>
        public void SetActiveCertificates(CertificateList2 value)
        {
            if (value != CertificateSource)
            {
                if (StreamUtils.IsNotNull(value))
                {
                    SigningCertificates.CopyFrom(value);
                    CertificateSource = SigningCertificates;
                }
                else
                {
                    CertificateSource = null;
                }
            }
        }

        public CertificateEntry GetSignerCertificate()
        {
            return ResolvedSigner;
        }

        public CertificateEntry GetTimestampSigner()
        {
            return TimestampSigner;
        }

        public bool IsTimestampPresent()
        {
            return HasTimestamp;
        }

        /// <summary>
        /// Returns null unless the last run found a timestamp.
        /// </summary>
        public TimestampDetails GetTimestamp()
        {
            if (HasTimestamp)
            {
                return TimestampInfo;
            }
            return null;
        }

        public bool GetInputIsHash()
        {
            return InputIsDigest;
        }

        public void SetInputIsHash(bool value)
        {
            InputIsDigest = value;
        }

        public int GetSignatureFormat()
        {
            return SignatureFormat;
        }

        /// <summary>
        /// Handles the TempPath key itself, converting through the component's converter, and
        /// passes every other name to the base class.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                return GetConverter().FormatString(TempPath);
            }
            return base.GetConfig(name);
        }

        protected internal override void SetConfig(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                TempPath = GetConverter().FormatRaw(value);
            }
            else
            {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first, and then this component's own fields and verifier are
        /// rebuilt.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        /// <summary>
        /// Captures the owner as the event sink when it implements ISignatureEvents, creates the
        /// owned containers, and points CertificateSource at the empty owned list. The verifier
        /// starts as null, so the first ResetState creates it without disposing anything.
        /// </summary>
        public MessageVerifierComponent(object owner, object context) : base(owner, context)
        {
            if (owner is ISignatureEvents)
            {
                EventSink = (ISignatureEvents)owner;
            }
            FMessageVerifier = null;
            SigningCertificates = new CertificateList2();
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            CertificateList = new CertificateList2();
            AuthAttributeSet = new RawAttributeList();
            UnauthAttributeSet = new RawAttributeList();
            SignerCertificateHolder = new CertificateEntry();
            ResolvedSigner = null;
            TimestampSignerHolder = new CertificateEntry();
            TimestampSigner = null;
            TimestampInfo = new TimestampDetails();
            SigningCertificates = new CertificateList2();
            CertificateSource = SigningCertificates;
            ResetState();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Releases the verifier, timestamp details, storage, lists and holders through
        /// DisposeAndNull, clearing the lists before disposing them, and then lets the base class
        /// finish.
        /// </summary>
        public override void DisposeManaged()
        {
            object disposable = FMessageVerifier;
            ValueUtilities.DisposeAndNull(ref disposable);
            FMessageVerifier = (SBMessages.TElMessageVerifier)disposable;
            disposable = TimestampInfo;
            ValueUtilities.DisposeAndNull(ref disposable);
            TimestampInfo = (TimestampDetails)disposable;
            disposable = FCertStorage;
            ValueUtilities.DisposeAndNull(ref disposable);
            FCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            ClearCertificates();
            disposable = CertificateList;
            ValueUtilities.DisposeAndNull(ref disposable);
            CertificateList = (CertificateList2)disposable;
            disposable = SigningCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificates = (CertificateList2)disposable;
            ClearAttributes();
            disposable = AuthAttributeSet;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthAttributeSet = (RawAttributeList)disposable;
            disposable = UnauthAttributeSet;
            ValueUtilities.DisposeAndNull(ref disposable);
            UnauthAttributeSet = (RawAttributeList)disposable;
            disposable = SignerCertificateHolder;
            ValueUtilities.DisposeAndNull(ref disposable);
            SignerCertificateHolder = (CertificateEntry)disposable;
            disposable = TimestampSignerHolder;
            ValueUtilities.DisposeAndNull(ref disposable);
            TimestampSignerHolder = (CertificateEntry)disposable;
            disposable = SigningCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificates = (CertificateList2)disposable;
            base.DisposeManaged();
        }

        /// <summary>
        /// Registers and unregisters through the factory singleton.
        /// </summary>
        public static void RegisterType()
        {
            RegisterWith(MessageVerifierFactory.Instance30);
        }

        public static void UnregisterType()
        {
            UnregisterWith(MessageVerifierFactory.Instance30);
        }

        /// <summary>
        /// Verifies a message whose content is enclosed, writing the extracted content to the
        /// output. Either the input or the output may come from a file or a stream, but not both
        /// for the same side. A missing input file is rejected before any state changes.
        /// </summary>
        [MethodInfo("Verify")]
        public void Verify()
        {
            if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream == null && (InputBytes == null || InputBytes.Length == 0))
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Neither input filename nor an input stream have been provided");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream != null)
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Either input filename or input stream should be specified, but not both");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
            {
                ValueUtilities.ThrowWithCode(ErrorInputFileMissing, "The input file does not exist");
            }
            if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath) && UserOutputStream != null)
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Either output filename or output stream should be specified, but not both");
            }
            ResetOutputs();
            PrepareVerification();
            Stream input;
            // Priority is the path, then the byte array when no stream is set, then the caller's
            // stream.
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
            {
                input = StreamUtils.OpenReadStream(InputFilePath);
            }
            else if (UserInputStream == null)
            {
                input = StreamUtils.CreateMemoryStream(InputBytes);
            }
            else
            {
                input = UserInputStream;
            }
            try
            {
                Stream output;
                if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath))
                {
                    output = StreamUtils.CreateWriteStream(OutputFilePath);
                }
                else if (UserOutputStream == null)
                {
                    // With no output path or stream, the content is collected in memory and copied
                    // into OutputBytes below.
                    output = new MemoryStream();
                }
                else
                {
                    output = UserOutputStream;
                }
                try
                {
                    RaiseIntercept(0, "MessageVerifier.BeforeVerify.MessageVerifier", FMessageVerifier);
                    int result = FMessageVerifier.Verify(input, output, 0L);
                    RaiseIntercept(0, "MessageVerifier.AfterVerify.MessageVerifier", FMessageVerifier);
                    if (FMessageVerifier.SignatureType == SBMessages.TSBMessageSignatureType.mstMAC)
                    {
                        SignatureFormat = FormatMac;
                    }
                    else
                    {
                        SignatureFormat = FormatSigned;
                    }
                    if (ValueUtilities.IsNullOrEmptyString(OutputFilePath) && UserOutputStream == null)
                    {
                        // Read before the finally block disposes the memory stream.
                        OutputBytes = StreamUtils.ReadAllBytes(output);
                    }
                    ExtractSignerInfo();
                    CopyAttributesAndHash();
                    // Same order as in VerifyDetachedCore, so the events see the extracted signer
                    // and timestamp.
                    RaiseResultEvents(result);
                }
                finally
                {
                    // Only streams opened here are disposed, and the caller's streams stay open.
                    if (output != UserOutputStream)
                    {
                        object disposable = output;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
            }
            finally
            {
                if (input != UserInputStream)
                {
                    object disposable = input;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
        }

        /// <summary>
        /// Requires both a signature input and a data source, each given by path, stream or bytes,
        /// with the same either-or checks. A detached PKCS#7 message goes through
        /// VerifyDetachedCore. Any other detected kind is checked as a raw RSA signature.
        /// </summary>
        [MethodInfo("VerifyDetached")]
        public void VerifyDetached()
        {
            if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream == null && (InputBytes == null || InputBytes.Length == 0))
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Neither input filename nor an input stream have been provided");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream != null)
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Either input filename or input stream should be specified, but not both");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
            {
                ValueUtilities.ThrowWithCode(ErrorInputFileMissing, "The input file does not exist");
            }
            if (ValueUtilities.IsNullOrEmptyString(DataFilePath) && UserDataStream == null && (DataBuffer == null || DataBuffer.Length == 0))
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Neither data filename nor a data stream have been provided");
            }
            if (!ValueUtilities.IsNullOrEmptyString(DataFilePath) && UserDataStream != null)
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Either data filename or data stream should be specified, but not both");
            }
            if (!ValueUtilities.IsNullOrEmptyString(DataFilePath) && !File.Exists(DataFilePath))
            {
                ValueUtilities.ThrowWithCode(ErrorDataFileMissing, "Data file does not exist");
            }
            ResetOutputs();
            Stream input;
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
            {
                input = StreamUtils.OpenReadStream(InputFilePath);
            }
            else if (UserInputStream == null)
            {
                input = StreamUtils.CreateMemoryStream(InputBytes);
            }
            else
            {
                input = UserInputStream;
            }
            try
            {
                // Detection rewinds the input, so the same stream can be handed on as the
                // signature.
                int kind = DetectSignatureKind(input);
                if (kind == KindDetached || kind == KindDetachedOther)
                {
                    Stream data;
                    if (!ValueUtilities.IsNullOrEmptyString(DataFilePath))
                    {
                        data = StreamUtils.OpenReadStream(DataFilePath);
                    }
                    else if (UserDataStream == null)
                    {
                        data = StreamUtils.CreateMemoryStream(DataBuffer);
                    }
                    else
                    {
                        data = UserDataStream;
                    }
                    try
                    {
                        VerifyDetachedCore(data, input);
                    }
                    finally
                    {
                        if (data != UserDataStream)
                        {
                            object disposable = data;
                            ValueUtilities.DisposeAndNull(ref disposable);
                        }
                    }
                }
                else
                {
                    Stream signature;
                    if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
                    {
                        // The file stream used for detection is disposed and the file is reopened.
                        // The outer finally checks input for null before disposing.
                        object disposable = input;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        input = (Stream)disposable;
                        signature = ValueUtilities.OpenFileRead(InputFilePath);
                    }
                    else if (UserInputStream == null)
                    {
                        signature = StreamUtils.WrapBytesAsStream(InputBytes);
                    }
                    else
                    {
                        signature = UserInputStream;
                    }
                    try
                    {
                        Stream data;
                        if (!ValueUtilities.IsNullOrEmptyString(DataFilePath))
                        {
                            data = ValueUtilities.OpenFileRead(DataFilePath);
                        }
                        else if (UserDataStream == null)
                        {
                            data = StreamUtils.WrapBytesAsStream(DataBuffer);
                        }
                        else
                        {
                            data = UserDataStream;
                        }
                        try
                        {
                            VerifyRsaDetached(data, signature);
                        }
                        finally
                        {
                            if (data != UserDataStream)
                            {
                                object disposable = data;
                                ValueUtilities.DisposeAndNull(ref disposable);
                            }
                        }
                    }
                    finally
                    {
                        if (signature != UserInputStream)
                        {
                            object disposable = signature;
                            ValueUtilities.DisposeAndNull(ref disposable);
                        }
                    }
                }
            }
            finally
            {
                if (input != null && input != UserInputStream)
                {
                    object disposable = input;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
        }

        /// <summary>
        /// Reports the kind code from DetectSignatureKind without verifying anything and without
        /// resetting earlier results. The value is a kind code, not a SignatureFormat value.
        /// </summary>
        [MethodInfo("GetSignatureType")]
        [return: Label("SignatureType")]
        public int GetSignatureType()
        {
            if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream == null && (InputBytes == null || InputBytes.Length == 0))
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Neither input filename nor an input stream have been provided");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && UserInputStream != null)
            {
                ValueUtilities.ThrowWithCode(ErrorBadParameter, "Either input filename or input stream should be specified, but not both");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
            {
                ValueUtilities.ThrowWithCode(ErrorInputFileMissing, "The input file does not exist");
            }
            Stream input;
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
            {
                input = StreamUtils.OpenReadStream(InputFilePath);
            }
            else if (UserInputStream == null)
            {
                input = StreamUtils.CreateMemoryStream(InputBytes);
            }
            else
            {
                input = UserInputStream;
            }
            try
            {
                return DetectSignatureKind(input);
            }
            finally
            {
                if (input != UserInputStream)
                {
                    object disposable = input;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
        }

        /// <summary>
        /// The properties below delegate to the Get and Set methods above.
        /// </summary>
        public string InputFileName
        {
            get { return GetInputFileName(); }
            set { SetInputFileName(value); }
        }

        public string OutputFileName
        {
            get { return GetOutputFileName(); }
            set { SetOutputFileName(value); }
        }

        public string DataFileName
        {
            get { return GetDataFileName(); }
            set { SetDataFileName(value); }
        }

        public Stream InputStream
        {
            get { return GetInputStream(); }
            set { SetInputStream(value); }
        }

        public Stream OutputStream
        {
            get { return GetOutputStream(); }
            set { SetOutputStream(value); }
        }

        public Stream DataStream
        {
            get { return GetDataStream(); }
            set { SetDataStream(value); }
        }

        public byte[] InputData
        {
            get { return GetInputBytes(); }
            set { SetInputBytes(value); }
        }

        /// <summary>
        /// Read-only, and filled only by Verify when no output file or stream is set.
        /// </summary>
        public byte[] OutputData
        {
            get { return GetOutputBytes(); }
        }

        public byte[] DataBytes
        {
            get { return GetDataBytes(); }
            set { SetDataBytes(value); }
        }

        public CertificateList2 ActiveCertificates
        {
            get { return GetActiveCertificates(); }
            set { SetActiveCertificates(value); }
        }

        [Label("SignatureValidity")]
        public int SignatureValidity
        {
            get { return GetValidity(); }
        }

        public CertificateList2 Certificates
        {
            get { return GetCertificates(); }
        }

        public RawAttributeList AuthenticatedAttributes
        {
            get { return GetAuthAttributes(); }
        }

        public RawAttributeList UbribemexatedAttributes
        {
            get { return GetUnauthAttributes(); }
        }

        public string HashAlgorithmName
        {
            get { return GetHashAlgorithmName(); }
            set { SetHashAlgorithmName(value); }
        }

        public string ContentType
        {
            get { return GetContentType(); }
        }

        public string SigningTime
        {
            get { return GetSigningTime(); }
        }

        public string TimestampTime
        {
            get { return GetTimestampTime(); }
        }

        public CertificateEntry SignerCertificate
        {
            get { return GetSignerCertificate(); }
        }

        public CertificateEntry TimestampSignerCertificate
        {
            get { return GetTimestampSigner(); }
        }

        public bool TimestampPresent
        {
            get { return IsTimestampPresent(); }
        }

        /// <summary>
        /// Null when the last run found no timestamp.
        /// </summary>
        public TimestampDetails Timestamp
        {
            get { return GetTimestamp(); }
        }

        /// <summary>
        /// The accessors add and remove delegates in the subscriber fields.
        /// </summary>
        [EventInfo("SignatureFound")]
        public event CertificateSignatureEventHandler SignatureFound
        {
            add
            {
                SignatureFoundSubscribers = (CertificateSignatureEventHandler)Delegate.Combine(SignatureFoundSubscribers, value);
            }
            remove
            {
                SignatureFoundSubscribers = (CertificateSignatureEventHandler)Delegate.Remove(SignatureFoundSubscribers, value);
            }
        }

        [EventInfo("SignatureValidated")]
        public event SignatureValidatedEvent SignatureValidated
        {
            add
            {
                SignatureValidatedSubscribers = (SignatureValidatedEvent)Delegate.Combine(SignatureValidatedSubscribers, value);
            }
            remove
            {
                SignatureValidatedSubscribers = (SignatureValidatedEvent)Delegate.Remove(SignatureValidatedSubscribers, value);
            }
        }

        /// <summary>
        /// The factory singleton serves as the converter used by GetConfig and SetConfig.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return MessageVerifierFactory.Instance30;
        }

        /// <summary>
        /// Both methods forward to the Open2 and Close2 methods of
        /// ProviderSettings.ProviderFactory.Instance.
        /// </summary>
        public static void RegisterWith(ComponentBase.ValueConverter converter)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterWith(ComponentBase.ValueConverter converter)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Singleton factory created in its static constructor. It builds components from an owner
        /// and context, and routes Open2 and Close2 to RegisterWith and UnregisterWith.
        /// </summary>
        public class MessageVerifierFactory : ProviderSettings.ProviderFactory
        {
            public static readonly MessageVerifierFactory Instance30;

            protected internal MessageVerifierFactory()
            {
            }

            static MessageVerifierFactory()
            {
                Instance30 = new MessageVerifierFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(MessageVerifierComponent);
            }

            public override object CreateComponent(object owner, object context)
            {
                return new MessageVerifierComponent(owner, context);
            }

            public override void Open2()
            {
                MessageVerifierComponent.RegisterWith(this);
            }

            public override void Close2()
            {
                MessageVerifierComponent.UnregisterWith(this);
            }
        }
    }
}
