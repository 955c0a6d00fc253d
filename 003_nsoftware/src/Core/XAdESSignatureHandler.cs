/*
 * Builds XAdES signatures from the handler's settings and the active XadesSignatureConfig, and
 * reads the same data back from a verifier after checking a signature. Before signing,
 * PrepareXMLSigner, BeforeXMLSign, SetupXAdESSigner and SetupSignedPropsRef copy ids, prefixes,
 * algorithms, policy, roles, signing time and data object formats onto the library signer objects.
 * The ApplyProfile methods then reshape forms, policies and references according to the
 * CertificateFilterValue name. For verification, SetupXAdESVerifierEvents wires the tsbXAdES
 * callbacks, VerifyXAdES or VerifyChain validate, the Extract methods fill the config, and Upgrade
 * raises the form one step at a time by adding timestamps and validation data. The callbacks send
 * certificate, CRL and OCSP storage and lookup through the listener, and they leave the library's
 * validator alone whenever FCertificateValidator is set.
 */
using System;
using System.IO;

namespace Core {
    public class XAdESSignatureHandler : ValidationSession {
        /// <summary>
        /// Namespace prefix for the signature elements. BeforeXMLSign passes it through
        /// NormalizeSelectorList before assigning it. InitializeDefaults resets it to "ds", and it
        /// is exposed by name as SignaturePrefix in GetConfig and SetConfig.
        /// </summary>
        protected internal string SignaturePrefix;

        /// <summary>
        /// Prefix used by exclusive canonicalization on SignedInfo, normalized the same way as
        /// SignaturePrefix in BeforeXMLSign. Defaults to "ec".
        /// </summary>
        protected internal string ExclusiveCanonicalizationPrefix;

        /// <summary>
        /// Held only as a named setting here: GetConfig and SetConfig read and write it as a
        /// boolean, and InitializeDefaults resets it to false.
        /// </summary>
        protected internal bool UseCustomTransformOrder;

        /// <summary>
        /// Key bytes behind the HMACKey setting. GetConfig returns them as base64 text, and
        /// SetConfig falls back to an empty array when the value does not parse.
        /// </summary>
        protected internal byte[] HmacKey;

        /// <summary>
        /// A value of -1 means the output length is left unset. BeforeXMLSign copies it onto the
        /// signature method only when HMAC signing is used and the value is zero or more, and a
        /// failed parse in SetConfig gives -1 again.
        /// </summary>
        protected internal int HmacOutputLength;

        /// <summary>
        /// Created once in the constructor and only cleared, never recreated, by
        /// InitializeDefaults. Entries marked as precomputed feed data object formats in
        /// SetupXAdESSigner and block the automatic format generation in ApplyProfileBeforeSign.
        /// </summary>
        protected internal ReferenceCollection DataObjects;

        /// <summary>
        /// A single shared client that InitializeDefaults disposes and rebuilds with three event
        /// handlers. GetTSPClient and GetDefaultTSPClient reconfigure and hand out this same
        /// instance, so signers that receive it do not own it, and DisposeManaged disposes it.
        /// </summary>
        protected internal FileTspClient TspClient;

        /// <summary>
        /// When non-null, the before and after certificate-validate callbacks return at once and
        /// leave the library's validator untouched. VerifyXAdES and VerifyChain clear and reuse it
        /// when it exists; VerifyXAdES otherwise stores a temporary validator here and disposes it
        /// in its finally block.
        /// </summary>
        protected internal SBCertValidator.TElX509CertificateValidator FCertificateValidator;

        protected internal bool IgnoreTimestampFailure;

        /// <summary>
        /// When true, the four validation-data methods add the handler's known certificates, CRLs
        /// and OCSP responses directly and treat the result as valid, instead of asking the
        /// verifier to gather the data with the detail flags.
        /// </summary>
        protected internal bool IncludeKnownRevocationInfo;

        /// <summary>
        /// When set, SetupXAdESSigner adds an all-data-objects timestamp and throws first if
        /// TimestampHashOid is empty.
        /// </summary>
        protected internal bool AddAllDataObjectsTimestamp;

        protected internal string XAdesPrefix;

        protected internal string XAdesV141Prefix;

        /// <summary>
        /// An empty value means the default hash algorithm passed to SetupXAdESSigner is used.
        /// SetConfig passes non-empty values through CheckHashAlgorithm before storing them.
        /// </summary>
        protected internal string SignedPropertiesReferenceHashAlgorithm;

        /// <summary>
        /// Copied unchanged onto the signer; the default is -1.
        /// </summary>
        protected internal int SignedPropertiesReferenceIndex;

        /// <summary>
        /// Zero means SetupSignedPropsRef adds no transform to the signed-properties reference. Any
        /// other value is turned into a C14N transform by ParseCanonicalizationMethod.
        /// </summary>
        protected internal int SignedPropertiesReferenceCanonicalizationMethod;

        /// <summary>
        /// Applied by SetupSignedPropsRef only when the transform it built uses canonicalization
        /// method 3 or 4 and this string is non-empty.
        /// </summary>
        protected internal string SignedPropertiesReferenceInclusivePrefixes;

        /// <summary>
        /// Empty means the default hash algorithm; SetupXAdESSigner converts a non-empty value to a
        /// digest method for the signing-certificate digests.
        /// </summary>
        protected internal string SigningCertificatesHashAlgorithm;

        /// <summary>
        /// Same rule as SigningCertificatesHashAlgorithm, applied to the digest method of
        /// validation data references.
        /// </summary>
        protected internal string ValidationDataRefsHashAlgorithm;

        /// <summary>
        /// Read by Upgrade at form 5: 0 adds timestamp type 14 and then type 13, 1 adds only type
        /// 13, 2 adds only type 14, and other values add neither. SetupXAdESSigner overrides it
        /// with 3 for signature levels 4, 5, 31 and 32.
        /// </summary>
        protected internal short RefsTimestampType;

        /// <summary>
        /// Flag set with default 63. Besides being passed to the verifier and signer, bit 64
        /// decides the boolean argument of AddCompleteRevocationRefs; with the default, 64 &amp; 63
        /// is 0, so that argument is false.
        /// </summary>
        protected internal short ValidationDataRefsDetails;

        /// <summary>
        /// Flags passed to AddValidationDataValues when known revocation info is not used; the
        /// default is 63.
        /// </summary>
        protected internal short ValidationDataValuesDetails;

        /// <summary>
        /// Flags for AddTimestampValidationData on the gathered-data path; the default is 7.
        /// </summary>
        protected internal short TimestampValidationDataDetails;

        /// <summary>
        /// Flags for AddAnyValidationData on the gathered-data path; the default is 7.
        /// </summary>
        protected internal short AnyValidationDataDetails;

        /// <summary>
        /// Raw code converted by ParseCanonicalizationMethod wherever it is used, both in
        /// SetupXAdESSigner and before each AddTimestamp call; the default is 1.
        /// </summary>
        protected internal int TimestampCanonicalizationMethod;

        /// <summary>
        /// Together with SigningTimeZoneOffset, decides whether SetupXAdESSigner rewrites the
        /// SignedTime text. With the full date-time format and a zero offset, the text the library
        /// generated is kept.
        /// </summary>
        protected internal SBXMLUtils.TSBXMLDateTimeFormat FSigningTimeFormat;

        /// <summary>
        /// Offset in minutes, applied with DateTimeAddMinutes. For example, 120 turns a signing
        /// time of 10:00 UTC into 12:00 before formatting.
        /// </summary>
        protected internal int SigningTimeZoneOffset;

        /// <summary>
        /// Matters only when the config has an explicit CreationDate: true adds the offset to it,
        /// false writes it unchanged. When the current time is used instead, the offset is always
        /// added.
        /// </summary>
        protected internal bool SigningTimeIsUtc;

        /// <summary>
        /// Indexes into SigningCertificateList. An empty array means the choice falls back to
        /// UseAllSigningCertificates, so "all" and "none" in SetConfig both store an empty array.
        /// </summary>
        protected internal int[] SigningCertificatesChain;

        /// <summary>
        /// Used only when SigningCertificatesChain is empty: true passes the whole signing chain to
        /// the signer, false passes only the signing certificate.
        /// </summary>
        protected internal bool UseAllSigningCertificates;

        /// <summary>
        /// Scratch buffer for the RetrieveQualifyingProperties notification. The callback clears it
        /// before notifying and parses whatever text it holds afterwards.
        /// </summary>
        protected internal string QualifyingPropertiesXml;

        /// <summary>
        /// Set to true after each successful timestamp or validation-data addition, and reset to
        /// false by InitializeDefaults.
        /// </summary>
        protected internal bool ValidationDataAdded;

        /// <summary>
        /// Restores every setting to its default and rebuilds the timestamp client. It runs from
        /// the constructor and from ClearState, so DataObjects must already exist before it is
        /// called.
        /// </summary>
        internal void InitializeDefaults() {
            // DisposeAndNull takes a ref object, so each field is copied into obj, disposed and
            // nulled, then assigned back; the cast of null back to the field type is what clears
            // the field.
            object obj = TspClient;
            ValueUtilities.DisposeAndNull(ref obj);
            TspClient = (FileTspClient)obj;
            // A fresh client per reset, with its handlers attached each time, so a client from an
            // earlier session never keeps old configuration.
            TspClient = new FileTspClient();
            TspClient.BeforeAttempt += new NotifyEvent(HandleBeforeTimestamp);
            TspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
            TspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
            // Dropping any external validator means the validate callbacks will configure the
            // library's own validator again until one is set.
            obj = FCertificateValidator;
            ValueUtilities.DisposeAndNull(ref obj);
            FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
            DataObjects.Clear();
            SignaturePrefix = "ds";
            ExclusiveCanonicalizationPrefix = "ec";
            UseCustomTransformOrder = false;
            HmacKey = ValueUtilities.EmptyBytes();
            HmacOutputLength = -1;
            IgnoreTimestampFailure = false;
            IncludeKnownRevocationInfo = false;
            AddAllDataObjectsTimestamp = false;
            XAdesPrefix = "xades";
            XAdesV141Prefix = "xadesv141";
            SignedPropertiesReferenceHashAlgorithm = ValueUtilities.Empty();
            SignedPropertiesReferenceIndex = -1;
            SignedPropertiesReferenceCanonicalizationMethod = 0;
            SignedPropertiesReferenceInclusivePrefixes = ValueUtilities.Empty();
            SigningCertificatesHashAlgorithm = ValueUtilities.Empty();
            ValidationDataRefsHashAlgorithm = ValueUtilities.Empty();
            RefsTimestampType = 0;
            // 63 sets the six low bits (1+2+4+8+16+32) and 7 sets the three low bits, the defaults
            // for the flag-set fields.
            ValidationDataRefsDetails = 63;
            ValidationDataValuesDetails = 63;
            TimestampValidationDataDetails = 7;
            AnyValidationDataDetails = 7;
            TimestampCanonicalizationMethod = 1;
            FSigningTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
            SigningTimeZoneOffset = 0;
            SigningTimeIsUtc = true;
            // Resizing to zero together with UseAllSigningCertificates = true is the "all" state
            // reported by GetConfig.
            SigningCertificatesChain = ValueUtilities.ResizeInts(SigningCertificatesChain, 0);
            UseAllSigningCertificates = true;
            QualifyingPropertiesXml = "";
            ValidationDataAdded = false;
        }

        /// <summary>
        /// Remote-sign callback attached in PrepareXMLSigner. Any sender that is not a TElXMLSigner
        /// reaches DoExternalSign as null, and then no hash algorithm or scheme parameters are
        /// built.
        /// </summary>
        protected internal void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash) {
            SBXMLSig.TElXMLSigner signer;
            if (sender is SBXMLSig.TElXMLSigner) {
                signer = sender as SBXMLSig.TElXMLSigner;
            } else {
                signer = null;
            }
            signedHash = DoExternalSign(signer, hash);
        }

