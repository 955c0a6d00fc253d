/*
 * Encrypts a PDF that is neither encrypted nor signed, using passwords or a recipient certificate.
 * Settings live in fields whose defaults the constructor sets. They can be read and written
 * through accessor pairs, and three of them also by name through km and z. H opens the document,
 * runs the base steps C and Q, and attaches a password handler when no certificate is set or a
 * public key handler otherwise. It then copies the settings onto the handler, encrypts, and
 * closes, saving only after Encrypt has returned. Load events go to the owner when it is a QKs,
 * and the rU singleton returned by Ly reports this type and creates instances.
 */
#pragma warning disable 1574, 1587
using SBPDF;
using SBPDFCore;
using System;

namespace sbx220w
{
	[zO("PDFEncryptor", 2053, "")]
	public class QKm : QKO
	{
		/// <summary>
		/// The event handler, containing the application code
		/// to be executed when the event occurs.
		/// </summary>
		protected QKs eventSink = null;
		
		/// <summary>
		/// Defaults: algorithm 28679 with hardened key generation, metadata encrypted, 128 RC4 key
		/// bits, empty handler name and passwords, no certificate and permissions 0.
		/// </summary>
		public QKm(object owner, object parameter) : base(owner, parameter)
        {
            if (owner is QKs)
                this.eventSink = (QKs) owner;
            QsK.l();
            this.encryptionAlgorithm = 28679;
            this.encryptMetadata = true;
            this.rc4KeyBits = 128;
            this.hardenedKeyGeneration = true;
            this.encryptionHandlerName = "";
            this.userPassword = "";
            this.ownerPassword = "";
            this.encryptionCertificate = null;
            this.permissions = 0;
            QOy.f().Q();
        }

		/// <summary>
		/// Releases this component's own certificate copy before the base class cleanup.
		/// </summary>
		public override void Lu()
		{
			object certificate = this.encryptionCertificate;
			zE.J(ref certificate);
			this.encryptionCertificate = (Qnc) certificate;
			base.Lu();
		}

        public override zp.GL Ly()
        {
            return rU.Instance;
        }

        /// <summary>
        /// Only these three names are handled here, matched by zE.K. Values are formatted through
        /// the descriptor from Ly, and any other name falls through to the base class.
        /// </summary>
        protected override string km(string name)
        {
            if (zE.K(name, "HardenedKeyGeneration"))
                return this.Ly().LB(this.hardenedKeyGeneration);
            else if (zE.K(name, "RC4KeyBits"))
                return this.Ly().LB((long) this.rc4KeyBits);
            else if (zE.K(name, "EncryptionHandlerName"))
                return this.Ly().LB(this.encryptionHandlerName);
            else
                return base.km(name);
        }

        protected override void z(string name, string value)
        {
            // Text is parsed through the descriptor, with S for the flag and M for the key bits.
            // The handler name is stored as given.
            if (zE.K(name, "HardenedKeyGeneration"))
                this.hardenedKeyGeneration = this.Ly().S(value);
            else if (zE.K(name, "RC4KeyBits"))
                this.rc4KeyBits = this.Ly().M(value);
            else if (zE.K(name, "EncryptionHandlerName"))
                this.encryptionHandlerName = value;
            else
                base.z(name, value);
        }

        protected void OpenDocument()
        {
            ((QKO)this).R();
            this.ewb = new SBPDF.TElPDFDocument();
            try
            {
                // The temporary-stream handlers go on both the document and its PDFFile before
                // Open, since loading may need them.
                this.ewb.OwnActivatedSecurityHandlers = true;
                this.ewb.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);
                this.ewb.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);

            	this.l(0, "PDFSigner.BeforeOpenDocument.PDFDocument", ewb);

				this.ewb.Open(ewc);

