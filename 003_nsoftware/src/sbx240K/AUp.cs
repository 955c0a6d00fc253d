/*
 * Handles a key-container element whose whole body is a relative distinguished name. Qt accepts
 * any constructed tag and loads it into fyo, and Qr writes fyo out as a SEQUENCE. Unlike the other
 * element types, AUp creates its own fyo in the constructor and frees it in Destroy. QE copies the
 * name with Assign.
 */
using SBASN1Tree;
using SBRDN;


namespace sbx240k
{
    internal sealed class AUp : AEM
    {
        protected internal override void Qt(TElASN1ConstrainedTag tag)
        {
            // Only constructedness is checked here; the number and types of the children are left
            // to LoadFromTag.
            if (!(tag.IsConstrained))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            fyo.LoadFromTag(tag, false);
        }

        protected internal override void Qr(TElASN1ConstrainedTag tag)
        {
            tag.Clear();
            tag.TagId = 48;
            fyo.SaveToTag(tag);
        }

        protected internal override AEM XV()
        {
            return new AUp(h, fym);
        }
        public AUp(SBCryptoProv.TElCustomCryptoProvider provider, AEo owner)
            : base(provider, owner)
        {
            // fyo must exist before Xd runs, because Xd calls fyo.Clear.
            fyo = new TElRelativeDistinguishedName();
            this.Xd();
        }

        public override void Destroy()
        {
            this.Xd();
            // Xd runs before the free, so fyo is still valid when it is cleared.
            object obj = fyo;
            SBUtils.__Global.FreeAndNil(ref obj);
            fyo = (TElRelativeDistinguishedName)obj;
            base.Destroy();
        }

        public override void Xd()
        {
            base.Xd();
            fyo.Clear();
        }

        public override void QE(AEM source)
        {
            base.QE(source);
            fyo.Assign(source.fyo);
        }
    }
}
