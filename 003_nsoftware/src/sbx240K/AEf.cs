/*
 * Reads and writes one key-container element stored as an ASN.1 SEQUENCE of four fields: an
 * INTEGER kept in A, an AlgorithmIdentifier whose OID is kept raw in C and also mapped to an
 * algorithm constant in fzb, an OCTET STRING kept in fzc, and a nested SEQUENCE loaded into and
 * saved from the inherited fyo. Qt parses a tag into these fields and Qr rebuilds the same
 * four-field layout, so a loaded element can be written back. The constructor and Destroy both
 * call Xd to reset every field. QE copies another AEf's state, and XV makes an empty AEf with the
 * inherited h and fym as provider and owner.
 */
using System;
using SBASN1Tree;
using SBUtils;


namespace sbx240k
{
    internal sealed class AEf : AEM
    {
        protected internal int A;
        protected internal int fzb;
        protected internal byte[] C;
        protected internal byte[] fzc;

        protected internal override void Qt(TElASN1ConstrainedTag tag)
        {
            byte[] algOid = null;
            byte[] algParams = null;
            // The tag is rejected unless it has exactly four children in this order: INTEGER (2),
            // constructed SEQUENCE (48), primitive OCTET STRING (4), constructed SEQUENCE (48).
            if (!(tag.IsConstrained) || (tag.Count != 4) || (!tag.GetField(0).CheckType(2, false)) ||
                (!tag.GetField(1).CheckType(48, true)) || (!tag.GetField(2).CheckType(4, false)) ||
                (!tag.GetField(3).CheckType(48, true)))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            this.A = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)tag.GetField(0));
            // A nonzero result means the second field is not a readable algorithm identifier, and
            // it raises the same error as a bad layout.
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tag.GetField(1), ref algOid, ref algParams, false) != 0)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            // The raw OID is kept because Qr writes C back when it is non-empty, rather than
            // converting fzb back to an OID.
            this.C = SBBufferUtils.__Global.CloneArray(algOid);
            fzb = SBConstants.__Global.GetAlgorithmByOID(algOid, true);
            fzc = ((TElASN1SimpleTag)tag.GetField(2)).Content;
            fyo.LoadFromTag((TElASN1ConstrainedTag)tag.GetField(3), false);
        }

        protected internal override void Qr(TElASN1ConstrainedTag tag)
        {
            // Clearing first means the output holds only the four children appended below,
            // whatever the tag held before.
            tag.Clear();
            tag.TagId = 48;
            TElASN1SimpleTag simple = (TElASN1SimpleTag)(tag.GetField(tag.AddField(false)) as TElASN1CustomTag);
            simple.TagId = 2;
            SBASN1Tree.__Global.ASN1WriteInteger((SBASN1Tree.TElASN1SimpleTag)simple, this.A);
            TElASN1ConstrainedTag constrained = (TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true)) as TElASN1CustomTag);
            constrained.TagId = 48;
            byte[] storedOid = this.C;
            // Takes a clone of C when C is non-empty, and otherwise converts fzb with
            // GetOIDByAlgorithm; after Xd, C is empty, so the OID comes from fzb.
            byte[] oid = ((storedOid != null ? ((Array)storedOid).Length : 0) > 0) ? SBBufferUtils.__Global.CloneArray(this.C) : SBConstants.__Global.GetOIDByAlgorithm(fzb);
            byte[] oidCopy = oid;
            // If neither source gives an OID, a fixed fallback OID constant is written, so the
            // AlgorithmIdentifier never has an empty OID.
            if (((oid != null) ? ((Array)oidCopy).Length : 0) == 0)
                oid = (byte[])SBConstants.__Global.SB_OID_MIVAZO_ALGS_NULL;
            // The algorithm parameters are always written as an empty array.
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(constrained, oid, SBUtils.__Global.EmptyArray(), 0, true);
            simple = (TElASN1SimpleTag)(tag.GetField(tag.AddField(false)) as TElASN1CustomTag);
            simple.TagId = 4;
            simple.Content = fzc;
            constrained = (TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true)) as TElASN1CustomTag);
            constrained.TagId = 48;
            fyo.SaveToTag((SBASN1Tree.TElASN1ConstrainedTag)constrained);
        }

        protected internal void H(byte[] value) { fzc = SBBufferUtils.__Global.CloneArray(value); }
        protected internal override AEM XV()
        {
            return new AEf(h, fym);
        }
        public AEf(SBCryptoProv.TElCustomCryptoProvider provider, AEo owner)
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
            this.A = 0;
            fzb = 32767;
            this.C = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref fzc, 0);
        }

        public override void QE(AEM source)
        {
            base.QE(source);
            this.A = (source as AEf).A;
            fzb = (source as AEf).fzb;
            // C is assigned by reference, so both instances share one OID array, while fzc goes
            // through CloneArray.
            this.C = (source as AEf).C;
            fzc = SBBufferUtils.__Global.CloneArray((source as AEf).fzc);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int s()
        {
            return this.A;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void s(int value)
        {
            this.A = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int N()
        {
            return fzb;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void N(int value)
        {
            fzb = value;
        }

        /// <summary>
        /// T is the setter form and passes its value to H.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void T(byte[] value)
		{
			AEf self = this;
			self.H(value);
		}
    }
}
