/*
 * Shared base for the PDF encryptor and decryptor. It holds the open document p, the input stream
 * fhq built from fhs, fht and fhu, the output settings A and B, the result bytes fhv, the temp
 * path fhx and the list t of temp files. Subclasses open the input, call y so DocumentLoaded can
 * cancel, and let u supply temporary streams during processing. They finish with b, which writes
 * fhv only when asked and releases the input. ResetState and BV release whatever is held.
 */
using System;
using System.IO;

namespace sbx240k {
    public abstract class Akj : fp {
        protected SBPDF.TElPDFDocument p;
        protected System.IO.Stream fhq;
        protected AkQ fhr;

        protected string fhs;

        protected string A;

        protected System.IO.Stream fht;

        protected System.IO.Stream B;

        protected byte[] fhu;
        protected byte[] fhv;
        protected bool fhw;
        protected string fhx;
        protected SBStringList.TElStringList t;

        /// <summary>
        /// Subclasses forward this to their own event handler, which can set cancel.
        /// </summary>
        protected abstract void QB(bool[] cancel);

        /// <summary>
        /// fhr is always replaced with a fresh AkQ, while the document and the input stream are
        /// released only when present. t is passed to Akl.Qo, and the list itself is kept.
        /// </summary>
        private void ResetState() {
            object disposable;
            if (fhr != null) {
                disposable = fhr;
                fo.v(ref disposable);
                fhr = (AkQ) disposable;
            }
            fhr = new AkQ();
            if (this.p != null) {
                disposable = this.p;
                fo.v(ref disposable);
                this.p = (SBPDF.TElPDFDocument) disposable;
            }
            if (fhq != null) {
                disposable = fhq;
                fo.v(ref disposable);
                fhq = (System.IO.Stream) disposable;
            }
            fhs = "";
            this.A = "";
            fht = null;
            B = null;
            fhw = false;
            fhx = "";
            Akl.Qo(this.t);
        }

        protected void b(bool saveOutput) {
            // fhv is produced by IM.m from the input stream together with A, B and fhx, and only
            // when saveOutput is true. The input stream is released either way.
            if (saveOutput) fhv = IM.m(fhq, this.A, B, fhx);
            object disposable = fhq;
            fo.v(ref disposable);
            fhq = (System.IO.Stream) disposable;
        }

        protected void y() {
            // Af fires before QB; AkS forwards it as a Notification event. A cancel set by the
            // handler is reported with code 1048582.
            this.Af("DocumentLoaded", "");
            bool cancelled = false;
            bool[] cancel = fo.HA(cancelled);
            QB(cancel);
            cancelled = fo.HH(cancel);
            if (cancelled) fo.m(1048582, "Cancelled by the user");

        }

        /// <summary>
        /// Temporary-stream callback for the PDF library. Each file path is added to t so that
        /// Akl.Qo(t) can handle it when the document is closed or the state is reset.
        /// </summary>
        protected void u(object sender, ref System.IO.Stream stream, ref bool freeOnClose) {
            if (fo.H(fhx)) {
                stream = new System.IO.MemoryStream();

                freeOnClose = true;
            } else {
                string tempFile = Akl.QM(fhx);
                this.t.Add(tempFile);
                stream = IM.Bk(tempFile);
                freeOnClose = true;
            }
        }

        protected virtual void Af(string eventId, string eventParam) {
        }

        public string v() => fhs;

        public void u(string value) => fhs = value;

        public System.IO.Stream R() => fht;

        public void D(System.IO.Stream value) => fht = value;

        public byte[] T() => fhu;

        public void m(byte[] value) => fhu = fo.HP(value);

        public string q() => this.A;

        public void F(string value) => this.A = value;

        public System.IO.Stream D() => B;

        public void O(System.IO.Stream value) => B = value;

        public byte[] K() => fhv;

        public AkQ s() => fhr;

        protected override string Ah(string name) {
            // The XMPMetadataContent branch's first else belongs to its nested if, and the next
            // else continues the chain of names. With no document open, the value is empty.
            if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true)) return Akl.BA(this.p, name);
            else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true)) return Akl.BB(this.p, name);
            else if (fo.e(name, "XMPMetadataContent")) if (this.p == null) return this.BM().Bw("");
            else return this.BM().Bw(this.p.XMPMetadataContent);
            else if (fo.e(name, "TempPath")) return this.BM().Bw(fhx);
            else return base.Ah(name);
        }

        protected override void o(string name, string value) {
            // Writing XMP metadata needs an open document; otherwise an fI with code 1048579 is
            // thrown.
            if (fo.e(name, "XMPMetadataContent")) if (this.p != null) this.p.XMPMetadataContent = this.BM().v(value);
            else throw new fI(1048579, "The document is not opened");
            else if (fo.e(name, "TempPath")) fhx = this.BM().u(value);
            else base.o(name, value);
        }

        protected override void Bh() {
            Akj self = this;
            base.Bh();
            self.ResetState();
        }

        public Akj(object owner, object context) : base(owner, context) {
            Akj self = this;
            this.p = null;
            fhq = null;
            fhr = null;
            // The list is created before ResetState, because ResetState passes it to Akl.Qo.
            this.t = new SBStringList.TElStringList();
            self.ResetState();
        }

        /// <summary>
        /// t is passed to Akl.Qo before the list itself goes through fo.v.
        /// </summary>
        public override void BV() {
            object disposable = this.p;
            fo.v(ref disposable);
            this.p = (SBPDF.TElPDFDocument) disposable;
            disposable = fhr;
            fo.v(ref disposable);
            fhr = (AkQ) disposable;
            Akl.Qo(this.t);
            disposable = this.t;
            fo.v(ref disposable);
            this.t = (SBStringList.TElStringList) disposable;
            this.p = null;
            base.BV();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string i() {
            Akj self = this;
            return self.q();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.IO.Stream O() {
            Akj self = this;
            return self.D();
        }

        public override fj.wB BM() => Akj.YE.G;

        #region Nested type: YE
        /// <summary>
        /// Descriptor for the abstract base. S throws, so instances come only from the subclasses'
        /// factories.
        /// </summary>
        public class YE : fp.wA {
            internal static readonly Akj.YE G;

            #region Construction/destruction
            
            public YE() {
            }

            #endregion
            
            #region Properties
            
            public override Type Bo() => typeof (Akj);
            
            #endregion
            
            #region Methods
            
            static YE() => G = new Akj.YE();
            
            public override object S(object owner, object context) => throw new Exception("abstract method");
            
            public override void BS() => base.BS();
            
            public override void Bl() => base.Bl();
            
            #endregion
        }
        #endregion
    }
}
