/*
 * Loads a PDF for signature verification and signature removal. b opens the document, either
 * read-only or for edit, and wires the decryption and temporary-stream callbacks. K closes it,
 * optionally saving, and always releases the document and certificate storage. Xr is a one-shot
 * pass that opens, runs the inherited steps y, i, O and T, and closes without saving. F instead
 * keeps the document open in view mode (fgi) until e closes it. b(string, int) removes one named
 * signature or all of them, either on the document already open or by reopening it for edit and
 * saving.
 */
using System;

namespace sbx240k {
	[fX("PDFVerifier", 2051, "application/pdf")]
    public class AkC : AkE {
        #region Construction/destruction

        /// <summary>
        /// True only while the current document was opened by b(true). e(true) and
        /// RemoveOpenedSignatures require it, and K uses it to choose between m(saveChanges) and
        /// e() when finishing.
        /// </summary>
        protected bool p;

        /// <summary>
        /// Called by the constructor and after base.Bh. With eev true, each verification pass also
        /// runs K() whenever efc holds at least one signature.
        /// </summary>
        private void ResetDefaults() {
            eev = true;
            this.p = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// For edit, fgc is built by Akl.H from ecc, ecd, ece, eci and fgl, and fgd is set.
        /// Otherwise s() runs instead. p is stored before Open so that the cleanup in K later picks
        /// the matching finish step.
        /// </summary>
        protected void b(bool forEdit) {
            AkC self = this;

            if (forEdit) {
                fgc = Akl.H(ecc, ecd, ece, eci, fgl);

                fgd = true;
            } else self.s();

            this.p = forEdit;
            fgb = new SBPDF.TElPDFDocument();
            try {
                fgb.DecryptionMode = 2;
                fgb.OwnActivatedSecurityHandlers = true;
                // Decryption requests go to s. Temporary-stream requests from both the document
                // and its underlying PDFFile go to M.
                fgb.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(s);
                fgb.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(M);
                fgb.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(M);
                // Each notification name is prefixed by ecb, which the constructor sets, so a
                // handler can reach the document before Open and again once Open has returned.
                self.m(0, ecb + ".BeforeOpenDocument.PDFDocument", (object) fgb);
                fgb.Open(fgc);
                self.m(0, ecb + ".AfterOpenDocument.PDFDocument", (object) fgb);
            } catch (Exception x) {
                // On an open failure the document and the certificate storage pass through fo.v,
                // and the finish step for the requested mode runs without saving.
                object disposable = fgb;
                fo.v(ref disposable);
                fgb = (SBPDF.TElPDFDocument) disposable;
                disposable = fgt;
                fo.v(ref disposable);
                fgt = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                if (forEdit) self.m(false);
                else self.e();
                IM.AM(x, "Failed to load the file");
            }
        }

        /// <summary>
        /// When saving, u() runs before Close. If either call fails, saveChanges is cleared, so the
        /// finish step does not treat the output as saved. The finally block runs whether or not
        /// the close succeeds.
        /// </summary>
        protected void K(bool saveChanges) {
            AkC self = this;

            try {
                try {
                    if (saveChanges) self.u();
                    fgb.Close(saveChanges);
                } catch (Exception x) {
                    saveChanges = false;
                    IM.AM(x, "Operation failed");
                }
            } finally {
                object disposable = fgb;
                fo.v(ref disposable);
                fgb = (SBPDF.TElPDFDocument) disposable;
                disposable = fgt;
                fo.v(ref disposable);
                fgt = (SBCustomCertStorage.TElCustomCertStorage) disposable;
                // The finish step follows the open mode, not the argument: after b(false), e()
                // runs even though K(true) was requested.
                if (this.p) self.m(saveChanges);
                else self.e();
                Akl.Qo(fgl);
            }
        }

        /// <summary>
        /// Output goes to a MemoryStream when fo.H(eci) holds, and otherwise to a file named by
        /// Akl.QM(eci). In the memory case tempFile stays null, which is why the delete is guarded.
        /// </summary>
        protected void a(int index) {
            string tempFile = null;
            
            // A negative index also fails this check: for index -1 the conditional yields true,
            // just as it does for index >= Count.
            if (index >= 0 ? index >= efc.get_Count() : true) fo.m(1048577, "Index out of bounds");

            System.IO.Stream output;
            if (fo.H(eci)) output = new System.IO.MemoryStream();
            else {
                tempFile = Akl.QM(eci);
                output = IM.Bk(tempFile);
            }
            try 
            {
                fgb.get_Signatures(index).GetSignedVersion(output);
                // ech is filled by IM.m from the stream that now holds the signed revision,
                // together with ecf, ecg and eci.
                ech = IM.m(output, ecf, ecg, eci);
            }
            finally 
            {
                // The stream is released and any temp file is deleted even when GetSignedVersion
                // fails.
                object disposable = output;
                fo.v(ref disposable);
                output = (System.IO.Stream) disposable;
                if (!fo.H(tempFile)) System.IO.File.Delete(tempFile);
            }
        }

        protected override string Ah(string name) => base.Ah(name);
        
        protected override void o(string name, string value) => base.o(name, value);

        protected override void Bh() {
            AkC self = this;
            // The defaults are restored after the base reset, so they hold whatever base.Bh
            // changed.
            base.Bh();
            self.ResetDefaults();
        }
        
        public AkC(object owner, object context) : base(owner, context) {
            AkC self = this;
            if (owner is Akd) eca = (Akd) owner;
            ecb = "PDFVerifier";
            self.ResetDefaults();
        }
        
        public override void BV() => base.BV();

        #endregion

        #region Public interface

        /// <summary>
        /// b(false) runs outside the try, so an open failure is handled by b's own catch. Once the
        /// document is open, the finally block always runs g() and closes without saving, even if a
        /// step throws.
        /// </summary>
        [fn("Verify")]
        public void Xr() {
            AkC self = this;

            ech = fo.b();
            eeu = false;
            self.b(false);
            try {
                self.y();
                self.i();
                self.O();
                self.T();
                if (eev ? efc.get_Count() > 0 : false) self.K();
            } finally {
                self.g();
                self.K(false);

            }
        }

        [fn("GetSignedVersion")]
        public void L(string signatureName) {
            AkC self = this;
            if (fgb == null) fo.m(1048579, "The document is not opened");
            // The name is looked up in efc. When the lookup gives a negative index, oI.b() runs,
            // and the bounds check rejects any index that is still negative or past the end.
            int index = efc.s(oI.D(signatureName));
            if (index < 0) oI.b();
            if (index >= 0 ? index >= efc.get_Count() : true) fo.m(1048577, "Index out of bounds");
            self.a(index);
        }

        /// <summary>
        /// This is the same step sequence as Xr, but the document stays open. If any step fails,
        /// g() and K(false) close the document before the exception is rethrown.
        /// </summary>
        public void F(bool forEdit) {
            AkC self = this;
            if (fgi) fo.m(1048579, "The component is already in view mode");
            try {
                ech = fo.b();
                self.b(forEdit);
                try {
                    self.y();
                    self.i();
                    self.O();
                    self.T();
                    if (eev ? efc.get_Count() > 0 : false) self.K();
                } catch {
                    self.g();
                    self.K(false);
                    throw;
                }
                // fgi becomes true only after every step has succeeded, so a failed call leaves
                // the component out of view mode.
                fgi = true;
            } catch (fI) {
                throw;
            } catch (Exception x) {
                IM.AM(x, "Operation failed");
            }
        }

        public void e(bool saveChanges) {
            AkC self = this;
            if (fgb == null) fo.m(1048579, "The document is not opened");
            if (!fgi) fo.m(1048579, "The component is not in view mode");
            // Saving requires an edit-mode open. Closing without saving is allowed in either mode.
            if (saveChanges ? !this.p : false) fo.m(26214412, "The component is not in edit mode");
            try {
                ech = fo.b();
                try {
                    self.K(saveChanges);
                } finally {
                    // View mode ends even when closing fails, so F can be called again afterwards.
                    fgi = false;
                    self.g();
                }
            } catch (fI) {
                throw;
            } catch (Exception x) {
                IM.AM(x, "Operation failed");
            }
        }

        /// <summary>
        /// In view mode the signatures are removed from the document already open. Otherwise the
        /// document is reopened for edit and saved.
        /// </summary>
        public void b(string signatureName, int mode) {
            AkC self = this;
            if (fgi) self.RemoveOpenedSignatures(mode, signatureName);
            else self.ReloadAndRemoveSignatures(mode, signatureName);
        }

        #endregion

        #region Properties

        public override fj.wB BM() => AkC.Yr.p;

        #endregion

        #region Private methods

        /// <summary>
        /// The document's signature count must equal efc's count, because indices found in efc are
        /// used directly on fgb.
        /// </summary>
        private void RemoveOpenedSignatures(int mode, string signatureName) {
            string name = signatureName;

            if (!this.p) fo.m(26214412, "The component is not in edit mode");
            if (fgb.SignatureCount == 0) fo.m(26214408, "The document is not signed");
            if (fgb.SignatureCount != efc.get_Count()) fo.m(1048579, "Inconsistent state");
            short removalKind;
            // Mode 2 gives removal kind 1, mode 3 gives kind 2, and any other mode gives kind 0.
            if (mode == 2) removalKind = 1;
            else if (mode == 3) removalKind = 2;
            else removalKind = 0;
            if (!fo.H(name)) {
                int index = efc.s(oI.D(name));
                if (index < 0) oI.b();
                if (index < 0 ? false : fgb.SignatureCount <= index) fo.m(1048577, "Index out of bounds");
                // The signature's name is read before the entry is removed, so that the matching
                // efh entries can still be found afterwards.
                name = efc.m(index).Xr();
                fgb.RemoveSignature(index, removalKind);
                efc.RemoveAt(index);
                int infoIndex = 0;
                // infoIndex advances only when nothing is removed, so adjacent matches are not
                // skipped. For efh names [A, A, B] and name A, index 0 is removed twice, then B is
                // kept.
                while (true) {
                    if (infoIndex >= efh.get_Count()) {
                        break;
                    }
                    if (SBStrUtils.__Global.StringEquals(name, efh.b(infoIndex).li())) efh.RemoveAt(infoIndex);
                    else infoIndex++;
                }
            } else {
                // With no name given, signature 0 is removed repeatedly until none remain, then
                // both lists are cleared.
                while (true) {
                    if (fgb.SignatureCount <= 0) {
                        break;
                    }
                    fgb.RemoveSignature(0, removalKind);
                }

                efc.Clear();
                efh.Clear();
            }
        }

        /// <summary>
        /// Unlike RemoveOpenedSignatures, this leaves efc and efh alone, because the document is
        /// closed again right away.
        /// </summary>
        private void ReloadAndRemoveSignatures(int mode, string signatureName) {
            AkC self = this;

            ech = fo.b();
            eeu = false;
            self.b(true);
            bool removed = false;
            try {
                self.y();
                self.i();
                self.O();
                self.T();
                if (eev ? efc.get_Count() > 0 : false) self.K();
                if (fgb.SignatureCount == 0) fo.m(26214408, "The document is not signed");
                short removalKind;
                if (mode == 2) removalKind = 1;
                else if (mode == 3) removalKind = 2;
                else removalKind = 0;
                if (!fo.H(signatureName)) {
                    int index = efc.s(oI.D(signatureName));
                    if (index < 0) oI.b();
                    if (index < 0 ? false : fgb.SignatureCount <= index) fo.m(1048577, "Index out of bounds");
                    fgb.RemoveSignature(index, removalKind);
                } else while (true) {
                    if (fgb.SignatureCount <= 0) {
                        break;
                    }
                    fgb.RemoveSignature(0, removalKind);
                }
                removed = true;
            } finally {
                self.g();
                // Saves only when every step above completed; otherwise closes without saving.
                self.K(removed);
            }
        }

        #endregion
        /// <summary>
        /// Factory for AkC. Its single shared instance p is created by the static constructor and
        /// returned by AkC.BM.
        /// </summary>
        public class Yr : AkE.YG {
            internal static readonly AkC.Yr p;

            #region Construction/destruction

            public Yr() {
            }

            #endregion
            
            #region Properties
            
            public override Type Bo() => typeof (AkC);
            
            #endregion
            
            #region Methods
            
            static Yr() => p = new AkC.Yr();
            
            public override object S(object owner, object context) => new AkC(owner, context);
            #endregion
        }
    }
}
