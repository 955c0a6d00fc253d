/*
 * Verifies the signatures in a PDF. It can also keep the document open in a view mode, optionally
 * for editing, so that signatures can be removed and the result saved. Validation options live in
 * the shared exq object, which most accessors and by-name settings forward to. exn holds
 * per-signature results, exo holds entries tied to signature indexes, and ewn marks view mode.
 * Verify, opening the view mode and removal from a file share one sequence: OpenDocument, the base
 * steps n, C and V, U when autoValidate is on and signatures exist, then Q, ending with
 * ResetValidation and CloseDocument. Every TLS, chain, signature and document event is forwarded
 * to the owner when it is a QKH.
 */
#pragma warning disable 1574, 1587
using SBPDF;
using SBPDFCore;
using System;
using System.IO;

namespace sbx220w
{
	[zO("PDFVerifier", 2051, "")]
	public class QKp : QKJ
	{
		protected QKH eventSink = null;

        /// <summary>
        /// exp starts as the library's empty date value. Automatic validation is on, customData is
        /// empty and edit mode is off until OpenDocument records it.
        /// </summary>
        public QKp(object owner, object parameter) : base(owner, parameter)
        {
            if (owner is QKH)
                eventSink = (QKH)owner;
            QsK.l();
            this.exp = SBDateUtils.__Global.EmptyDateTime();
            this.autoValidate = true;
            this.customData = "";
            this.editMode = false;
            QOy.f().Q();
        }

		public override void Lu()
		{
			base.Lu();
		}

        public override zp.GL Ly()
        {
            return rf.Instance;
        }

        protected override void o(string host, string address, bool[] accept)
        {
            // Each override below forwards its arguments unchanged, answer arrays included, and
            // does nothing when no QKH owner was given.
            this.eventSink?.FireTLSCertValidate(host, address, accept);
        }

        protected override void u(int kind, string certificateRdn, string issuerRdn)
        {
            this.eventSink?.FireChainElementNeeded(kind, certificateRdn, issuerRdn);
        }

        protected override void P(int kind, string certificateRdn, string issuerRdn, string location, int[] action)
        {
            this.eventSink?.FireChainElementDownload(kind, certificateRdn, issuerRdn, location, action);
        }

        protected override void u(string eventKind, string certificateRdn, string issuerRdn, int[] action)
        {
            this.eventSink?.FireChainValidationProgress(eventKind, certificateRdn, issuerRdn, action);
        }

        protected override void LF(string host, bool[] abort)
        {
            this.eventSink?.FireTLSHandshake(host, abort);
        }

