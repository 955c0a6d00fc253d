/*
 * Verifies the signatures of a PDF document and keeps per-signature results for later queries. OD
 * opens the document through B and builds one nXj record per signature in P. For each PAdES
 * handler it copies certificates and revocation data out with e, primes a validator shared by all
 * signatures with L, validates the signature, its timestamps and the signer chain, and runs the
 * ebs check through c. Once the document is open, OD's finally block closes it through O. Settings
 * and chain results mostly live in v, which many small accessors and the HE and T configuration
 * hooks read or write; when the owner is an nKG, progress goes out through its Fire methods, some
 * of which can switch validation steps off.
 */
namespace sbx200N {
    using fY;
    using System;
    using System.IO;

    [sj("PDFVerifier", 2051, "")]
    public class nKO : nKX {
        /// <summary>
        /// Owner that receives events. It is set only when the owner passed to the constructor is
        /// an nKG, and every Fire call checks it for null first.
        /// </summary>
        protected nKG ebi;
        /// <summary>
        /// Holds validation settings and the latest chain result. Most public getters and setters
        /// delegate to it, and MP releases it after the other owned objects.
        /// </summary>
        protected ms v;
        /// <summary>
        /// Validation moment, starting as the empty date. When set, L passes it to each handler and
        /// OD uses it instead of any timestamp or signing time as the chain validation time. It is
        /// read and written as text through c() and p(string).
        /// </summary>
        protected DateTime k;
        /// <summary>
        /// Takes handler.UsePSS after each signature Validate call that does not throw, and is
        /// readable through the "PSSUsed" key in HE.
        /// </summary>
        protected bool ebj;
        /// <summary>
        /// One record per document signature, in document order. OD clears and refills it on each
        /// call, so index i matches signature i.
        /// </summary>
        protected nXz P;
        /// <summary>
        /// Record of the signature being processed, taken from P. After OD it still points at the
        /// last signature's record, so Ot, OW and Oc report on that one.
        /// </summary>
        protected nXj ebk;
        /// <summary>
        /// Validity code of the current signature. It is reset to 1 per signature, then set to 0
        /// when valid, 2 when invalid, 4 when validation threw, and 3 when the owner skipped
        /// validation and no signer certificate was found.
        /// </summary>
        protected int E;
        /// <summary>
        /// After OD this is true only if every signature left E at 0. Any other code clears it,
        /// including the 1 kept by a skipped or non-PAdES signature.
        /// </summary>
        protected bool ebl;
        /// <summary>
        /// Copy of the current signer certificate, or null when the handler carries none.
        /// </summary>
        protected mn ebm;
        /// <summary>
        /// Certificates gathered through ml.o by e and by B(handler, validator).
        /// </summary>
        protected mO ebn;
        /// <summary>
        /// CRLs from the current signature's DSS revocation data; e clears and refills it.
        /// </summary>
        protected mH q;
        /// <summary>
        /// OCSP responses from the current signature's DSS revocation data; e clears and refills
        /// it.
        /// </summary>
        protected mi g;
        /// <summary>
        /// Copy of the TSA signer certificate of the timestamp being handled, or null when none can
        /// be found.
        /// </summary>
        protected mn ebo;
        /// <summary>
        /// Timestamp record reused for every timestamp. It is cleared with n() before each one, so
        /// it only ever describes the latest timestamp.
        /// </summary>
        protected mj H;
        /// <summary>
        /// Null until OD processes a timestamp, then an alias of H, which is why MP nulls it
        /// instead of releasing it.
        /// </summary>
        protected mj w;
        /// <summary>
        /// Certificates from the revocation data of every signature processed so far, and it is not
        /// cleared between signatures. L hands them to the validator, so a later signature can use
        /// certificates embedded by an earlier one.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage ebp;
        /// <summary>
        /// CRLs collected the same way as ebp and given to the validator by L.
        /// </summary>
        protected SBCRLStorage.TElMemoryCRLStorage ebq;
        /// <summary>
        /// Plain string set with Ac and read with OE. It is empty by default and not otherwise used
        /// here.
        /// </summary>
        protected string ebr;
        /// <summary>
        /// Runs the check whose result becomes QualifiedStatus. It is reset per signature in OD and
        /// again at each call to c.
        /// </summary>
        protected zW ebs;

        /// <summary>
        /// Boxes the field as object so the single fc.Q can act on any class type, then writes
        /// back, cast to T, whatever fc.Q left there. Callers pass the field itself, so the field
        /// is what gets updated.
        /// </summary>
        private static void Release<T>(ref T value) where T : class {
            object temp = value;
            fc.Q(ref temp);
            value = (T)temp;
        }