        /// <summary>
        /// Runs before the library validates a certificate. It prepares the library's validator
        /// only when no FCertificateValidator is set, because VerifyXAdES and VerifyChain configure
        /// their own validator themselves.
        /// </summary>
        protected internal void tsbXAdESBeforeCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator) {
            if (StreamUtils.IsNotNull(FCertificateValidator)) {
                return;
            }
            // Settings are applied before the validator is attached, and CRL lookup by name is
            // switched on last, so the lookup flag is not left to whatever the settings hold.
            ApplyCertValidatorSettings(CertValidator);
            ChainValidator.Attach(CertValidator);
            CertValidator.LookupCRLByNameIfDPNotPresent = true;
        }

        /// <summary>
        /// Counterpart of the before-validate callback, with the same early return. It records the
        /// outcome on ActiveNewSignature and then detaches the validator that the before callback
        /// attached.
        /// </summary>
        protected internal void tsbXAdESAfterCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason) {
            if (StreamUtils.IsNotNull(FCertificateValidator)) {
                return;
            }
            ActiveNewSignature.UpdateChainValidationResult(CertValidator, Validity, Reason);
            ChainValidator.Detach(CertValidator);
        }

        protected internal void tsbXAdESTimestampValidationStartEventCallback(object Sender, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain) {
            // The timestamp type is mapped with MapIssuerIdType before it is passed on, so
            // handlers receive that mapped code instead of the library's own value.
            DoTimestampValidationStart(TSPInfo, XmlSignatureHelper.MapIssuerIdType(TimestampType), ref ValidateSignature, ref ValidateChain);
        }

        protected internal void tsbXAdESTimestampValidationResultEventCallback(object Sender, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason) {
            // Result codes: 0 for a valid timestamp signature, 2 for an invalid one when TSPInfo
            // is present, and 4 when there is no TSPInfo at all.
            int signatureResult;
            if (SignatureValid) {
                signatureResult = 0;
            } else if (StreamUtils.IsNotNull(TSPInfo)) {
                signatureResult = 2;
            } else {
                signatureResult = 4;
            }
            DoTimestampValidationResult(TSPInfo, FCertificateValidator, signatureResult, ChainValidity, ChainReason);
        }

        /// <summary>
        /// Passes a certificate being stored to the listener as kind 1. A null certificate leaves
        /// URI unchanged.
        /// </summary>
        protected internal void tsbXAdESStoreCertificateEventCallback(object Sender, SBX509.TElX509Certificate Cert, ref string URI) {
            if (!StreamUtils.IsNotNull(Cert)) {
                return;
            }
            string[] uriHolder;
            byte[] data = Cert.CertificateBinary;
            // URI travels in a one-element array so the listener can replace it; the possibly
            // changed value is unpacked back into the ref parameter.
            uriHolder = ValueUtilities.PackString(URI);
            StoreChainElement(1, data, uriHolder);
            URI = ValueUtilities.UnpackString(uriHolder);
        }

        /// <summary>
        /// Same store path as certificates, with kind 2 and the CRL saved to a buffer.
        /// </summary>
        protected internal void tsbXAdESStoreCRLEventCallback(object Sender, SBCRL.TElAbstractCRL CRL, ref string URI) {
            if (!StreamUtils.IsNotNull(CRL)) {
                return;
            }
            string[] uriHolder;
            byte[] data = CRL.SaveToBuffer();
            uriHolder = ValueUtilities.PackString(URI);
            StoreChainElement(2, data, uriHolder);
            URI = ValueUtilities.UnpackString(uriHolder);
        }

        /// <summary>
        /// Same store path with kind 3. The OCSP response has no direct byte property, so it is
        /// serialized with SaveFull.
        /// </summary>
        protected internal void tsbXAdESStoreOCSPResponseEventCallback(object Sender, SBOCSPClient.TElOCSPResponse OCSPResponse, ref string URI) {
            string[] uriHolder;
            byte[] data = null;
            if (!StreamUtils.IsNotNull(OCSPResponse)) {
                return;
            }
            int size = 0;
            // The first SaveFull call, with a null buffer, reports the needed size. The buffer is
            // then sized, the second call fills it, and the final SetLength trims it to the size
            // actually written.
            OCSPResponse.SaveFull(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            OCSPResponse.SaveFull(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            uriHolder = ValueUtilities.PackString(URI);
            StoreChainElement(3, data, uriHolder);
            URI = ValueUtilities.UnpackString(uriHolder);
        }

        /// <summary>
        /// Looks up a certificate by CertID, first in FNativeKnownCertificates and then, after
        /// asking the listener to download from URI, in the refreshed list. Cert stays null when
        /// nothing matches, and ReleaseObj stays false because any returned object belongs to the
        /// handler's list.
        /// </summary>
        protected internal void tsbXAdESRetrieveCertificateEventCallback(object Sender, string URI, SBXMLAdES.TElXMLCertID CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj) {
            Cert = null;
            ReleaseObj = false;
            int index;
            // Loop pattern used throughout: last starts at Count - 1, and the guard skips the loop
            // for an empty list. last is then bumped to Count so the do-while visits indexes 0
            // through Count - 1; for Count 3 it runs 0, 1, 2.
            int last = FNativeKnownCertificates.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CertID.IsMatch(FNativeKnownCertificates[index])) {
                        Cert = (SBX509.TElX509Certificate)FNativeKnownCertificates[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
            // Reached only when nothing matched. The listener may add certificates to
            // KnownCertificateList through the download event.
            DownloadChainElement(1, URI);
            // Equal counts are taken to mean the download added nothing, so the method returns
            // with Cert still null instead of copying and searching again.
            if (KnownCertificateList.Count == FNativeKnownCertificates.Count) {
                return;
            }
            // Copies the known certificates into the native storage so the second pass can see
            // anything the download added.
            CopyKnownCertificates();
            last = FNativeKnownCertificates.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CertID.IsMatch(FNativeKnownCertificates[index])) {
                        Cert = (SBX509.TElX509Certificate)FNativeKnownCertificates[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Same two-pass lookup as tsbXAdESRetrieveCertificateEventCallback, but matching with the
        /// version-2 certificate identifier.
        /// </summary>
        protected internal void tsbXAdESRetrieveCertificateV2EventCallback(object Sender, string URI, SBXMLAdES.TElXMLCertIDV2 CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj) {
            Cert = null;
            ReleaseObj = false;
            int index;
            int last = FNativeKnownCertificates.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CertID.IsMatch(FNativeKnownCertificates[index])) {
                        Cert = (SBX509.TElX509Certificate)FNativeKnownCertificates[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
            DownloadChainElement(1, URI);
            if (KnownCertificateList.Count == FNativeKnownCertificates.Count) {
                return;
            }
            CopyKnownCertificates();
            last = FNativeKnownCertificates.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CertID.IsMatch(FNativeKnownCertificates[index])) {
                        Cert = (SBX509.TElX509Certificate)FNativeKnownCertificates[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Two-pass CRL lookup: search FNativeKnownCRLs, fire a kind-2 download for URI, and search
        /// again only if KnownCrlList grew past the native list.
        /// </summary>
        protected internal void tsbXAdESRetrieveCRLEventCallback(object Sender, string URI, SBXMLAdES.TElXMLCRLRef CRLRef, ref SBCRL.TElAbstractCRL CRL, ref bool ReleaseObj) {
            CRL = null;
            ReleaseObj = false;
            int index;
            int last = FNativeKnownCRLs.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CRLRef.IsMatch(FNativeKnownCRLs[index])) {
                        CRL = (SBCRL.TElAbstractCRL)FNativeKnownCRLs[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
            DownloadChainElement(2, URI);
            if (KnownCrlList.Count == FNativeKnownCRLs.Count) {
                return;
            }
            CopyKnownCrls();
            last = FNativeKnownCRLs.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (CRLRef.IsMatch(FNativeKnownCRLs[index])) {
                        CRL = (SBCRL.TElAbstractCRL)FNativeKnownCRLs[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Two-pass OCSP lookup with a kind-3 download, using KnownOcspList and FNativeKnownOCSPs
        /// the same way.
        /// </summary>
        protected internal void tsbXAdESRetrieveOCSPResponseEventCallback(object Sender, string URI, SBXMLAdES.TElXMLOCSPRef OCSPRef, ref SBOCSPClient.TElOCSPResponse OCSPResponse, ref bool ReleaseObj) {
            OCSPResponse = null;
            ReleaseObj = false;
            int index;
            int last = FNativeKnownOCSPs.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (OCSPRef.IsMatch(FNativeKnownOCSPs[index])) {
                        OCSPResponse = (SBOCSPClient.TElOCSPResponse)FNativeKnownOCSPs[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
            DownloadChainElement(3, URI);
            if (KnownOcspList.Count == FNativeKnownOCSPs.Count) {
                return;
            }
            CopyKnownOcsps();
            last = FNativeKnownOCSPs.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (OCSPRef.IsMatch(FNativeKnownOCSPs[index])) {
                        OCSPResponse = (SBOCSPClient.TElOCSPResponse)FNativeKnownOCSPs[index];
                        return;
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Builds a qualifying-properties document from XML text that a notification handler
        /// supplies. Document and PropElement are left untouched when no text arrives or the text
        /// fails to parse.
        /// </summary>
        protected internal void tsbXAdESRetrieveQualifyingPropertiesEventCallback(object Sender, string URI, ref SBXMLCore.TElXMLDOMDocument Document, ref SBXMLCore.TElXMLDOMElement PropElement, ref bool ReleaseObj) {
            // Cleared first so that text left over from an earlier call cannot be mistaken for
            // this URI's answer.
            QualifyingPropertiesXml = "";
            NotifyNotification("RetrieveQualifyingProperties", URI);
            // An empty buffer after the notification means nobody supplied properties, and the
            // library keeps its own null outputs.
            if (ValueUtilities.IsNullOrEmptyString(QualifyingPropertiesXml)) {
                return;
            }
            Document = new SBXMLCore.TElXMLDOMDocument();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            object obj;
            try {
                // The text is encoded as UTF-8 and loaded with the matching "utf-8" encoding name,
                // after rewinding the stream to position 0.
                byte[] data = SBStrUtils.__Global.StrToUTF8(QualifyingPropertiesXml);
                stream.Write(data, 0, data != null ? data.Length : 0);
                stream.Position = 0L;
                Document.LoadFromStream((System.IO.Stream)stream, "utf-8", true);
            } catch (System.Exception) {
                obj = Document;
                ValueUtilities.DisposeAndNull(ref obj);
                Document = (SBXMLCore.TElXMLDOMDocument)obj;
            }
            // The memory stream is disposed on both paths; it is not needed once the document has
            // loaded.
            obj = stream;
            ValueUtilities.DisposeAndNull(ref obj);
            stream = (System.IO.MemoryStream)obj;
            if (StreamUtils.IsNotNull(Document)) {
                PropElement = Document.DocumentElement;
                // ReleaseObj is true here because the document was created in this callback,
                // unlike the lookup callbacks, which hand out list members.
                ReleaseObj = true;
            }
        }

        /// <summary>
        /// Forwards a store request to the listener; kind is 1 for a certificate, 2 for a CRL and 3
        /// for an OCSP response. Without a listener, uriHolder is left as it was.
        /// </summary>
        protected internal virtual void StoreChainElement(int kind, byte[] data, string[] uriHolder) {
            if (Listener != null) {
                ((object)Listener as IChainElementEvents).FireChainElementStore(kind, data, uriHolder);
            }
        }

        /// <summary>
        /// Fires a download request for one chain element. The status array is created and passed,
        /// but its value is not read afterwards.
        /// </summary>
        protected internal virtual void DownloadChainElement(int kind, string uri) {
            if (Listener != null) {
                int[] status = ValueUtilities.PackInt(0);
                Listener.FireChainElementDownload(kind, "", "", uri, status);
            }
        }

        /// <summary>
        /// Produces the signed hash for remote signing by handing an encoded request to
        /// NotifyContainerInfo and decoding the reply in resultHolder. Async state versions 3 and 4
        /// wrap both the request and the reply; other versions send the bare encoded hash.
        /// </summary>
        protected internal byte[] DoExternalSign(SBXMLSig.TElXMLSigner Signer, byte[] Hash) {
            try {
                string[] resultHolder;
                SBXMLSec.TElXMLKeyInfoX509Data x509Data;
                SBX509.TElX509Certificate cert;
                string pars = "";
                string hashAlgorithm = "";
                string request;
                if (StreamUtils.IsNotNull(Signer)) {
                    hashAlgorithm = NewSignature.DigestAlgorithm;
                    // The flag is inverted on purpose in the parameter text: external hash
                    // calculation gives InputIsHash=0, otherwise InputIsHash=1.
                    if (Signer.RemoteSigningParams.ExternalHashCalculation) {
                        pars = "InputIsHash=0";
                    } else {
                        pars = "InputIsHash=1";
                    }
                    // Scheme parameters are added only for PKCS1-type remote signatures. For
                    // example, an external hash with a non-PSS method yields
                    // "InputIsHash=0;Scheme=PKCS1".
                    if (Signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1) {
                        if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(Signer.SignatureMethod)) {
                            pars += ";Scheme=PSS";
                            cert = null;
                            if (Signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) {
                                x509Data = Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
                                int certIndex;
                                // A zero or negative CertificateIndex falls back to index 0, the
                                // first certificate in the key data storage.
                                if (Signer.RemoteSigningParams.CertificateIndex > 0) {
                                    certIndex = Signer.RemoteSigningParams.CertificateIndex;
                                } else {
                                    certIndex = 0;
                                }
                                // A certificate is taken only when the index is not negative, the
                                // storage exists and holds more entries than the index. Otherwise
                                // cert stays null and is still passed to
                                // GetPSSSchemeParamsFromCert.
                                if (!(certIndex >= 0 && StreamUtils.IsNotNull(x509Data.CertStorage)) ? false : x509Data.CertStorage.Count > certIndex) {
                                    cert = (SBX509.TElX509Certificate)x509Data.CertStorage[certIndex];
                                }
                            }
                            pars += CryptoHelpers.GetPSSSchemeParamsFromCert(cert);
                        } else {
                            pars += ";Scheme=PKCS1";
                        }
                    }
                }
                // True for async state version 3 or 4; any other version takes the plain path.
                if (AsyncDocumentState.Version != 3 ? AsyncDocumentState.Version == 4 : true) {
                    ExternalCryptoSettings settings = AsyncDocumentState;
                    string keyId = "";
                    string algorithm = hashAlgorithm;
                    string parameters = pars;
                    byte[] source = Hash;
                    int offset = 0;
                    byte[] sourceCopy = Hash;
                    int length;
                    // A null hash becomes a zero-length encoding instead of a length read from a
                    // null array.
                    if (Hash != null) {
                        length = ((System.Array)sourceCopy).Length;
                    } else {
                        length = 0;
                    }
                    request = CryptoHelpers.BuildAsyncSignRequest(settings, keyId, algorithm, parameters, ValueUtilities.EncodeBinaryValue(source, offset, length));
                } else {
                    byte[] source = Hash;
                    int offset = 0;
                    byte[] sourceCopy = Hash;
                    int length;
                    if (Hash != null) {
                        length = ((System.Array)sourceCopy).Length;
                    } else {
                        length = 0;
                    }
                    request = ValueUtilities.EncodeBinaryValue(source, offset, length);
                }
                resultHolder = ValueUtilities.PackString("");
                // The container-info notification is the hook that performs the external signing;
                // its reply comes back in resultHolder.
                NotifyContainerInfo("", hashAlgorithm, pars, request, resultHolder);
                // The same version test as above, so a reply is unwrapped with
                // ProcessAsyncSignResponse exactly when the request was wrapped.
                if (AsyncDocumentState.Version != 3 ? AsyncDocumentState.Version == 4 : true) {
                    return TspHelpers.DecodeBinaryValue(CryptoHelpers.ProcessAsyncSignResponse(AsyncDocumentState, ValueUtilities.UnpackString(resultHolder)));
                } else {
                    return TspHelpers.DecodeBinaryValue(ValueUtilities.UnpackString(resultHolder));
                }
            } catch (System.Exception ex) {
                // DefaultExceptionHandler decides whether the exception is rethrown; otherwise an
                // empty byte array is returned as the signed hash.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) {
                    throw;
                }
                return ValueUtilities.EmptyBytes();
            }
        }

        /// <summary>
        /// Sets the signer's signature algorithm, canonicalization and, for remote signing, the
        /// remote-sign parameters and callback from the current XadesSignatureConfig.
        /// </summary>
        protected internal void PrepareXMLSigner(SBXMLSig.TElXMLSigner ASigner, bool ARemoteSign) {
            XadesSignatureConfig sig = (XadesSignatureConfig)NewSignature;
            // HMAC signing uses signature method type 1 with a MAC method derived from the digest
            // algorithm; other signing uses type 0 with a method chosen from the signing chain,
            // the hash and the PSS flag.
            if (sig.HmacSigningUsed) {
                ASigner.SignatureMethodType = 1;
                ASigner.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(sig.DigestAlgorithmName)));
            } else {
                ASigner.SignatureMethodType = 0;
                ASigner.SignatureMethod = XmlSignatureHelper.ConvertSignatureMethod(FNativeSigningChain, CryptoHelpers.GetHashAlgorithmId(sig.DigestAlgorithmName), sig.PssUsed, false);
            }
            ASigner.CanonicalizationMethod = sig.CanonicalizationMethodCode;
            // Inclusive namespace prefixes apply only to canonicalization methods 3 and 4, so for
            // other codes the signer's list is not touched.
            if (sig.CanonicalizationMethodCode == 3 || sig.CanonicalizationMethodCode == 4) {
                ASigner.InclusiveNamespacesPrefixList = sig.InclusiveNamespacesPrefixes;
            }
            if (ARemoteSign) {
                // Only priority 0 is accepted for remote signing; any other value throws code
                // 1048578.
                if (AsyncDocument.Priority == 0) {
                    ASigner.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                } else {
                    ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
                }
                // ExternalHashCalculation mirrors AsyncDocumentState.Enabled, which in turn
                // decides the InputIsHash value built in DoExternalSign.
                ASigner.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
                ASigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);
            }
        }

        /// <summary>
        /// Copies prefixes and element ids from the config onto the signature. An empty id string
        /// leaves the signer's existing id in place.
        /// </summary>
        protected internal void BeforeXMLSign(SBXMLSig.TElXMLSigner ASigner) {
            XadesSignatureConfig sig = (XadesSignatureConfig)NewSignature;
            ASigner.Signature.SignaturePrefix = XmlSignatureHelper.NormalizeSelectorList(SignaturePrefix);
            ASigner.Signature.SignedInfo.ExclusiveCanonicalizationPrefix = XmlSignatureHelper.NormalizeSelectorList(ExclusiveCanonicalizationPrefix);
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignatureId)) {
                ASigner.Signature.ID = sig.SignatureId;
                // When the signature id changes, the qualifying properties Target is set to "#"
                // plus that id so it keeps pointing at the renamed signature; this is skipped when
                // either the XAdES processor or its properties are null.
                if (StreamUtils.IsNotNull(ASigner.XAdESProcessor) && StreamUtils.IsNotNull(ASigner.XAdESProcessor.QualifyingProperties)) {
                    ASigner.XAdESProcessor.QualifyingProperties.Target = "#" + sig.SignatureId;
                }
            }
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignedInfoId)) {
                ASigner.Signature.SignedInfo.ID = sig.SignedInfoId;
            }
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignatureValueIdText)) {
                ASigner.Signature.SignatureValue.ID = sig.SignatureValueIdText;
            }
            if (!ValueUtilities.IsNullOrEmptyString(sig.KeyInfoId)) {
                ASigner.Signature.KeyInfo.ID = sig.KeyInfoId;
            }
            // The HMAC output length is written only for HMAC signatures and only when it is not
            // the -1 default.
            if (sig.HmacSigningUsed && HmacOutputLength >= 0) {
                ASigner.Signature.SignedInfo.SignatureMethod.HMACOutputLength = HmacOutputLength;
            }
            ASigner.Signature.QualifyingPropertiesObjectID = sig.QualifyingPropertiesObjectId;
        }

        /// <summary>
        /// Turns the handler settings and the active config into XAdES signer properties, calls
        /// Generate, and then adds ids, signing time text, data object formats, commitments and
        /// property references to the generated structure. Properties read by Generate must be set
        /// before that call.
        /// </summary>
        protected internal void SetupXAdESSigner(SBXMLAdESIntf.TElXAdESSigner AXAdESSigner, string DefaultHashAlgorithm) {
            XAdESSignatureHandler.SigningContext ctx;
            XadesSignatureConfig sig;
            int included;
            SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
            CertificateEntry certEntry;
            SignedXmlReference reference;
            SBXMLAdES.TElXMLDataObjectFormat format;
            SBXMLAdES.TElXMLCommitmentTypeIndication commitment;
            SBXMLAdES.TElXMLQualifyingPropertiesReference propsRef;
            short defaultDigest;
            System.DateTime signedTime;
            int index, formatIndex;
            ctx = default(XAdESSignatureHandler.SigningContext);
            ctx.AXAdESSigner = AXAdESSigner;
            sig = (XadesSignatureConfig)NewSignature;
            // Resets chain state on the config before anything else, so results from a previous
            // run do not carry over.
            sig.ResetChainState();
            // defaultDigest is the fallback for every per-purpose hash algorithm that is left
            // empty.
            defaultDigest = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(DefaultHashAlgorithm));
            ctx.AXAdESSigner.XAdESVersion = XmlSignatureHelper.ParseXAdESVersion(sig.XadesVersionValue);
            // The profile may raise version 3 to 4 before the level checks below read
            // XAdESVersion.
            ApplyProfileChangeXAdESVersion(ctx.AXAdESSigner);
            if (!TspHelpers.IsAllowedChar(sig.SignatureLevelValue)) {
                ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES level");
            }
            // For levels in code set A or B, only versions 3 and 4 are accepted, and version 3 is
            // raised to 4.
            if (!TspHelpers.IsCodeSetA(sig.SignatureLevelValue) ? TspHelpers.IsCodeSetB(sig.SignatureLevelValue) : true) {
                if (ctx.AXAdESSigner.XAdESVersion == 3 ? false : !(ctx.AXAdESSigner.XAdESVersion == 4)) {
                    ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES version");
                }
                if (ctx.AXAdESSigner.XAdESVersion == 3) {
                    ctx.AXAdESSigner.XAdESVersion = 4;
                }
            }
            // The form is derived from both the level and the configured version, after any
            // version change above.
            ctx.AXAdESSigner.XAdESForm = XmlSignatureHelper.ParseXAdESForm(sig.SignatureLevelValue, sig.XadesVersionValue);
            ctx.AXAdESSigner.OfflineMode = AllowIncompleteChainFlag;
            ctx.AXAdESSigner.GracePeriod = GracePeriod;
            ctx.AXAdESSigner.SignedPropertiesReferenceIndex = SignedPropertiesReferenceIndex;
            if (ValueUtilities.IsNullOrEmptyString(SignedPropertiesReferenceHashAlgorithm)) {
                ctx.AXAdESSigner.SignedPropertiesReferenceDigestMethod = defaultDigest;
            } else {
                ctx.AXAdESSigner.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(SignedPropertiesReferenceHashAlgorithm));
            }
            if (ValueUtilities.IsNullOrEmptyString(SigningCertificatesHashAlgorithm)) {
                ctx.AXAdESSigner.SigningCertificatesDigestMethod = defaultDigest;
            } else {
                ctx.AXAdESSigner.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(SigningCertificatesHashAlgorithm));
            }
            int[] chain = SigningCertificatesChain;
            int chainLength;
            if (chain != null) {
                chainLength = ((System.Array)chain).Length;
            } else {
                chainLength = 0;
            }
            int last;
            // With no explicit chain, UseAllSigningCertificates picks between the full native
            // chain, which the signer does not own, and a new owned storage holding just the
            // signing certificate, if both the entry and its native certificate exist.
            if (chainLength == 0) {
                if (UseAllSigningCertificates) {
                    ctx.AXAdESSigner.SigningCertificates = FNativeSigningChain;
                    ctx.AXAdESSigner.OwnSigningCertificates = false;
                } else {
                    ctx.AXAdESSigner.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                    ctx.AXAdESSigner.OwnSigningCertificates = true;
                    if (!StreamUtils.IsNotNull(SigningCertificateEntry) ? false : StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate)) {
                        ctx.AXAdESSigner.SigningCertificates.Add(SigningCertificateEntry.NativeCertificate, false);
                    }
                }
            } else {
                // With an explicit chain, the signing certificate goes first and the listed
                // certificates follow in list order.
                ctx.AXAdESSigner.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                ctx.AXAdESSigner.OwnSigningCertificates = true;
                if (!StreamUtils.IsNotNull(SigningCertificateEntry) ? false : StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate)) {
                    ctx.AXAdESSigner.SigningCertificates.Add(SigningCertificateEntry.NativeCertificate, false);
                }
                if (StreamUtils.IsNotNull(SigningCertificateList)) {
                    int[] indexes = SigningCertificatesChain;
                    int indexCount;
                    if (indexes != null) {
                        indexCount = ((System.Array)indexes).Length;
                    } else {
                        indexCount = 0;
                    }
                    last = indexCount - 1;
                    index = 0;
                    if (index <= last) {
                        last++;
                        do {
                            // Indexes outside 0 through SigningCertificateList.Count - 1 are
                            // skipped without error; for example, with three listed certificates,
                            // chain "0,5" adds only entry 0.
                            if (SigningCertificatesChain[index] < 0 ? false : SigningCertificatesChain[index] < SigningCertificateList.Count) {
                                certEntry = SigningCertificateList[SigningCertificatesChain[index]];
                                if (StreamUtils.IsNotNull(certEntry.NativeCertificate)) {
                                    ctx.AXAdESSigner.SigningCertificates.Add(certEntry.NativeCertificate, false);
                                }
                            }
                            index++;
                        } while (index != last);
                    }
                }
            }
            ctx.AXAdESSigner.ForceCompleteChainValidation = ForceCompleteChainValidation;
            // Levels 4, 5, 31 and 32 force reference timestamp type 3 and zero refs details; every
            // other level takes RefsTimestampType and ValidationDataRefsDetails from the settings.
            if (!(!(sig.SignatureLevelValue != 4 ? sig.SignatureLevelValue == 5 : true) ? sig.SignatureLevelValue == 31 : true) ? sig.SignatureLevelValue == 32 : true) {
                ctx.AXAdESSigner.ReferenceTimestampType = 3;
                ctx.AXAdESSigner.ValidationDataRefsDetails = 0;
            } else {
                ctx.AXAdESSigner.ReferenceTimestampType = RefsTimestampType;
                ctx.AXAdESSigner.ValidationDataRefsDetails = ValidationDataRefsDetails;
            }
            if (ValueUtilities.IsNullOrEmptyString(ValidationDataRefsHashAlgorithm)) {
                ctx.AXAdESSigner.ValidationDataRefsDigestMethod = defaultDigest;
            } else {
                ctx.AXAdESSigner.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(ValidationDataRefsHashAlgorithm));
            }
            ctx.AXAdESSigner.ValidationDataValuesDetails = ValidationDataValuesDetails;
            ctx.AXAdESSigner.TimestampValidationDataDetails = TimestampValidationDataDetails;
            // Stores the parsed canonicalization method for timestamps on the signer, the same
            // conversion AddTimestamp uses.
            ctx.AXAdESSigner.TimestampCanonicalizationMethod = XmlSignatureHelper.ParseCanonicalizationMethod(TimestampCanonicalizationMethod);
            // During signing these callbacks prepare and release the library's validator and pass
            // stored chain elements to the listener.
            ctx.AXAdESSigner.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(tsbXAdESBeforeCertificateValidateEventCallback);
            ctx.AXAdESSigner.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(tsbXAdESAfterCertificateValidateEventCallback);
            ctx.AXAdESSigner.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(tsbXAdESStoreCertificateEventCallback);
            ctx.AXAdESSigner.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(tsbXAdESStoreCRLEventCallback);
            ctx.AXAdESSigner.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(tsbXAdESStoreOCSPResponseEventCallback);
            // An all-data-objects timestamp needs a timestamp source, so an empty TimestampHashOid
            // throws before GetTSPClient is called.
            if (AddAllDataObjectsTimestamp) {
                if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid)) {
                    ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
                }
                ctx.AXAdESSigner.AddAllDataObjectsTimestamp(GetTSPClient());
            }
            // Levels 3, 4, 5, 30, 31, 32, 8, 10, 16, 19, 21 and 28 require a timestamp source and
            // throw without one.
            if (!(!(!(!(!(!(!(!(!(!(sig.SignatureLevelValue != 3 ? sig.SignatureLevelValue == 4 : true) ? sig.SignatureLevelValue == 5 : true) ? sig.SignatureLevelValue == 30 : true) ? sig.SignatureLevelValue == 31 : true) ? sig.SignatureLevelValue == 32 : true) ? sig.SignatureLevelValue == 8 : true) ? sig.SignatureLevelValue == 10 : true) ? sig.SignatureLevelValue == 16 : true) ? sig.SignatureLevelValue == 19 : true) ? sig.SignatureLevelValue == 21 : true) ? sig.SignatureLevelValue == 28 : true) {
                if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid)) {
                    ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
                }
                ctx.AXAdESSigner.TSPClient = GetTSPClient();
            } else if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid) ? false : SBXMLAdES.__Global.XAdESFormGreaterOrEqual(ctx.AXAdESSigner.XAdESForm, 4)) {
                ctx.AXAdESSigner.TSPClient = GetTSPClient();
            } else {
                ctx.AXAdESSigner.TSPClient = null;
            }
            // Included is rebuilt from zero here; production place (bit 2 or 8) and signer role
            // (bit 1 or 4) are ORed in below, using the V2 bit and element for extended forms.
            ctx.AXAdESSigner.Included = 0;
            if (!SBStrUtils.__Global.StringIsEmpty(sig.ProductionPlaceText)) {
                included = ctx.AXAdESSigner.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(ctx.AXAdESSigner.XAdESForm)) {
                    included |= 8;
                    ctx.AXAdESSigner.ProductionPlaceV2.LoadFromDNString(sig.ProductionPlaceText);
                } else {
                    included |= 2;
                    ctx.AXAdESSigner.ProductionPlace.LoadFromDNString(sig.ProductionPlaceText);
                }
                ctx.AXAdESSigner.Included = included;
            }
            ctx.AXAdESSigner.PolicyId.SigPolicyId.Identifier = sig.SigPolicyIdentifier;
            ctx.AXAdESSigner.PolicyId.SigPolicyId.Description = sig.PolicyDescriptionText;
            bool hasPolicyHash;
            // A policy hash is written only when both the algorithm name is non-empty and the hash
            // bytes are non-empty.
            if (!SBStrUtils.__Global.StringIsEmpty(sig.PolicyHashAlgorithmName)) {
                byte[] policyHash = sig.PolicyHashBytes;
                int policyHashLength;
                if (policyHash != null) {
                    policyHashLength = ((System.Array)policyHash).Length;
                } else {
                    policyHashLength = 0;
                }
                hasPolicyHash = policyHashLength > 0;
            } else {
                hasPolicyHash = false;
            }
            if (hasPolicyHash) {
                // The hash bytes are cloned so later edits to the config's array cannot alter the
                // signer's copy.
                ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestValue = SBBufferUtils.__Global.CloneArray(sig.PolicyHashBytes);
                ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(sig.PolicyHashAlgorithmName)));
            }
            // A policy URI becomes a qualifier of type 1, built for the signer's current XAdES
            // version.
            if (!SBStrUtils.__Global.StringIsEmpty(sig.SigPolicyUriText)) {
                qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(ctx.AXAdESSigner.XAdESVersion);
                ctx.AXAdESSigner.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 1;
                qualifier.SigPolicyURI.URI = sig.SigPolicyUriText;
            }
            bool hasUserNotice;
            // A user notice (qualifier type 2) is added when explicit text or organization is set,
            // or when at least one notice number exists.
            if (SBStrUtils.__Global.StringIsEmpty(sig.PolicyExplicitText) ? !SBStrUtils.__Global.StringIsEmpty(sig.PolicyUnOrganization) : true) {
                hasUserNotice = true;
            } else {
                int[] noticeNumbers = sig.PolicyNoticeNumbers;
                int noticeCount;
                if (noticeNumbers != null) {
                    noticeCount = ((System.Array)noticeNumbers).Length;
                } else {
                    noticeCount = 0;
                }
                hasUserNotice = noticeCount > 0;
            }
            if (hasUserNotice) {
                qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(ctx.AXAdESSigner.XAdESVersion);
                ctx.AXAdESSigner.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 2;
                qualifier.SigPolicyUserNotice.ExplicitText = sig.PolicyExplicitText;
                qualifier.SigPolicyUserNotice.NoticeRef.Organization = sig.PolicyUnOrganization;
                qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = sig.PolicyNoticeNumbers;
            }
            // Roles go into SignerRoleV2 for extended forms and into SignerRole otherwise, when
            // either plain role text or role XML is present.
            if (SBStrUtils.__Global.StringIsEmpty(sig.ClaimedRoleText) ? !SBStrUtils.__Global.StringIsEmpty(sig.ClaimedRolesXmlText) : true) {
                included = ctx.AXAdESSigner.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(ctx.AXAdESSigner.XAdESForm)) {
                    included |= 4;
                    AddClaimedRoles(ref ctx, sig, ctx.AXAdESSigner.SignerRoleV2.ClaimedRoles);
                } else {
                    included |= 1;
                    AddClaimedRoles(ref ctx, sig, ctx.AXAdESSigner.SignerRole.ClaimedRoles);
                }
                ctx.AXAdESSigner.Included = included;
            }
            ctx.AXAdESSigner.IgnoreTimestampFailure = IgnoreTimestampFailure;
            ctx.AXAdESSigner.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
            // A zero CreationDate means "now": SigningTime is the current UTC time, and the offset
            // is added for the displayed text. For example, 09:30 UTC with offset 60 becomes
            // 10:30.
            if (ValueUtilities.IsZeroDate(sig.CreationDate)) {
                ctx.AXAdESSigner.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
                signedTime = SBDateUtils.__Global.DateTimeAddMinutes(ctx.AXAdESSigner.SigningTime, SigningTimeZoneOffset);
            } else {
                ctx.AXAdESSigner.SigningTime = sig.CreationDate;
                signedTime = ctx.AXAdESSigner.SigningTime;
                if (SigningTimeIsUtc) {
                    signedTime = SBDateUtils.__Global.DateTimeAddMinutes(signedTime, SigningTimeZoneOffset);
                }
            }
            // Profile changes to form, timestamp client, roles and policy must happen before
            // Generate builds the structure.
            ApplyProfilePrepareXAdES(ctx.AXAdESSigner);
            // Everything after this call edits the generated qualifying properties, which are set
            // up by Generate.
            ctx.AXAdESSigner.Generate();
            ctx.AXAdESSigner.QualifyingProperties.XAdESPrefix = XmlSignatureHelper.NormalizeSelectorList(XAdesPrefix);
            ctx.AXAdESSigner.QualifyingProperties.XAdESv141Prefix = XmlSignatureHelper.NormalizeSelectorList(XAdesV141Prefix);
            if (!ValueUtilities.IsNullOrEmptyString(sig.QualifyingPropertiesId)) {
                ctx.AXAdESSigner.QualifyingProperties.ID = sig.QualifyingPropertiesId;
            }
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignedPropertiesId)) {
                ctx.AXAdESSigner.QualifyingProperties.SignedProperties.ID = sig.SignedPropertiesId;
            }
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignedSignaturePropertiesId)) {
                ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = sig.SignedSignaturePropertiesId;
            }
            // The text is rewritten only when the offset is non-zero or the format is not full
            // date-time; it is produced from signedTime, the chosen format and the offset.
            if (SigningTimeZoneOffset == 0 ? !(FSigningTimeFormat == SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime) : true) {
                ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedSignatureProperties.SignedTime = SBXMLUtils.__Global.DateTimeToXMLString(signedTime, FSigningTimeFormat, SigningTimeZoneOffset);
            }
            // Precomputed references contribute their own data object format, each pointing at the
            // reference by "#" plus its id.
            last = DataObjects.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    reference = DataObjects.GetReference(index);
                    if (reference.IsPrecomputed) {
                        format = reference.NativeDataObjectFormat;
                        if (!format.IsEmpty()) {
                            formatIndex = ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)(format.Clone(ctx.AXAdESSigner.XAdESVersion)));
                            if (!ValueUtilities.IsNullOrEmptyString(reference.Id)) {
                                ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[formatIndex].ObjectReference = "#" + reference.Id;
                            } else {
                                // Without an id, the reference gets a UserTag of "Reference-"
                                // followed by a random number bounded by int.MaxValue, created
                                // once and reused on later runs.
                                if (ValueUtilities.IsNullOrEmptyString(reference.UserTag)) {
                                    reference.UserTag = "Reference-" + ValueUtilities.LongToString((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
                                }
                                ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[formatIndex].ObjectReference = "#" + reference.UserTag;
                            }
                        }
                    }
                    index++;
                } while (index != last);
            }
            // Formats from the config are added after the per-reference ones; empty formats are
            // skipped, and each is cloned for the signer's version.
            last = sig.FDataObjectFormats.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    format = sig.FDataObjectFormats[index];
                    if (!format.IsEmpty()) {
                        ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)(format.Clone(ctx.AXAdESSigner.XAdESVersion)));
                    }
                    index++;
                } while (index != last);
            }
            last = sig.FCommitmentTypeIndications.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    commitment = sig.FCommitmentTypeIndications[index];
                    if (!commitment.IsEmpty()) {
                        ctx.AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)(commitment.Clone(ctx.AXAdESSigner.XAdESVersion)));
                    }
                    index++;
                } while (index != last);
            }
            // Each reference's prefix is updated in the config itself before the empty check, and
            // a clone is added to the signer.
            last = sig.FQualifyingPropertiesReferences.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    propsRef = sig.FQualifyingPropertiesReferences[index];
                    propsRef.XAdESPrefix = XmlSignatureHelper.NormalizeSelectorList(XAdesPrefix);
                    if (!propsRef.IsEmpty()) {
                        ctx.AXAdESSigner.QualifyingPropertiesReferences.Add((SBXMLAdES.TElXMLQualifyingPropertiesReference)(propsRef.Clone(ctx.AXAdESSigner.XAdESVersion)));
                    }
                    index++;
                } while (index != last);
            }
            TlsSessionInfo.Initialize();
        }

        /// <summary>
        /// Sets the id and, when configured, a canonicalization transform on the signed-properties
        /// reference. A null signer is ignored.
        /// </summary>
        protected internal void SetupSignedPropsRef(SBXMLSig.TElXMLSigner ASigner) {
            if (!StreamUtils.IsNotNull(ASigner)) {
                return;
            }
            XadesSignatureConfig sig = (XadesSignatureConfig)NewSignature;
            if (!ValueUtilities.IsNullOrEmptyString(sig.SignedPropertiesReferenceId)) {
                ASigner.Signature.SignedInfo.SigPropRef.ID = sig.SignedPropertiesReferenceId;
            }
            // A zero method adds no transform; otherwise a new transform is appended to the
            // reference's existing transform chain.
            if (SignedPropertiesReferenceCanonicalizationMethod != 0) {
                SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(XmlSignatureHelper.ParseCanonicalizationMethod(SignedPropertiesReferenceCanonicalizationMethod));
                ASigner.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);
                if (!ValueUtilities.IsNullOrEmptyString(SignedPropertiesReferenceInclusivePrefixes) && (transform.CanonicalizationMethod == 3 || transform.CanonicalizationMethod == 4)) {
                    transform.InclusiveNamespacesPrefixList = SignedPropertiesReferenceInclusivePrefixes;
                }
            }
        }

        /// <summary>
        /// Copies validation time and chain settings onto a verifier. A zero ValidationTimeValue
        /// becomes DateTime.MinValue.
        /// </summary>
        protected internal void SetupXAdESVerifier(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier) {
            if (ValueUtilities.IsZeroDate(ValidationTimeValue)) {
                AXAdESVerifier.ValidationMoment = System.DateTime.MinValue;
            } else {
                AXAdESVerifier.ValidationMoment = ValidationTimeValue;
            }
            AXAdESVerifier.OfflineMode = AllowIncompleteChainFlag;
            AXAdESVerifier.GracePeriod = GracePeriod;
            AXAdESVerifier.ForceCompleteChainValidation = ForceCompleteChainValidation;
            AXAdESVerifier.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
        }

        /// <summary>
        /// Registers all validation, store and retrieve callbacks. Subscriptions use +=, so calling
        /// this twice on one verifier would subscribe each handler twice.
        /// </summary>
        protected internal void SetupXAdESVerifierEvents(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier) {
            AXAdESVerifier.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(tsbXAdESBeforeCertificateValidateEventCallback);
            AXAdESVerifier.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(tsbXAdESAfterCertificateValidateEventCallback);
            AXAdESVerifier.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(tsbXAdESTimestampValidationStartEventCallback);
            AXAdESVerifier.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(tsbXAdESTimestampValidationResultEventCallback);
            AXAdESVerifier.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(tsbXAdESStoreCertificateEventCallback);
            AXAdESVerifier.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(tsbXAdESStoreCRLEventCallback);
            AXAdESVerifier.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(tsbXAdESStoreOCSPResponseEventCallback);
            AXAdESVerifier.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(tsbXAdESRetrieveCertificateEventCallback);
            AXAdESVerifier.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(tsbXAdESRetrieveCertificateV2EventCallback);
            AXAdESVerifier.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(tsbXAdESRetrieveCRLEventCallback);
            AXAdESVerifier.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(tsbXAdESRetrieveOCSPResponseEventCallback);
            AXAdESVerifier.OnRetrieveQualifyingProperties += new SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent(tsbXAdESRetrieveQualifyingPropertiesEventCallback);
        }

        /// <summary>
        /// Copies the XML signature's method, ids, value and key name into the config, the reverse
        /// of PrepareXMLSigner and BeforeXMLSign. A null verifier leaves the config unchanged.
        /// </summary>
        protected internal void ExtractXMLInfo(SBXMLSig.TElXMLVerifier AVerifier, XadesSignatureConfig ASignature) {
            if (!StreamUtils.IsNotNull(AVerifier)) {
                return;
            }
            ASignature.CanonicalizationMethodCode = AVerifier.CanonicalizationMethod;
            ASignature.InclusiveNamespacesPrefixes = AVerifier.InclusiveNamespacesPrefixList;
            // The digest name comes from the signature method for type 0 and from the MAC method
            // otherwise.
            ASignature.HmacSigningUsed = AVerifier.SignatureMethodType == 1;
            if (AVerifier.SignatureMethodType == 0) {
                ASignature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AVerifier.SignatureMethod)));
            } else {
                ASignature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(AVerifier.MACMethod)));
            }
            ASignature.PssUsed = SBXMLSec.__Global.IsRSAPSSSignatureMethod(AVerifier.SignatureMethod);
            ASignature.SignedDataBytes = AVerifier.Signature.SignatureValue.Value;
            ASignature.KeyName = AVerifier.KeyName;
            ASignature.SignatureId = AVerifier.Signature.ID;
            ASignature.SignedInfoId = AVerifier.Signature.SignedInfo.ID;
            ASignature.SignatureValueIdText = AVerifier.Signature.SignatureValue.ID;
            ASignature.KeyInfoId = AVerifier.Signature.KeyInfo.ID;
            ASignature.QualifyingPropertiesObjectId = AVerifier.Signature.QualifyingPropertiesObjectID;
        }

        /// <summary>
        /// Fills the config from a verifier's XAdES data: version, level, signing time, production
        /// place, policy, roles, data object formats and property ids.
        /// </summary>
        protected internal void ExtractXAdESInfo(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            XAdESSignatureHandler.VerificationContext ctx;
            SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
            SBXMLAdES.TElXMLDataObjectFormat format;
            int index, refIndex;
            ctx = default(XAdESSignatureHandler.VerificationContext);
            ctx.Signature = ASignature;
            // A null or disabled verifier yields level 1 and a false chain flag, and nothing else
            // is read.
            if (StreamUtils.IsNotNull(AXAdESVerifier) ? !AXAdESVerifier.IsEnabled : true) {
                ctx.Signature.SignatureLevelValue = 1;
                ctx.Signature.ChainValidFlag = false;
                return;
            }
            ctx.Signature.XadesVersionValue = XmlSignatureHelper.ToIntOrZero(AXAdESVerifier.XAdESVersion);
            ctx.Signature.SignatureLevelValue = XmlSignatureHelper.GetXAdESFormId(AXAdESVerifier.XAdESForm);
            // ChainValidFlag is true when the verifier reports at least one timestamp of any of
            // the six kinds.
            ctx.Signature.ChainValidFlag = !(!(!(!(AXAdESVerifier.SignatureTimestampCount <= 0 ? AXAdESVerifier.SigAndRefsTimestampCount > 0 : true) ? AXAdESVerifier.RefsOnlyTimestampCount > 0 : true) ? AXAdESVerifier.ArchiveTimestampCount > 0 : true) ? AXAdESVerifier.IndividualDataObjectsTimestampCount > 0 : true) ? AXAdESVerifier.AllDataObjectsTimestampCount > 0 : true;
            System.DateTime signingTime = AXAdESVerifier.SigningTime;
            // A missing signing time (DateTime.MinValue) is stored as ValueUtilities.ZeroDate so
            // that SetupXAdESSigner later treats it as "use now".
            if (!signingTime.Equals(System.DateTime.MinValue)) {
                ctx.Signature.CreationDate = AXAdESVerifier.SigningTime;
            } else {
                ctx.Signature.CreationDate = ValueUtilities.ZeroDate();
            }
            // Bit 2 (original element) is checked before bit 8 (V2 element), so if both are set
            // the original wins.
            if ((AXAdESVerifier.Included & 2) != 0) {
                ctx.Signature.ProductionPlaceText = AXAdESVerifier.ProductionPlace.SaveToDNString();
            } else if ((AXAdESVerifier.Included & 8) != 0) {
                ctx.Signature.ProductionPlaceText = AXAdESVerifier.ProductionPlaceV2.SaveToDNString();
            }
            int last;
            if (StreamUtils.IsNotNull(AXAdESVerifier.PolicyId)) {
                ctx.Signature.SigPolicyIdentifier = AXAdESVerifier.PolicyId.SigPolicyId.Identifier;
                ctx.Signature.PolicyDescriptionText = AXAdESVerifier.PolicyId.SigPolicyId.Description;
                ctx.Signature.PolicyHashBytes = AXAdESVerifier.PolicyId.SigPolicyHash.DigestValue;
                // A digest method URI that cannot be mapped to a known hash name is stored as the
                // raw URI instead of failing.
                if (!SBStrUtils.__Global.StringIsEmpty(AXAdESVerifier.PolicyId.SigPolicyHash.DigestMethod)) {
                    try {
                        ctx.Signature.PolicyHashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(AXAdESVerifier.PolicyId.SigPolicyHash.DigestMethod)));
                    } catch (System.Exception) {
                        ctx.Signature.PolicyHashAlgorithmName = AXAdESVerifier.PolicyId.SigPolicyHash.DigestMethod;
                    }
                }
                // Only qualifiers of the expected type are read. When several share a type, the
                // last one wins, since each match overwrites the fields.
                last = AXAdESVerifier.PolicyId.SigPolicyQualifiers.Count - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        if (AXAdESVerifier.PolicyId.SigPolicyQualifiers[index] is SBXMLAdES.TElXMLSigPolicyQualifier) {
                            qualifier = AXAdESVerifier.PolicyId.SigPolicyQualifiers[index] as SBXMLAdES.TElXMLSigPolicyQualifier;
                            if (qualifier.QualifierType == 1) {
                                ctx.Signature.SigPolicyUriText = qualifier.SigPolicyURI.URI;
                            } else if (qualifier.QualifierType == 2) {
                                ctx.Signature.PolicyExplicitText = qualifier.SigPolicyUserNotice.ExplicitText;
                                ctx.Signature.PolicyUnOrganization = qualifier.SigPolicyUserNotice.NoticeRef.Organization;
                                ctx.Signature.PolicyNoticeNumbers = qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
                            }
                        }
                        index++;
                    } while (index != last);
                }
            }
            // Roles are read from SignerRole when bit 1 is set, otherwise from SignerRoleV2 when
            // bit 4 is set.
            if ((AXAdESVerifier.Included & 1) != 0) {
                ReadClaimedRoles(ref ctx, AXAdESVerifier.SignerRole.ClaimedRoles);
            } else if ((AXAdESVerifier.Included & 4) != 0) {
                ReadClaimedRoles(ref ctx, AXAdESVerifier.SignerRoleV2.ClaimedRoles);
            }
            // Each format is matched to a config reference by comparing "#" plus the reference Id
            // with ObjectReference. The first match is marked precomputed and takes a copy of the
            // format, and unmatched formats only reach FDataObjectFormats below.
            last = AXAdESVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    format = AXAdESVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[index];
                    int refLast = ctx.Signature.ExtraSettings.Count - 1;
                    refIndex = 0;
                    if (refIndex <= refLast) {
                        refLast++;
                        do {
                            if (SBStrUtils.__Global.StringEquals("#" + ctx.Signature.ExtraSettings.GetReference(refIndex).Id, format.ObjectReference)) {
                                ctx.Signature.ExtraSettings.GetReference(refIndex).IsPrecomputed = true;
                                ctx.Signature.ExtraSettings.GetReference(refIndex).NativeDataObjectFormat.Assign((SBXMLAdES.TElXMLAdESElement)format);
                                break;
                            }
                            refIndex++;
                        } while (refIndex != refLast);
                    }
                    index++;
                } while (index != last);
            }
            // All formats are also assigned to FDataObjectFormats, including those already
            // attached to references.
            ctx.Signature.FDataObjectFormats.Assign(AXAdESVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats);
            ctx.Signature.FCommitmentTypeIndications.Assign(AXAdESVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications);
            ctx.Signature.FQualifyingPropertiesReferences.Assign(AXAdESVerifier.QualifyingPropertiesReferences);
            ctx.Signature.QualifyingPropertiesId = AXAdESVerifier.QualifyingProperties.ID;
            ctx.Signature.SignedPropertiesId = AXAdESVerifier.QualifyingProperties.SignedProperties.ID;
            ctx.Signature.SignedSignaturePropertiesId = AXAdESVerifier.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID;
        }

        /// <summary>
        /// Records the certified signing time and last archival time as the validity window.
        /// DateTime.MinValue from the verifier is stored as ZeroDate.
        /// </summary>
        protected internal void ExtractRuntimeXAdESInfo(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            if (!StreamUtils.IsNotNull(AXAdESVerifier) || !AXAdESVerifier.IsEnabled) {
                return;
            }
            if (!AXAdESVerifier.CertifiedSigningTime.Equals(System.DateTime.MinValue)) {
                ASignature.ValidFrom = AXAdESVerifier.CertifiedSigningTime;
            } else {
                ASignature.ValidFrom = ValueUtilities.ZeroDate();
            }
            if (!AXAdESVerifier.LastArchivalTime.Equals(System.DateTime.MinValue)) {
                ASignature.ValidTo = AXAdESVerifier.LastArchivalTime;
            } else {
                ASignature.ValidTo = ValueUtilities.ZeroDate();
            }
        }

        /// <summary>
        /// Copies every certificate, CRL and OCSP response embedded in the signature into temporary
        /// storages, registers them, and records the returned ids on the config. Each storage is
        /// disposed in a finally block even if extraction throws.
        /// </summary>
        protected internal void ExtractRevInfo(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            SBCRLStorage.TElMemoryCRLStorage crlStorage;
            SBOCSPStorage.TElOCSPResponseStorage ocspStorage;
            object obj;
            try {
                AXAdESVerifier.ExtractAllCertificates((SBCustomCertStorage.TElCustomCertStorage)certStorage);
                ASignature.ChainCertificateIds = RegisterEmbeddedCertificates(certStorage);
            } finally {
                obj = certStorage;
                ValueUtilities.DisposeAndNull(ref obj);
                certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            }
            crlStorage = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
            try {
                AXAdESVerifier.ExtractAllCRLs((SBCRLStorage.TElCustomCRLStorage)crlStorage);
                ASignature.CrlIds = RegisterEmbeddedCRLs(crlStorage);
            } finally {
                obj = crlStorage;
                ValueUtilities.DisposeAndNull(ref obj);
                crlStorage = (SBCRLStorage.TElMemoryCRLStorage)obj;
            }
            ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
            try {
                AXAdESVerifier.ExtractAllOCSPResponses(ocspStorage);
                ASignature.OcspIds = RegisterEmbeddedOCSPs(ocspStorage);
            } finally {
                obj = ocspStorage;
                ValueUtilities.DisposeAndNull(ref obj);
                ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)obj;
            }
        }

        /// <summary>
        /// Registers every embedded timestamp under one type code per kind: 10 individual data
        /// objects, 11 all data objects, 12 signature, 13 refs-only, 14 signature-and-refs, 7
        /// archive. AddTimestamp accepts codes 12, 13, 14 and 7 as well.
        /// </summary>
        protected internal void ExtractTimestamps(int SigIndex, SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier) {
            int index;
            int last = AXAdESVerifier.IndividualDataObjectsTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_IndividualDataObjectsTimestamps(index), 10);
                    index++;
                } while (index != last);
            }
            last = AXAdESVerifier.AllDataObjectsTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_AllDataObjectsTimestamps(index), 11);
                    index++;
                } while (index != last);
            }
            last = AXAdESVerifier.SignatureTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_SignatureTimestamps(index), 12);
                    index++;
                } while (index != last);
            }
            last = AXAdESVerifier.RefsOnlyTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_RefsOnlyTimestamps(index), 13);
                    index++;
                } while (index != last);
            }
            last = AXAdESVerifier.SigAndRefsTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_SigAndRefsTimestamps(index), 14);
                    index++;
                } while (index != last);
            }
            last = AXAdESVerifier.ArchiveTimestampCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    RegisterEmbeddedTimestamp(SigIndex, AXAdESVerifier.get_ArchiveTimestamps(index), 7);
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Validates the XAdES part and reports the chain outcome through NotifyChainValidated. It
        /// returns false at once for a null or disabled verifier.
        /// </summary>
        protected internal bool VerifyXAdES(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, int SigIndex, XadesSignatureConfig ASignature, bool ValidateChain, bool ValidateTimestamps) {
            SBX509.TElX509Certificate signerCert;
            bool[] cancel;
            SBXMLAdESIntf.TSBXAdESValidity validity;
            int reason = 0;
            if (!StreamUtils.IsNotNull(AXAdESVerifier) || !AXAdESVerifier.IsEnabled) {
                return false;
            }
            // With neither chain nor timestamp checks, validation runs without a validator and no
            // chain result or notification is produced.
            if (!ValidateChain && !ValidateTimestamps) {
                validity = AXAdESVerifier.Validate((SBX509.TElX509Certificate)null, false, false, false, ref reason);
                return validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
            }
            bool ownValidator;
            // An existing validator is reused after its trusted, blocked and known lists are
            // cleared, so nothing left from an earlier run affects this one.
            if (StreamUtils.IsNotNull(FCertificateValidator)) {
                ownValidator = false;
                FCertificateValidator.ClearTrustedCertificates();
                FCertificateValidator.ClearBlockedCertificates();
                FCertificateValidator.ClearKnownCertificates();
                FCertificateValidator.ClearKnownCRLs();
                FCertificateValidator.ClearKnownOCSPResponses();
            } else {
                FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
                ownValidator = true;
            }
            bool result;
            try {
                // Only a validator created here is attached to ChainValidator, and it is detached
                // and disposed in finally; a reused validator stays with its owner.
                if (ownValidator) {
                    ChainValidator.Attach(FCertificateValidator);
                }
                ApplyCertValidatorSettings(FCertificateValidator);
                FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
                AXAdESVerifier.CertificateValidator = FCertificateValidator;
                validity = AXAdESVerifier.Validate((SBX509.TElX509Certificate)null, ValidateChain, ValidateTimestamps, false, ref reason);
                result = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                // The chain result is taken from the verifier's last certificate validity, not
                // from the overall XAdES validity stored in result.
                ASignature.UpdateChainValidationResult(FCertificateValidator, AXAdESVerifier.LastCertificateValidity, AXAdESVerifier.LastCertificateValidityReason);
                ExtractRuntimeXAdESInfo(AXAdESVerifier, ASignature);
                signerCert = AXAdESVerifier.GetSignerCertificate();
                cancel = ValueUtilities.PackBool(false);
                // Without a signer certificate the notification is still sent, with an empty
                // subject.
                if (StreamUtils.IsNotNull(signerCert)) {
                    NotifyChainValidated(SigIndex, ASignature.FullUri, signerCert.SubjectRDN.SaveToDNString(), ASignature.ChainValidityResult, ASignature.ReasonCode, cancel);
                } else {
                    NotifyChainValidated(SigIndex, ASignature.FullUri, "", ASignature.ChainValidityResult, ASignature.ReasonCode, cancel);
                }
                // A handler can cancel through the packed flag; ThrowCancelled then aborts, and
                // finally still releases the validator.
                if (ValueUtilities.UnpackBool(cancel)) {
                    TspHelpers.ThrowCancelled();
                }
            } finally {
                // The verifier is unhooked from the validator first, so it never holds a validator
                // that is about to be disposed.
                AXAdESVerifier.CertificateValidator = null;
                if (ownValidator) {
                    ChainValidator.Detach(FCertificateValidator);
                    object obj = FCertificateValidator;
                    ValueUtilities.DisposeAndNull(ref obj);
                    FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
                }
            }
            return result;
        }

        /// <summary>
        /// Validates one certificate chain outside the XAdES validation, using a reused or
        /// temporary validator, and then notifies listeners.
        /// </summary>
        protected internal void VerifyChain(int SigIndex, XadesSignatureConfig ASignature, SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates) {
            SBCertValidator.TElX509CertificateValidator validator;
            bool[] cancel;
            SBX509.TSBCertificateValidity validity = default(SBX509.TSBCertificateValidity);
            int reason = 0;
            // With no certificate, listeners are told about the result already stored on the
            // config, with an empty subject, and cancellation is still honoured.
            if (!StreamUtils.IsNotNull(Certificate)) {
                cancel = ValueUtilities.PackBool(false);
                NotifyChainValidated(SigIndex, ASignature.FullUri, "", ASignature.ChainValidityResult, ASignature.ReasonCode, cancel);
                if (ValueUtilities.UnpackBool(cancel)) {
                    TspHelpers.ThrowCancelled();
                }
                return;
            }
            if (StreamUtils.IsNotNull(FCertificateValidator)) {
                validator = FCertificateValidator;
                FCertificateValidator.ClearTrustedCertificates();
                FCertificateValidator.ClearBlockedCertificates();
                FCertificateValidator.ClearKnownCertificates();
                FCertificateValidator.ClearKnownCRLs();
                FCertificateValidator.ClearKnownOCSPResponses();
            } else {
                validator = new SBCertValidator.TElX509CertificateValidator();
            }
            try {
                // The reference comparison tells a temporary validator from the reused one; only
                // the temporary one is attached, detached and disposed.
                if ((object)FCertificateValidator != (object)validator) {
                    ChainValidator.Attach(validator);
                }
                ApplyCertValidatorSettings(validator);
                validator.LookupCRLByNameIfDPNotPresent = true;
                validator.Validate(Certificate, AdditionalCertificates, ForceCompleteChainValidation, ValidationTimeValue, ref validity, ref reason);
                ASignature.UpdateChainValidationResult(FCertificateValidator, validity, reason);
                cancel = ValueUtilities.PackBool(false);
                NotifyChainValidated(SigIndex, ASignature.FullUri, Certificate.SubjectRDN.SaveToDNString(), ASignature.ChainValidityResult, ASignature.ReasonCode, cancel);
                if (ValueUtilities.UnpackBool(cancel)) {
                    TspHelpers.ThrowCancelled();
                }
            } finally {
                if ((object)FCertificateValidator != (object)validator) {
                    ChainValidator.Detach(validator);
                    object obj = validator;
                    ValueUtilities.DisposeAndNull(ref obj);
                    validator = (SBCertValidator.TElX509CertificateValidator)obj;
                }
            }
        }

        /// <summary>
        /// Adds one timestamp of type 12, 13, 14, 7 or 16 with a freshly created client that is
        /// disposed afterwards. Any other type throws before a client is created.
        /// </summary>
        protected internal void AddTimestamp(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature, int TimestampType) {
            if (TimestampType != 12 && TimestampType != 13 && TimestampType != 14 && TimestampType != 7 && TimestampType != 16) {
                ValueUtilities.ThrowWithCode(1048578, "Invalid timestamp type");
            }
            SBTSPClient.TElCustomTSPClient tspClient = CreateTSPClient(TimestampHashOid);
            try {
                int errorCode = 0;
                AXAdESVerifier.TimestampCanonicalizationMethod = XmlSignatureHelper.ParseCanonicalizationMethod(TimestampCanonicalizationMethod);
                // Version-4 signatures, and type 16 always, are upgraded to XAdES 1.4.1 before the
                // timestamp is added.
                if (ASignature.IsVersion4 || TimestampType == 16) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
                try {
                    if (TimestampType == 12) {
                        errorCode = AXAdESVerifier.AddSignatureTimestamp(tspClient);
                    } else if (TimestampType == 13) {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(AXAdESVerifier.XAdESForm)) {
                            errorCode = AXAdESVerifier.AddRefsOnlyTimestampV2(tspClient);
                        } else {
                            errorCode = AXAdESVerifier.AddRefsOnlyTimestamp(tspClient);
                        }
                    } else if (TimestampType == 14) {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(AXAdESVerifier.XAdESForm)) {
                            errorCode = AXAdESVerifier.AddSigAndRefsTimestampV2(tspClient);
                        } else {
                            errorCode = AXAdESVerifier.AddSigAndRefsTimestamp(tspClient);
                        }
                    } else if (TimestampType == 7) {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(AXAdESVerifier.XAdESForm)) {
                            errorCode = AXAdESVerifier.AddArchiveTimestampV141(tspClient);
                        } else {
                            errorCode = AXAdESVerifier.AddArchiveTimestamp(tspClient);
                        }
                    } else if (TimestampType == 16) {
                        errorCode = AXAdESVerifier.AddArchiveTimestampV141(tspClient);
                    } else {
                        ValueUtilities.ThrowWithCode(28311555, "Timestamping failed");
                    }
                } catch (System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Timestamping failed");
                }
                // A non-zero error code throws with the code as hex; for example, an error code of
                // 0x1A would appear as "0x0001A" with five digits.
                if (errorCode != 0) {
                    ValueUtilities.ThrowFormattedWithCode(28311555, "Timestamping failed: 0x{0}", new object[]{ValueUtilities.ToHexString(errorCode, 5)});
                }
                // Only reached when no error occurred, so ValidationDataAdded marks real
                // additions.
                ValidationDataAdded = true;
            } finally {
                object obj = tspClient;
                ValueUtilities.DisposeAndNull(ref obj);
                tspClient = (SBTSPClient.TElCustomTSPClient)obj;
            }
        }

        /// <summary>
        /// Adds complete certificate and revocation references. With IncludeKnownRevocationInfo the
        /// handler's known lists are added and the result is treated as valid; otherwise the
        /// verifier gathers the data using ValidationDataRefsDetails.
        /// </summary>
        protected internal void AddValidationDataRefs(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            try {
                if (ASignature.IsVersion4) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (IncludeKnownRevocationInfo) {
                    AXAdESVerifier.AddCompleteCertificateRefs((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
                    AXAdESVerifier.AddCompleteRevocationRefs((SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs, (short)3, ((64 & ValidationDataRefsDetails) > 0), (SBXMLCore.TElXMLCustomFormatter)null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else {
                    validity = ((SBXMLAdESIntf.TElXAdESProcessor)AXAdESVerifier).AddValidationDataRefs((SBX509.TElX509Certificate)null, ValidationDataRefsDetails, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
                }
                // The chain result is recorded before the validity check, so it is kept even when
                // the method then throws.
                ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(AXAdESVerifier.LastCertificateValidity);
                ASignature.ReasonCode = CryptoHelpers.PassThroughInt(AXAdESVerifier.LastCertificateValidityReason);
                // An invalid result throws only when IgnoreChainValidationErrors is false.
                if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !IgnoreChainValidationErrors) {
                    ValueUtilities.ThrowError("Operation failed");
                }
            } catch (SecureBlackboxErrorBase) {
                throw;
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
            ValidationDataAdded = true;
        }

        /// <summary>
        /// Same structure as AddValidationDataRefs, adding certificate and revocation values
        /// instead of references.
        /// </summary>
        protected internal void AddValidationDataValues(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            try {
                if (ASignature.IsVersion4) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (IncludeKnownRevocationInfo) {
                    AXAdESVerifier.AddCertificateValues((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (SBXMLCore.TElXMLCustomFormatter)null);
                    AXAdESVerifier.AddRevocationValues((SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs, (SBXMLCore.TElXMLCustomFormatter)null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else {
                    validity = AXAdESVerifier.AddValidationDataValues((SBX509.TElX509Certificate)null, ValidationDataValuesDetails, (SBXMLCore.TElXMLCustomFormatter)null);
                }
                ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(AXAdESVerifier.LastCertificateValidity);
                ASignature.ReasonCode = CryptoHelpers.PassThroughInt(AXAdESVerifier.LastCertificateValidityReason);
                if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !IgnoreChainValidationErrors) {
                    ValueUtilities.ThrowError("Operation failed");
                }
            } catch (SecureBlackboxErrorBase) {
                throw;
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
            ValidationDataAdded = true;
        }

        /// <summary>
        /// Adds validation data for existing timestamps; only XAdES versions 3 and 4 are accepted.
        /// </summary>
        protected internal void AddTimestampValidationData(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            try {
                if (AXAdESVerifier.XAdESVersion != 3 && AXAdESVerifier.XAdESVersion != 4) {
                    ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES version");
                }
                if (ASignature.IsVersion4) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (IncludeKnownRevocationInfo) {
                    AXAdESVerifier.AddTimestampValidationData((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs, "", (SBXMLCore.TElXMLCustomFormatter)null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else {
                    validity = AXAdESVerifier.AddTimestampValidationData(TimestampValidationDataDetails, (SBXMLCore.TElXMLCustomFormatter)null);
                }
                ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(AXAdESVerifier.LastCertificateValidity);
                ASignature.ReasonCode = CryptoHelpers.PassThroughInt(AXAdESVerifier.LastCertificateValidityReason);
                if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !IgnoreChainValidationErrors) {
                    ValueUtilities.ThrowError("Operation failed");
                }
            } catch (SecureBlackboxErrorBase) {
                throw;
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
            ValidationDataAdded = true;
        }

        /// <summary>
        /// Same structure as AddTimestampValidationData, using the generic validation-data call and
        /// AnyValidationDataDetails.
        /// </summary>
        protected internal void AddAnyValidationData(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature) {
            try {
                if (AXAdESVerifier.XAdESVersion != 3 && AXAdESVerifier.XAdESVersion != 4) {
                    ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES version");
                }
                if (ASignature.IsVersion4) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (IncludeKnownRevocationInfo) {
                    AXAdESVerifier.AddAnyValidationData((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs, "", (SBXMLCore.TElXMLCustomFormatter)null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else {
                    validity = AXAdESVerifier.AddAnyValidationData((SBX509.TElX509Certificate)null, "", AnyValidationDataDetails, (SBXMLCore.TElXMLCustomFormatter)null);
                }
                ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(AXAdESVerifier.LastCertificateValidity);
                ASignature.ReasonCode = CryptoHelpers.PassThroughInt(AXAdESVerifier.LastCertificateValidityReason);
                if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !IgnoreChainValidationErrors) {
                    ValueUtilities.ThrowError("Operation failed");
                }
            } catch (SecureBlackboxErrorBase) {
                throw;
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
            ValidationDataAdded = true;
        }

        /// <summary>
        /// Raises a signature to a target level, or adds selected validation data. For example,
        /// UpgradeKind 1280 (256 + 1024) has level 0 and adds references, then timestamp validation
        /// data.
        /// </summary>
        protected internal void Upgrade(SBXMLAdESIntf.TElXAdESVerifier AXAdESVerifier, XadesSignatureConfig ASignature, int UpgradeKind) {
            // The low byte is the target level; bits 256, 512, 1024 and 2048 are only used when
            // that level is zero.
            int level = UpgradeKind & 255;
            if (level == 0) {
                if ((UpgradeKind & 256) > 0) {
                    AddValidationDataRefs(AXAdESVerifier, ASignature);
                }
                if ((UpgradeKind & 512) > 0) {
                    AddValidationDataValues(AXAdESVerifier, ASignature);
                }
                if ((UpgradeKind & 1024) > 0) {
                    AddTimestampValidationData(AXAdESVerifier, ASignature);
                }
                if ((UpgradeKind & 2048) > 0) {
                    AddAnyValidationData(AXAdESVerifier, ASignature);
                }
                return;
            }
            if (!TspHelpers.IsAllowedChar(level)) {
                ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES level");
            }
            // Levels in code set A or B need version 3 or 4, and version 3 is upgraded to 1.4.1
            // before the forms are compared.
            if (TspHelpers.IsCodeSetA(level) || TspHelpers.IsCodeSetB(level)) {
                if (AXAdESVerifier.XAdESVersion != 3 && AXAdESVerifier.XAdESVersion != 4) {
                    ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES version");
                }
                if (AXAdESVerifier.XAdESVersion == 3) {
                    AXAdESVerifier.UpgradeToXAdESv141();
                }
            }
            short currentForm;
            short targetForm = XmlSignatureHelper.ParseXAdESForm(level, ASignature.XAdESVersionEnum);
            currentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(AXAdESVerifier.XAdESForm);
            // Nothing happens when the current form already meets or passes the target.
            if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) {
                return;
            }
            if (ASignature.IsVersion4) {
                AXAdESVerifier.UpgradeToXAdESv141();
            }
            // Each block below raises the form by one step and stops once the target is reached.
            // For example, from form 2 toward form 7 outside set A, it adds a type-12 timestamp,
            // refs, then with RefsTimestampType 0 types 14 and 13, then values.
            if (currentForm == 1 || currentForm == 2 || currentForm == 3) {
                AddTimestamp(AXAdESVerifier, ASignature, 12);
                currentForm = (short)4;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) {
                    return;
                }
            }
            // Code set A levels skip the reference step but still advance the form counter to 5.
            if (currentForm == 4) {
                if (!TspHelpers.IsCodeSetA(level)) {
                    // An unset validation moment (DateTime.MinValue) is replaced by the current
                    // UTC time before references are collected.
                    if (StreamUtils.IsNotNull(AXAdESVerifier) && SBDateUtils.__Global.DateTimeEquals(AXAdESVerifier.ValidationMoment, System.DateTime.MinValue)) {
                        AXAdESVerifier.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                    AddValidationDataRefs(AXAdESVerifier, ASignature);
                }
                currentForm = (short)5;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) {
                    return;
                }
            }
            if (currentForm == 5) {
                if (!TspHelpers.IsCodeSetA(level)) {
                    if (RefsTimestampType == 2 || RefsTimestampType == 0) {
                        AddTimestamp(AXAdESVerifier, ASignature, 14);
                    }
                    if (RefsTimestampType == 1 || RefsTimestampType == 0) {
                        AddTimestamp(AXAdESVerifier, ASignature, 13);
                    }
                }
                currentForm = (short)6;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) {
                    return;
                }
            }
            // Code set A levels add timestamp validation data before the values; all levels add
            // the values.
            if (currentForm == 6) {
                if (TspHelpers.IsCodeSetA(level)) {
                    AddTimestampValidationData(AXAdESVerifier, ASignature);
                }
                AddValidationDataValues(AXAdESVerifier, ASignature);
                currentForm = (short)7;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) {
                    return;
                }
            }
            // The final step adds an archive timestamp (type 7), followed by timestamp validation
            // data for code set A levels.
            if (currentForm == 7) {
                AddTimestamp(AXAdESVerifier, ASignature, 7);
                if (TspHelpers.IsCodeSetA(level)) {
                    AddTimestampValidationData(AXAdESVerifier, ASignature);
                }
            }
        }

        /// <summary>
        /// Points the shared client at a fixed built-in service and returns it. Used only when a
        /// profile needs timestamps and TimestampHashOid is empty.
        /// </summary>
        protected internal SBTSPClient.TElCustomTSPClient GetDefaultTSPClient() {
            TspClient.Configure("https://freetsa.org/tsr", TspHashAlgorithmName, "", 28932);
            SBTSPClient.TElCustomTSPClient client = TspClient;
            return client;
        }

        /// <summary>
        /// Returns the shared client configured for TimestampHashOid. The value must start with an
        /// http, https or virtual scheme prefix, compared without regard to case, or code 1048584
        /// is thrown.
        /// </summary>
        protected internal SBTSPClient.TElCustomTSPClient GetTSPClient() {
            SBTSPClient.TElCustomTSPClient client = null;
            if (SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "http://", true) || SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "https://", true) || SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "virtual://", true)) {
                TspClient.Configure(TimestampHashOid, TspHashAlgorithmName, "", 28932);
                client = TspClient;
            } else {
                ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
            }
            return client;
        }

        /// <summary>
        /// For the ES.Factura profile with X509 key data, changes IncludeDataParams from 13 to 8.
        /// Other values and profiles are left alone.
        /// </summary>
        protected internal void ApplyProfilePrepareSignature(SBXMLSig.TElXMLSigner ASigner) {
            if (ValueUtilities.IsNullOrEmptyString(CertificateFilterValue)) {
                return;
            }
            if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "ES.Factura", true) && ASigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) {
                SBXMLSec.TElXMLKeyInfoX509Data x509Data = ASigner.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
                if (x509Data.IncludeDataParams == 13) {
                    x509Data.IncludeDataParams = 8;
                }
            }
        }

        /// <summary>
        /// Raises version 3 to 4 for the eight XAdES.BASELINE profile names, compared without
        /// regard to case. Other versions, profiles or a null signer are left unchanged.
        /// </summary>
        protected internal void ApplyProfileChangeXAdESVersion(SBXMLAdESIntf.TElXAdESSigner AXAdESSigner) {
            if (ValueUtilities.IsNullOrEmptyString(CertificateFilterValue) || !StreamUtils.IsNotNull(AXAdESSigner)) {
                return;
            }
            if (AXAdESSigner.XAdESVersion != 3) {
                return;
            }
            if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-B", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-T", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-B", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-T", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-LTA", true)) {
                AXAdESSigner.XAdESVersion = 4;
            }
        }

        /// <summary>
        /// Applies profile rules after the generic signer setup and before Generate: form
        /// remapping, a default timestamp client, ES.Factura role and policy defaults, fixed policy
        /// identifiers for the BR.AD_R profiles, and reference timestamp settings.
        /// </summary>
        protected internal void ApplyProfilePrepareXAdES(SBXMLAdESIntf.TElXAdESSigner AXAdESSigner) {
            XAdESSignatureHandler.ProfileSigningContext ctx = default(XAdESSignatureHandler.ProfileSigningContext);
            XadesSignatureConfig sig;
            int included;
            ctx.AXAdESSigner = AXAdESSigner;
            if (ValueUtilities.IsNullOrEmptyString(CertificateFilterValue) || !StreamUtils.IsNotNull(ctx.AXAdESSigner)) {
                return;
            }
            sig = (XadesSignatureConfig)ActiveNewSignature;
            string profile = CertificateFilterValue;
            // Forms are remapped only when the signer is at form 2, so a form already chosen from
            // another level is kept.
            if (ctx.AXAdESSigner.XAdESForm == 2) {
                if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true)) {
                    ctx.AXAdESSigner.XAdESForm = 3;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true)) {
                    ctx.AXAdESSigner.XAdESForm = 4;
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true)) {
                    ctx.AXAdESSigner.XAdESForm = 5;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)) {
                    ctx.AXAdESSigner.XAdESForm = 7;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)) {
                    ctx.AXAdESSigner.XAdESForm = 8;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true)) {
                    ctx.AXAdESSigner.XAdESForm = 9;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true)) {
                    ctx.AXAdESSigner.XAdESForm = 11;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)) {
                    ctx.AXAdESSigner.XAdESForm = 15;
                } else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)) {
                    ctx.AXAdESSigner.XAdESForm = 16;
                }
            }
            // Timestamped profiles get a client only when the signer has none yet, using the
            // built-in default when TimestampHashOid is empty.
            if (!StreamUtils.IsNotNull(ctx.AXAdESSigner.TSPClient) && (
                SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))) {
                if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid)) {
                    ctx.AXAdESSigner.TSPClient = GetDefaultTSPClient();
                } else {
                    ctx.AXAdESSigner.TSPClient = GetTSPClient();
                }
            }
            // ES.Factura defaults apply field by field: the role is added only without any
            // configured role, and the policy id, description and hash only where the config
            // leaves them empty.
            if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true)) {
                if (ValueUtilities.IsNullOrEmptyString(sig.ClaimedRoleText) && ValueUtilities.IsNullOrEmptyString(sig.ClaimedRolesXmlText)) {
                    included = ctx.AXAdESSigner.Included;
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(ctx.AXAdESSigner.XAdESForm)) {
                        included |= 4;
                        ctx.AXAdESSigner.SignerRoleV2.ClaimedRoles.AddText(ctx.AXAdESSigner.XAdESVersion, sig.GetTmpXMLDocument(), "emisor");
                    } else {
                        included |= 1;
                        ctx.AXAdESSigner.SignerRole.ClaimedRoles.AddText(ctx.AXAdESSigner.XAdESVersion, sig.GetTmpXMLDocument(), "emisor");
                    }
                    ctx.AXAdESSigner.Included = included;
                }
                if (ValueUtilities.IsNullOrEmptyString(sig.SigPolicyIdentifier)) {
                    ctx.AXAdESSigner.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
                    ctx.AXAdESSigner.PolicyId.SigPolicyId.IdentifierQualifier = 1;
                }
                if (ValueUtilities.IsNullOrEmptyString(sig.PolicyDescriptionText)) {
                    ctx.AXAdESSigner.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";
                }
                // An empty policy hash is replaced by digest method 1 with a fixed built-in digest
                // value.
                byte[] policyHash = sig.PolicyHashBytes;
                int policyHashLength = policyHash != null ? policyHash.Length : 0;
                if (policyHashLength == 0) {
                    ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
                    ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
                }
            }
            // Each BR.AD_R profile name selects its own policy identifier, URI and hex hash
            // through SetPolicyIdentifier; unknown names with that prefix get none.
            if (SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true)) {
                if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17");
                } else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)) {
                    SetPolicyIdentifier(ref ctx, "2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml", "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0");
                }
            }
            // These profiles force reference timestamp type 3 and zero refs details, overriding
            // the values SetupXAdESSigner wrote.
            if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)) {
                ctx.AXAdESSigner.ReferenceTimestampType = 3;
                ctx.AXAdESSigner.ValidationDataRefsDetails = 0;
            }
        }

        /// <summary>
        /// Adds data object formats for every signer reference and, for ES.Factura, a reference to
        /// KeyInfo. It runs on the signer's references.
        /// </summary>
        protected internal void ApplyProfileBeforeSign(SBXMLSig.TElXMLSigner ASigner, SBXMLAdESIntf.TElXAdESSigner AXAdESSigner) {
            XadesSignatureConfig sig = (XadesSignatureConfig)ActiveNewSignature;
            SBXMLSec.TElXMLReference reference;
            SignedXmlReference dataRef;
            SBXMLAdES.TElXMLDataObjectFormat format;
            string keyInfoUri;
            int index;
            bool found;
            bool hasPrecomputed = false;
            // Finds out whether any DataObjects entry is precomputed; a single hit is enough, so
            // the loop breaks at the first one.
            int last = DataObjects.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    dataRef = DataObjects.GetReference(index);
                    if (dataRef.IsPrecomputed) {
                        hasPrecomputed = true;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            // Formats are generated only when the XAdES signer exists, nothing is precomputed and
            // the config has no formats, and then only for code set A levels, ES.Factura, BR.AD_R
            // profiles or any XAdES.BASELINE profile.
            if (!(StreamUtils.IsNotNull(AXAdESSigner) && !hasPrecomputed && sig.FDataObjectFormats.Count == 0) ? false : !(!(!(!(!(!(!(!(!(!TspHelpers.IsCodeSetA(sig.SignatureLevelValue) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "ES.Factura", true) : true) ? SBStrUtils.__Global.StringStartsWith(CertificateFilterValue, "BR.AD_R", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-B", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-T", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-LT", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-LTA", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-B", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-T", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-LT", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.BASELINE-E-LTA", true) : true) {
                last = ASigner.References.Count - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        reference = ASigner.References[index];
                        if (SBStrUtils.__Global.StringIsEmpty(reference.ID)) {
                            // References without an id receive "Reference-" plus a random number,
                            // so each format's ObjectReference has something to point at.
                            reference.ID = "Reference-" + ValueUtilities.LongToString((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
                        }
                        format = new SBXMLAdES.TElXMLDataObjectFormat(AXAdESSigner.XAdESVersion);
                        AXAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
                        format.ObjectReference = "#" + reference.ID;
                        format.MimeType = "text/xml";
                        // Only the first reference's format gets a description, and only under
                        // ES.Factura.
                        if (!SBStrUtils.__Global.StringEquals(CertificateFilterValue, "ES.Factura", true) ? false : index == 0) {
                            format.Description = "Factura electrónica";
                        }
                        index++;
                    } while (index != last);
                }
            }
            // ES.Factura requires a reference to KeyInfo; an existing one is detected by URI "#"
            // plus the KeyInfo id.
            if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "ES.Factura", true)) {
                found = false;
                if (!SBStrUtils.__Global.StringIsEmpty(ASigner.Signature.KeyInfo.ID)) {
                    keyInfoUri = "#" + ASigner.Signature.KeyInfo.ID;
                    last = ASigner.References.Count - 1;
                    index = 0;
                    if (index <= last) {
                        last++;
                        do {
                            reference = ASigner.References[index];
                            if (reference.URI == keyInfoUri) {
                                found = true;
                                break;
                            }
                            index++;
                        } while (index != last);
                    }
                }
                // When none exists, KeyInfo gets a random "KeyInfo-" id if it has none, and a new
                // reference to it is appended.
                if (!found) {
                    if (SBStrUtils.__Global.StringIsEmpty(ASigner.Signature.KeyInfo.ID)) {
                        ASigner.Signature.KeyInfo.ID = "KeyInfo-" + ValueUtilities.LongToString((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
                    }
                    keyInfoUri = "#" + ASigner.Signature.KeyInfo.ID;
                    reference = new SBXMLSec.TElXMLReference();
                    ASigner.References.Add(reference);
                    // The digest method is copied from References[0], so at least one reference
                    // must exist before this point.
                    reference.DigestMethod = ASigner.References[0].DigestMethod;
                    reference.URI = keyInfoUri;
                }
            }
        }

        /// <summary>
        /// Profile hook after signing; it currently makes no changes.
        /// </summary>
        protected internal void ApplyProfileAfterSign(SBXMLSig.TElXMLSigner Signer) {
        }

        /// <summary>
        /// Reads a handler setting by name, ignoring case, and defers unknown names to the base
        /// class. Flag and mode settings are turned back into text by the matching
        /// XmlSignatureHelper formatters.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "HMACKey")) {
                result = GetConverter().FormatString(SBXMLUtils.__Global.ConvertToBase64String(HmacKey));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "HMACOutputLength")) {
                result = GetConverter().FormatLong(HmacOutputLength);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignaturePrefix")) {
                result = GetConverter().FormatString(SignaturePrefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ExclusiveCanonicalizationPrefix")) {
                result = GetConverter().FormatString(ExclusiveCanonicalizationPrefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "UseCustomTransformOrder")) {
                result = GetConverter().FormatBool(UseCustomTransformOrder);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "XAdESPrefix")) {
                result = GetConverter().FormatString(XAdesPrefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "XAdESv141Prefix")) {
                result = GetConverter().FormatString(XAdesV141Prefix);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceHashAlgorithm")) {
                result = GetConverter().FormatString(SignedPropertiesReferenceHashAlgorithm);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceIndex")) {
                result = GetConverter().FormatLong(SignedPropertiesReferenceIndex);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceCanonicalizationMethod")) {
                result = GetConverter().FormatLong(SignedPropertiesReferenceCanonicalizationMethod);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList")) {
                result = GetConverter().FormatString(SignedPropertiesReferenceInclusivePrefixes);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertificatesHashAlgorithm")) {
                result = GetConverter().FormatString(SigningCertificatesHashAlgorithm);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "RefsTimestampType")) {
                result = GetConverter().FormatString(XmlSignatureHelper.FormatSigAndRefsMode(RefsTimestampType));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsHashAlgorithm")) {
                result = GetConverter().FormatString(ValidationDataRefsHashAlgorithm);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsDetails")) {
                result = GetConverter().FormatString(XmlSignatureHelper.FormatCertificateInclusionFlags(ValidationDataRefsDetails));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataValuesDetails")) {
                result = GetConverter().FormatString(XmlSignatureHelper.FormatCertificateStorageFlags(ValidationDataValuesDetails));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampValidationDataDetails")) {
                result = GetConverter().FormatString(XmlSignatureHelper.FormatRevocationInclusionFlags(TimestampValidationDataDetails));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "AnyValidationDataDetails")) {
                result = GetConverter().FormatString(XmlSignatureHelper.FormatRevocationInclusionFlags(AnyValidationDataDetails));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampCanonicalizationMethod")) {
                result = GetConverter().FormatLong(TimestampCanonicalizationMethod);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure")) {
                result = GetConverter().FormatBool(IgnoreTimestampFailure);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature")) {
                result = GetConverter().FormatBool(IncludeKnownRevocationInfo);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "AddAllDataObjectsTimestamp")) {
                result = GetConverter().FormatBool(AddAllDataObjectsTimestamp);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeFormat")) {
                result = GetConverter().FormatString(SBXMLUtils.__Global.DateTimeFormatToString(FSigningTimeFormat));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeZoneOffset")) {
                result = GetConverter().FormatLong(SigningTimeZoneOffset);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeIsUTC")) {
                result = GetConverter().FormatBool(SigningTimeIsUtc);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertificatesChain")) {
                int[] chain = SigningCertificatesChain;
                int chainLength = chain != null ? chain.Length : 0;
                if (chainLength == 0) {
                    if (UseAllSigningCertificates) {
                        result = GetConverter().FormatString("all");
                    } else {
                        result = GetConverter().FormatString("none");
                    }
                } else {
                    result = GetConverter().FormatIntArray(SigningCertificatesChain);
                }
            } else {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Writes a handler setting by name, ignoring case, and defers unknown names to the base
        /// class. Hash names are checked, and flag parsers receive the current value as their
        /// fallback.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (ValueUtilities.EqualsIgnoreCase(name, "HMACKey")) {
                HmacKey = GetConverter().ParseBytesValueOr(value, ValueUtilities.EmptyBytes());
            } else if (ValueUtilities.EqualsIgnoreCase(name, "HMACOutputLength")) {
                HmacOutputLength = GetConverter().ParseIntValueOr(value, -1);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignaturePrefix")) {
                SignaturePrefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ExclusiveCanonicalizationPrefix")) {
                ExclusiveCanonicalizationPrefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "UseCustomTransformOrder")) {
                UseCustomTransformOrder = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "XAdESPrefix")) {
                XAdesPrefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "XAdESv141Prefix")) {
                XAdesV141Prefix = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceHashAlgorithm")) {
                SignedPropertiesReferenceHashAlgorithm = TspHelpers.CheckHashAlgorithm(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceIndex")) {
                SignedPropertiesReferenceIndex = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceCanonicalizationMethod")) {
                SignedPropertiesReferenceCanonicalizationMethod = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList")) {
                SignedPropertiesReferenceInclusivePrefixes = GetConverter().FormatRaw(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertificatesHashAlgorithm")) {
                SigningCertificatesHashAlgorithm = TspHelpers.CheckHashAlgorithm(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "RefsTimestampType")) {
                RefsTimestampType = XmlSignatureHelper.ParseSigAndRefsMode(GetConverter().FormatRaw(value), RefsTimestampType);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsHashAlgorithm")) {
                ValidationDataRefsHashAlgorithm = TspHelpers.CheckHashAlgorithm(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsDetails")) {
                ValidationDataRefsDetails = XmlSignatureHelper.ParseCertificateInclusionFlags(GetConverter().FormatRaw(value), ValidationDataRefsDetails);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataValuesDetails")) {
                ValidationDataValuesDetails = XmlSignatureHelper.ParseCertificateStorageFlags(GetConverter().FormatRaw(value), ValidationDataValuesDetails);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampValidationDataDetails")) {
                TimestampValidationDataDetails = XmlSignatureHelper.ParseRevocationInclusionFlags(GetConverter().FormatRaw(value), TimestampValidationDataDetails);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "AnyValidationDataDetails")) {
                AnyValidationDataDetails = XmlSignatureHelper.ParseRevocationInclusionFlags(GetConverter().FormatRaw(value), AnyValidationDataDetails);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampCanonicalizationMethod")) {
                TimestampCanonicalizationMethod = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure")) {
                IgnoreTimestampFailure = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature")) {
                IncludeKnownRevocationInfo = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "AddAllDataObjectsTimestamp")) {
                AddAllDataObjectsTimestamp = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeFormat")) {
                FSigningTimeFormat = XmlSignatureHelper.StringToDateTimeFormat(GetConverter().FormatRaw(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeZoneOffset")) {
                SigningTimeZoneOffset = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningTimeIsUTC")) {
                SigningTimeIsUtc = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertificatesChain")) {
                SigningCertificatesChain = ValueUtilities.ResizeInts(SigningCertificatesChain, 0);
                UseAllSigningCertificates = true;
                string mode = ValueUtilities.TrimOrEmpty(GetConverter().FormatRaw(value));
                if (ValueUtilities.EqualsIgnoreCase(mode, "none")) {
                    UseAllSigningCertificates = false;
                } else if (!ValueUtilities.EqualsIgnoreCase(mode, "all")) {
                    SigningCertificatesChain = GetConverter().ParseIntArrayValue(value);
                }
            } else {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// Clears base state first, then restores this handler's defaults and rebuilds its
        /// timestamp client.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            InitializeDefaults();
        }

        /// <summary>
        /// DataObjects is created before InitializeDefaults because that method clears it rather
        /// than creating it.
        /// </summary>
        public XAdESSignatureHandler(object owner, object context) : base(owner, context) {
            FCertificateValidator = null;
            DataObjects = new ReferenceCollection();
            InitializeDefaults();
        }

        /// <summary>
        /// Disposes the timestamp client, any stored validator and the reference collection, then
        /// lets the base class dispose its own members.
        /// </summary>
        public override void DisposeManaged() {
            object obj = TspClient;
            ValueUtilities.DisposeAndNull(ref obj);
            TspClient = (FileTspClient)obj;
            obj = FCertificateValidator;
            ValueUtilities.DisposeAndNull(ref obj);
            FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
            obj = DataObjects;
            ValueUtilities.DisposeAndNull(ref obj);
            DataObjects = (ReferenceCollection)obj;
            base.DisposeManaged();
        }

        /// <summary>
        /// Resets shared settings through this handler's factory instance.
        /// </summary>
        public new static void ResetSettings() {
            ResetSettingsFor(XAdESSignatureHandler.HandlerFactory.Instance4);
        }

        public new static void ReleaseSettings() {
            ReleaseSettingsFor(XAdESSignatureHandler.HandlerFactory.Instance4);
        }

        public override ComponentBase.ValueConverter GetConverter() {
            return XAdESSignatureHandler.HandlerFactory.Instance4;
        }

        /// <summary>
        /// The converter argument is not used; the call always goes to the base session factory's
        /// Open2.
        /// </summary>
        public new static void ResetSettingsFor(ComponentBase.ValueConverter converter) {
            ValidationSession.ValidationSessionFactory.Instance3.Open2();
        }

        /// <summary>
        /// Likewise ignores the converter and calls the base session factory's Close2.
        /// </summary>
        public new static void ReleaseSettingsFor(ComponentBase.ValueConverter converter) {
            ValidationSession.ValidationSessionFactory.Instance3.Close2();
        }

        /// <summary>
        /// Adds the plain role text and then any roles parsed from the role XML, both built for the
        /// signer's XAdES version.
        /// </summary>
        internal static void AddClaimedRoles(ref XAdESSignatureHandler.SigningContext ctx, XadesSignatureConfig CurSignature, SBXMLAdES.TElXMLClaimedRolesList ClaimedRoles) {
            if (!SBStrUtils.__Global.StringIsEmpty(CurSignature.ClaimedRoleText)) {
                ClaimedRoles.AddText(ctx.AXAdESSigner.XAdESVersion, CurSignature.GetTmpXMLDocument(), CurSignature.ClaimedRoleText);
            }
            if (!SBStrUtils.__Global.StringIsEmpty(CurSignature.ClaimedRolesXmlText)) {
                XmlSignatureHelper.SetXAdESAnyTypeListFromXML(CurSignature.ClaimedRolesXmlText, CurSignature.GetTmpXMLDocument(), ClaimedRoles, new SBXMLAdES.TElXMLClaimedRole(ctx.AXAdESSigner.XAdESVersion), "ClaimedRole");
            }
        }

        /// <summary>
        /// Reads back role text only from the first role, and only when its value is an element
        /// node; the whole list is also kept as XML text.
        /// </summary>
        internal static void ReadClaimedRoles(ref XAdESSignatureHandler.VerificationContext ctx, SBXMLAdES.TElXMLClaimedRolesList ClaimedRoles) {
            ctx.Signature.ClaimedRoleText = "";
            if (ClaimedRoles.Count > 0) {
                SBXMLAdES.TElXMLClaimedRole role = (SBXMLAdES.TElXMLClaimedRole)ClaimedRoles[0];
                if (StreamUtils.IsNotNull(role.Value) && role.Value.NodeType == 1) {
                    ctx.Signature.ClaimedRoleText = ((SBXMLCore.TElXMLDOMElement)role.Value).TextContent;
                }
            }
            ctx.Signature.ClaimedRolesXmlText = XmlSignatureHelper.GetXAdESAnyTypeListAsXML(ClaimedRoles);
        }

        /// <summary>
        /// Sets a policy identifier as "urn:oid:" plus the OID (for example "urn:oid:1.2.3") with
        /// identifier qualifier 2, digest method code 3 and the hex hash as bytes, and adds a
        /// type-1 URI qualifier.
        /// </summary>
        internal static void SetPolicyIdentifier(ref XAdESSignatureHandler.ProfileSigningContext ctx, string oid, string policyUri, string policyHashHex) {
            ctx.AXAdESSigner.PolicyId.SigPolicyId.Identifier = "urn:oid:" + oid;
            ctx.AXAdESSigner.PolicyId.SigPolicyId.IdentifierQualifier = 2;
            ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(3);
            ctx.AXAdESSigner.PolicyId.SigPolicyHash.DigestValue = ValueUtilities.HexToBytes(policyHashHex);
            SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(ctx.AXAdESSigner.XAdESVersion);
            ctx.AXAdESSigner.PolicyId.SigPolicyQualifiers.Add(qualifier);
            qualifier.QualifierType = 1;
            qualifier.SigPolicyURI.URI = policyUri;
        }

        /// <summary>
        /// Factory that creates XAdESSignatureHandler components; its single Instance4 also serves
        /// as the value converter returned by GetConverter.
        /// </summary>
        public new class HandlerFactory : ValidationSession.ValidationSessionFactory {
            public static readonly XAdESSignatureHandler.HandlerFactory Instance4 = new XAdESSignatureHandler.HandlerFactory();
            protected internal HandlerFactory() : base() {
            }

            public override System.Type GetComponentType() {
                return typeof(XAdESSignatureHandler);
            }

            public override object CreateComponent(object owner, object context) {
                return new XAdESSignatureHandler(owner, context);
            }

            /// <summary>
            /// Open2 and Close2 route back to the handler's static methods, which call the base
            /// session factory.
            /// </summary>
            public override void Open2() {
                XAdESSignatureHandler.ResetSettingsFor(this);
            }

            public override void Close2() {
                XAdESSignatureHandler.ReleaseSettingsFor(this);
            }
        }

        /// <summary>
        /// Holds the signer for the static role helper called from SetupXAdESSigner; it is passed
        /// by ref.
        /// </summary>
        internal struct SigningContext {
            public SBXMLAdESIntf.TElXAdESSigner AXAdESSigner;
        }

        /// <summary>
        /// Holds the signer for SetPolicyIdentifier while ApplyProfilePrepareXAdES runs.
        /// </summary>
        internal struct ProfileSigningContext {
            public SBXMLAdESIntf.TElXAdESSigner AXAdESSigner;
        }

        /// <summary>
        /// Holds the config that ReadClaimedRoles fills during ExtractXAdESInfo.
        /// </summary>
        internal struct VerificationContext {
            public XadesSignatureConfig Signature;
        }
    }
}