            	this.l(0, "PDFSigner.AfterOpenDocument.PDFDocument", ewb);
           	}
            catch (Exception exception2)
            {
                // Same cleanup as on every rejection below: release the document through an object
                // local, because a ref argument must match the parameter type exactly, then call
                // i(false).
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(false);
                Qys.H(exception2, "Failed to load the file");
            }
            // Each rejection leaves ewb released and reports its own code: 26214402 for an
            // encrypted file and 26214407 for a signed one.
            if (this.ewb.Encrypted)
            {
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(false);
                zE.R(26214402, "Cannot encrypt already encrypted file");
            }
            if (this.ewb.Signed)
            {
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(false);
                zE.R(26214407, "Cannot encrypt a signed file");
            }
        }

        protected void CloseDocument(bool save)
        {
            try
            {
                // A failed Close turns save off, so i in the finally block learns that nothing was
                // written.
                this.ewb.Close(save);
            }
            catch (Exception exception1)
            {
                save = false;
                Qys.H(exception1, "Failed to save the file");
            }
            finally
            {
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(save);
            }
        }

        protected int encryptionAlgorithm;

        /// <summary>
        /// The algorithm is held as a number, and QOG.YT and QOG.YU convert it to and from its text
        /// form.
        /// </summary>
        public string R()
        {
            return QOG.YT(this.encryptionAlgorithm);
        }

        public void i(string value)
        {
            this.encryptionAlgorithm = QOG.YU(value);
        }

        protected bool encryptMetadata;

        public bool J()
        {
            return this.encryptMetadata;
        }

        public void V(bool value)
        {
            this.encryptMetadata = value;
        }

        protected int rc4KeyBits;

        protected bool hardenedKeyGeneration;

        protected string encryptionHandlerName;

        protected string userPassword;

        protected string ownerPassword;

        public string Y()
        {
            return this.userPassword;
        }

        public void R(string value)
        {
            this.userPassword = value;
        }

        public string K()
        {
            return this.ownerPassword;
        }

        public void n(string value)
        {
            this.ownerPassword = value;
        }

        protected Qnc encryptionCertificate = null;

        public Qnc S()
        {
            return this.encryptionCertificate;
        }

        /// <summary>
        /// The previous copy is released first. A non-null value is cloned into a new Qnc, so the
        /// component keeps its own copy rather than the caller's object. Passing null only clears
        /// the setting.
        /// </summary>
        public void g(Qnc value)
        {
            object certificate = this.encryptionCertificate;
            zE.J(ref certificate);
            this.encryptionCertificate = (Qnc) certificate;
            if (value != null)
            {
                this.encryptionCertificate = new Qnc();
                value.A.Clone(this.encryptionCertificate.A, false);
            }
        }

        protected int permissions = 0;

        public int g()
        {
            return this.permissions;
        }

        public void C(int value)
        {
            this.permissions = value;
        }

        [zf("Encrypt")]
        public void H()
        {
            // Only one of the two handlers is ever created. The other stays null, which lets the
            // branch after ApplyEncryptionSettings tell which kind is in use.
            SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
            SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;
            bool saved = false;
            this.ewl = zE.d();
            try
            {
                this.OpenDocument();
                try
                {
                    this.C();
                    this.Q();
                    if (this.encryptionCertificate == null)
                    {
                        passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
                        this.ewb.EncryptionHandler = passwordHandler;
                    }
                    else
                    {
                        publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
                        this.ewb.EncryptionHandler = publicKeyHandler;
                    }
                    this.ApplyEncryptionSettings(this.ewb.EncryptionHandler);
                    if (passwordHandler != null)
                    {
                        // Revision 6 is forced only for algorithm 28679 with hardened key
                        // generation switched on; otherwise the handler keeps the revision it
                        // chose itself.
                        if (this.encryptionAlgorithm == 28679 && this.hardenedKeyGeneration)
                            passwordHandler.RevisionNumber = 6;
                        passwordHandler.UserPassword = this.userPassword;
                        passwordHandler.OwnerPassword = this.ownerPassword;
                        this.O(this.permissions, passwordHandler.Permissions);
                    }
                    else if (publicKeyHandler != null)
                    {
                        // A single recipient group is created, the certificate is added to it, and
                        // the permissions value is applied to that group.
                        int recipientGroup = publicKeyHandler.AddRecipientGroup();
                        if (this.encryptionCertificate != null)
                            publicKeyHandler[recipientGroup].AddRecipient(this.encryptionCertificate.A);
                        this.O(this.permissions, publicKeyHandler[recipientGroup].Permissions);
                        // When zE.l reports the configured name as empty, the built-in default
                        // name below is used instead.
                        if (!zE.l(this.encryptionHandlerName))
                            publicKeyHandler.CustomName = this.encryptionHandlerName;
                        else
                            publicKeyHandler.CustomName = "Adobe.PPKLite";
                    }
                    // saved becomes true only after Encrypt returns, so any earlier failure closes
                    // the document without writing it.
                    this.ewb.Encrypt();
                    saved = true;
                }
                finally
                {
                    this.CloseDocument(saved);
                    // The handlers are released only after CloseDocument, so the handler set on
                    // EncryptionHandler is still alive while the document is closed and saved.
                    object released = passwordHandler;
                    zE.J(ref released);
                    passwordHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler) released;
                    released = publicKeyHandler;
                    zE.J(ref released);
                    publicKeyHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) released;
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (Exception exception1)
            {
                Qys.H(exception1, "Operation failed");
            }
		}

        /// <summary>
        /// Streams and strings get the same algorithm and key size. The key size comes from
        /// rc4KeyBits only for algorithm 28673 and is 0 for any other: 28673 with 128 bits gives
        /// 128, while the default 28679 gives 0.
        /// </summary>
        private void ApplyEncryptionSettings(SBPDF.TElPDFSecurityHandler handler)
        {
            int keyBits;
            if (this.encryptionAlgorithm == 28673)
                keyBits = this.rc4KeyBits;
            else
                keyBits = 0;
            handler.StreamEncryptionAlgorithm = this.encryptionAlgorithm;
            handler.StringEncryptionAlgorithm = this.encryptionAlgorithm;
            handler.StreamEncryptionKeyBits = keyBits;
            handler.StringEncryptionKeyBits = keyBits;
            handler.EncryptMetadata = this.encryptMetadata;
        }

        protected override void Ik(bool[] reload)
        {
            this.eventSink?.FireDocumentLoaded(reload);
        }

        /// <summary>
        /// Ly returns this single instance. Lr reports QKm and kF builds a new QKm from the owner
        /// and parameter.
        /// </summary>
        public class rU : QKO.rG
        {
            internal static readonly rU Instance;

            static rU()
            {
                Instance = new rU();
            }

            public override Type Lr()
            {
                return typeof(QKm);
            }

            public override object kF(object owner, object parameter)
            {
                return new QKm(owner, parameter);
            }
        }
    }
}