        /// <summary>
        /// Opens dyr from dys with the decryption callback V wired in. The temporary stream handler
        /// a is attached both to the document and to its PDFFile, so both create temporary streams
        /// the same way.
        /// </summary>
        protected void B() {
            ((nKE)this).f();
            this.dyr = new SBPDF.TElPDFDocument();
            try {
                this.dyr.DecryptionMode = 2;
                this.dyr.OwnActivatedSecurityHandlers = true;
                this.dyr.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(this.V);
                this.dyr.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(a);
                this.dyr.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(a);
                // Passes the document to b under a fixed name just before Open and again just
                // after it.
                this.b(0, "PDFVerifier.BeforeOpenDocument.PDFDocument", this.dyr);
                this.dyr.Open(this.dys);
                this.b(0, "PDFVerifier.AfterOpenDocument.PDFDocument", this.dyr);
            } catch(Exception ex) {
                // On failure the half-built document and dzn are released and R is called before
                // sr.B handles the exception with the load message, so no partly opened document
                // stays in dyr.
                Release(ref this.dyr);
                Release(ref this.dzn);
                ((nKE)this).R();
                sr.B(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Closes the document with Close(false). Even if Close throws, the finally block still
        /// releases dyr and dzn and calls R and S.
        /// </summary>
        protected void O() {
            try {
                this.dyr.Close(false);
            } finally {
                Release(ref this.dyr);
                Release(ref this.dzn);
                ((nKE)this).R();
                ((nKE)this).S();
            }
        }

        /// <summary>
        /// Copies what the current signature carries into the output fields: the signer certificate
        /// into ebm, the first timestamp's certificate into ebo, the hash algorithm into ebk.s,
        /// certificates into ebn, and DSS CRLs and OCSP responses into q and g. ebm, ebo, H, q and
        /// g are released or cleared first, so nothing stays from the previous signature.
        /// </summary>
        protected void e(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler) {
            Release(ref this.ebm);
            if(handler.GetSignerCertificate() != null) {
                this.ebm = new mn();
                handler.GetSignerCertificate().Clone((SBX509.TElX509Certificate)this.ebm.aq_, true);
                // ebk.dyf is derived from the copy, so it is only set when a signer certificate
                // exists; otherwise it keeps the record's earlier value.
                this.ebk.dyf = this.ebm.eZ();
            }

            Release(ref this.ebo);
            this.H.n();
            this.w = null;
            // Only the first CMS signature is examined. With no CMS signatures at all, dyh is
            // forced to false.
            if(handler.CMS.SignatureCount > 0) {
                if(handler.CMS[0].TimestampCount > 0 && handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate() != null) {
                    SBX509.TElX509Certificate element = handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate();
                    if(element != null) {
                        this.ebo = new mn();
                        element.Clone((SBX509.TElX509Certificate)this.ebo.aq_, true);
                    }
                }

                this.ebk.dyh = handler.CMS[0].TimestampCount > 0;
            } else {
                this.ebk.dyh = false;
            }

            this.ebk.s = zO.uH(handler.HashAlgorithm);
            // The last argument differs between the two calls: true for the handler's own
            // certificates and false for the DSS certificates.
            ml.o(handler.Certificates, this.ebn, true);
            ml.o(handler.DSSRevocationInfo.Certificates, this.ebn, false);
            this.q.Clear();
            for(int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++) {
                mK item = new mK();
                // Each CRL is copied into a fresh mK. If the copy throws, the mK is released and
                // the exception leaves e, so q keeps only the CRLs added before it.
                try {
                    ((SBCRL.TElCertificateRevocationList)item.q).Assign(handler.DSSRevocationInfo[index]);
                } catch(Exception) {
                    Release(ref item);
                    throw;
                }
                this.q.a(item);
            }
            this.g.Clear();
            // One response object is reused to parse every entry, and a null entry is loaded with
            // length 0.
            SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
            try {
                for(int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++) {
                    // Any failure while parsing or copying one response is caught here, including
                    // the rethrow after md2 is released. That entry is skipped and the loop goes
                    // on.
                    try {
                        response.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null) ? ((int)handler.DSSRevocationInfo.get_OCSPResponses(index).Length) : 0);
                        md md2 = new md();
                        try {
                            md2.v.Assign(response);
                        } catch(Exception) {
                            Release(ref md2);
                            throw;
                        }
                        this.g.a(md2);
                    } catch(Exception) {
                    }
                }
            } finally {
                // Released in finally, so the shared parser is freed even if the loop throws.
                Release(ref response);
            }
        }

        /// <summary>
        /// Called after a signature has been validated. It adds the embedded revocation
        /// certificates to ebn and stores all embedded certificates and CRLs in ebp and ebq for the
        /// signatures that follow. It also hands every OCSP response that loads straight to the
        /// validator, so these responses are there for this signature's timestamp and chain checks.
        /// </summary>
        protected void B(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
            ml.o(handler.RevocationInfo.Certificates, this.ebn, false);
            handler.RevocationInfo.Certificates.ExportTo(this.ebp);
            handler.DSSRevocationInfo.Certificates.ExportTo(this.ebp);
            for(int index = 0; index < handler.RevocationInfo.CRLCount; index++) {
                this.ebq.Add(handler.RevocationInfo[index]);
            }
            for(int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++) {
                this.ebq.Add(handler.DSSRevocationInfo[index]);
            }
            SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
            try {
                // Responses that fail to load are skipped silently, and the same parser object is
                // reloaded for each entry.
                for(int index = 0; index < handler.RevocationInfo.OCSPResponseCount; index++) {
                    try {
                        response.Load(handler.RevocationInfo.get_OCSPResponses(index), 0, (handler.RevocationInfo.get_OCSPResponses(index) != null) ? ((int)handler.RevocationInfo.get_OCSPResponses(index).Length) : 0);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                }
                for(int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++) {
                    try {
                        response.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null) ? ((int)handler.DSSRevocationInfo.get_OCSPResponses(index).Length) : 0);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                }
            } finally {
                Release(ref response);
            }
        }

        /// <summary>
        /// Prepares the handler and the validator before a signature is validated. Handler flags
        /// come from v, and the validation moment is set only when k is set. The validator's lists
        /// are all cleared before v, the handler, and ebp and ebq add their data.
        /// </summary>
        protected void L(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
            handler.ForceCompleteChainValidation = (bool)this.v.ws();
            handler.IgnoreChainValidationErrors = this.v.wc();
            handler.OfflineMode = this.v.wN();
            // Deep validation is always turned off here, whatever the settings say.
            handler.DeepValidation = false;
            if(this.k != SBUtils.__Global.EmptyDateTime()) {
                handler.ValidationMoment = this.k;
            }
            ((mT)this.v).c();
            // Clearing comes first because OD shares one validator across every signature. Without
            // it, one signature's trusted, blocked or known data would stay in place for the next.
            validator.ClearTrustedCertificates();
            validator.ClearBlockedCertificates();
            validator.ClearKnownCertificates();
            validator.ClearKnownCRLs();
            validator.ClearKnownOCSPResponses();
            this.v.m(validator);
            validator.AddKnownCertificates(handler.Certificates);
            // Both CRL lists go into v's storage e(), which is then given to the validator as one
            // set.
            for(int index = 0; index < handler.RevocationInfo.CRLCount; index++) {
                ((mT)this.v).e().Add(handler.RevocationInfo[index]);
            }
            for(int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++) {
                ((mT)this.v).e().Add(handler.DSSRevocationInfo[index]);
            }
            validator.AddKnownCRLs(((mT)this.v).e());
            SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
            try {
                for(int index = 0; index < handler.RevocationInfo.OCSPResponseCount; index++) {
                    try {
                        response.Load(handler.RevocationInfo.get_OCSPResponses(index), 0, (handler.RevocationInfo.get_OCSPResponses(index) != null) ? ((int)handler.RevocationInfo.get_OCSPResponses(index).Length) : 0);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                }
                for(int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++) {
                    try {
                        response.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null) ? ((int)handler.DSSRevocationInfo.get_OCSPResponses(index).Length) : 0);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                }
            } finally {
                Release(ref response);
            }
            // Added last: the data collected from signatures handled earlier in this OD call and
            // in any earlier calls.
            validator.AddKnownCertificates(this.ebp);
            validator.AddKnownCRLs(this.ebq);
        }

        /// <summary>
        /// Called from OD's finally block on every exit.
        /// </summary>
        protected void t() {
            this.v.MZ();
        }

        /// <summary>
        /// Runs the ebs check for one certificate. With null it only records p(1). Otherwise it
        /// records p(0), creates an HTTP client and a validator only when ebs.h() and ebs.a() ask
        /// for them, configures both from v, and calls ebs.h with the validation moment k.
        /// </summary>
        protected void c(SBX509.TElX509Certificate certificate) {
            this.ebs.t();
            if(certificate == null) {
                this.ebs.p(1);
            } else {
                this.ebs.p(0);
                SBHTTPSClient.TElHTTPSClient http = this.ebs.h() ? new SBHTTPSClient.TElHTTPSClient() : null;
                SBCertValidator.TElX509CertificateValidator validator = this.ebs.a() ? new SBCertValidator.TElX509CertificateValidator() : null;
                try {
                    if(http != null) {
                        this.HZ(http);
                        this.v.c().Ow();
                        this.v.f(http);
                        this.v.V(http);
                        // AutoValidateCertificates is turned off on the client, and v.h is set to
                        // true only while the check runs; the finally block sets it back to false.
                        http.AutoValidateCertificates = false;
                        this.v.h(true);
                    }
                    if(validator != null) {
                        // The validator is registered with v.J() here and removed with e in the
                        // finally block, the same pairing OD uses for its own validator.
                        this.v.J().n(validator);
                        this.v.m(validator);
                        validator.LookupCRLByNameIfDPNotPresent = true;
                    }
                    // k may still be the empty date here.
                    this.ebs.h(certificate, http, validator, this.k);
                } finally {
                    this.v.h(false);
                    if(validator != null) {
                        this.v.J().e(validator);
                        Release(ref validator);
                    }
                    Release(ref http);
                }
            }
        }

        /// <summary>
        /// Returns true only when every certificate, CRL and OCSP response the validator used is
        /// found in either the handler's RevocationInfo or its DSSRevocationInfo. The first missing
        /// item returns false, and with all three used lists empty it returns true. Certificates
        /// are matched with IndexOf, CRLs and OCSP responses by content.
        /// </summary>
        protected bool U(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler) {
            bool flag = false;
            for(int index = 0; index < validator.UsedCertificates.Count; index++) {
                if(handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0 && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0) {
                    return flag;
                }
            }
            for(int index = 0; index < validator.UsedCRLs.Count; index++) {
                if(!this.ContainsCrl(handler.RevocationInfo, validator.UsedCRLs[index]) && !this.ContainsCrl(handler.DSSRevocationInfo, validator.UsedCRLs[index])) {
                    return flag;
                }
            }
            for(int index = 0; index < validator.UsedOCSPResponses.Count; index++) {
                if(!this.ContainsOcspResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse) && !this.ContainsOcspResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse)) {
                    return flag;
                }
            }
            return true;
        }

