/*
 * Wraps a relative distinguished name as a container element. Reading needs a constructed tag and
 * loads the whole tag into grf, writing emits a SEQUENCE (tag 48) holding grf, and reset, copy and
 * clone all act on that one grf.
 */
namespace talvilin
{
	internal sealed class IDC : IEO
	{
		protected internal override void Lb(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			if (!tag.IsConstrained)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
			grf.LoadFromTag(tag, false);
		}

		protected internal override void LF(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			grf.SaveToTag(tag);
		}

		protected internal override IEO pv()
		{
			return new IDC(R, N);
		}

		public IDC(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
			// grf is created before pI runs, because pI clears it.
			grf = new SBRDN.TElRelativeDistinguishedName();
			pI();
		}

		public override void Destroy()
		{
			pI();
			object attributes = grf;
			SBUtils.__Global.FreeAndNil(ref attributes);
			grf = (SBRDN.TElRelativeDistinguishedName)attributes;
			base.Destroy();
		}

		public override void pI()
		{
			base.pI();
			grf.Clear();
		}

		public override void LR(IEO source)
		{
			base.LR(source);
			grf.Assign(source.grf);
		}
	}
}
