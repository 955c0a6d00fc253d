/*
 * Reads and writes a key-container element stored as an ASN.1 SEQUENCE of two OCTET STRINGs and a
 * nested SEQUENCE. The first OCTET STRING goes to A, the second to fzd, and the nested SEQUENCE
 * goes to the inherited fyo. Qr writes them back in the same order. y and F compare A with
 * object-type constants, so A acts as the element's type marker. Reset, copy and creation through
 * Xd, QE and XV follow the same pattern as the other element types.
 */
using SBASN1Tree;
using SBUtils;


namespace sbx240k
{
    internal sealed class AEz : AEM
    {
        protected internal byte[] A;
        protected internal byte[] fzd;

        protected internal override void Qt(TElASN1ConstrainedTag tag)
        {
            // The tag is rejected unless it has exactly three children: two primitive OCTET
            // STRINGs (4) followed by a constructed SEQUENCE (48).
            if (!(tag.IsConstrained) || (tag.Count != 3) || (!tag.GetField(0).CheckType(4, false)) ||
                (!tag.GetField(1).CheckType(4, false)) || (!tag.GetField(2).CheckType(48, true)))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            // A holds the object type that y and F test.
            this.A = ((TElASN1SimpleTag)tag.GetField(0)).Content;
            fzd = ((TElASN1SimpleTag)tag.GetField(1)).Content;
            fyo.LoadFromTag((TElASN1ConstrainedTag)tag.GetField(2), false);
        }

        protected internal override void Qr(TElASN1ConstrainedTag tag)
        {
            // Clear drops any existing children, so the written tag holds exactly the three fields
            // below.
            tag.Clear();
            tag.TagId = 48;
            TElASN1SimpleTag simple = (TElASN1SimpleTag)(tag.GetField(tag.AddField(false)) as TElASN1CustomTag);
            simple.TagId = 4;
            simple.Content = this.A;
            simple = (TElASN1SimpleTag)(tag.GetField(tag.AddField(false)) as TElASN1CustomTag);
            simple.TagId = 4;
            simple.Content = fzd;
            TElASN1ConstrainedTag constrained = (TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true)) as TElASN1CustomTag);
            constrained.TagId = 48;
            fyo.SaveToTag((SBASN1Tree.TElASN1ConstrainedTag)constrained);
        }

        protected internal void H(byte[] value)
        {
            this.A = SBBufferUtils.__Global.CloneArray(value);
        }

        protected internal void m(byte[] value)
        {
            fzd = SBBufferUtils.__Global.CloneArray(value);
        }

        protected internal override AEM XV()
        {
            return new AEz(h, fym);
        }
        public AEz(SBCryptoProv.TElCustomCryptoProvider provider, AEo owner)
            : base(provider, owner)
        {
            this.Xd();
        }

        public override void Destroy()
        {
            this.Xd();
            base.Destroy();
        }

        public override void Xd()
        {
            base.Xd();
            // Both arrays are cut to length zero, so y and F return false until A is set again.
            SBUtils.__Global.SetLength(ref this.A, 0);
            SBUtils.__Global.SetLength(ref fzd, 0);
        }

        public override void QE(AEM source)
        {
            base.QE(source);
            this.A = SBBufferUtils.__Global.CloneArray((source as AEz).A);
            fzd = SBBufferUtils.__Global.CloneArray((source as AEz).fzd);
        }

        /// <summary>
        /// Returns true only when A's content matches the X.509 certificate object-type constant.
        /// </summary>
        public bool y()
        {
            return SBBufferUtils.__Global.CompareContent(this.A, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
        }

        /// <summary>
        /// Returns true only when A's content matches the data object-type constant.
        /// </summary>
        public bool F()
        {
            return SBBufferUtils.__Global.CompareContent(this.A, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
        }

        /// <summary>
        /// D and q are setter forms: D passes its value to H (stored in A) and q passes its value
        /// to m (stored in fzd).
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
		public void D(byte[] value)
		{
			AEz self = this;
			self.H(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void q(byte[] value)
		{
			AEz self = this;
			self.m(value);
		}
    }
}