        /// <summary>
        /// Given to v as an mV delegate in the constructor, it forwards the TLS certificate check
        /// to the owner, who answers through accept. With no owner, accept is left as it came in.
        /// </summary>
        protected void x(string serverHost, string serverIP, bool[] accept) {
            if(this.ebi != null) {
                this.ebi.FireTLSCertValidate(serverHost, serverIP, accept);
            }
        }

        /// <summary>
        /// Forwards a request for decryption information to the owner; without one, cancel is left
        /// unchanged.
        /// </summary>
        protected override void MT(bool[] cancel) {
            if(this.ebi != null) {
                this.ebi.FireDecryptionInfoNeeded(cancel);
            }
        }

        /// <summary>
        /// Forwards each recipient found to the owner and does nothing without one.
        /// </summary>
        protected override void j(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
            if(this.ebi != null) {
                this.ebi.FireRecipientFound(issuerRDN, serialNumber, subjectKeyID, certFound);
            }
        }

        /// <summary>
        /// Returns k as text through fc.L; p(string) below parses text back into k through fc.y.
        /// </summary>
        public string c() {
            return fc.L(this.k);
        }

        public void p(string value) {
            this.k = fc.y(value);
        }

        /// <summary>
        /// The getters and setters from here down to z(mi) come in pairs that delegate to v, so
        /// these values live in v rather than in this class.
        /// </summary>
        public bool p() {
            return (bool)this.v.wN();
        }

