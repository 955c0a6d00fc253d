/*
 * Stores a container element made of two byte strings, a and U, plus the attribute set grf. Lb
 * accepts only a constructed tag with exactly three fields: OCTET STRING, OCTET STRING and
 * SEQUENCE. LF writes them back in that order inside a SEQUENCE. The setters and LR clone the
 * arrays, so a later change to the caller's buffer does not reach this element. B and i report
 * whether a matches the certificate or the data object type constant.
 */
namespace talvilin
{
	internal sealed class IDa : IEO
	{
		protected internal byte[] a;

		protected internal byte[] U;

		protected internal override void Lb(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			// Any field count other than three, or any field of the wrong tag or form, is rejected
			// before anything is assigned, so a bad tag leaves the previous values untouched.
			if (!tag.IsConstrained || tag.Count != 3 || !tag.GetField(0).CheckType(4, false) || !tag.GetField(1).CheckType(4, false) || !tag.GetField(2).CheckType(48, true))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
			a = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0)).Content;
			U = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(1)).Content;
			grf.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(2), false);
		}

		protected internal override void LF(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
			simpleTag.TagId = 4;
			simpleTag.Content = a;
			simpleTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
			simpleTag.TagId = 4;
			simpleTag.Content = U;
			SBASN1Tree.TElASN1ConstrainedTag constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
			constrainedTag.TagId = 48;
			grf.SaveToTag(constrainedTag);
		}

		protected internal void P(byte[] value)
		{
			a = SBBufferUtils.__Global.CloneArray(value);
		}

		protected internal void B(byte[] value)
		{
			U = SBBufferUtils.__Global.CloneArray(value);
		}

		protected internal override IEO pv()
		{
			return new IDa(R, N);
		}

		public IDa(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
			pI();
		}

		public override void Destroy()
		{
			pI();
			base.Destroy();
		}

		public override void pI()
		{
			base.pI();
			SBUtils.__Global.SetLength(ref a, 0);
			SBUtils.__Global.SetLength(ref U, 0);
		}

		public override void LR(IEO source)
		{
			base.LR(source);
			// Because of the as cast, source must be an IDa; otherwise the field access fails.
			a = SBBufferUtils.__Global.CloneArray((source as IDa).a);
			U = SBBufferUtils.__Global.CloneArray((source as IDa).U);
		}

		public bool B()
		{
			return SBBufferUtils.__Global.CompareContent(a, (byte[])(object)SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
		}

		public bool i()
		{
			return SBBufferUtils.__Global.CompareContent(a, (byte[])(object)SBCryptoProv.__Global.SB_OBJTYPE_DATA);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(byte[] value)
		{
			P(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Y(byte[] value)
		{
			B(value);
		}
	}
}