        protected override void G(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
        {
            this.eventSink?.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
        }

        protected override void IL(string host)
        {
            this.eventSink?.FireTLSShutdown(host);
        }

        protected override void Lk(string host, string caNames)
        {
            this.eventSink?.FireTLSCertNeeded(host, caNames);
            // The copy runs after the event returns, so any certificate the handler left in the
            // exq.f() list by then is added to exq.d().U().
            for (int index = 0; index < this.exq.f().get_Count(); index++)
                this.exq.d().U().Add(this.exq.f().d(index).A, true);
        }

        protected override void LL(int errorCode, string description)
        {
            this.eventSink?.FireError(errorCode, description);
        }

        protected override void D(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, bool[] validateSignature, bool[] validateChain)
        {
            this.eventSink?.FireSignatureFound(index, issuerRdn, serialNumber, subjectKeyId, certificateFound, validateSignature, validateChain);
        }

        protected override void A(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult)
        {
            this.eventSink?.FireSignatureValidated(index, issuerRdn, serialNumber, subjectKeyId, validationResult);
        }

        protected override void B(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, bool[] validateSignature, bool[] validateChain)
        {
            this.eventSink?.FireTimestampFound(index, issuerRdn, serialNumber, subjectKeyId, certificateFound, validateSignature, validateChain);
        }

        protected override void k(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            this.eventSink?.FireTimestampValidated(index, issuerRdn, serialNumber, subjectKeyId, time, validationResult, chainValidationResult, chainValidationDetails);
        }

        protected override void y(int index, string subjectRdn, int validationResult, int validationDetails)
        {
            this.eventSink?.FireChainValidated(index, subjectRdn, validationResult, validationDetails);
        }

        protected override void Ik(bool[] reload)
        {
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

        protected override string km(string name)
        {
            int index = 0;
            string rest = null;
            // Names that exq recognises through LL are answered by exq itself before any name
            // checked here.
            if (this.exq.LL(name))
            {
                return this.exq.LI(name);
            }
            else if (zE.K(name, "IgnoreChainValidationErrors"))
            {
                return this.Ly().LB(this.exq.UU());
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "PSSUsed[", true))
            {
                // QsK.S reads the bracketed index from the name and checks it against the number
                // of entries in exn. The matching entry's exf flag is returned for PSSUsed, and
                // its exb bytes, turned into text by BinaryToString, for SigCMS.
                QsK.S(name, this.exn.get_Count(), ref index, ref rest);
                return this.Ly().LB(this.exn.IL(index).exf);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SigCMS[", true))
            {
                QsK.S(name, this.exn.get_Count(), ref index, ref rest);
                return this.Ly().LB(SBBufferUtils.__Global.BinaryToString(this.exn.IL(index).exb));
            }
            else
                return base.km(name);
        }

        /// <summary>
        /// Writing mirrors reading for exq names and IgnoreChainValidationErrors. The indexed
        /// PSSUsed and SigCMS names have no write branch here and fall to the base class.
        /// </summary>
        protected override void z(string name, string value)
        {
            if (this.exq.LL(name))
                this.exq.kh(name, value);
            else if (zE.K(name, "IgnoreChainValidationErrors"))
                this.exq.YO(this.Ly().S(value));
            else
                base.z(name, value);
        }

        protected void OpenDocument(bool forEdit)
        {
            // The casts choose QKO.R() for editing and QKO.V() for read-only opening over this
            // class's same-named members. editMode is recorded here so that CloseDocument later
            // knows which way to finish.
            if (forEdit)
                ((QKO)this).R();
            else
                ((QKO)this).V();
            this.editMode = forEdit;
			this.ewb = new SBPDF.TElPDFDocument();
            try
            {
                this.ewb.DecryptionMode = 2;
                this.ewb.OwnActivatedSecurityHandlers = true;
                // The handlers are attached before Open because the library may raise them during
                // loading.
                this.ewb.OnDecryptionInfoNeeded += new TSBPDFDecryptionInfoNeededEvent(this.l);
                this.ewb.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);
                this.ewb.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.R);

            	this.l(0, "PDFVerifier.BeforeOpenDocument.PDFDocument", ewb);

				this.ewb.Open(ewc);

            	this.l(0, "PDFVerifier.AfterOpenDocument.PDFDocument", ewb);
            }
            catch (Exception exception2)
            {
                // On a failed load, the document and certificate store are released through object
                // locals, because ref arguments must match exactly. QKO.n() is then called before
                // the error is reported.
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                released = this.exu;
                zE.J(ref released);
                this.exu = (SBCustomCertStorage.TElCustomCertStorage) released;
                ((QKO)this).n();
                Qys.H(exception2, "Failed to load the file");
            }
        }

        protected void CloseDocument(bool save)
        {
            try
            {
                // QKO.O() runs before Close only when the document is being saved.
                if (save)
                    ((QKO)this).O();
                this.ewb.Close(save);
            }
            catch (Exception exception1)
            {
                save = false;
                Qys.H(exception1, "Operation failed");
            }
            finally
            {
                object released = this.ewb;
                zE.J(ref released);
                this.ewb = (SBPDF.TElPDFDocument) released;
                released = this.exu;
                zE.J(ref released);
                this.exu = (SBCustomCertStorage.TElCustomCertStorage) released;
                // The cast to QKO is required: this class declares its own public i(bool), which
                // opens view mode, and without the cast this call would reach it. g() is cast for
                // the same reason, because a g() accessor returning QnT is declared here.
                if (this.editMode)
                    ((QKO)this).i(save);
                else
                    ((QKO)this).n();
                ((QKO)this).g();
            }
        }

        protected void ResetValidation()
        {
            this.exq.IT();
        }

        protected void SaveSignedVersion(int index)
        {
            // When zE.l reports r as empty, the signed revision goes to a memory stream. Otherwise
            // it goes to a temporary file named by QKO.i(). Qys.l then receives the stream with
            // ewh, ewj and r, and its result is stored in ewl.
            if (index < 0 || index >= this.exn.get_Count())
                zE.R(1048577, "Index out of bounds");
            string tempFileName = null;
            Stream output;
            if (zE.l(this.r))
            {
                output = new MemoryStream();
            }
            else
            {
                tempFileName = ((QKO)this).i();
                output = Qys.l(tempFileName);
            }
            try
            {
                this.ewb.get_Signatures(index).GetSignedVersion(output);
                this.ewl = Qys.l(output, this.ewh, this.ewj, this.r);
            }
            finally
            {
                // The temporary file is deleted only after the stream has gone through zE.J, and
                // only if a temporary name was created.
                object released = output;
                zE.J(ref released);
                output = (Stream) released;
                if (!zE.l(tempFileName))
                    System.IO.File.Delete(tempFileName);
            }
        }

        /// <summary>
        /// These accessors pass straight through to exq. p is the exception: it returns exh, which
        /// every run clears at its start and oS clears again for a failed signature.
        /// </summary>
        public bool R()
        {
            return this.exq.Uj();
        }

        public void d(bool value)
        {
            this.exq.H(value);
        }

        public virtual int J()
        {
            return ((QnD) this.exq).f();
        }

        public void M(int value)
        {
            this.exq.R(value);
        }

        public bool Y()
        {
            return this.exq.UU();
        }

        public void H(bool value)
        {
            this.exq.YO(value);
        }

        public QnT K()
        {
            return this.exq.n();
        }

        public void U(QnT value)
        {
            this.exq.J(value);
        }

        public QnT S()
        {
            return this.exq.a();
        }

        public void g(QnT value)
        {
            this.exq.p(value);
        }

        public QnT g()
        {
            return this.exq.x();
        }

        public void Y(QnT value)
        {
            this.exq.l(value);
        }

        public Qnv H()
        {
            return this.exq.Y();
        }

        public void W(Qnv value)
        {
            this.exq.n(value);
        }

        public QnH l()
        {
            return this.exq.V();
        }

        public void x(QnH value)
        {
            this.exq.E(value);
        }

        public bool p()
        {
            return this.exh;
        }

        public Dv E()
        {
            return this.exq.UO();
        }

        public Db O()
        {
            return this.exq.Uk();
        }

        public zQ f()
        {
            return this.exq.UQ();
        }

        public QnT Z()
        {
            return this.exq.f();
        }

        public void p(QnT value)
        {
            this.exq.b(value);
        }

        public QnT VB()
        {
            return this.exq.M();
        }

        protected bool autoValidate;

        protected string customData;

        protected bool editMode = false;

        public string VV()
        {
            return this.customData;
        }

        public void C(string value)
        {
            this.customData = value;
        }

        public bool VR()
        {
            return this.autoValidate;
        }

        public void Q(bool value)
        {
            this.autoValidate = value;
        }

		/// <summary>
		/// ChainValidity exposes the same value as E() as a property.
		/// </summary>
		[zJ("ChainValidity")]
		public Dv X
		{
			get
			{
				return this.E();
			}
		}

        [zf("Verify")]
        public void VI()
        {
            // exh is cleared at the start of each run. The document opens read-only and closes
            // with save false, so Verify never writes the file. ResetValidation runs first in the
            // finally block, so exq is reset even when a step threw.
            this.ewl = zE.d();
            this.exh = false;
            this.OpenDocument(false);
            try
            {
                this.n();
                ((QKO)this).C();
                this.V();
                if (this.autoValidate && this.exn.get_Count() > 0)
                    this.U();
                this.Q();
            }
            finally
            {
                this.ResetValidation();
                this.CloseDocument(false);
            }
        }

		[zf("GetSignedVersion")]
        public void V(int index)
        {
            // The document stays open only between a successful i and the matching Z, so outside
            // view mode this fails with code 1048579.
            if (this.ewb == null)
                zE.R(1048579, "The document is not opened");
            if (index < 0 || index >= this.exn.get_Count())
                zE.R(1048577, "Index out of bounds");
            this.SaveSignedVersion(index);
		}

        /// <summary>
        /// ewn is set only after every step has passed. On any failure, validation is reset and the
        /// document is closed unsaved before the exception continues. zi exceptions pass through
        /// unchanged, and any other is wrapped by Qys.H.
        /// </summary>
        public void i(bool forEdit)
        {
            if (this.ewn)
                zE.R(1048579, "The component is already in view mode");
            try
            {
                this.ewl = zE.d();
                this.OpenDocument(forEdit);
                try
                {
                    this.n();
                    ((QKO)this).C();
                    this.V();
                    if (this.autoValidate && this.exn.get_Count() > 0)
                        this.U();
                    this.Q();
                    this.ewn = true;
                }
                catch
                {
                    this.ResetValidation();
                    this.CloseDocument(false);
                    throw;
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
        /// Saving is allowed only when view mode was opened for editing. ewn is cleared and
        /// validation is reset in the finally block, so the component leaves view mode even when
        /// closing fails.
        /// </summary>
        public void Z(bool save)
        {
            if (this.ewb == null)
                zE.R(1048579, "The document is not opened");
            if (!this.ewn)
                zE.R(1048579, "The component is not in view mode");
            if (save && !this.editMode)
                zE.R(1048585, "The component is not in edit mode");
            try
            {
                this.ewl = zE.d();
                try
                {
                    this.CloseDocument(save);
                }
                finally
                {
                    this.ewn = false;
                    this.ResetValidation();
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

        public void oS(int index)
        {
            if (this.ewb == null)
                zE.R(1048579, "The document is not opened");
            if (index < 0 || index >= this.exn.get_Count())
                zE.R(1048577, "Index out of bounds");
            // A fresh validator is registered on exq.d() for this call only, and is unregistered
            // and released in the finally block.
            this.exr = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                this.exq.d().H(this.exr);
                this.S(index, this.exr);
                // A nonzero v_ result clears exh, while a zero result leaves it as it was, so this
                // method never sets exh to true.
                if (this.exn.IL(index).v_ != 0)
                    this.exh = false;
            }
            finally
            {
                this.exq.d().U(this.exr);
                object released = this.exr;
                zE.J(ref released);
                this.exr = (SBCertValidator.TElX509CertificateValidator) released;
            }
		}

        public void Q(int index, int mode)
        {
            // In view mode the open document and its cached results are edited in place. Otherwise
            // the file is opened, changed and saved in one call.
            if (this.ewn)
                this.RemoveSignaturesInViewMode(index, mode);
            else
                this.RemoveSignaturesFromFile(index, mode);
		}

        private void RemoveSignaturesInViewMode(int index, int mode)
        {
            if (!this.editMode)
                zE.R(1048585, "The component is not in edit mode");
            if (this.ewb.SignatureCount == 0)
                zE.R(26214408, "The document is not signed");
            // A negative index is allowed and means every signature. The document's count must
            // match exn because the two are updated together below.
            if (index >= 0 && this.ewb.SignatureCount <= index)
                zE.R(1048577, "Index out of bounds");
            if (this.ewb.SignatureCount != this.exn.get_Count())
                zE.R(1048579, "Inconsistent state");
            int removalMode;
            // Mode 2 becomes removal mode 1, mode 3 becomes 2, and any other value becomes 0.
            if (mode == 2)
                removalMode = 1;
            else if (mode == 3)
                removalMode = 2;
            else
                removalMode = 0;
            if (index >= 0)
            {
                this.ewb.RemoveSignature(index, (short) removalMode);
                this.exn.RemoveAt(index);
                int position = 0;
                // position advances only when an entry is kept, because RemoveAt moves the next
                // entry into the current slot. Removing signature 1 with exo entries for 0, 1 and
                // 2 keeps 0, drops 1 and renumbers 2 to 1.
                while (position < this.exo.get_Count())
                {
                    int signatureIndex = this.exo.S(position).By();
                    if (signatureIndex == index)
                    {
                        this.exo.RemoveAt(position);
                    }
                    else
                    {
                        if (signatureIndex > index)
                            this.exo.S(position).J(signatureIndex - 1);
                        position++;
                    }
                }
            }
            else
            {
                // Removing index 0 repeatedly empties the document whatever the count. exn and exo
                // are then cleared to match.
                while (this.ewb.SignatureCount > 0)
                    this.ewb.RemoveSignature(0, (short) removalMode);
                this.exn.Clear();
                this.exo.Clear();
            }
        }

        /// <summary>
        /// Uses the same load and validation sequence as Verify but opens for editing, then removes
        /// signatures and saves on close only on success. Validation errors are thrown before any removal
        /// happens.
        /// </summary>
        private void RemoveSignaturesFromFile(int index, int mode)
        {
            this.ewl = zE.d();
            this.exh = false;
            this.OpenDocument(true);
            bool removed = false;
            try
            {
                this.n();
                ((QKO)this).C();
                this.V();
                if (this.autoValidate && this.exn.get_Count() > 0)
                    this.U();
                this.Q();
                // These checks run only after the load and validation steps. exn and exo are not
                // adjusted here, because the document is closed straight afterwards.
                if (this.ewb.SignatureCount == 0)
                    zE.R(26214408, "The document is not signed");
                if (index >= 0 && this.ewb.SignatureCount <= index)
                    zE.R(1048577, "Index out of bounds");
                int removalMode;
                // Same mode mapping as in view mode: 2 becomes 1, 3 becomes 2, and anything else
                // becomes 0.
                if (mode == 2)
                    removalMode = 1;
                else if (mode == 3)
                    removalMode = 2;
                else
                    removalMode = 0;
                if (index >= 0)
                {
                    this.ewb.RemoveSignature(index, (short) removalMode);
                }
                else
                {
                    // A negative index removes every signature by repeatedly taking the first one.
                    while (this.ewb.SignatureCount > 0)
                        this.ewb.RemoveSignature(0, (short) removalMode);
                }
                removed = true;
            }
            finally
            {
                this.ResetValidation();
                // Saves only when every step above completed; otherwise closes without saving.
                this.CloseDocument(removed);
            }
        }

        /// <summary>
        /// Ly returns this single instance. Lr reports QKp and kF builds a new QKp from the owner
        /// and parameter.
        /// </summary>
        public class rf : QKJ.rw
        {
            internal static readonly rf Instance;

            static rf()
            {
                Instance = new rf();
            }

            public override Type Lr()
            {
                return typeof(QKp);
            }

            public override object kF(object owner, object parameter)
            {
                return new QKp(owner, parameter);
            }
        }
    }
}