        public void U(bool value) {
            this.v.y(value);
        }

        public int m() {
            return (int)this.v.wr();
        }

        public void I(int value) {
            this.v.f(value);
        }

        public bool L() {
            return (bool)this.v.wc();
        }

        public void S(bool value) {
            this.v.z(value);
        }

        public mO Q() {
            return this.v.V();
        }

        public void h(mO value) {
            this.v.h(value);
        }

        public mO a() {
            return this.v.z();
        }

        public void K(mO value) {
            this.v.U(value);
        }

        public mO G() {
            return this.v.f();
        }

        public void y(mO value) {
            this.v.x(value);
        }

        public mH U() {
            return this.v.wP();
        }

        public void D(mH value) {
            this.v.c(value);
        }

        public mi D() {
            return this.v.ww();
        }

        public void z(mi value) {
            this.v.S(value);
        }

        /// <summary>
        /// J, R, h and z hand out internal objects directly: the signature records, the current
        /// record, the TSA certificate copy, and the timestamp record, which is null until a
        /// timestamp is processed.
        /// </summary>
        public nXz J() {
            return this.P;
        }

        public nXj R() {
            return this.ebk;
        }

        public mn h() {
            return this.ebo;
        }

        public mj z() {
            return this.w;
        }

        public int OB() => this.E;

        public bool OO() => this.ebl;

        public string Ov() => v.wd();

        /// <summary>
        /// These three guard ebk, which is null before OD has processed a signature, and return an
        /// empty string or false in that case.
        /// </summary>
        public string Ot() => null != ebk ? ebk.gM() : "";

        public string OW() => null != ebk ? ebk.oR() : "";

        public bool Oc() => null != ebk ? ebk.oV() : false;

        public int Ok() => v.wY();

        public int Op() => v.wB();

        public mn Om() => ebm;

        public mO Os() => ebn;

        public mH OL() => q;

        public mi OY() => g;

        /// <summary>
        /// OQ and Ae back the ForceCompleteChainValidation property below; L copies the same v
        /// value onto each handler.
        /// </summary>
        public bool OQ() => v.ws();

        public void Ae(bool value) => v.Gb(value);

        /// <summary>
        /// Returns the latest ebs result, the same value OD stores in the current record's r after
        /// c.
        /// </summary>
        public int OX() => ebs.G();

        public Vl Oa() => v.wh();

        public Vu OF() => v.wI();

        public Vz Oi() => v.wX();

        public mO OG() => v.w();

        public void AA(mO value) => v.G(value);

        public mO OU() => v.e();

        public string OE() => ebr;

        public void Ac(string value) => ebr = value;

