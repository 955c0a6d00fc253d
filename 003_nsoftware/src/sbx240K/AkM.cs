/*
 * Encrypts a PDF that is neither encrypted nor signed, either with passwords or for a recipient
 * certificate. The settings live in fields that ResetProperties restores. They are reached through
 * getter/setter pairs and, for three of them, through the names handled in Ah and o. R drives the
 * work: a opens and checks the input, y lets the handler cancel, a handler type is picked from
 * recipientCertificate and configured, Encrypt runs, and v closes. v saves only if Encrypt
 * returned.
 */
using System;

namespace sbx240k {
    [fX("PDFEncryptor", 2053, "application/pdf")]
    public class AkM : Akj {
        /// <summary>
        /// Set only when the owner is an Akh; QB forwards DocumentLoaded through it.
        /// </summary>
        protected Akh eventHandler;
        protected int encryptionAlgorithm;
        protected bool encryptMetadata;
        protected string encryptionHandlerName;
        protected int rc4KeyBits;
        protected bool hardenedKeyGeneration;
        protected int permissions;
        protected string userPassword;
        protected string ownerPassword;
        protected ApG recipientCertificate;

        /// <summary>
        /// The algorithm code defaults to 28679, which R also tests before enabling revision 6. The
        /// certificate is cleared through m(null), so any previous one is released.
        /// </summary>
        private void ResetProperties() {
            AkM self = this;
            this.encryptionAlgorithm = 28679;
            encryptMetadata = true;
            rc4KeyBits = 128;
            this.hardenedKeyGeneration = true;
            encryptionHandlerName = "";
            userPassword = "";
            ownerPassword = "";
            self.m((ApG) null);
            this.permissions = 0;
        }

        /// <summary>
        /// The input stream fhq is built by Akl.H from the input settings and the temp list t. On
        /// an open failure, b(false) drops the input without writing output, and t is passed to
        /// Akl.Qo.
        /// </summary>
        protected void a() {
            AkM self = this;
            fhq = Akl.H(fhs, fht, fhu, fhx, this.t);
            this.p = new SBPDF.TElPDFDocument();
            object disposable;
            try {
                this.p.OwnActivatedSecurityHandlers = true;
                this.p.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(u);
                this.p.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(u);
                self.m(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", (object) this.p);
                this.p.Open(fhq);
                self.m(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", (object) this.p);
            } catch (Exception x) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                self.b(false);
                Akl.Qo(this.t);
                IM.AM(x, "Failed to load the file");
            }
            // Each rejection repeats the open-failure cleanup, so neither an encrypted nor a
            // signed input produces any output.
            if (this.p.Encrypted) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                self.b(false);
                Akl.Qo(this.t);
                fo.m(26214402, "Cannot encrypt already encrypted file");
            }
            if (this.p.Signed) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
                self.b(false);
                Akl.Qo(this.t);
                fo.m(26214407, "Cannot encrypt a signed file");
            }
        }

