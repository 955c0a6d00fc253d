/*
 * Finishes a signature whose signing step ran asynchronously, and holds the accessors and static
 * helpers this signature class uses when building a signer. CompleteAsyncSign reads a finished
 * async state and finds the response to a raw or PKCS#7 sign request. It checks that response
 * against the async identifier stored earlier among the signer's unsigned attributes. It then
 * either copies the returned signature value and certificates into the signer, or replaces the
 * whole message with the returned PKCS#7 message. The properties and events wrap private fields or
 * Get/Set methods, and the static helpers take a by-ref parameter struct whose Owner is the
 * signature being built.
 */
namespace SBCMS {
using System;
using SBTypes;
using SBBaseClasses;
using SBStrUtils;
using SBPKCS7;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBASN1;
using SBCustomCertStorage;
using SBX509;
using SBPKCS7Utils;
using SBDC;
using SBDCPKIConstants;
using SBDCDef;
using SBCMSUtils;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBRandom;
using SBSocket;
using SBEncoding;
using SBLists;
using SBPKICommon;
using TSBDCOperation = Messaging.TSBDCOperation;
#pragma warning disable 0219
#pragma warning disable 0067
#pragma warning disable 0414

    public partial class TElCMSSignature : TSBDisposableBase {

        /// <summary>
        /// Accepts only a state whose type is "standard" and whose subtypes include "pkcs1sig" or
        /// "pkcs7sig". If both subtypes are present, the message search accepts either operation,
        /// but the raw-signature branch below is the one taken because isSign is tested first.
        /// Temporary buffers are released in the outer finally whether the method succeeds or
        /// throws.
        /// </summary>
        public void CompleteAsyncSign(TElDCAsyncState AsyncState) {
            TElCMSSignature _self = this;
            byte[] asyncData = null;
            byte[] asyncRef = null;
            byte[] KeyID = null;
            byte[] additionalData;
            byte[] userData = null;
            try {
                bool isSign = AsyncState.SubtypePresent("pkcs1sig");
                bool isPKCS7 = AsyncState.SubtypePresent("pkcs7sig");
                // Both sides are lowercased before comparing, so "Standard" or "STANDARD" pass as
                // well.
                if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(AsyncState.StateType),
                       SBStrUtils.__Global.LowerCase("standard")) != 0
                  || !isSign && !isPKCS7)
                    throw new EElCMSError(131073,
                      "Bad asynchronous state");
                TElDCOperationResponseMessage resp = null;
                {
                    // Like the other loops in this file, stop starts at Count-1 and is then raised
                    // to Count, so the body runs for indices 0..Count-1 and is skipped when the
                    // list is empty. The search stops at the first response whose operation fits
                    // the subtype. An error message met before that response raises an error
                    // carrying its text and code, and messages after the match are not examined.
                    int index = 0; int stop = AsyncState.Messages.Count - 1;
                    if (index <= stop) {
                        stop++;
                        do {
                            if (AsyncState.Messages[index] is TElDCOperationResponseMessage
                              && ((isSign && (AsyncState.Messages[index] as TElDCOperationResponseMessage).
                                      Operation == TSBDCOperation.dcRawSign)
                                   || isPKCS7 && (AsyncState.Messages[index] as TElDCOperationResponseMessage).
                                      Operation == TSBDCOperation.dcPKCS7Sign)) {
                                resp = AsyncState.Messages[index] as TElDCOperationResponseMessage;
                                break;
                            } else {
                                if (AsyncState.Messages[index] is TElDCErrorMessage)
                                    throw new EElCMSError(131075,
                                      (AsyncState.Messages[index] as TElDCErrorMessage).
                                      ErrorMessage, (AsyncState.Messages[index] as TElDCErrorMessage).Code);
                            }
                            index++;
                        } while (index != stop);
                    }
                }
                // The additional data is what was attached to the request when signing began; it
                // carries the async identifier that is compared below.
                additionalData = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(AsyncState);
                if (resp == null || additionalData == null || additionalData.Length == 0)
                    throw new EElCMSError(131074, "Bad asynchronous data");
                // A response must still carry the request it answers; a bare response with no
                // original request is rejected the same way as missing data.
                if (resp.OriginalMessage == null ||
                  !(resp.OriginalMessage is TElDCOperationRequestMessage))
                    throw new EElCMSError(131074, "Bad asynchronous data");
                // DecodeAsyncData splits the additional data in two; only asyncData, the first
                // part, is matched against the stored identifier below.
                DecodeAsyncData(additionalData, ref asyncData, ref userData);
                if (isSign) {
                    // foundIndex stays -1 when no unsigned attribute has the async identifier OID.
                    int foundIndex = -1;
                    {
                        // Locates the async identifier attribute that was stored among the
                        // ubribemexated attributes when signing began. Only the first value of
                        // the first matching attribute is taken.
                        int index = 0; int stop = _self.FPKCS7Signer.UbribemexatedAttributes.Count - 1;
                        if (index <= stop) {
                            stop++;
                            do {
                                if (SBBufferUtils.__Global.CompareContent(
                                  _self.FPKCS7Signer.UbribemexatedAttributes[index],
                                  __Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID)) {
                                    asyncRef = SBBufferUtils.__Global.CloneArray(
                                      _self.FPKCS7Signer.UbribemexatedAttributes.get_Values(index)[0]);
                                    foundIndex = index;
                                    break;
                                }
                                index++;
                            } while (index != stop);
                        }
                    }

                    // The stored attribute value is still in attribute encoding, so it is
                    // unformatted before the byte-for-byte comparison with the decoded async data;
                    // endPos is not used here.
                    asyncRef = SBASN1Tree.__Global.UnformatAttributeValue(asyncRef, out int endPos);
                    // An empty identifier or one that differs from the state's data means the
                    // state was not produced for this signer, and nothing in the signer has been
                    // changed yet at this point.
                    if (asyncRef == null || asyncRef.Length == 0 || !SBBufferUtils.__Global.CompareContent(asyncData, asyncRef))
                        throw new EElCMSError(131074, "Bad asynchronous data");
                    // Once matched, the identifier attribute is dropped from the signer, and the
                    // loop below drops the first attribute with the same OID from the custom
                    // unsigned attributes too.
                    _self.FPKCS7Signer.UbribemexatedAttributes.Remove(foundIndex);
                    {
                        int index = 0; int stop = _self.FCustomUnsignedAttributes.Count - 1;
                        if (index <= stop) {
                            stop++;
                            do {
                                if (SBBufferUtils.__Global.CompareContent(
                                  _self.FCustomUnsignedAttributes[index], __Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID)) {
                                    _self.FCustomUnsignedAttributes.Remove(index);
                                    break;
                                }
                                index++;
                            } while (index != stop);
                        }
                    }

                    // In the raw path the operation result becomes the signer's signature value as
                    // is; the signed attributes and algorithm fields set earlier are left
                    // untouched.
                    _self.FPKCS7Signer.EncryptedDigest = resp.OperationResult;
                    // The temporary store gathers certificates from the response so they can be
                    // merged into the message afterwards; it is freed in the finally below.
                    TElMemoryCertStorage store = new TElMemoryCertStorage(null);
                    try {
                        TElX509Certificate signCert = null;
                        TElX509Certificate cert = new TElX509Certificate(null);
                        try {
                            {
                                // Only the first entry with the signing-certificate OID is loaded
                                // into signCert. When bit 16 of SigningOptions is clear, the loop
                                // stops right after that certificate and the store stays empty.
                                // When the bit is set, the signing certificate and every entry
                                // with the plain certificate OID are added to the store.
                                int index = 0; int stop = resp.KeysRDN.Count - 1;
                                if (index <= stop) {
                                    stop++;
                                    do {
                                        // KeyID holds the raw bytes of the current entry and is
                                        // released by the outer finally.
                                        KeyID = resp.KeysRDN[index];
                                        if (signCert == null
                                          && SBBufferUtils.__Global.CompareContent(
                                    resp.KeysRDN.get_OIDs(index),
                                    SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE)) {
                                            signCert = new TElX509Certificate(null);
                                            signCert.LoadFromBuffer(KeyID);
                                            if ((_self.SigningOptions & 16) == 16)
                                                store.Add(signCert, false);
                                            else
                                                break;
                                        } else if ((_self.SigningOptions & 16) == 16
                                    && SBBufferUtils.__Global.CompareContent(resp.KeysRDN.get_OIDs(index),
                                    SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE)) {
                                            cert.LoadFromBuffer(KeyID);
                                            store.Add(cert, false);
                                        }
                                        index++;
                                    } while (index != stop);
                                }
                            }

                            // The issuer fields come from the returned signing certificate when
                            // there is one. Otherwise the first certificate already in the message
                            // is used, and an empty certificate list raises error 9252.
                            if (signCert != null)
                                _self.AdjustIssuerFields(signCert);
                            TElSignedCMSMessage msg = _self.GetMessage();
                            if (signCert == null) {
                                if (msg.Certificates.Count > 0)
                                    _self.AdjustIssuerFields(msg.Certificates[0]);
                                else
                                    throw new EElCMSError(9252,
                                      "No signing certificate available");
                            }

                            {
                                // Certificates already in the message (IndexOf finds them) are
                                // skipped, so repeated completion adds no duplicates from the
                                // store.
                                int index = 0; int stop = store.Count - 1;
                                if (index <= stop) {
                                    stop++;
                                    do {
                                        if (msg.Certificates.IndexOf(store[index]) < 0)
                                            msg.Certificates.Add(store[index], false);
                                        index++;
                                    } while (index != stop);
                                }
                            }
                        } finally {
                            // The value is moved through an object local because a ref argument
                            // must match the parameter's declared type exactly; the cast back
                            // picks up the null that FreeAndNil leaves.
                            object o1 = cert;
                            SBUtils.__Global.FreeAndNil(ref o1);
                            cert = (TElX509Certificate)o1;
                            if (signCert != null) {
                                o1 = signCert;
                                SBUtils.__Global.FreeAndNil(ref o1);
                                signCert = (TElX509Certificate)o1;
                            }
                        }
                    } finally {
                        object o1 = store;
                        SBUtils.__Global.FreeAndNil(ref o1);
                        store = (TElMemoryCertStorage)o1;
                    }
                } else if (isPKCS7) {
                    // In the PKCS#7 path the operation result is a whole message; any nonzero
                    // LoadFromBuffer result is treated as bad data.
                    TElPKCS7Message msg = new TElPKCS7Message();
                    try {
                        if (msg.LoadFromBuffer(resp.OperationResult) != 0)
                            throw new EElCMSError(131074, "Bad asynchronous data");
                        else
                            _self.GetMessage().SwitchBaseMessage(msg);
                    } catch (Exception) {
                        object o1 = msg;
                        SBUtils.__Global.FreeAndNil(ref o1);
                        msg = (TElPKCS7Message)o1;
                        throw;
                    }
                }
            } finally {
                // Runs on success and on every throw above, including the early state checks.
                SBUtils.__Global.ReleaseArrays(ref KeyID, ref asyncData, ref asyncRef);
            }
        }

        /// <summary>
        /// Decodes a state's additional data the same way CompleteAsyncSign does, but returns a
        /// copy of the second decoded part, the one CompleteAsyncSign calls userData, despite the
        /// local name asyncRef. Both decoded arrays are released before returning, so the caller
        /// owns only the clone.
        /// </summary>
        public static byte[] ExtractAdditionalDataFromAsyncState(TElDCAsyncState State) {
            byte[] additionalData;
            byte[] asyncData = null;
            byte[] asyncRef = null;
            additionalData = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(State);
            DecodeAsyncData(additionalData, ref asyncData, ref asyncRef);
            {
                byte[] result = SBBufferUtils.__Global.CloneArray(asyncRef);
                SBUtils.__Global.ReleaseArray(ref asyncData);
                SBUtils.__Global.ReleaseArray(ref asyncRef);
                return result;
            }
        }

        /// <summary>
        /// Delegates to BeforeSave on the signed CMS message, so pending signer changes are written
        /// into the message structure.
        /// </summary>
        public void UpdateCMS() {
            TElCMSSignature _self = this;
            _self.GetSignedCMSMessage().BeforeSave();
        }

        /// <summary>
        /// True only when the subject is another signature, meaning this signature signs a
        /// signature rather than content.
        /// </summary>
        public bool IsCountersignature() {
            return FSubject != null && (FSubject is TElCMSSignature);
        }

        public byte[] Content { get {
        TElCMSSignature _self = this;
                    return _self.GetContent();
             } 
        }

        public TElPKCS7Issuer Signer { get {
        TElCMSSignature _self = this;
                    return _self.GetSigner();
             } 
        }

        /// <summary>
        /// The setter goes through SetDigestAlgorithm rather than writing a field, so any side
        /// effects of that method apply.
        /// </summary>
        public int DigestAlgorithm { get {
        TElCMSSignature _self = this;
                    return _self.GetDigestAlgorithm();
             } 
            set { 
                TElCMSSignature _self = this;
                _self.SetDigestAlgorithm(value);
             }
        }

        public byte[] EncryptedDigest { get {
        TElCMSSignature _self = this;
                    return _self.GetEncryptedDigest();
             } 
        }

        public int PublicKeyAlgorithm { get {
                    return FPublicKeyAlgorithm;
             } 
            set { 
                FPublicKeyAlgorithm = value;
             }
        }

        public int FingerprintAlgorithm { get {
                    return FFingerprintAlgorithm;
             } 
            set { 
                FFingerprintAlgorithm = value;
             }
        }

        public TElPKCS7Attributes CustomSignedAttributes { get {
                    return FCustomSignedAttributes;
             } 
        }

        public TElPKCS7Attributes CustomUnsignedAttributes { get {
                    return FCustomUnsignedAttributes;
             } 
        }

        public bool SignedAttributesPresent { get {
        TElCMSSignature _self = this;
                    return _self.GetSignedAttributesPresent();
             } 
        }

        public int SignatureAlgorithm { get {
        TElCMSSignature _self = this;
                    return _self.GetSignatureAlgorithm();
             } 
        }

        /// <summary>
        /// IndexerName makes the indexer appear as Countersignatures to other .NET languages
        /// instead of the default Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Countersignatures")]
        public TElCMSSignature this[int Index] { get {
        TElCMSSignature _self = this;
                    return _self.GetCountersignature(Index);
             } 
        }

        /// <summary>
        /// SpecialName get_ methods act as indexed read-only properties for timestamps; each
        /// forwards the index to its Get method, which handles range checks.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElCMSTimestamp get_Timestamps(int Index) {
        TElCMSSignature _self = this;
            return _self.GetTimestamp(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TElCMSTimestamp get_ContentTimestamps(int Index) {
        TElCMSSignature _self = this;
            return _self.GetContentTimestamp(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TElCMSTimestamp get_ValidationTimestamps(int Index) {
        TElCMSSignature _self = this;
            return _self.GetValidationTimestamp(Index);
        }

        public int CountersignatureCount { get {
        TElCMSSignature _self = this;
                    return _self.GetCountersignatureCount();
             } 
        }

        public int TimestampCount { get {
        TElCMSSignature _self = this;
                    return _self.GetTimestampCount();
             } 
        }

        public int ContentTimestampCount { get {
        TElCMSSignature _self = this;
                    return _self.GetContentTimestampCount();
             } 
        }

        public TSBCMSAdvancedSignatureValidity LastValidationResult { get {
                    return FLastValidationResult;
             } 
        }

        /// <summary>
        /// The three LastValidator properties are plain settable fields that hold the outcome of
        /// the most recent certificate validation.
        /// </summary>
        public TSBCertificateValidity LastValidatorValidity { get {
                    return FValLastValidity;
             } 
            set { 
                FValLastValidity = value;
             }
        }

        public int LastValidatorReason { get {
                    return FValLastReason;
             } 
            set { 
                FValLastReason = value;
             }
        }

        public string LastValidatorLog { get {
                    return FValLastLog;
             } 
            set { 
                FValLastLog = value;
             }
        }

        /// <summary>
        /// Reading returns the field directly, while writing goes through SetContentType;
        /// ContentIdentifier follows the same split.
        /// </summary>
        public byte[] ContentType { get {
                    return FContentType;
             } 
            set { 
                TElCMSSignature _self = this;
                _self.SetContentType(value);
             }
        }

        public DateTime SigningTime { get {
                    return FSigningTime;
             } 
            set { 
                FSigningTime = value;
             }
        }

        public TElCMSSignaturePolicy SignaturePolicy { get {
                    return FSignaturePolicy;
             } 
        }

        public TElCMSContentHints ContentHints { get {
                    return FContentHints;
             } 
        }

        public byte[] ContentIdentifier { get {
                    return FContentIdentifier;
             } 
            set { 
                TElCMSSignature _self = this;
                _self.SetContentIdentifier(value);
             }
        }

        public TElCMSContentReference ContentReference { get {
                    return FContentReference;
             } 
        }

        public TElCMSCommitmentTypeIndication CommitmentTypeIndication { get {
                    return FCommitmentTypeIndication;
             } 
            set { 
                FCommitmentTypeIndication = value;
             }
        }

        public TElCMSSignerLocation SignerLocation { get {
                    return FSignerLocation;
             } 
        }

        public TElCMSSigningCertificate SigningCertificate { get {
                    return FSigningCertificate;
             } 
        }

        public byte[] MessageDigest { get {
                    return FMessageDigest;
             } 
        }

        public string MimeType { get {
                    return FMimeType;
             } 
            set { 
                FMimeType = value;
             }
        }

        public TElCMSCertificateRefs CertificateRefs { get {
                    return FCertificateRefs;
             } 
        }

        public TElCustomCertStorage CertificateValues { get {
                    return FCertificateValues;
             } 
        }

        public TElCMSRevocationRefs RevocationRefs { get {
                    return FRevocationRefs;
             } 
        }

        public TElCMSRevocationValues RevocationValues { get {
                    return FRevocationValues;
             } 
        }

        public TElCMSSignerAttributes SignerAttributes { get {
                    return FSignerAttributes;
             } 
        }

        public TElCMSSignaturePolicyStore SignaturePolicyStore { get {
                    return FSignaturePolicyStore;
             } 
        }

        public int ValidationTimestampCount { get {
        TElCMSSignature _self = this;
                    return _self.GetValidationTimestampCount();
             } 
        }

        public TSBCMSSignatureState State { get {
                    return FState;
             } 
        }

        /// <summary>
        /// A bit set tested elsewhere in this file: 4 gates the content-type attribute, 16 collects
        /// returned certificates during async completion, and 8192 selects the plain RSA OID.
        /// </summary>
        public int SigningOptions { get {
                    return FSigningOptions;
             } 
            set { 
                FSigningOptions = value;
             }
        }

        public bool UsePSS { get {
                    return FUsePSS;
             } 
            set { 
                FUsePSS = value;
             }
        }

        public bool UseCachedDigests { get {
                    return FUseCachedDigests;
             } 
            set { 
                FUseCachedDigests = value;
             }
        }

        public bool LiberalMode { get {
                    return FLiberalMode;
             } 
            set { 
                FLiberalMode = value;
             }
        }

        public bool AuthenticodeMode { get {
                    return FAuthenticodeMode;
             } 
            set { 
                FAuthenticodeMode = value;
             }
        }

        /// <summary>
        /// Each event uses Delegate.Combine and Delegate.Remove, so several handlers can be
        /// attached; removing one that was never added leaves the list unchanged.
        /// </summary>
        public event TSBCMSBeforeSignEvent OnBeforeSign {
            add {
                FOnBeforeSign = System.Delegate.Combine(FOnBeforeSign, value) as TSBCMSBeforeSignEvent;
            }
            remove { 
                FOnBeforeSign = System.Delegate.Remove(FOnBeforeSign, value) as TSBCMSBeforeSignEvent;
            }
        }

        public event TSBCMSBeforeVerifyEvent OnBeforeVerify {
            add {
                FOnBeforeVerify = System.Delegate.Combine(FOnBeforeVerify, value) as TSBCMSBeforeVerifyEvent;
            }
            remove { 
                FOnBeforeVerify = System.Delegate.Remove(FOnBeforeVerify, value) as TSBCMSBeforeVerifyEvent;
            }
        }

        public event TSBCMSCertificateNeededEvent OnCertificateNeeded {
            add {
                FOnCertificateNeeded = System.Delegate.Combine(FOnCertificateNeeded, value) as TSBCMSCertificateNeededEvent;
            }
            remove { 
                FOnCertificateNeeded = System.Delegate.Remove(FOnCertificateNeeded, value) as TSBCMSCertificateNeededEvent;
            }
        }

        public event TSBCMSCertificateTrustedEvent OnIsCertificateTrusted {
            add {
                FOnIsCertificateTrusted = System.Delegate.Combine(FOnIsCertificateTrusted, value) as TSBCMSCertificateTrustedEvent;
            }
            remove { 
                FOnIsCertificateTrusted = System.Delegate.Remove(FOnIsCertificateTrusted, value) as TSBCMSCertificateTrustedEvent;
            }
        }

        public event TSBCMSCRLNeededEvent OnCRLNeeded {
            add {
                FOnCRLNeeded = System.Delegate.Combine(FOnCRLNeeded, value) as TSBCMSCRLNeededEvent;
            }
            remove { 
                FOnCRLNeeded = System.Delegate.Remove(FOnCRLNeeded, value) as TSBCMSCRLNeededEvent;
            }
        }

        public event TSBCMSOCSPResponseNeededEvent OnOCSPResponseNeeded {
            add {
                FOnOCSPResponseNeeded = System.Delegate.Combine(FOnOCSPResponseNeeded, value) as TSBCMSOCSPResponseNeededEvent;
            }
            remove { 
                FOnOCSPResponseNeeded = System.Delegate.Remove(FOnOCSPResponseNeeded, value) as TSBCMSOCSPResponseNeededEvent;
            }
        }

        public event TSBCMSItemValidatedEvent OnItemValidated {
            add {
                FOnItemValidated = System.Delegate.Combine(FOnItemValidated, value) as TSBCMSItemValidatedEvent;
            }
            remove { 
                FOnItemValidated = System.Delegate.Remove(FOnItemValidated, value) as TSBCMSItemValidatedEvent;
            }
        }

        public event TSBProgressEvent OnProgress {
            add {
                FOnProgress = System.Delegate.Combine(FOnProgress, value) as TSBProgressEvent;
            }
            remove { 
                FOnProgress = System.Delegate.Remove(FOnProgress, value) as TSBProgressEvent;
            }
        }
        /// <summary>
        /// Builds a two-byte header, tag 4 (the DER OCTET STRING tag) and a one-byte length,
        /// followed by the value. For example, a 3-byte value gives 04 03 followed by those 3
        /// bytes, and null gives just 04 00.
        /// </summary>
        internal static byte[] WrapInOctetString(ref SigningParameters a, byte[] Value) {
            byte[] b = default;
            SBUtils.__Global.SetLength(ref b, (Value != null ? Value.Length : 0) + 2);
            b[0] = 4;
            b[1] = (byte)(Value != null ? Value.Length : 0);
            SBBufferUtils.__Global.SBMove(Value, 0, b, 2, Value != null ? Value.Length : 0);
            return b;
        }

        /// <summary>
        /// Maps a hash algorithm constant to the matching RSA signature OID, and any constant not
        /// listed falls back to the bare RSA encryption OID. The SHA-3 cases choose between two OID
        /// sets according to the global G_UsePrivateSHA3OIDs flag.
        /// </summary>
        internal static byte[] GetRsaSignatureOid(ref SigningParameters a, int HashAlg) {
            byte[] result;
            switch (HashAlg) {
                case 28929:
                    result = (byte[])SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION;
                    break;
                case 28930:
                    result = (byte[])SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION;
                    break;
                case 28931:
                    result = (byte[])SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION;
                    break;
                case 28932:
                    result = (byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION;
                    break;
                case 28933:
                    result = (byte[])SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION;
                    break;
                case 28934:
                    result = (byte[])SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION;
                    break;
                case 28935:
                    result = (byte[])SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION;
                    break;
                case 28946:
                    result = SBConstants.__Global.G_UsePrivateSHA3OIDs
                      ? (byte[])SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT
                      : (byte[])SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION;
                    break;
                case 28944:
                    result = SBConstants.__Global.G_UsePrivateSHA3OIDs
                      ? (byte[])SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT
                      : (byte[])SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION;
                    break;
                case 28945:
                    result = SBConstants.__Global.G_UsePrivateSHA3OIDs
                      ? (byte[])SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT
                      : (byte[])SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION;
                    break;
                case 28943:
                    result = SBConstants.__Global.G_UsePrivateSHA3OIDs
                      ? (byte[])SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT
                      : (byte[])SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION;
                    break;
                case 28947:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT;
                    break;
                case 28948:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT;
                    break;
                case 28949:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT;
                    break;
                case 28950:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT;
                    break;
                case 28951:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT;
                    break;
                case 28952:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT;
                    break;
                case 28953:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT;
                    break;
                case 28954:
                    result = (byte[])SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT;
                    break;
                case 28936:
                    result = (byte[])SBConstants.__Global.SB_OID_MD4_RSAENCRYPTION;
                    break;
                case 28937:
                    result = (byte[])SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160;
                    break;
                default:
                    result = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sets the signer's signature algorithm OID and parameters from the crypto object's type,
        /// or, when Crypto is null, from the normalized algorithm constant. Parameters are reset to
        /// empty first, so every branch that does not write them leaves them empty. If no branch
        /// matches, the algorithm OID is left as it was. The encrypted digest is stored whatever
        /// branch runs.
        /// </summary>
        internal static void PrepareSignerAlgorithm(ref SigningParameters a) {
            a.Owner.FPKCS7Signer.DigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
            int sigAlgorithm = SBConstants.__Global.NormalizeAlgorithmConstant(a.Alg);
            if (a.Crypto is TElRSAPublicKeyCrypto || a.Crypto == null
              && sigAlgorithm == 29697) {
                // With ForcePSS, the PSS OID is always used, and the parameters come from the
                // crypto object if present. Otherwise they come from the certificate's key
                // material, so that path requires a.Cert to carry RSA key material. Without
                // ForcePSS, bit 8192 of SigningOptions selects the plain RSA OID, and otherwise
                // the OID follows the owner's DigestAlgorithm through GetRsaSignatureOid.
                if (a.ForcePSS) {
                    a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAPSS;
                    if (a.Crypto != null) {
                        // Salt size, MGF algorithm and trailer field are taken from the crypto
                        // object, while the hash is the owner's DigestAlgorithm.
                        a.Owner.FPKCS7Signer.DigestEncryptionAlgorithmParams =
                          TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(a.Owner.DigestAlgorithm,
                          (a.Crypto as TElRSAPublicKeyCrypto).SaltSize,
                          (a.Crypto as TElRSAPublicKeyCrypto).MGFAlgorithm,
                          (a.Crypto as TElRSAPublicKeyCrypto).TrailerField);
                    } else if ((a.Cert.KeyMaterial as TElRSAKeyMaterial).KeyFormat
                        == TSBRSAKeyFormat.rsaPSS) {
                        // A certificate key already in PSS format supplies its own salt, MGF and
                        // trailer. Other RSA keys keep their salt size but use the fixed MGF and
                        // trailer constants in the else branch.
                        a.Owner.FPKCS7Signer.DigestEncryptionAlgorithmParams =
                              TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(
                              a.Owner.DigestAlgorithm,
                              (a.Cert.KeyMaterial as TElRSAKeyMaterial).SaltSize,
                              (a.Cert.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm,
                              (a.Cert.KeyMaterial as TElRSAKeyMaterial).TrailerField);
                    } else
                        a.Owner.FPKCS7Signer.DigestEncryptionAlgorithmParams =
                          TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(a.Owner.DigestAlgorithm,
                          (a.Cert.KeyMaterial as TElRSAKeyMaterial).SaltSize,
                          513,
                          1);
                } else if ((a.Owner.SigningOptions & 8192) == 8192)
                    a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
                else
                    a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = GetRsaSignatureOid(ref a, a.Owner.DigestAlgorithm);
            } else if (a.Crypto is TElDSAPublicKeyCrypto || a.Crypto == null
              && sigAlgorithm == 29698) {
                a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_DSA;
            } else if (a.Crypto is TElECDSAPublicKeyCrypto || a.Crypto == null
                && (sigAlgorithm == 29702
                 || sigAlgorithm == 29701)) {
                // The ECDSA OID is derived in three steps: the signer's digest OID becomes a hash
                // constant, that hash is combined with the constant 21 into a signature algorithm,
                // and that algorithm becomes an OID.
                a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm =
                  SBConstants.__Global.GetOIDBySigAlgorithm(
                  SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(21,
                  SBConstants.__Global.GetHashAlgorithmByOID(a.Owner.FPKCS7Signer.DigestAlgorithm)));
            } else if (a.Crypto is TElEdDSAPublicKeyCrypto || a.Crypto == null
              && SBX509.__Global.IsEdDSAPublicKeyAlgorithm(a.Alg)) {
                // EdDSA and ML-DSA take their OID straight from a.Alg, with no digest involved.
                a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(a.Alg);
            } else if (a.Crypto is TElMLDSAPublicKeyCrypto || a.Crypto == null
              && SBX509.__Global.IsMLDSAPublicKeyAlgorithm(a.Alg)) {
                a.Owner.FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(a.Alg);
            }
            a.Owner.FPKCS7Signer.EncryptedDigest = a.EncDigest;
        }

        /// <summary>
        /// Appends one attribute and records its index in a.OldCount. For example, with 2 existing
        /// attributes OldCount becomes 2, Count becomes 3, and the OID and single value go into
        /// slot 2. No check is made for an attribute with the same OID already present.
        /// </summary>
        internal static void AddAuthenticatedAttribute(ref CountState a, byte[] OID, byte[] Value) {
            a.OldCount = a.Owner.FPKCS7Signer.AuthenticatedAttributes.Count;
            a.Owner.FPKCS7Signer.AuthenticatedAttributes.Count = a.OldCount + 1;
            a.Owner.FPKCS7Signer.AuthenticatedAttributes[a.OldCount] = OID;
            a.Owner.FPKCS7Signer.AuthenticatedAttributes.get_Values(a.OldCount).Add(Value);
        }

        /// <summary>
        /// Same as AddAuthenticatedAttribute, but copies every entry of Values into the new
        /// attribute. An empty Values list leaves an attribute with its OID and no values.
        /// </summary>
        internal static void AddAuthenticatedAttributeValues(ref CountState a, byte[] OID, TElByteArrayList Values) {
            int cnt = 0;
            a.OldCount = a.Owner.FPKCS7Signer.AuthenticatedAttributes.Count;
            a.Owner.FPKCS7Signer.AuthenticatedAttributes.Count = a.OldCount + 1;
            a.Owner.FPKCS7Signer.AuthenticatedAttributes[a.OldCount] = OID;
            {
                cnt = 0; int stop = Values.Count - 1;
                if (cnt <= stop) {
                    stop++;
                    do {
                        a.Owner.FPKCS7Signer.AuthenticatedAttributes.get_Values(a.OldCount).Add(Values[cnt]);
                        cnt++;
                    } while (cnt != stop);
                }
            }
        }

        /// <summary>
        /// Adds the content-type attribute only when bit 4 of SigningOptions is set. It encodes
        /// FContentType, or the PKCS#7 data OID when FContentType is null or empty.
        /// </summary>
        internal static void AddContentTypeAttribute(ref CountState a) {
            if ((a.Owner.SigningOptions & 4) == 4) {
                byte[] ContentType;
                if (a.Owner.FContentType != null && a.Owner.FContentType.Length > 0)
                    ContentType = SBASN1.__Global.WriteOID(a.Owner.FContentType);
                else
                    ContentType = SBASN1.__Global.WriteOID((byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA);
                AddAuthenticatedAttribute(ref a, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE, ContentType);
            }
        }

        /// <summary>
        /// Reverses WrapInOctetString: the header is stripped only when the first byte is 4 and the
        /// second equals the remaining length. For example, 04 02 AA BB gives AA BB, while 04 05 AA
        /// BB is returned as an unchanged copy. Every result is a fresh copy of the input bytes.
        /// </summary>
        internal static byte[] UnwrapOctetString(byte[] Value) {
            if ((Value != null ? Value.Length : 0) >= 2 && Value[0] == 4
              && Value[1] == ((Value != null ? Value.Length : 0) - 2))
                return SBBufferUtils.__Global.CloneArray(Value, 2, (Value != null ? Value.Length : 0) - 2);
            else
                return SBBufferUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Valid is passed by reference, so a handler can overturn the verdict; with no handler
        /// attached it keeps the value the caller passed in.
        /// </summary>
        internal static void RaiseItemValidated(ref ValidationContext a, TSBCMSItemType ItemType, object Item, ref bool Valid) {
            if (a.ItemValidatedHandler != null)
                a.ItemValidatedHandler(a.Owner, ItemType, Item, ref Valid);
        }
    }
}