        /// <summary>
        /// Configuration getter. Names v knows are answered by v first, then a fixed set of keys,
        /// then names accepted by zH.h go to ebs, and anything else goes to the base class. Boolean
        /// and list values are turned into strings through Ml().Mq.
        /// </summary>
        protected override string HE(string name) {
            if(this.v.HA(name)) {
                return this.v.Hg(name);
            }
            if(SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true)) {
                return this.Ml().Mq((bool)this.v.wc());
            }
            if(SBStrUtils.__Global.StringEquals(name, "PSSUsed", true)) {
                return this.Ml().Mq(this.ebj);
            }
            if(SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true)) {
                return this.Ml().Mq(this.ebs.B());
            }
            if(SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true)) {
                return this.Ml().Mq(this.ebs.K());
            }
            if(zH.h(name)) {
                return this.ebs.m(name);
            }
            if(SBStrUtils.__Global.StringEquals(name, "SigCMS", true)) {
                // Returns the current record's g encoded through Mq, or an empty string when no
                // record is current.
                return ((null != this.ebk) ? this.Ml().Mq(this.ebk.g) : "");
            }
            // nYK.V extracts the index from the name and is given the number of records in P. The
            // addressed record's g is returned whichever record is current.
            if(SBStrUtils.__Global.StringStartsWith(name, "SigCMS[", true)) {
                int sigIndex = 0;
                string rest = null;
                nYK.V(name, this.P.get_Count(), ref sigIndex, ref rest);
                return this.Ml().Mq(this.P.G(sigIndex).g);
            }
            return base.HE(name);
        }

        /// <summary>
        /// Configuration setter in the same order as HE: v's own names first, then three writable
        /// keys. PSSUsed and SigCMS have no case here, so setting them goes to base.T.
        /// </summary>
        protected override void T(string name, string value) {
            if(this.v.HA(name)) {
                this.v.HM(name, value);
            } else if(SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true)) {
                // The current setting is passed to Ml().J as its second argument, while
                // UseDefaultTSLs below passes true.
                this.v.z(this.Ml().J(value, (bool)this.v.wc()));
            } else if(SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true)) {
                this.ebs.a(this.Ml().J(value, true));
            } else if(SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true)) {
                this.ebs.J(this.Ml().D(value));
            } else {
                base.T(name, value);
            }
        }

        /// <summary>
        /// Keeps the owner for events only when it is an nKG and gives v the TLS callback x. It
        /// creates every collection and storage up front, so OD, e and the getters can use them
        /// without null checks. ebk, ebm, ebo and w start null and are filled during verification.
        /// </summary>
        public nKO(object owner, object context) : base(owner, context) {
            if(owner is nKG) {
                this.ebi = (nKG)owner;
            }
            nYK.K();
            this.v = new ms();
            this.v.t(new mV(this.x));
            this.k = SBUtils.__Global.EmptyDateTime();
            this.ebj = false;
            this.P = new nXz();
            // E starts at 1 and ebl at false, so before any OD call SignatureValidity reads 1 and
            // the overall result is not successful.
            this.E = 1;
            this.ebl = false;
            this.ebk = null;
            this.ebm = null;
            this.ebn = new mO();
            this.q = new mH();
            this.g = new mi();
            this.ebo = null;
            this.H = new mj();
            this.w = null;
            this.ebr = "";
            this.ebs = new zW();
            this.ebp = new SBCustomCertStorage.TElMemoryCertStorage();
            this.ebq = new SBCRLStorage.TElMemoryCRLStorage();
            zE.p().f();
        }

        /// <summary>
        /// Releases everything the constructor created. w and ebk are only set to null because they
        /// point into H and P, which are released here already. v is released after the others,
        /// just before base.MP.
        /// </summary>
        public override void MP() {
            Release(ref this.H);
            Release(ref this.P);
            Release(ref this.ebm);
            Release(ref this.ebn);
            Release(ref this.q);
            Release(ref this.g);
            Release(ref this.ebo);
            Release(ref this.ebs);
            Release(ref this.ebp);
            Release(ref this.ebq);
            this.w = null;
            this.ebk = null;
            Release(ref this.v);
            base.MP();
        }

        /// <summary>
        /// Verify operation. It opens the document and calls fc.y with an error code when the
        /// document is not signed. It then builds a record per signature and validates each in
        /// order with the one validator created here. ebl starts true and is cleared by any
        /// signature whose E is not 0.
        /// </summary>
        [fE("Verify")]
        public void OD() {
            SBX509.TSBCertificateValidity chainValidity = default(SBX509.TSBCertificateValidity);
            SBX509.TSBCertificateValidity tsaValidity = default(SBX509.TSBCertificateValidity);
            int chainReason = 0;
            int tsaReason = 0;
            this.dyy = fc.B();
            this.B();
            this.ebl = true;
            SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
            try {
                ((nKX)this).Q();
                if(this.ebi != null) {
                    this.ebi.FireNotification("DocumentLoaded", "");
                }
                if(!this.dyr.Signed) {
                    fc.y(0x1900008, "The file is not signed");
                }
                // The validator stays registered with v.J() for the whole loop and is removed in
                // the finally block.
                this.v.J().n(validator);
                this.ebk = null;
                this.P.Clear();
                // All records are built before any validation, so P's indices match the document's
                // signature indices throughout the second loop. If one record fails to load, it is
                // released and the whole call fails.
                for(int index = 0; index < this.dyr.SignatureCount; index++) {
                    nXj element = new nXj();
                    try {
                        element.B(this.dyr.get_Signatures(index));
                    } catch(Exception) {
                        Release(ref element);
                        throw;
                    }
                    this.P.a(element);
                }
                for(int index = 0; index < this.dyr.SignatureCount; index++) {
                    // Per-signature reset of E, v's state, the validator's log and the ebs
                    // checker, so no result carries over from the previous signature.
                    this.E = 1;
                    ((mT)this.v).w();
                    validator.InternalLogger.Reset();
                    this.ebs.t();
                    SBPDF.TElPDFSignature signature = this.dyr.get_Signatures(index);
                    this.ebk = this.P.G(index);
                    // Signatures with other handler types are not validated: E stays 1 and ebl is
                    // cleared.
                    if(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
                        SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                        this.e(handler);
                        bool validateSignature = true;
                        bool validateChain = true;
                        if(this.ebi != null) {
                            // The flags go out as one-element arrays through fc.OW so the owner
                            // can change them, and fc.OL reads them back. Without an owner, both
                            // steps run.
                            bool[] validateSignatureArg = fc.OW(validateSignature);
                            bool[] validateChainArg = fc.OW(validateChain);
                            if(handler.CMS.SignatureCount > 0) {
                                this.ebi.FireSignatureFound(handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, this.ebm != null, validateSignatureArg, validateChainArg);
                            } else {
                                this.ebi.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), this.ebm != null, validateSignatureArg, validateChainArg);
                            }
                            validateSignature = fc.OL(validateSignatureArg);
                            validateChain = fc.OL(validateChainArg);
                        }
                        if(validateSignature) {
                            this.L(handler, validator);
                            bool signatureValid = true;
                            try {
                                this.b(0, "PDFVerifier.BeforeValidateSignature.PdfSignature", signature);
                                this.b(0, "PDFVerifier.BeforeValidateSignature.SecurityHandler", handler);
                                // The signature counts as valid only if Validate succeeds and
                                // IsDocumentSigned also holds. Any exception gives code 4, and
                                // both the timestamp and chain steps are then skipped.
                                signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
                                this.ebj = handler.UsePSS;
                                this.B(handler, validator);
                                if(signatureValid) {
                                    this.E = 0;
                                } else {
                                    this.E = 2;
                                }
                            } catch(Exception) {
                                signatureValid = false;
                                this.E = 4;
                            }
                            // The final code is stored in the record before the owner is told.
                            this.ebk.dyi = this.E;
                            if(this.ebi != null) {
                                if(handler.CertIDCount > 0) {
                                    this.ebi.FireSignatureValidated(handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, this.E);
                                } else {
                                    this.ebi.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), this.E);
                                }
                            }
                            // Earliest timestamp time whose TSA chain validated; it stays empty
                            // when no such timestamp exists. Timestamps are only examined for a
                            // valid signature, and only those of the first CMS signature.
                            DateTime time = SBUtils.__Global.EmptyDateTime();
                            if(signatureValid && (handler.CMS.SignatureCount > 0)) {
                                SBCMS.TElCMSSignature element = handler.CMS[0];
                                for(int tsIndex = 0; tsIndex < element.TimestampCount; tsIndex++) {
                                    // Each timestamp starts from an empty H and no TSA
                                    // certificate, and w now exposes H.
                                    Release(ref this.ebo);
                                    this.H.n();
                                    this.w = this.H;
                                    SBCMS.TElCMSTimestamp timestamp = element.get_Timestamps(tsIndex);
                                    if(timestamp != null) {
                                        SBX509.TElX509Certificate certificate = timestamp.Info.GetSignerCertificate();
                                        if(certificate != null) {
                                            this.ebo = new mn();
                                            certificate.Clone((SBX509.TElX509Certificate)this.ebo.aq_, true);
                                        }
                                        this.H.p(timestamp.Info);
                                        this.H.rM(timestamp.TimestampType);
                                        bool validateTimestamp = true;
                                        bool validateTsaChain = true;
                                        if(this.ebi != null) {
                                            bool[] validateTimestampArg = fc.OW(validateTimestamp);
                                            bool[] validateTsaChainArg = fc.OW(validateTsaChain);
                                            if(timestamp.Info != null) {
                                                this.ebi.FireTimestampFound(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), this.ebo != null, validateTimestampArg, validateTsaChainArg);
                                            } else {
                                                this.ebi.FireTimestampFound("", fc.B(), fc.B(), this.ebo != null, validateTimestampArg, validateTsaChainArg);
                                            }
                                            validateTimestamp = fc.OL(validateTimestampArg);
                                            validateTsaChain = fc.OL(validateTsaChainArg);
                                            // When the timestamp carries no TSA certificate, an
                                            // owner is present, and v.Q() and v.z() differ in
                                            // count, the certificate is looked up in v.Q() after
                                            // v.h(). Unlike the embedded case, this copy passes
                                            // false to Clone.
                                            if((this.ebo == null) && (timestamp.Info != null) && (this.v.Q().Count != this.v.z().get_Count())) {
                                                this.v.h();
                                                certificate = timestamp.Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)this.v.Q());
                                                if(certificate != null) {
                                                    this.ebo = new mn();
                                                    certificate.Clone((SBX509.TElX509Certificate)this.ebo.aq_, false);
                                                }
                                            }
                                        }
                                        // Stays false when the owner turned timestamp validation
                                        // off, which also skips the TSA chain check and the
                                        // TimestampValidated event.
                                        bool timestampValid = false;
                                        if(validateTimestamp) {
                                            try {
                                                timestampValid = timestamp.Validate();
                                                if(timestampValid) {
                                                    this.H.bd_ = 0;
                                                } else {
                                                    this.H.bd_ = 2;
                                                }
                                            } catch(Exception) {
                                                timestampValid = false;
                                                this.H.bd_ = 4;
                                            }
                                        }
                                        // The TSA chain is validated as of the time inside the
                                        // timestamp, with the timestamp's own certificates as
                                        // extra material. Results and the validator log go into H,
                                        // and the log reset means the signer chain check below
                                        // starts with an empty log.
                                        if(timestampValid && validateTsaChain && this.ebo != null) {
                                            this.b(0, "PDFVerifier.BeforeValidateTSACertificate.Validator", validator);
                                            // This call dereferences this.ebo, which the
                                            // condition above has checked for null.
                                            validator.Validate((SBX509.TElX509Certificate)this.ebo.aq_, timestamp.Certificates, false, timestamp.Info.Time, ref tsaValidity, ref tsaReason);
                                            this.H.g = zO.e(tsaValidity);
                                            this.H.rk(zO.f(tsaReason));
                                            if(validator != null) {
                                                this.H.rC(validator.InternalLogger.Log.Text);
                                                validator.InternalLogger.Reset();
                                            }
                                            // The loop keeps the earliest timestamp time whose TSA
                                            // chain validated (validity 0). For example,
                                            // timestamps at 10:00 and 09:00 leave time at 09:00.
                                            // The empty starting value is replaced by the first
                                            // such time.
                                            if((((int)tsaValidity) == 0) && (SBUtils.__Global.IsEmptyDateTime(time) || SBUtils.__Global.DateTimeAfter(time, timestamp.Info.Time))) {
                                                time = timestamp.Info.Time;
                                            }
                                            if(this.ebi != null) {
                                                if(timestamp.Info != null) {
                                                    this.ebi.FireTimestampValidated(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), this.H.w(), this.H.bd_, this.H.g, this.H.aO());
                                                } else {
                                                    this.ebi.FireTimestampValidated("", fc.B(), fc.B(), this.H.w(), this.H.bd_, this.H.g, this.H.aO());
                                                }
                                            }
                                        }
                                    }
                                }
                                // dyg keeps its earlier value when no timestamp qualified.
                                if(!SBUtils.__Global.IsEmptyDateTime(time)) {
                                    this.ebk.dyg = time;
                                }
                            }
                            // The chain time is chosen in this order: k when set, else the
                            // earliest validated timestamp, else the signing time, else the
                            // current UTC time. For example, with k empty and one timestamp
                            // validated at 09:00, the chain is checked as of 09:00 and the signing
                            // time is ignored.
                            if(validateChain && signatureValid) {
                                if(!SBUtils.__Global.IsEmptyDateTime(this.k)) {
                                    time = this.k;
                                } else if(SBUtils.__Global.IsEmptyDateTime(time)) {
                                    if(!SBUtils.__Global.IsEmptyDateTime(this.ebk.dyb.SigningTime)) {
                                        time = this.ebk.dyb.SigningTime;
                                    } else {
                                        time = SBUtils.__Global.DateTimeUtcNow();
                                    }
                                }
                                int certIndex = -1;
                                // Finds the signer certificate's index. For a SignatureType other
                                // than 0 it searches by the first CertID: by subject key
                                // identifier when IssuerType is 1, otherwise by issuer and serial
                                // number. For type 0 it takes the first chain's index, and a
                                // result of -1 skips chain validation.
                                if(handler.SignatureType != 0) {
                                    SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component)null);
                                    try {
                                        lookup.Criteria = 0;
                                        lookup.Options = 2;
                                        if((int)handler.get_CertIDs(0).IssuerType == 1) {
                                            lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                            lookup.Criteria = 128;
                                        } else {
                                            lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                            lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                            lookup.Criteria = 1025;
                                        }
                                        certIndex = handler.Certificates.FindFirst(lookup);
                                    } finally {
                                        Release(ref lookup);
                                    }
                                } else if(handler.Certificates.ChainCount > 0) {
                                    certIndex = handler.Certificates.get_Chains(0);
                                }
                                if(certIndex > -1) {
                                    this.b(0, "PDFVerifier.BeforeValidateChain.SecurityHandler", handler);
                                    this.b(0, "PDFVerifier.BeforeValidateChain.Validator", validator);
                                    // Validated with no extra storage, since L already gave the
                                    // validator all known data. Results go into both the record
                                    // and v, and the record's dyl copies v.wd() once the log has
                                    // been stored.
                                    validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, time, ref chainValidity, ref chainReason);
                                    this.ebk.dyj = chainValidity;
                                    this.ebk.dyk = chainReason;
                                    this.v.Go(zO.e(chainValidity));
                                    this.v.GG(zO.f(chainReason));
                                    this.v.Gq(validator.InternalLogger.Log.Text);
                                    this.ebk.dyl = this.v.wd();
                                    // Raises the record's v to 3, but only from 1 or 2, when the
                                    // chain is valid (dyj 0) and U finds every used item in the
                                    // embedded revocation data. For example, a record at 2 whose
                                    // used CRLs all sit in DSSRevocationInfo becomes 3, while a
                                    // single OCSP response found in neither list keeps it at 2.
                                    if((((int)this.ebk.dyj == 0) && ((this.ebk.v == 2) || (this.ebk.v == 1))) && this.U(validator, handler)) {
                                        this.ebk.v = 3;
                                    }
                                    if(this.ebi != null) {
                                        this.ebi.FireChainValidated(handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), this.v.wY(), this.v.wB());
                                    }
                                }
                            }
                            // Runs whenever a signer certificate was copied, even if signature or
                            // chain validation failed, and the ebs result lands in the record's r.
                            if(this.ebm != null) {
                                this.c((SBX509.TElX509Certificate)this.ebm.aq_);
                            }
                            this.ebk.r = this.ebs.G();
                        } else if(this.ebm == null) {
                            this.E = 3;
                            this.ebk.dyi = this.E;
                        }
                    }
                    if(this.E != 0) {
                        this.ebl = false;
                    }
                }
            } finally {
                // Runs on every exit from the try, including an exception, so the validator is
                // always unregistered and released and the document closed.
                this.t();
                this.v.J().e(validator);
                Release(ref validator);
                this.O();
            }
        }

        /// <summary>
        /// Writes the signed version of signature sigIndex, as produced by GetSignedVersion, to the
        /// stream sr.w opens for fileName. Nested finally blocks release the stream before the
        /// document is closed.
        /// </summary>
        [fE("GetSignedVersion")]
        public void y(int sigIndex, string fileName) {
            this.B();
            try {
                ((nKX)this).Q();
                if(this.ebi != null) {
                    this.ebi.FireNotification("DocumentLoaded", "");
                }
                if(!this.dyr.Signed) {
                    fc.y(0x1900008, "The file is not signed");
                }
                Stream stream = sr.w(fileName);
                try {
                    SBPDF.TElPDFSignature signature = this.dyr.get_Signatures(sigIndex);
                    this.b(0, "PDFVerifier.BeforeGetSignedVersion.PdfSignature", signature);
                    signature.GetSignedVersion(stream);
                } finally {
                    Release(ref stream);
                }
            } finally {
                this.O();
            }
        }

        /// <summary>
        /// Protected property mapped by fK. It reads and writes the v setting that L copies onto
        /// handler.ForceCompleteChainValidation.
        /// </summary>
        [fK]
        protected bool ForceCompleteChainValidation {
            get {
                return this.OQ();
            }
            set {
                this.Ae(value);
            }
        }

        /// <summary>
        /// N, F and o expose results of the last signature processed: E, v's chain validity and the
        /// ebs result.
        /// </summary>
        [fO("SignatureValidity")]
        public int N => this.OB();

        [fO("ChainValidity")]
        public int F => this.Ok();

        [fO("QualifiedStatus")]
        public int o => this.OX();

        /// <summary>
        /// Returns the single shared Wx instance.
        /// </summary>
        public override bp Ml() {
            return nKO.Wx.N;
        }

        /// <summary>
        /// Compares sizes first, so CRLBinary is only compared byte by byte for CRLs of equal size,
        /// and stops at the first match.
        /// </summary>
        private bool ContainsCrl(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl) {
            bool flag = false;
            for(int index = 0; index < revocationInfo.CRLCount; index++) {
                if((revocationInfo[index].CRLSize == crl.CRLSize) && SBUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary)) {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Compares the response with EqualsToBytes against each raw embedded response, returning
        /// false when revocationInfo holds none.
        /// </summary>
        private bool ContainsOcspResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response) {
            bool flag = false;
            for(int index = 0; index < revocationInfo.OCSPResponseCount; index++) {
                if(response.EqualsToBytes(revocationInfo.get_OCSPResponses(index))) {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Factory for nKO. The static instance N is created once in the static constructor, Ms
        /// reports the type nKO, and b creates an nKO for an owner and context.
        /// </summary>
        public class Wx : nKX.WA {
            internal static readonly nKO.Wx N;

            public Wx() {
            }

            public override System.Type Ms() {
                return typeof(nKO);
            }

            static Wx() {
                N = new nKO.Wx();
            }

            public override object b(object owner, object context) {
                return new nKO(owner, context);
            }
        }
    }
}
