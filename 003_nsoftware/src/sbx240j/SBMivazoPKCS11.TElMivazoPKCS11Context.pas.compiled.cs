/*
 * Reads and writes fixed-shape ASN.1 element records for a key container file and answers queries
 * about the last element in a container's chain. xnC and xnW each check an incoming constrained
 * tag in yc, throwing error 88127 on any other shape, and rebuild that same shape in yw, while xE
 * resets their fields and yO copies them from another instance. xnL pairs an RDN with a root
 * element: l loads both from a two-field tag, b writes them back, and U follows gfj links to the
 * end. xqS wraps an id and an xnL and, through q, passes the root element to the container owner's
 * i, then walks UF links to pick the element its queries read, answering false or an empty array
 * when none qualifies.
 */
namespace sbx240j {
    /// <summary>
    /// Element record holding an integer, an algorithm number with its raw OID bytes, an octet
    /// content, and a nested tag loaded and saved through the inherited D.
    /// </summary>
    internal sealed class xnC : xnt {
        protected internal int CKO_OBJECT_CONTAINER;
        protected internal int R;
        protected internal byte[] d;
        protected internal byte[] CKA_OBJECT_ID;
        protected internal override void yc(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            byte[] PEnc = null;
            byte[] PSenc = null;
            // The tag must be constrained with exactly four fields typed 2, constructed 48, 4 and
            // constructed 48 in that order; any other count or type throws before any field
            // changes.
            if (!Tag.IsConstrained || Tag.Count != 4 || !Tag.GetField(0).CheckType(2, false) || !Tag.GetField(1).CheckType(48, true) || !Tag.GetField(2).CheckType(4, false) || !Tag.GetField(3).CheckType(48, true)) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            this.CKO_OBJECT_CONTAINER = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0)));
            // A nonzero result means the algorithm identifier could not be read; the same error is
            // thrown, with the integer already stored but d and R untouched.
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref PEnc, ref PSenc, false) != 0) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            // d keeps the OID bytes as read, so yw can write these exact bytes back instead of
            // bytes derived from R.
            this.d = SBBufferUtils.__Global.CloneArray(PEnc);
            this.R = SBConstants.__Global.GetAlgorithmByOID(PEnc, true);
            this.CKA_OBJECT_ID = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(2)).Content;
            this.D.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(3)), false);
        }
        /// <summary>
        /// Produces the four-field layout that yc accepts, in the same order, so a record written
        /// here can be read back; existing fields are cleared first.
        /// </summary>
        protected internal override void yw(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            Tag.Clear();
            Tag.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
            iTmpTag.TagId = 2;
            SBASN1Tree.__Global.ASN1WriteInteger(iTmpTag, this.CKO_OBJECT_CONTAINER);
            SBASN1Tree.TElASN1ConstrainedTag iTmpTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            iTmpTag2.TagId = 48;
            // Stored OID bytes win; R is used only when d is null or empty. After xE, d is empty
            // and R is 32767, so the OID comes from GetOIDByAlgorithm(32767).
            byte[] PEnc = (this.d != null ? this.d.Length : 0) > 0 ? SBBufferUtils.__Global.CloneArray(this.d) : SBConstants.__Global.GetOIDByAlgorithm(this.R);
            // If neither d nor R yields any bytes, SB_OID_MIVAZO_ALGS_NULL is written, so the
            // identifier is never empty.
            if ((PEnc != null ? PEnc.Length : 0) == 0) PEnc = (byte[])(SBConstants.__Global.SB_OID_MIVAZO_ALGS_NULL);
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(iTmpTag2, PEnc, SBUtils.__Global.EmptyArray(), 0, true);
            iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
            iTmpTag.TagId = 4;
            iTmpTag.Content = this.CKA_OBJECT_ID;
            iTmpTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            iTmpTag2.TagId = 48;
            this.D.SaveToTag(iTmpTag2);
        }
        protected internal void S(byte[] Value) {
            this.CKA_OBJECT_ID = SBBufferUtils.__Global.CloneArray(Value);
        }
        /// <summary>
        /// Passes this record's e and g to the constructor, so the new instance starts in the state
        /// xE sets.
        /// </summary>
        protected internal override xnt xT() {
            return new xnC(this.e, g);
        }
        public xnC(SBCryptoProv.TElCustomCryptoProvider provider, xnI owner) : base(provider, owner) {
            this.xE();
        }
        public override void Destroy() {
            this.xE();
            base.Destroy();
        }
        /// <summary>
        /// Defaults are integer 0, R 32767, and empty d and content; the constructor and Destroy
        /// both run this.
        /// </summary>
        public override void xE() {
            base.xE();
            this.CKO_OBJECT_CONTAINER = 0;
            this.R = 32767;
            this.d = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref this.CKA_OBJECT_ID, 0);
        }
        /// <summary>
        /// source must be an xnC: for any other type the as casts yield null and the first field
        /// read throws a NullReferenceException.
        /// </summary>
        public override void yO(xnt source) {
            base.yO(source);
            this.CKO_OBJECT_CONTAINER = (source as xnC).CKO_OBJECT_CONTAINER;
            this.R = (source as xnC).R;
            this.d = (source as xnC).d;
            this.CKA_OBJECT_ID = SBBufferUtils.__Global.CloneArray((source as xnC).CKA_OBJECT_ID);
        }
        public int xH() {
            return this.CKO_OBJECT_CONTAINER;
        }
        public void Y(int Value) {
            this.CKO_OBJECT_CONTAINER = Value;
        }
        public  int xJ() {
            return this.R;
        }
        public  void C(int Value) {
            this.R = Value;
        }
        public  void M(byte[] Value) {
            this.S(Value);
        }
    }
    /// <summary>
    /// Element record with two octet fields and a nested tag loaded and saved through the inherited
    /// D.
    /// </summary>
    internal sealed class xnW : xnt {
        protected internal byte[] CKA_KEYCONTAINER_LIST;
        protected internal byte[] f;
        protected internal override void yc(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            // Exactly three fields are accepted, two of type 4 followed by constructed 48;
            // anything else throws 88127 before any field changes.
            if (!Tag.IsConstrained || Tag.Count != 3 || !Tag.GetField(0).CheckType(4, false) || !Tag.GetField(1).CheckType(4, false) || !Tag.GetField(2).CheckType(48, true)) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            this.CKA_KEYCONTAINER_LIST = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0)).Content;
            this.f = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(1)).Content;
            this.D.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(2)), false);
        }
        /// <summary>
        /// Writes the three fields in the order yc reads them, so output can be loaded back.
        /// </summary>
        protected internal override void yw(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            Tag.Clear();
            Tag.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
            iTmpTag.TagId = 4;
            iTmpTag.Content = this.CKA_KEYCONTAINER_LIST;
            iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
            iTmpTag.TagId = 4;
            iTmpTag.Content = this.f;
            SBASN1Tree.TElASN1ConstrainedTag iTmpTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            iTmpTag2.TagId = 48;
            this.D.SaveToTag(iTmpTag2);
        }
        protected internal void o(byte[] Value) {
            this.CKA_KEYCONTAINER_LIST = SBBufferUtils.__Global.CloneArray(Value);
        }
        protected internal void p(byte[] Value) {
            this.f = SBBufferUtils.__Global.CloneArray(Value);
        }
        protected internal override xnt xT() {
            return new xnW(this.e, g);
        }
        public xnW(SBCryptoProv.TElCustomCryptoProvider provider, xnI owner) : base(provider, owner) {
            this.xE();
        }
        public override void Destroy() {
            this.xE();
            base.Destroy();
        }
        public override void xE() {
            base.xE();
            SBUtils.__Global.SetLength(ref this.CKA_KEYCONTAINER_LIST, 0);
            SBUtils.__Global.SetLength(ref this.f, 0);
        }
        public override void yO(xnt source) {
            base.yO(source);
            this.CKA_KEYCONTAINER_LIST = SBBufferUtils.__Global.CloneArray((source as xnW).CKA_KEYCONTAINER_LIST);
            this.f = SBBufferUtils.__Global.CloneArray((source as xnW).f);
        }
        /// <summary>
        /// True when the first octet field equals SB_OBJTYPE_X509CERTIFICATE; xqS.d relies on this.
        /// </summary>
        public bool q() {
            return SBBufferUtils.__Global.CompareContent(this.CKA_KEYCONTAINER_LIST, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
        }
        /// <summary>
        /// Same check against SB_OBJTYPE_DATA, used by xqS.M.
        /// </summary>
        public bool R() {
            return SBBufferUtils.__Global.CompareContent(this.CKA_KEYCONTAINER_LIST, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
        }
        public  void S(byte[] Value) {
            this.o(Value);
        }
        public  void G(byte[] Value) {
            this.p(Value);
        }
    }
    /// <summary>
    /// Holds the provider, owner ggc, an RDN ggd, a root element gge built by xH, a value q set
    /// through p, and the counter ggf.
    /// </summary>
    internal class xnL : SBBaseClasses.TSBDisposableBase {
        protected internal SBCryptoProv.TElCustomCryptoProvider e;
        protected internal xnI ggc;
        protected internal SBRDN.TElRelativeDistinguishedName ggd;
        protected internal xnt gge;
        protected internal xnu q;
        protected internal int ggf;
        /// <summary>
        /// The base version always throws 88068, so constructing xnL itself fails; a working
        /// container needs a type that overrides xH.
        /// </summary>
        protected internal virtual xnt xH() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
        }
        public xnL(SBCryptoProv.TElCustomCryptoProvider provider, xnI owner) {
            var iSelf = this;
            this.e = provider;
            this.ggc = owner;
            this.ggd = new SBRDN.TElRelativeDistinguishedName();
            // gge must exist before K runs, because K calls gge.xE.
            this.gge = this.xH();
            iSelf.K();
        }
        /// <summary>
        /// K resets state before the RDN and root element are freed; FreeAndNil takes an object
        /// local, so each result is cast back into its field.
        /// </summary>
        public override void Destroy() {
            var iSelf = this;
            iSelf.K();
            var itmpo = (object)(this.ggd);
            SBUtils.__Global.FreeAndNil(ref itmpo);
            this.ggd = (SBRDN.TElRelativeDistinguishedName)itmpo;
            itmpo = (object)(this.gge);
            SBUtils.__Global.FreeAndNil(ref itmpo);
            this.gge = (xnt)itmpo;
            base.Destroy();
        }
        public void l(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            // Needs tag id 48 with exactly two fields, the first a constructed 48 holding the RDN
            // and the second any constrained tag; otherwise 88125 is thrown.
            if (Tag.TagId != 48 || Tag.Count != 2 || !Tag.GetField(0).CheckType(48, true) || !Tag.GetField(1).IsConstrained) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            this.ggd.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0)), false);
            // q goes to the root element through ES before V loads the second field, so p has to
            // be called before l for its value to be in place.
            this.gge.ES(this.q);
            this.gge.V(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(1)));
        }
        /// <summary>
        /// Mirrors l: the RDN and then the root element, each under a constructed 48 child.
        /// </summary>
        public void b(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            Tag.Clear();
            Tag.TagId = 48;
            SBASN1Tree.TElASN1ConstrainedTag iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            iTmpTag.TagId = 48;
            this.ggd.SaveToTag(iTmpTag);
            iTmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            iTmpTag.TagId = 48;
            this.gge.i(iTmpTag);
        }
        /// <summary>
        /// Clears the RDN, resets the root element and zeroes ggf; q is kept.
        /// </summary>
        public void K() {
            this.ggd.Clear();
            this.gge.xE();
            this.ggf = 0;
        }
        /// <summary>
        /// Follows gfj links from the root to the last element, returning the root itself when its
        /// gfj is null.
        /// </summary>
        public xnt U() {
            var Result = this.gge;
            while (true) {
                if (Result.gfj == null) break;
                Result = Result.gfj;
            }
            return Result;
        }
        public  void p(xnu Value) {
            this.q = Value;
        }
        public  xnt d() {
            return this.gge;
        }
    }
    /// <summary>
    /// Ties an id s, a container D and a flag e together with a list l that Destroy frees.
    /// </summary>
    internal sealed class xqS : SBBaseClasses.TSBDisposableBase {
        protected internal long s;
        protected internal xnL D;
        protected internal bool e;
        protected internal System.Collections.ArrayList l;
        /// <summary>
        /// Hands the root element to the owner's i before reading the chain, then follows UF to the
        /// last element and returns it only when UB is true, otherwise null.
        /// </summary>
        protected internal xnt q(xnL container) {
            container.ggc.i(container.d());
            var Result = container.d();
            while (Result.UF() != null) Result = Result.UF();
            return Result != null && Result.UB() ? Result : null;
        }
        public xqS(long id, xnL container, bool option) {
            this.s = id;
            this.D = container;
            this.e = option;
            this.l = new System.Collections.ArrayList();
        }
        public override void Destroy() {
            var itmpo = (object)(this.l);
            SBUtils.__Global.FreeAndNil(ref itmpo);
            this.l = (System.Collections.ArrayList)itmpo;
            base.Destroy();
        }
        public bool K() {
            return this.D is xnz;
        }
        /// <summary>
        /// True only for an xnz container whose chosen element has integer 1, 2 or 3; the cast to
        /// xnC throws InvalidCastException if that element is another type.
        /// </summary>
        public bool U() {
            var iSelf = this;
            var Result = false;
            if (this.D is xnz) {
                var iTmp = (xnC)iSelf.q(this.D);
                if (iTmp != null) Result = iTmp.CKO_OBJECT_CONTAINER == 1 || iTmp.CKO_OBJECT_CONTAINER == 2 || iTmp.CKO_OBJECT_CONTAINER == 3;
            }
            return Result;
        }
        /// <summary>
        /// Only for xqD containers; the chosen element is cast to xnW and tested with its q.
        /// </summary>
        public bool d() {
            var iSelf = this;
            var Result = false;
            if (this.D is xqD) {
                var iTmp = (xnW)iSelf.q(this.D);
                if (iTmp != null) Result = iTmp.q();
            }
            return Result;
        }
        public bool M() {
            var iSelf = this;
            var Result = false;
            if (this.D is xqD) {
                var iTmp = (xnW)iSelf.q(this.D);
                if (iTmp != null) Result = iTmp.R();
            }
            return Result;
        }
        /// <summary>
        /// j, o and a all return an empty array when q finds no qualifying element.
        /// </summary>
        public byte[] j() {
            var iSelf = this;
            var iTmp = iSelf.q(this.D);
            if (iTmp != null) return iTmp.V(); else return SBUtils.__Global.EmptyArray();
        }
        public byte[] o() {
            var iSelf = this;
            var iTmp = iSelf.q(this.D);
            if (iTmp != null) return iTmp.M(); else return SBUtils.__Global.EmptyArray();
        }
        public byte[] a() {
            var iSelf = this;
            var iTmp = iSelf.q(this.D);
            if (iTmp != null) return iTmp.Z(); else return SBUtils.__Global.EmptyArray();
        }
    }
    /// <summary>
    /// Stores an owner and an element and has no other members.
    /// </summary>
    internal sealed class xqG {
        protected xnu q;
        protected xnt J;
        public xqG(xnu owner, xnt element) {
            this.q = owner;
            this.J = element;
        }
    }
}
