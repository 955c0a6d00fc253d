/*
 * Decrypts an encrypted PDF with a password or with a certificate that carries a private key. u
 * drives the work: W opens the input, s refreshes fhr and decrypts if the document is still
 * encrypted, y lets the handler cancel, and K closes, saving output only when both s and y
 * finished. Credentials are resolved in e, which raises the Encrypted event until a password or
 * certificate matches or the handler cancels. e runs from s, and also from b when the library asks
 * for decryption info during Open. T copies public-key permissions into fhr.
 */
using System;

namespace sbx240k {
    [fX("PDFDecryptor", 2054, "application/pdf")]
    public class AkS : Akj {
        /// <summary>
        /// Set only when the owner is an Ako; QB, Af and X forward through it.
        /// </summary>
        protected Ako eventHandler;
        protected AAp options;
        protected string password;
        protected ApG decryptionCertificate;
        protected SBCustomCertStorage.TElCustomCertStorage certStorage;

        private void ResetProperties() {
            password = "";
            object disposable;
            if (certStorage != null) {
                disposable = certStorage;
                fo.v(ref disposable);
                certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
            }
            if (decryptionCertificate != null) {
                disposable = decryptionCertificate;
                fo.v(ref disposable);
                decryptionCertificate = (ApG) disposable;
            }
            // The storage and the certificate are only released when present, while options is
            // always reset.
            options.u();
        }

        protected override void QB(bool[] cancel) {
            if (eventHandler != null) eventHandler.FireDocumentLoaded(cancel);
        }

        protected override void Af(string eventId, string eventParam) {
            if (eventHandler != null) eventHandler.FireNotification(eventId, eventParam);
        }

        /// <summary>
        /// cancel is passed as an array, so the handler's answer comes back to the caller through
        /// it.
        /// </summary>
        protected void X(bool publicKeyEncryption, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] cancel) {
            if (eventHandler != null) eventHandler.FireEncrypted(publicKeyEncryption, issuer, serialNumber, subjectKeyId, needCredential, cancel);
        }

        /// <summary>
        /// Handler for the document's decryption-info request during Open; it refreshes fhr and
        /// resolves credentials before the library continues.
        /// </summary>
        protected void b(object sender) {
            AkS self = this;
            self.i();
            self.e();
        }

        /// <summary>
        /// If credentials were already supplied during Open, the document reports Decrypted and
        /// only the permissions are refreshed. If it is still encrypted, credentials are resolved
        /// and Decrypt runs. If neither holds, nothing happens.
        /// </summary>
        protected void s() {
            AkS self = this;
            if (this.p == null) return;
            if (this.p.Decrypted) {
                self.i();
                self.T();
            } else if (this.p.Encrypted) {
                self.i();
                self.e();
                this.p.Decrypt();
                self.T();
            }
        }

