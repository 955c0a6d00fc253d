/*
 * Container element whose whole content is its attribute set Y, stored directly as the element's
 * SEQUENCE. This element creates its own Y and frees it in Destroy.
 */
using SBUtils;
using SBRDN;
using SBCryptoProv;

namespace sbx240K
{
	internal sealed class diO : dit
	{
		protected internal override void ge(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			// Any constructed tag is accepted; its fields are loaded as attributes.
			if (!tag.IsConstrained) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			this.Y.LoadFromTag(tag, false);
		}
		
		protected internal override void gl(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = (byte) (48);
			this.Y.SaveToTag(tag);
		}
		
		protected internal override dit pS()
		{
			return new diO(this.t, l);
		}
		public diO(SBCryptoProv.TElCustomCryptoProvider provider, dii owner) : base(provider, owner)
		{
			// Y must exist before po, because po clears it.
			this.Y = new SBRDN.TElRelativeDistinguishedName();
			po();
		}
		public override void Destroy()
		{
			po();
			object attributes = this.Y;
			SBUtils.__Global.FreeAndNil(ref attributes);
			this.Y = (SBRDN.TElRelativeDistinguishedName) attributes;
			base.Destroy();
		}
		public override void po()
		{
			base.po();
			this.Y.Clear();
		}
		public override void gf(dit source)
		{
			base.gf(source);
			// Copies the source's attributes into this element's own Y instead of sharing the
			// object.
			this.Y.Assign(source.Y);
		}
	}
}
