/*
 * Verifies the signatures in a PDF document. The document is opened with on-the-fly decryption,
 * and each signature becomes a record in a list. For every signature that uses the advanced
 * public-key handler, the code gathers its certificates, CRLs and OCSP responses, checks the
 * signature, its timestamps, the signer chain and the qualified status, and stores numeric
 * results. When the owner is a TFN component, events go to it, and it can decline signature, chain
 * or timestamp checks by changing one-element bool arrays. Verify and GetSignedVersion open the
 * document first and close it in a finally block. The per-signature fields are overwritten on
 * every loop pass, so after Verify the getters describe the last signature handled.
 */
using System;
using System.IO;
using nsoftware.SecureBlackbox;

namespace sbx200d {
    /// <summary>
    /// Verifier state for one PDF input: settings live in validation and qualifiedChecker, while
    /// the result fields below are rewritten each time the Verify loop moves to the next signature.
    /// </summary>
    [CK("PDFVerifier", 2051, "")]
    public class TFT : Tug {
        /// <summary>
        /// Set only when the owner passed to the constructor is a TFN; every event forward checks
        /// it for null, so with any other owner nothing is reported and no validation flag can be
        /// changed.
        /// </summary>
        protected TFN component;
        /// <summary>
        /// Holds the chain-validation settings, the CRL collection used by PrepareValidator, and
        /// the chain result values read by the public getters.
        /// </summary>
        protected ie validation;
        /// <summary>
        /// The empty DateTime means "not set"; when set, it becomes the handler's ValidationMoment
        /// and overrides every other source of the chain validation time.
        /// </summary>
        protected DateTime validationMoment;
        /// <summary>
        /// Copied from the handler's UsePSS only after a signature check finishes without an
        /// exception; read back through the PSSUsed setting name.
        /// </summary>
        protected bool pssUsed;
        /// <summary>
        /// One record per document signature, filled in document order before any signature is
        /// checked, so index n here matches get_Signatures(n).
        /// </summary>
        protected Tue signatures;
        /// <summary>
        /// Null until the Verify loop starts; afterwards it points at the record in signatures for
        /// the signature being checked, or the last one checked.
        /// </summary>
        protected TuL currentSignature;
        /// <summary>
        /// Reset to 1 for each signature, then set to 0 when Validate and IsDocumentSigned both
        /// succeed, 2 when either returns false, 4 when validation throws, and 3 when the check was
        /// declined and no signer certificate exists.
        /// </summary>
        protected int signatureValidity;
        /// <summary>
        /// Set to true when Verify starts and cleared by any signature whose code is not 0,
        /// including a signature with another handler type, which keeps code 1.
        /// </summary>
        protected bool allSignaturesValid;
        /// <summary>
        /// Copy of the signer certificate of the signature being handled; left null when the
        /// handler has no signer certificate.
        /// </summary>
        protected dM signingCertificate;
        /// <summary>
        /// Certificates, CRLs and OCSP responses gathered from the current handler, covering both
        /// its own revocation info and its DSS revocation info.
        /// </summary>
        protected iF signatureCertificates;
        protected iV signatureCRLs;
        protected iq signatureOCSPs;
        /// <summary>
        /// TSA certificate copy; it is replaced for each timestamp, so after the loop it belongs to
        /// the last timestamp examined.
        /// </summary>
        protected dM timestampCertificate;
        /// <summary>
        /// A single object reused for every timestamp of every signature and refilled on each pass.
        /// </summary>
        protected iB timestampInfo;
        /// <summary>
        /// Null until a timestamp is handled; after that it refers to timestampInfo itself, not to
        /// a separate copy.
        /// </summary>
        protected iB lastTimestamp;
        protected string extraData;
        protected ZT qualifiedChecker;
        /// <summary>
        /// Creates a new document in dob, wires its callbacks, runs the before and after hooks
        /// around Open(doc), and on any failure passes dob and doy through ga.L before reporting
        /// the error with a fixed message.
        /// </summary>
        protected void OpenDocument() {
            TFT self = this;
            ((TuC)self).c();
            dob = new SBPDF.TElPDFDocument();
            try {
                // Decryption-info and temporary-stream requests are hooked before Open because the
                // document may need them while it is being opened.
                dob.DecryptionMode = SBPDF.TSBPDFDecryptionMode.OnTheFly;
                dob.OwnActivatedSecurityHandlers = true;
                dob.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(n);
                // The same handler d is attached to both the document and its underlying PDF file,
                // so temporary streams requested by either object go through one method.
                dob.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.d);
                dob.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.d);
                // The hook receives the document before Open, so any settings it changes apply to
                // the load itself.
                self.P(0, 
                    "PDFVerifier.BeforeOpenDocument.PDFDocument", 
                    dob);
                dob.Open(doc);
                self.P(0, 
                    "PDFVerifier.AfterOpenDocument.PDFDocument", 
                    dob);
            } catch (Exception ex) {
                // On failure both dob and doy go through ga.L and the results are stored back, so
                // neither field keeps its old object after the error is reported.
                object obj = dob;
                ga.L(ref obj);
                dob = (SBPDF.TElPDFDocument)obj;
                obj = doy;
                ga.L(ref obj);
                doy = (SBCustomCertStorage.TElCustomCertStorage)obj;
                ((TuC)self).P();
                Cj.s(ex, "Failed to load the file");
            }
        }
        
        /// <summary>
        /// Closes the document and then, in the finally block, handles dob and doy the same way as
        /// a failed OpenDocument. This runs even when Close throws, so a later OpenDocument starts
        /// from the same field state.
        /// </summary>
        protected void CloseDocument() {
            TFT self = this;
            try {
                dob.Close(false);
            } finally {
                object obj = dob;
                ga.L(ref obj);
                dob = (SBPDF.TElPDFDocument)obj;
                obj = doy;
                ga.L(ref obj);
                doy = (SBCustomCertStorage.TElCustomCertStorage)obj;
                ((TuC)self).P();
                ((TuC)self).I();
            }
        }
        
        /// <summary>
        /// Fills the per-signature fields from one handler. It copies the signer and TSA
        /// certificates and flags the record when a timestamp exists. It then rebuilds the
        /// certificate, CRL and OCSP lists, putting the handler's own revocation data first and the
        /// DSS data after it.
        /// </summary>
        protected void CollectSignatureInfo(
                    SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler) {
            // The previous signer certificate is passed through ga.L first, so a signature without
            // one does not show the earlier signature's certificate.
            object obj = signingCertificate;
            ga.L(ref obj);
            signingCertificate = (dM)obj;
            if (handler.GetSignerCertificate() != null) {
                signingCertificate = new dM();
                handler.GetSignerCertificate().Clone(signingCertificate.ai_, true);
                currentSignature.Y = signingCertificate.ih();
            }
            obj = timestampCertificate;
            ga.L(ref obj);
            timestampCertificate = (dM)obj;
            timestampInfo.I();
            // Clearing lastTimestamp means a signature whose timestamps are never handled reports
            // none, even when an earlier signature had one.
            lastTimestamp = null;
            SBX509.TElX509Certificate tsaCertificate;
            // Only the first CMS signature is read; the TSA certificate comes from its first
            // timestamp, and dnq records whether that signature has any timestamps at all.
            if (handler.CMS.SignatureCount > 0) {
                if (handler.CMS[0].TimestampCount > 0 && 
                    !(handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate() == null)) {
                    tsaCertificate = handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate();
                    if (tsaCertificate != null) {
                        timestampCertificate = new dM();
                        tsaCertificate.Clone(timestampCertificate.ai_, true);
                    }
                }
                currentSignature.dnq = handler.CMS[0].TimestampCount > 0;
            } else currentSignature.dnq = false;
            currentSignature.dnr = ZR.be(handler.HashAlgorithm);
            id.g(handler.Certificates, signatureCertificates, true);
            // The CRL list is cleared, then filled from RevocationInfo and then DSSRevocationInfo,
            // so entries from both sources appear in that order.
            signatureCRLs.Clear();
            // Loop pattern used throughout: last starts at count-1, is skipped when negative, and
            // then becomes count. With 3 CRLs the index takes 0, 1 and 2 and stops at 3; with 0
            // CRLs, last is -1 and the body never runs.
            int last = handler.RevocationInfo.CRLCount - 1;
            int index = 0;
            iT crl;
            if (index <= last) {
                last += 1;
                do {
                    crl = new iT();
                    // If Assign throws, the new entry goes through ga.L and the exception is
                    // rethrown, so a half-built entry is never added to the list.
                    try {
                        crl.J.Assign(handler.RevocationInfo[index]);
                    } catch (Exception) {
                        obj = crl;
                        ga.L(ref obj);
                        crl = (iT)obj;
                        throw;
                    }
                    signatureCRLs.y(crl);
                    index += 1;
                } while (index != last);
            }
            last = handler.DSSRevocationInfo.CRLCount - 1;
            index = 0;
            if (index <= last) {
                last += 1;
                do {
                    crl = new iT();
                    try {
                        crl.J.Assign(handler.DSSRevocationInfo[index]);
                    } catch (Exception) {
                        obj = crl;
                        ga.L(ref obj);
                        crl = (iT)obj;
                        throw;
                    }
                    signatureCRLs.y(crl);
                    index += 1;
                } while (index != last);
            }
            signatureOCSPs.Clear();
            // One response object serves as the parse buffer for every OCSP entry; each pass loads
            // new bytes into it and assigns it into a fresh iS entry. The finally block handles it
            // even when loading fails.
            SBOCSPClient.TElOCSPResponse response = new 
                SBOCSPClient.TElOCSPResponse();
            try {
                last = handler.RevocationInfo.
                    OCSPResponseCount - 1;
                index = 0;
                iS ocsp;
                if (index <= last) {
                    last += 1;
                    do {
                        SBOCSPClient.TElOCSPResponse target = response;
                        // The response bytes are fetched twice, once as data and once for the
                        // length. A null result gives a size of 0 rather than a null dereference.
                        byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
                        int offset = 0;
                        byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(index);
                        int size;
                        if (sizeSource != null) size = sizeSource.Length; else {
                            size = 0;
                        }
                        target.Load(data, offset, size);
                        ocsp = new iS();
                        try {
                            ocsp.i.Assign(response);
                        } catch (Exception) {
                            obj = ocsp;
                            ga.L(ref obj);
                            ocsp = (iS)obj;
                            throw;
                        }
                        signatureOCSPs.y(ocsp);
                        index += 1;
                    } while (index != last);
                }
                last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last) {
                    last += 1;
                    do {
                        SBOCSPClient.TElOCSPResponse target = response;
                        byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
                        int offset = 0;
                        byte[] sizeSource = handler.DSSRevocationInfo.get_OCSPResponses(index);
                        int size;
                        if (sizeSource != null) size = sizeSource.Length; else {
                            size = 0;
                        }
                        target.Load(data, offset, size);
                        ocsp = new iS();
                        try {
                            ocsp.i.Assign(response);
                        } catch (Exception) {
                            obj = ocsp;
                            ga.L(ref obj);
                            ocsp = (iS)obj;
                            throw;
                        }
                        signatureOCSPs.y(ocsp);
                        index += 1;
                    } while (index != last);
                }
            } finally {
                obj = response;
                ga.L(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }
        }
        
        /// <summary>
        /// Gets the shared validator ready for one signature. It copies the chain settings into the
        /// handler and clears everything the validator learned from the previous signature. It then
        /// feeds the validator this handler's certificates, CRLs and OCSP responses from both
        /// revocation sources.
        /// </summary>
        protected void PrepareValidator(
                    SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, 
                    SBCertValidator.TElX509CertificateValidator validator) {
            handler.ForceCompleteChainValidation = validation.Aq();
            handler.IgnoreChainValidationErrors = validation.AK();
            handler.OfflineMode = validation.AP();
            // Deep validation is switched off on the handler whatever the settings say.
            handler.DeepValidation = false;
            // An empty validationMoment leaves the handler's own ValidationMoment unchanged.
            if (validationMoment != SBUtils.__Global.EmptyDateTime()) handler.ValidationMoment = validationMoment;
            validation.P();
            // The validator is reused for every signature in Verify, so these clears stop trust,
            // blocking and revocation data from one signature affecting the next.
            validator.ClearTrustedCertificates();
            validator.ClearBlockedCertificates();
            validator.ClearKnownCertificates();
            validator.ClearKnownCRLs();
            validator.ClearKnownOCSPResponses();
            validation.a(validator);
            validator.AddKnownCertificates(handler.Certificates);
            // CRLs are first added to the collection returned by validation.o(), and that
            // collection is passed to the validator as a whole once both sources are in.
            int last = handler.RevocationInfo.CRLCount - 1;
            int index = 0;
            if (index <= last) {
                last += 1;
                do {
                    validation.o().Add(handler.RevocationInfo[index]);
                    index += 1;
                } while (index != last);
            }
            last = handler.DSSRevocationInfo.CRLCount - 1;
            index = 0;
            if (index <= last) {
                last += 1;
                do {
                    validation.o().Add(handler.DSSRevocationInfo[index]);
                    index += 1;
                } while (index != last);
            }
            validator.AddKnownCRLs(validation.o());
            // OCSP responses are loaded into one buffer object, and each one is passed to
            // AddKnownOCSPResponses straight after loading, before the next load overwrites the
            // buffer.
            SBOCSPClient.TElOCSPResponse response = new 
                SBOCSPClient.TElOCSPResponse();
            try {
                last = handler.RevocationInfo.
                    OCSPResponseCount - 1;
                index = 0;
                if (index <= last) {
                    last += 1;
                    do {
                        SBOCSPClient.TElOCSPResponse target = response;
                        byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
                        int offset = 0;
                        byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(index);
                        int size;
                        if (sizeSource != null) size = sizeSource.Length; else {
                            size = 0;
                        }
                        target.Load(data, offset, size);
                        validator.AddKnownOCSPResponses(response);
                        index += 1;
                    } while (index != last);
                }
                last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last) {
                    last += 1;
                    do {
                        SBOCSPClient.TElOCSPResponse target = response;
                        byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
                        int offset = 0;
                        byte[] sizeSource = handler.DSSRevocationInfo.get_OCSPResponses(index);
                        int size;
                        if (sizeSource != null) size = sizeSource.Length; else {
                            size = 0;
                        }
                        target.Load(data, offset, size);
                        validator.AddKnownOCSPResponses(response);
                        index += 1;
                    } while (index != last);
                }
            } finally {
                object obj = response;
                ga.L(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }
        }
        
        protected void FinishValidation() => validation.SH();
        
        /// <summary>
        /// Runs the qualified-status check for one certificate. A null certificate calls w(1) and
        /// returns early. Otherwise it calls w(0) and builds an HTTPS client and a validator only
        /// when the checker's d() and P() ask for them. Both are configured from validation, passed
        /// to x along with validationMoment, and handled in the finally block.
        /// </summary>
        protected void CheckQualifiedStatus(SBX509.TElX509Certificate certificate) {
            // The checker is reset first, so its result never carries over from the previous
            // signature.
            qualifiedChecker.s();
            if (certificate == null) {
                qualifiedChecker.w(1);
                return;
            }
            qualifiedChecker.w(0);
            SBHTTPSClient.TElHTTPSClient httpClient;
            if (qualifiedChecker.d()) httpClient = new SBHTTPSClient.TElHTTPSClient(); else httpClient = null;
            SBCertValidator.TElX509CertificateValidator validator;
            if (qualifiedChecker.P()) validator = new SBCertValidator.TElX509CertificateValidator(); else validator = null;
            try {
                if (httpClient != null) {
                    validation.Q().hd();
                    validation.n(httpClient);
                    validation.P(httpClient);
                    // Automatic certificate validation on the HTTPS client is switched off here;
                    // the client is set up through validation instead.
                    httpClient.AutoValidateCertificates = false;
                    validation.g(true);
                }
                if (validator != null) {
                    // The validator is registered with V here and removed with E in the finally
                    // block, the same pairing Verify uses for its own validator.
                    validation.g().V(validator);
                    validation.a(validator);
                    validator.LookupCRLByNameIfDPNotPresent = true;
                }
                qualifiedChecker.x(certificate, httpClient, validator, validationMoment);
            } finally {
                // Runs even when x throws, so the flag set by g(true) is turned back off and the
                // temporary objects are handled.
                validation.g(false);
                object obj;
                if (validator != null) {
                    validation.g().E(validator);
                    obj = validator;
                    ga.L(ref obj);
                    validator = (SBCertValidator.TElX509CertificateValidator)obj;
                }
                obj = httpClient;
                ga.L(ref obj);
                httpClient = (SBHTTPSClient.TElHTTPSClient)obj;
            }
        }
        
        /// <summary>
        /// Passed to validation as an iL delegate in the constructor. It forwards TLS certificate
        /// checks to the component, and the handler answers by writing into the accept array.
        /// </summary>
        protected void DoTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
            if (component != null) component.FireTLSCertValidate(serverHostname, serverIP, accept);
        }
        
        /// <summary>
        /// Forwards decryption-info requests, with their flag array, to the component; without a
        /// component, the flags stay as the caller set them.
        /// </summary>
        protected override void SY(bool[] flags) {
            if (component != null) component.FireDecryptionInfoNeeded(flags);
        }
        
        protected override void Y(
                    string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound) {
            if (component != null) component.FireRecipientFound(issuer, serialNumber, subjectKeyId, certFound);
        }
        
        /// <summary>
        /// validationMoment is exposed as a string, formatted by ga.w and parsed by ga.y.
        /// </summary>
        public string t() => ga.w(validationMoment);
        
        public void c(string value) => validationMoment = ga.y(value);
        
        /// <summary>
        /// The getters and setters from here on either forward to validation or return fields, so
        /// their values reflect the state left by the last Verify call.
        /// </summary>
        public bool Q() => validation.AP();
        
        public void k(bool value) => validation.hE(value);
        
        public int u() => validation.Am();
        
        public void h(int value) => validation.j(value);
        
        public bool m() => validation.AK();
        
        public void Q(bool value) => validation.hh(value);
        
        public iF w() => validation.h();
        
        public void r(iF value) => validation.o(value);
        
        public iF s() => validation.AA();
        
        public void s(iF value) => validation.n(value);
        
        public iF c() => validation.Al();
        
        public void E(iF value) => validation.I(value);
        
        public iV y() => validation.Ax();
        
        public void f(iV value) => validation.s(value);
        
        public iq n() => validation.Av();
        
        public void dN(iq value) => validation.b(value);
        
        /// <summary>
        /// Returns the live list and record, not copies, so callers see later changes made by
        /// Verify.
        /// </summary>
        public Tue r() => signatures;
        
        public TuL j() => currentSignature;
        
        public dM d() => timestampCertificate;
        
        public iB Z() => lastTimestamp;
        
        public int EL() => signatureValidity;
        
        public bool EE() => allSignaturesValid;
        
        public string Ek() => validation.AJ();

        /// <summary>
        /// Returns an empty string or false while no signature is current, that is, before Verify
        /// reaches its second loop.
        /// </summary>
        public string EO() {
            if (currentSignature != null) return currentSignature.Fj(); else return "";
        }
        
        public string Et() {
            if (currentSignature != null) return currentSignature.XF(); else return "";
        }
        
        public bool EQ() {
            if (currentSignature != null) return currentSignature.Xb(); else return false;
        }
        
        public int Ep() => validation.As();
        
        public int Eu() => validation.AF();
        
        public dM Ex() => signingCertificate;
        
        public iF Ei() => signatureCertificates;
        
        public iV Em() => signatureCRLs;
        
        public iq Ew() => signatureOCSPs;
        
        public bool Es() => validation.Aq();
        
        public void dd(bool value) => validation.hD(value);
        
        /// <summary>
        /// The qualified-status value left by the last CheckQualifiedStatus call; Verify also
        /// stores it in each record as dnu.
        /// </summary>
        public int Ec() => qualifiedChecker.u();
        
        public BP Ey() => validation.Ae();
        
        public Bo EG() => validation.AN();
        
        public BB EB() => validation.Ar();
        
        public iF EA() => validation.u();
        
        public void dj(iF value) => validation.P(value);
        
        public iF En() => validation.L();
        
        public string EF() => extraData;
        
        public void dU(string value) => extraData = value;

        /// <summary>
        /// Resolves a named read-only setting. Names known to validation are tried first, then the
        /// fixed names, then names accepted by Zu.m, then SigCMS and indexed SigCMS[...], and
        /// finally the base class.
        /// </summary>
        protected override string Cv(string name) {
            int index = 0;
            string rest = null;
            if (validation.Cq(name)) return validation.CB(name); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "IgnoreChainValidationErrors", 
                        true)) return Sl().CH(validation.AK()); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "PSSUsed", 
                        true)) return Sl().CH(pssUsed); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "UseDefaultTSLs", 
                        true)) return Sl().CH(qualifiedChecker.g()); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "CustomTSLs", 
                        true)) return Sl().CH(qualifiedChecker.b()); 
            else if (Zu.m(name)) return qualifiedChecker.m(name); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "SigCMS", 
                        true)) {
                // Plain SigCMS reads the current signature and returns an empty string when there
                // is none; the exact-name test runs before the SigCMS[ prefix test, so the plain
                // name never reaches the index parser.
                if (currentSignature != null) return Sl().CH(currentSignature.q); else return "";
            } else if (SBStrUtils.__Global.StringStartsWith(
                        name, 
                        "SigCMS[", 
                        true)) {
                // TaC.H receives the name and the list count, and fills index and rest; the index
                // is then used directly with signatures.V.
                TaC.H(
                    name, 
                    signatures.get_Count(), 
                    ref index, 
                    ref rest);
                return Sl().CH(signatures.V(index).q);
            } else return base.Cv(name);
        }
        
        /// <summary>
        /// Write counterpart of Cv. PSSUsed and SigCMS have no branch here and fall through to the
        /// base class. Unparsable values fall back to the current IgnoreChainValidationErrors
        /// value, or to true for UseDefaultTSLs.
        /// </summary>
        protected override void G(string name, string value) {
            if (validation.Cq(name)) validation.Ci(name, value); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "IgnoreChainValidationErrors", 
                        true)) validation.hh(Sl().c(value, validation.AK())); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "UseDefaultTSLs", 
                        true)) qualifiedChecker.d(Sl().c(value, true)); 
            else if (SBStrUtils.__Global.StringEquals(
                        name, 
                        "CustomTSLs", 
                        true)) qualifiedChecker.E(Sl().n(value)); 
            else base.G(name, value);
        }
        
        /// <summary>
        /// Sets every field to its starting state. Notably, signatureValidity starts at 1 and
        /// allSignaturesValid at false until Verify runs. The TLS callback is attached to
        /// validation right after validation is created.
        /// </summary>
        public TFT(object owner, object data) : base(owner, data) {
            if (owner is TFN) component = (TFN)owner;
            TaC.I();
            validation = new ie();
            validation.V(new iL(DoTLSCertValidate));
            validationMoment = SBUtils.__Global.EmptyDateTime();
            pssUsed = false;
            signatures = new Tue();
            signatureValidity = 1;
            allSignaturesValid = false;
            currentSignature = null;
            signingCertificate = null;
            signatureCertificates = new iF();
            signatureCRLs = new iV();
            signatureOCSPs = new iq();
            timestampCertificate = null;
            timestampInfo = new iB();
            lastTimestamp = null;
            extraData = "";
            qualifiedChecker = new ZT();
            MM.L().j();
        }
        
        /// <summary>
        /// Passes every owned object through ga.L and stores the result back, then calls base.SU
        /// last. lastTimestamp is only set to null, because it refers to timestampInfo, which has
        /// already been handled.
        /// </summary>
        public override void SU() {
            object obj = timestampInfo;
            ga.L(ref obj);
            timestampInfo = (iB)obj;
            obj = signatures;
            ga.L(ref obj);
            signatures = (Tue)obj;
            obj = signingCertificate;
            ga.L(ref obj);
            signingCertificate = (dM)obj;
            obj = signatureCertificates;
            ga.L(ref obj);
            signatureCertificates = (iF)obj;
            obj = signatureCRLs;
            ga.L(ref obj);
            signatureCRLs = (iV)obj;
            obj = signatureOCSPs;
            ga.L(ref obj);
            signatureOCSPs = (iq)obj;
            obj = timestampCertificate;
            ga.L(ref obj);
            timestampCertificate = (dM)obj;
            obj = qualifiedChecker;
            ga.L(ref obj);
            qualifiedChecker = (ZT)obj;
            lastTimestamp = null;
            obj = validation;
            ga.L(ref obj);
            validation = (ie)obj;
            base.SU();
        }
        
        [
        CM("Verify")
        ]
        public void Er() {
            TFT self = this;
            SBX509.TSBCertificateValidity validity;
            validity = default(SBX509.TSBCertificateValidity);
            SBX509.TSBCertificateValidity chainValidity = validity;
            validity = default(SBX509.TSBCertificateValidity);
            SBX509.TSBCertificateValidity tsaValidity = validity;
            int chainReason = 0;
            int tsaReason = 0;
            doi = ga.I();
            // OpenDocument runs before the try, so if opening fails, the finally block with
            // CloseDocument is never entered.
            self.OpenDocument();
            allSignaturesValid = true;
            // One validator serves every signature and every TSA chain; PrepareValidator and the
            // logger resets keep results apart.
            SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
            int lastIndex, index;
            TuL signatureInfo;
            object obj;
            try {
                self.I();
                if (component != null) component.FireNotification(
                    "DocumentLoaded", 
                    "");
                // An unsigned file fails here, inside the try, so the document is still closed.
                if (!dob.Signed) ga.I(26214408, "The file is not signed");
                validation.g().V(validator);
                // All records are built before any is checked, so the full signatures list is
                // already in place when the first event of the second pass fires.
                currentSignature = null;
                signatures.Clear();
                lastIndex = dob.SignatureCount - 1;
                index = 0;
                if (index <= lastIndex) {
                    lastIndex += 1;
                    do {
                        signatureInfo = new TuL();
                        try {
                            signatureInfo.P(dob.get_Signatures(index));
                        } catch (Exception) {
                            obj = signatureInfo;
                            ga.L(ref obj);
                            signatureInfo = (TuL)obj;
                            throw;
                        }
                        signatures.y(signatureInfo);
                        index += 1;
                    } while (index != lastIndex);
                }
                lastIndex = dob.SignatureCount - 1;
                index = 0;
                if (index <= lastIndex) {
                    lastIndex += 1;
                    do {
                        // State reset at the start of each signature, so codes, logs and qualified
                        // results from the previous signature do not carry over.
                        signatureValidity = 1;
                        validation.m();
                        validator.InternalLogger.Reset();
                        qualifiedChecker.s();
                        SBPDF.TElPDFSignature signature = dob.get_Signatures(index);
                        currentSignature = signatures.V(index);
                        // Signatures with any other handler type fire no events and keep code 1,
                        // which later clears allSignaturesValid.
                        if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
                            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as 
                                SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                            self.CollectSignatureInfo(handler);
                            bool validateSignature = true;
                            bool validateChain = true;
                            if (component != null) {
                                // Both flags are boxed into arrays so the SignatureFound handler
                                // can turn either check off; the possibly changed values are read
                                // back afterwards. With no CMS signature, an empty issuer and
                                // empty identifiers are sent.
                                bool[] validateSignatureFlag = ga.Oe(validateSignature);
                                bool[] validateChainFlag = ga.Oe(validateChain);
                                if (handler.CMS.SignatureCount > 0) component.FireSignatureFound(handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, !(signingCertificate == null), validateSignatureFlag, validateChainFlag); else component.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), !(signingCertificate == null), validateSignatureFlag, validateChainFlag);
                                validateSignature = ga.OO(validateSignatureFlag);
                                validateChain = ga.OO(validateChainFlag);
                            }
                            if (validateSignature) {
                                self.PrepareValidator(handler, validator);
                                bool valid;
                                try {
                                    self.P(0, 
                                        "PDFVerifier.BeforeValidateSignature.PdfSignature", 
                                        signature);
                                    self.P(0, 
                                        "PDFVerifier.BeforeValidateSignature.SecurityHandler", 
                                        handler);
                                    // Validate must succeed and the signature must cover the
                                    // document. Because of &&, IsDocumentSigned is not called when
                                    // Validate returns false.
                                    valid = signature.Validate(true) && signature.IsDocumentSigned();
                                    pssUsed = handler.UsePSS;
                                    if (valid) signatureValidity = 0; else signatureValidity = 2;
                                } catch (Exception) {
                                    valid = false;
                                    signatureValidity = 4;
                                }
                                currentSignature.R = signatureValidity;
                                // Identifies the signer by the first CertID; empty values are sent
                                // when the handler has none.
                                if (component != null) if (handler.CertIDCount > 0) component.FireSignatureValidated(handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, signatureValidity); else component.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidity);
                                // Starts empty; only a timestamp whose TSA chain validates can
                                // fill it before the chain step.
                                DateTime validationTime = SBUtils.__Global.EmptyDateTime();
                                // Timestamps are examined only for a valid signature that has a
                                // CMS signature, and only that first CMS signature's timestamps.
                                if (valid && handler.CMS.SignatureCount > 0) {
                                    SBCMS.TElCMSSignature cmsSignature = handler.CMS[0];
                                    int lastTimestampIndex = cmsSignature.TimestampCount - 1;
                                    int timestampIndex = 0;
                                    if (timestampIndex <= lastTimestampIndex) {
                                        lastTimestampIndex += 1;
                                        do {
                                            // Each timestamp starts with a reset TSA certificate
                                            // and timestampInfo, and lastTimestamp is pointed at
                                            // that shared object.
                                            obj = timestampCertificate;
                                            ga.L(ref obj);
                                            timestampCertificate = (dM)obj;
                                            timestampInfo.I();
                                            lastTimestamp = timestampInfo;
                                            SBCMS.TElCMSTimestamp timestamp = cmsSignature.get_Timestamps(timestampIndex);
                                            if (timestamp != null) {
                                                SBX509.TElX509Certificate tsaCertificate = timestamp.Info.GetSignerCertificate();
                                                if (tsaCertificate != null) {
                                                    timestampCertificate = new dM();
                                                    tsaCertificate.Clone(timestampCertificate.ai_, true);
                                                }
                                                timestampInfo.g(timestamp.Info);
                                                timestampInfo.h(timestamp.TimestampType);
                                                bool validateTimestamp = true;
                                                bool validateTsaChain = true;
                                                bool[] validateTimestampFlag, validateTsaChainFlag;
                                                if (component != null) {
                                                    validateTimestampFlag = ga.Oe(validateTimestamp);
                                                    validateTsaChainFlag = ga.Oe(validateTsaChain);
                                                    if (timestamp.Info != null) component.FireTimestampFound(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampCertificate != null, validateTimestampFlag, validateTsaChainFlag); else component.FireTimestampFound("", ga.I(), ga.I(), timestampCertificate != null, validateTimestampFlag, validateTsaChainFlag);
                                                    validateTimestamp = ga.OO(validateTimestampFlag);
                                                    validateTsaChain = ga.OO(validateTsaChainFlag);
                                                    // This lookup runs only when a component exists, no
                                                    // TSA certificate was found, and the two validation
                                                    // collections differ in count. It then searches
                                                    // validation.b() for the signer, and the copy is
                                                    // made with false instead of true.
                                                    if (timestampCertificate == null && timestamp.Info != null && validation.b().Count != validation.AA().get_Count()) {
                                                        validation.r();
                                                        tsaCertificate = timestamp.Info.GetSignerCertificate(validation.b());
                                                        if (tsaCertificate != null) {
                                                            timestampCertificate = new dM();
                                                            tsaCertificate.Clone(timestampCertificate.ai_, false);
                                                        }
                                                    }
                                                }
                                                bool timestampValid;
                                                // When the check is declined, timestampValid is
                                                // false and b is left as it was, so the TSA chain
                                                // step below is skipped.
                                                if (validateTimestamp) {
                                                    try {
                                                        timestampValid = timestamp.Validate();
                                                        if (timestampValid) timestampInfo.b = 0;
                                                        else timestampInfo.b = 2;
                                                    } catch (Exception) {
                                                        timestampValid = false;
                                                        timestampInfo.b = 4;
                                                    }
                                                } else timestampValid = false;
                                                // The TSA chain is checked only for a valid
                                                // timestamp, with chain checking allowed and a known
                                                // TSA certificate, and it is validated at the
                                                // timestamp's own time.
                                                if (timestampValid && validateTsaChain && timestampCertificate != null) {
                                                    self.P(0, 
                                                        "PDFVerifier.BeforeValidateTSACertificate.Validator", 
                                                        validator);
                                                    validator.Validate(timestampCertificate.ai_, timestamp.Certificates, false, timestamp.Info.Time, ref tsaValidity, ref tsaReason);
                                                    timestampInfo.Y = ZR.P(tsaValidity);
                                                    timestampInfo.VV(ZR.a(tsaReason));
                                                    if (validator != null) {
                                                        timestampInfo.Vo(validator.InternalLogger.Log.Text);
                                                        validator.InternalLogger.Reset();
                                                    }
                                                    // The time is replaced only when the TSA chain gave
                                                    // cvOk and the current validationTime is empty or after
                                                    // this timestamp's time. With several good timestamps,
                                                    // the earliest one wins and becomes the signature's
                                                    // validation time at 710.
                                                    if (tsaValidity == SBX509.TSBCertificateValidity.cvOk && (SBUtils.__Global.IsEmptyDateTime(validationTime) || SBUtils.__Global.DateTimeAfter(validationTime, timestamp.Info.Time))) validationTime = timestamp.Info.Time;
                                                    if (component != null) if (timestamp.Info != null) component.FireTimestampValidated(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampInfo.Z(), timestampInfo.b, timestampInfo.Y, timestampInfo.xu()); else component.FireTimestampValidated("", ga.I(), ga.I(), timestampInfo.Z(), timestampInfo.b, timestampInfo.Y, timestampInfo.xu());
                                                }
                                            }
                                            timestampIndex += 1;
                                        } while (timestampIndex != lastTimestampIndex);
                                    }
                                    // A good timestamp time is saved on the record as O; without
                                    // one, O is not touched.
                                    if (!SBUtils.__Global.IsEmptyDateTime(validationTime)) currentSignature.O = validationTime;
                                }
                                if (validateChain && valid) {
                                    // Chain time order: a set validationMoment wins, then the
                                    // earliest timestamp with a cvOk TSA chain, then the record's
                                    // signing time, then the current UTC time. For example, with
                                    // no moment and no good timestamp, a set SigningTime is used.
                                    if (!SBUtils.__Global.IsEmptyDateTime(validationMoment)) validationTime = validationMoment; else if (SBUtils.__Global.IsEmptyDateTime(validationTime)) if (!SBUtils.__Global.IsEmptyDateTime(currentSignature.p.SigningTime)) validationTime = currentSignature.p.SigningTime; else validationTime = SBUtils.__Global.DateTimeUtcNow();
                                    // A value of -1 means no signer certificate was found, and
                                    // then the chain step is skipped.
                                    int certIndex = -1;
                                    // When the handler has a signature type, the signer is looked
                                    // up by the first CertID, using its SKI or its issuer plus
                                    // serial number, and the certificate must be valid. With type
                                    // None, the first chain entry is used as the index.
                                    if (handler.SignatureType != SBPAdES.TSBPDFSignatureType.None) {
                                        SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup(null);
                                        try {
                                            lookup.Criteria = SBCustomCertStorage.TSBCertificateLookupCriteria.None;
                                            lookup.Options = SBCustomCertStorage.TSBCertificateLookupOptions.CertificateMustBeValid;
                                            if (handler.get_CertIDs(0).IssuerType == SBPKCS7.TSBIssuerIdentificationMethod.SKI) {
                                                lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                                lookup.Criteria = SBCustomCertStorage.TSBCertificateLookupCriteria.SKI;
                                            } else {
                                                lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                                lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                                lookup.Criteria = SBCustomCertStorage.TSBCertificateLookupCriteria.Issuer | SBCustomCertStorage.TSBCertificateLookupCriteria.SerialNumber;
                                            }
                                            certIndex = handler.Certificates.FindFirst(lookup);
                                        } finally {
                                            obj = lookup;
                                            ga.L(ref obj);
                                            lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
                                        }
                                    } else if (handler.Certificates.ChainCount > 0) certIndex = handler.Certificates.get_Chains(0);
                                    if (certIndex > -1) {
                                        self.P(0, 
                                            "PDFVerifier.BeforeValidateChain.SecurityHandler", 
                                            handler);
                                        self.P(0, 
                                            "PDFVerifier.BeforeValidateChain.Validator", 
                                            validator);
                                        // The signer chain is validated at the chosen time with no
                                        // extra certificates; the results go both to the record
                                        // and to validation, and the record gets the text from
                                        // validation.AJ().
                                        validator.Validate(handler.Certificates[certIndex], null, false, validationTime, ref chainValidity, ref chainReason);
                                        currentSignature.dns = chainValidity;
                                        currentSignature.dnt = chainReason;
                                        validation.hq(ZR.P(chainValidity));
                                        validation.hG(ZR.a(chainReason));
                                        validation.hw(validator.InternalLogger.Log.Text);
                                        currentSignature.B = validation.AJ();
                                        if (component != null) component.FireChainValidated(handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), validation.As(), validation.AF());
                                    }
                                }
                                // The qualified-status check runs whenever a signer certificate
                                // exists, even when the signature was invalid or its chain was
                                // skipped.
                                if (signingCertificate != null) self.CheckQualifiedStatus(signingCertificate.ai_);
                                currentSignature.dnu = qualifiedChecker.u();
                            } else if (signingCertificate == null) {
                                signatureValidity = 3;
                                currentSignature.R = signatureValidity;
                            }
                        }
                        if (signatureValidity != 0) allSignaturesValid = false;
                        index += 1;
                    } while (index != lastIndex);
                }
            } finally {
                // Runs even after an error: it finishes validation, removes the validator
                // registered with V, handles the validator and closes the document, in that order.
                self.FinishValidation();
                validation.g().E(validator);
                obj = validator;
                ga.L(ref obj);
                validator = (SBCertValidator.TElX509CertificateValidator)obj;
                self.CloseDocument();
            }
        }
        
        [
        CM("GetSignedVersion")
        ]
        public void h(int index, string fileName) {
            TFT self = this;
            self.OpenDocument();
            try {
                self.I();
                if (component != null) component.FireNotification(
                    "DocumentLoaded", 
                    "");
                // Same unsigned-file check as Verify, done before the output stream is created.
                if (!dob.Signed) ga.I(26214408, "The file is not signed");
                Stream stream = Cj.u(fileName);
                try {
                    SBPDF.TElPDFSignature signature = dob.get_Signatures(index);
                    // The hook sees the signature object before it writes to the stream.
                    self.P(0, 
                        "PDFVerifier.BeforeGetSignedVersion.PdfSignature", 
                        signature);
                    signature.GetSignedVersion(stream);
                } finally {
                    object obj = stream;
                    ga.L(ref obj);
                    stream = (Stream)obj;
                }
            } finally {
                self.CloseDocument();
            }
        }
        
        [
        gN
        ]
        protected bool F {
            get {
                TFT self = this;
                return self.Es();
            }
            set {
                TFT self = this;
                self.dd(value);
            }
        }

        [
        gu("SignatureValidity")
        ]
        public int V {
            get {
                TFT self = this;
                return self.EL();
            }
        }

        [
        gu("ChainValidity")
        ]
        public int en_ {
            get {
                TFT self = this;
                return self.Ep();
            }
        }

        [
        gu("QualifiedStatus")
        ]
        public int B {
            get {
                TFT self = this;
                return self.Ec();
            }
        }

        /// <summary>
        /// Returns the single shared Iq instance made by its static constructor.
        /// </summary>
        public override gq.VR Sl() => TFT.Iq.t;

        /// <summary>
        /// Factory for this verifier: SW reports the TFT type and O builds a new TFT from an owner
        /// and data.
        /// </summary>
        public class Iq : Tug.IT {
            /// <summary>
            /// Made once in the static constructor and shared by every TFT through Sl.
            /// </summary>
            internal static readonly TFT.Iq t;

            public Iq() {
            }
            
            public override Type SW() => typeof(TFT);
            
            static Iq() => t = new TFT.Iq();

            public override object O(object owner, object data) => new TFT(owner, data);
        }
    }
}