        protected void e() {
            AkS self = this;
            fhr.QB(this.p.EncryptionHandler);
            SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler;
            bool valid;
            bool[] cancel;
            bool cancelled;
            // The password is tried as the owner password first and, only if that fails, as the
            // user password.
            if ((object) this.p.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
                passwordHandler = (object) this.p.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
                passwordHandler.OwnerPassword = password;
                if (passwordHandler.IsOwnerPasswordValid()) valid = true;
                else {
                    passwordHandler.UserPassword = password;
                    valid = passwordHandler.IsUserPasswordValid();
                }
                if (valid) {
                    // When the password works at once, the event still fires once, with
                    // needCredential false and cancel preset to false.
                    cancel = fo.HA(false);
                    self.X(false, "", fo.b(), fo.b(), false, cancel);
                } else while (true) {
                    if (valid) {
                        break;
                    }
                    cancel = fo.HA(true);
                    self.X(false, "", fo.b(), fo.b(), true, cancel);
                    cancelled = fo.HH(cancel);
                    passwordHandler.OwnerPassword = password;
                    if (passwordHandler.IsOwnerPasswordValid()) valid = true;
                    else {
                        passwordHandler.UserPassword = password;
                        valid = passwordHandler.IsUserPasswordValid();
                    }
                    if (valid ? false : cancelled) fo.m(26214405, "Invalid password");
                }
            } else if ((object) this.p.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = (object) this.p.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                // Only the first recipient of the first group is checked. A document with no
                // groups or no recipients fails immediately.
                if (publicKeyHandler.RecipientGroupCount > 0 ? publicKeyHandler[0].RecipientInfoCount > 0 : false) {
                    SBPKCS7Utils.TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
                    bool matched = false;
                    while (true) {
                        // The match is checked before the event, so needCredential reports whether
                        // a certificate is still needed. It is checked again afterwards, because
                        // the handler may have supplied one through L.
                        if (decryptionCertificate != null && decryptionCertificate.GT() != null && decryptionCertificate.GT().PrivateKeyExists ? publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.GT()) : false) matched = true;
                        cancel = fo.HA(true);
                        self.X(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !matched, cancel);
                        cancelled = fo.HH(cancel);
                        if (decryptionCertificate != null && decryptionCertificate.GT() != null && decryptionCertificate.GT().PrivateKeyExists ? publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.GT()) : false) matched = true;
                        if (matched) {
                            break;
                        }
                        if (cancelled) fo.m(26214406, "Failed to decrypt the file");
                    }
                    // Any earlier storage is released and replaced by a fresh memory storage that
                    // holds only the decryption certificate, which then becomes the handler's
                    // storage.
                    object disposable = certStorage;
                    fo.v(ref disposable);
                    certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                    certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
                    if (decryptionCertificate != null) certStorage.Add(decryptionCertificate.GT(), true);
                    publicKeyHandler.CertStorage = certStorage;
                } else fo.m(26214406, "Failed to decrypt the file");
            }
        }

        /// <summary>
        /// Called before each credential step so that fhr is given the document's current handler.
        /// </summary>
        protected void i() => fhr.QB(this.p.EncryptionHandler);

        /// <summary>
        /// Only public-key documents with at least one recipient group update fhr.N, taken from the
        /// first group's permissions. Password documents are left unchanged here.
        /// </summary>
        protected void T() {
            if (!this.p.Encrypted ? !this.p.Decrypted : false) return;
            if ((object) this.p.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = (object) this.p.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                if (publicKeyHandler.RecipientGroupCount > 0) fhr.N = Akl.Qh(publicKeyHandler[0].Permissions);
            }
        }

        protected void W() {
            AkS self = this;
            // The open is refused when A is set (fo.H is false) and B is non-null at the same
            // time.
            if (fo.H(((Akj) self).i()) ? false : !(self.O() == null)) fo.m(1048578, "Either output filename or output stream should be specified, but not both");
            fhq = Akl.H(fhs, fht, fhu, fhx, this.t);
            this.p = new SBPDF.TElPDFDocument();
            object disposable;
            try {
                this.p.OwnActivatedSecurityHandlers = true;
                // The decryption callback is attached before Open, so credentials can be resolved
                // while the document loads.
                this.p.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(b);
                this.p.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(u);
                this.p.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(u);
                self.m(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", (object) this.p);
                this.p.Open(fhq);
                self.m(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", (object) this.p);
            } catch (Exception x) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                base.b(false);
                disposable = certStorage;
                fo.v(ref disposable);
                certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                Akl.Qo(this.t);
                IM.AM(x, "Failed to load the file");
            }
            // Decrypted can already be true here if b ran during Open. Only a document that is
            // neither encrypted nor decrypted is rejected.
            if (!this.p.Encrypted ? !this.p.Decrypted : false) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                disposable = certStorage;
                fo.v(ref disposable);
                certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                base.b(false);
                Akl.Qo(this.t);
                fo.m(26214403, "The file is not encrypted");
            }
        }

        /// <summary>
        /// If Close fails, saveChanges is cleared, so b writes fhv only after a successful save.
        /// The document, the certificate storage, the input and the temp list are released in every
        /// case.
        /// </summary>
        protected void K(bool saveChanges) {
            AkS self = this;

            try {
                try {
                    this.p.Close(saveChanges);
                } catch (Exception x) {
                    saveChanges = false;
                    IM.AM(x, "Failed to save the file");
                }
            } finally {
                object disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                disposable = certStorage;
                fo.v(ref disposable);
                certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                base.b(saveChanges);
                Akl.Qo(this.t);
            }
        }

        public string y() => password;

        public void a(string value) => password = value;

        public ApG c() => decryptionCertificate;

        /// <summary>
        /// The previous certificate is released first. A non-null value is cloned into a new ApG,
        /// passing true where AkM's setter passes false.
        /// </summary>
        public void L(ApG value) {
            object disposable = decryptionCertificate;
            fo.v(ref disposable);
            decryptionCertificate = (ApG) disposable;
            if (value != null) {
                decryptionCertificate = new ApG();
                value.GT().Clone((SBX509.TElX509Certificate) decryptionCertificate.GT(), true);
            }
        }

        public AAp J() => options;

        /// <summary>
        /// These values come from fhr rather than from fields of this class. AkS does not override
        /// o, so writes to these names go to Akj.o.
        /// </summary>
        protected override string Ah(string name) {
            if (fo.e(name, "HardenedKeyGeneration")) return this.BM().Bw(fhr.l);
            else if (fo.e(name, "RC4KeyBits")) return this.BM().Bw((long) fhr.M);
            else if (fo.e(name, "EncryptionHandlerName")) return this.BM().Bw(fhr.ffs);
            else return base.Ah(name);
        }

        protected override void Bh() {
            AkS self = this;
            base.Bh();
            self.ResetProperties();
        }

        /// <summary>
        /// The fields are set directly, without ResetProperties, which would call options.u() and
        /// release objects.
        /// </summary>
        public AkS(object owner, object context) : base(owner, context) {
            if (owner is Ako) eventHandler = (Ako) owner;
            options = new AAp();
            certStorage = null;
            decryptionCertificate = null;
            AdC.N();
            Apz.e().s();
        }

        public override void BV() {
            object disposable = this.decryptionCertificate;
            fo.v(ref disposable);
            this.decryptionCertificate = (ApG) disposable;
            disposable = this.certStorage;
            fo.v(ref disposable);
            this.certStorage = (SBCustomCertStorage.TElCustomCertStorage) disposable;
            disposable = this.options;
            fo.v(ref disposable);
            this.options = (AAp) disposable;
            base.BV();
        }


        #region Methods

        /// <summary>
        /// W runs outside the try and cleans up its own failures. Once the document is open,
        /// K(saved) saves only if both s and the DocumentLoaded step completed.
        /// </summary>
        [fn("Decrypt")]
        public void u() {
            AkS self = this;

            bool saved = false;
            fhv = fo.b();
            self.W();
            try {
                self.s();
                base.y();
                saved = true;
            } finally {
                self.K(saved);
            }
        }

        #endregion

        public override fj.wB BM() => AkS.YV.X;

        /// <summary>
        /// Factory for AkS; its shared instance X is returned by AkS.BM.
        /// </summary>
        public class YV : Akj.YE {
            internal static readonly AkS.YV X;
            public YV() {
            }
            public override Type Bo() => typeof (AkS);
            
            static YV() => X = new AkS.YV();
            
            public override object S(object owner, object context) => new AkS(owner, context);
            
        }
    }
}
