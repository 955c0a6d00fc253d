/*
 * Decrypts an encrypted PDF. It opens the input as an SBPDF document with a decryption-info
 * handler attached, runs the base class steps, and then closes the document, saving it only when
 * every step has returned. Load, notification and encryption-info events go to the owner when the
 * owner is a QKE. The TLS, chain and signature hooks are overridden with empty bodies, so those
 * events go nowhere. The document in ewb and the certificate store in exu are released together
 * when opening fails, when the file is rejected and when the document is closed.
 */
#pragma warning disable 1574, 1587
using SBPDF;
using SBPDFCore;
using System;

namespace sbx220w
{
	[zO("PDFDecryptor", 2054, "")]
	public class QKb : QKJ
	{
		/// <summary>
		/// The event handler, containing the application code
		/// to be executed when the event occurs.
		/// </summary>
		protected QKE eventSink = null;
		
		/// <summary>
		/// eventSink stays null unless the owner is a QKE, and every Fire call below goes through
		/// ?. so events are skipped without one. The settings object created here is the one H
		/// returns and Lu releases.
		/// </summary>
		public QKb(object owner, object parameter) : base(owner, parameter)
        {
            if (owner is QKE)
                this.eventSink = (QKE) owner;
            this.decryptionSettings = new QOQ();
            QsK.l();
            QOy.f().Q();
        }

        protected override void Ik(bool[] reload)
        {
            // The bool[] is passed by reference, so whatever the handler writes into it is seen by
            // the caller afterwards.
            this.eventSink?.FireDocumentLoaded(reload);
        }

        protected override void kz(string eventId, string eventParam)
        {
            this.eventSink?.FireNotification(eventId, eventParam);
        }

        protected override void D(bool certificateUsed, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] skipThis)
        {
            this.eventSink?.FireEncrypted(certificateUsed, issuerRdn, serialNumber, subjectKeyId, needCredential, skipThis);
        }

        /// <summary>
        /// The overrides from here to the end of the event list have empty bodies, so any answer
        /// arrays they receive are left exactly as the caller filled them.
        /// </summary>
        protected override void o(string host, string address, bool[] accept)
        {
        }

        protected override void LF(string host, bool[] abort)
        {
        }

        protected override void G(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
        {
        }

        protected override void IL(string host)
        {
        }

        protected override void Lk(string host, string caNames)
        {
        }

        protected override void u(int kind, string certificateRdn, string issuerRdn)
        {
        }

        protected override void P(int kind, string certificateRdn, string issuerRdn, string location, int[] action)
        {
        }

        protected override void u(string eventKind, string certificateRdn, string issuerRdn, int[] action)
        {
        }

        protected override void LL(int errorCode, string description)
        {
        }

        protected override void D(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, bool[] validateSignature, bool[] validateChain)
        {
        }

        protected override void A(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult)
        {
        }

        protected override void B(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, bool[] validateSignature, bool[] validateChain)
        {
        }

        protected override void k(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
        }

        protected override void y(int index, string subjectRdn, int validationResult, int validationDetails)
        {
        }

        protected void OpenDocument()
        {
            // Runs the base class R step before a new document object is created.
            this.R();
			this.ewb = new SBPDF.TElPDFDocument();
            try
            {
                this.ewb.OwnActivatedSecurityHandlers = true;
                // The library can raise these events while Open is loading the file, so the
                // handlers must be attached before the Open call.
                this.ewb.OnDecryptionInfoNeeded += new TSBPDFDecryptionInfoNeededEvent(this.l);
                this.ewb.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);
                this.ewb.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);

            	// this.l is given the document under a before-open label and again under an
            	// after-open label, so it sees the object both before and after loading.
            	this.l(0, "CPDFDecryptor.BeforeOpenDocument.PDFDocument", ewb);

				this.ewb.Open(ewc);

            	this.l(0, "CPDFDecryptor.AfterOpenDocument.PDFDocument", ewb);
           	}
            catch (Exception exception2)
            {
                // Each field goes through an object local because a ref argument must match the
                // parameter type exactly; whatever zE.J leaves in the local is cast back into the
                // field. i(false) runs between the two releases.
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(false);
                released = this.exu;
                zE.J(ref released);
                this.exu = (SBCustomCertStorage.TElCustomCertStorage) released;
                Qys.H(exception2, "Failed to load the file");
            }
            // A document that is neither encrypted nor already decrypted is rejected with code
            // 26214403, after the same cleanup as a failed load.
            if (!this.ewb.Encrypted && !this.ewb.Decrypted)
            {
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                this.i(false);
                released = this.exu;
                zE.J(ref released);
                this.exu = (SBCustomCertStorage.TElCustomCertStorage) released;
                zE.R(26214403, "The file is not encrypted");
            }
        }

        protected void CloseDocument(bool save)
        {
            // If Close throws, save is turned off before the error is reported, so the finally
            // block passes false to i.
            try
            {
                this.ewb.Close(save);
            }
            catch (Exception exception1)
            {
                save = false;
                Qys.H(exception1, "Failed to save the file");
            }
            finally
            {
                // The document and certificate store are released whether or not Close succeeded,
                // and i always receives the final save flag.
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                released = this.exu;
                zE.J(ref released);
                this.exu = (SBCustomCertStorage.TElCustomCertStorage) released;
                this.i(save);
            }
        }

        protected QOQ decryptionSettings = null;

        public QOQ H()
        {
            return this.decryptionSettings;
        }

        /// <summary>
        /// Releases the settings object before the base class cleanup runs.
        /// </summary>
        public override void Lu()
        {
            object released = this.decryptionSettings;
            zE.J(ref released);
            this.decryptionSettings = (QOQ) released;
            base.Lu();
        }

        [zf("Decrypt")]
        public void K()
        {
            // OpenDocument sits outside the try because it cleans up after its own failures. Once
            // it succeeds, CloseDocument always runs, and it saves only if n, C and Q all
            // returned.
            bool saved = false;
            this.ewl = zE.d();
            this.OpenDocument();
            try
            {
                this.n();
                ((QKO)this).C();
                this.Q();
                saved = true;
            }
            finally
            {
                this.CloseDocument(saved);
            }
		}

        /// <summary>
        /// Always the same shared rK instance, created once by its static constructor.
        /// </summary>
        public override zp.GL Ly()
        {
            return rK.Instance;
        }

        /// <summary>
        /// Lr reports QKb as the type and kF builds a new QKb from the given owner and parameter.
        /// </summary>
        public class rK : QKJ.rw
        {
            internal static readonly rK Instance;

            static rK()
            {
                Instance = new rK();
            }

            public override Type Lr()
            {
                return typeof(QKb);
            }

            public override object kF(object owner, object parameter)
            {
                return new QKb(owner, parameter);
            }
        }
    }
}