        /// <summary>
        /// If Close fails, saveChanges is cleared, so b writes fhv only after a successful save.
        /// The document, the input and the temp list are released in every case.
        /// </summary>
        protected void v(bool saveChanges) {
            AkM self = this;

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
                self.b(saveChanges);
                Akl.Qo(this.t);

            }
        }

        /// <summary>
        /// The algorithm is held as a code and converted to and from its string form by AAQ.ld and
        /// AAQ.lA.
        /// </summary>
        public string s() => AAQ.ld(this.encryptionAlgorithm);

        public void a(string value) => this.encryptionAlgorithm = AAQ.lA(value);

        public bool F() => encryptMetadata;

        public void s(bool value) => encryptMetadata = value;

        public string i() => userPassword;

        public void F(string value) => userPassword = value;

        public string m() => ownerPassword;

        public void i(string value) => ownerPassword = value;

        public ApG x() => recipientCertificate;

        /// <summary>
        /// The previous certificate always passes through fo.v first. A non-null value is cloned
        /// into a new ApG that belongs to this object, while null leaves the field empty.
        /// </summary>
        public void m(ApG value) {
            object disposable = recipientCertificate;
            fo.v(ref disposable);
            recipientCertificate = (ApG) disposable;
            if (value != null) {
                recipientCertificate = new ApG();
                value.GT().Clone((SBX509.TElX509Certificate) recipientCertificate.GT(), false);
            }
        }

        public int D() => this.permissions;

        public void x(int value) => this.permissions = value;

        /// <summary>
        /// Only these three names are read from this class's fields; every other name goes to
        /// Akj.Ah.
        /// </summary>
        protected override string Ah(string name) {
            if (fo.e(name, "HardenedKeyGeneration")) return this.BM().Bw(this.hardenedKeyGeneration);
            else if (fo.e(name, "RC4KeyBits")) return this.BM().Bw((long) rc4KeyBits);
            else if (fo.e(name, "EncryptionHandlerName")) return this.BM().Bw(encryptionHandlerName);
            else return base.Ah(name);
        }

        protected override void o(string name, string value) {
            if (fo.e(name, "HardenedKeyGeneration")) this.hardenedKeyGeneration = this.BM().y(value);
            else if (fo.e(name, "RC4KeyBits")) rc4KeyBits = this.BM().q(value);
            else if (fo.e(name, "EncryptionHandlerName")) encryptionHandlerName = value;
            else base.o(name, value);
        }

        protected override void QB(bool[] cancel) {
            if (eventHandler != null) eventHandler.FireDocumentLoaded(cancel);
        }

        protected override void Bh() {
            AkM self = this;
            base.Bh();
            self.ResetProperties();
        }

        /// <summary>
        /// recipientCertificate is nulled before ResetProperties, because its call to m(null)
        /// passes the current field value through fo.v.
        /// </summary>
        public AkM(object owner, object context) : base(owner, context) {
            AkM self = this;
            if (owner is Akh) eventHandler = (Akh) owner;
            AdC.N();
            recipientCertificate = null;
            self.ResetProperties();
            Apz.e().s();
        }

        public override void BV() {
            object disposable = this.recipientCertificate;
            fo.v(ref disposable);
            this.recipientCertificate = (ApG) disposable;
            base.BV();
        }


        #region Methods

        /// <summary>
        /// a() runs inside the outer try, so open and validation failures also reach the fI and
        /// IM.AM handlers. Both handler locals are released after closing, whichever one was used.
        /// </summary>
        [fn("Encrypt")]
        public void R() {
            AkM self = this;
            SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
            SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;

            bool saved = false;
            fhv = fo.b();
            try {
                self.a();
                try {
                    self.y();
                    int handlerKind;
                    // Kind 1, the password handler, is chosen when no recipient certificate is
                    // set; kind 2 is the public-key handler.
                    if (recipientCertificate == null) handlerKind = 1;
                    else handlerKind = 2;
                    if (handlerKind == 1  ) {
                        passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
                        this.p.EncryptionHandler = passwordHandler;
                    } else {
                        publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
                        this.p.EncryptionHandler = publicKeyHandler;
                    }
                    // The shared algorithm settings are applied before any handler-specific field
                    // is set.
                    self.ApplyEncryptionSettings(this.p.EncryptionHandler);
                    if (passwordHandler != null) {
                        // Revision 6 is forced only when the default algorithm 28679 is combined
                        // with hardened key generation. For any other algorithm the handler keeps
                        // its own revision.
                        if (this.encryptionAlgorithm == 28679 && this.hardenedKeyGeneration) passwordHandler.RevisionNumber = 6;
                        passwordHandler.UserPassword = userPassword;
                        passwordHandler.OwnerPassword = ownerPassword;
                        Akl.Bp(this.permissions, passwordHandler.Permissions);
                    } else if (publicKeyHandler != null) {
                        // A single recipient group is created, and both the certificate and the
                        // permissions are attached to it.
                        int groupIndex = publicKeyHandler.AddRecipientGroup();
                        if (recipientCertificate != null) publicKeyHandler[groupIndex].AddRecipient(recipientCertificate.GT());
                        Akl.Bp(this.permissions, publicKeyHandler[groupIndex].Permissions);
                        // When fo.H(encryptionHandlerName) holds, the custom name "Adobe.PPKLite"
                        // is used.
                        if (!fo.H(encryptionHandlerName)) publicKeyHandler.CustomName = encryptionHandlerName;
                        else publicKeyHandler.CustomName = "Adobe.PPKLite";
                    }
                    this.p.Encrypt();
                    // saved turns true only after Encrypt returns, so v(saved) discards the output
                    // whenever any earlier step threw.
                    saved = true;
                } finally {
                    self.v(saved);
                    object disposable = passwordHandler;
                    fo.v(ref disposable);
                    passwordHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler) disposable;
                    disposable = publicKeyHandler;
                    fo.v(ref disposable);
                    publicKeyHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) disposable;
                }
            } catch (fI) {
                throw;
            } catch (Exception x) {
                IM.AM(x, "Operation failed");
            }
        }

        #endregion

        public override fj.wB BM() => AkM.YU.n;

        /// <summary>
        /// Streams and strings always get the same algorithm. Key bits come from rc4KeyBits only
        /// for code 28679's alternative 28673: with 28673 and RC4KeyBits 40 both fields become 40,
        /// while with 28679 they are 0.
        /// </summary>
        private void ApplyEncryptionSettings(SBPDF.TElPDFSecurityHandler handler) {
            int keyBits;
            if (this.encryptionAlgorithm == 28673) keyBits = rc4KeyBits;
            else keyBits = 0;
            handler.StreamEncryptionAlgorithm = this.encryptionAlgorithm;
            handler.StringEncryptionAlgorithm = this.encryptionAlgorithm;
            handler.StreamEncryptionKeyBits = keyBits;
            handler.StringEncryptionKeyBits = keyBits;
            handler.EncryptMetadata = this.encryptMetadata;
        }

        /// <summary>
        /// Factory for AkM; its shared instance n is returned by AkM.BM.
        /// </summary>
        public class YU : Akj.YE {
            internal static readonly AkM.YU n;

            #region Construction/destruction

            public YU() {
            }

            #endregion
            
            #region Properties
            
            public override Type Bo() => typeof (AkM);
            
            #endregion
            
            #region Methods
            
            static YU() => n = new AkM.YU();
            
            public override object S(object owner, object context) => new AkM(owner, context);
            
            #endregion
        }
    }
}
