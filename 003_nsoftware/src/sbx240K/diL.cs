/*
 * Container element whose content is two byte arrays: D, compared against object-type constants,
 * and B, the payload. The inherited attribute set Y goes with them. ge parses SEQUENCE { OCTET
 * STRING D, OCTET STRING B, attributes SEQUENCE }, and gl writes the same layout. Setters and
 * copies clone the arrays.
 */
using SBUtils;
using SBBufferUtils;
using SBCryptoProv;

namespace sbx240K
{
	internal sealed class diL : dit
	{
		protected internal byte[] D;
		protected internal byte[] B;
		
		protected internal override void ge(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			bool badShape;
			// The element must be constructed, with exactly three fields: two OCTET STRINGs and
			// then a constructed SEQUENCE. Otherwise error 88127 is thrown.
			if (!tag.IsConstrained) badShape = true;
			else badShape = !(tag.Count == 3);
			bool badType;
			if (badShape) badType = true;
			else badType = !tag.GetField(0).CheckType((byte) (4), false);
			bool badValue;
			if (badType) badValue = true;
			else badValue = !tag.GetField(1).CheckType((byte) (4), false);
			bool invalid;
			if (badValue) invalid = true;
			else invalid = !tag.GetField(2).CheckType((byte) (48), true);
			if (invalid) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			D = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).Content;
			B = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(1)).Content;
			Y.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(2)), false);
		}
		
		protected internal override void gl(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			// Clears the target first, so repeated saves into the same tag do not append duplicate
			// fields.
			tag.Clear();
			tag.TagId = (byte) (48);
			SBASN1Tree.TElASN1SimpleTag simpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
			simpleTag.TagId = (byte) (4);
			simpleTag.Content = D;
			simpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
			simpleTag.TagId = (byte) (4);
			simpleTag.Content = B;
			SBASN1Tree.TElASN1ConstrainedTag attributesTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
			attributesTag.TagId = (byte) (48);
			Y.SaveToTag(attributesTag);
		}
		
		/// <summary>
		/// Clones the array, so later changes to the caller's array do not reach D.
		/// </summary>
		protected internal void E(byte[] value)
		{
			D = SBBufferUtils.__Global.CloneArray(value);
		}
		
		protected internal void G(byte[] value)
		{
			B = SBBufferUtils.__Global.CloneArray(value);
		}
		
		/// <summary>
		/// Factory for a new empty element of the same type, sharing this element's provider and
		/// owner.
		/// </summary>
		protected internal override dit pS()
		{
			return new diL(t, l);
		}
		public diL(SBCryptoProv.TElCustomCryptoProvider provider, dii owner) : base(provider, owner)
		{
			po();
		}
		public override void Destroy()
		{
			po();
			base.Destroy();
		}
		/// <summary>
		/// Resets the base state and then empties both arrays.
		/// </summary>
		public override void po()
		{
			base.po();
			SBUtils.__Global.SetLength(ref D, (int) (0));
			SBUtils.__Global.SetLength(ref B, (int) (0));
		}
		/// <summary>
		/// The source must be a diL; its arrays are cloned, not shared.
		/// </summary>
		public override void gf(dit source)
		{
			base.gf(source);
			D = SBBufferUtils.__Global.CloneArray((source as diL).D);
			B = SBBufferUtils.__Global.CloneArray((source as diL).B);
		}
		
		/// <summary>
		/// True when D matches the X.509 certificate object type.
		/// </summary>
		public bool X()
		{
			return SBBufferUtils.__Global.CompareContent(D, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
		}
		
		/// <summary>
		/// True when D matches the data object type.
		/// </summary>
		public bool y()
		{
			return SBBufferUtils.__Global.CompareContent(D, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void F(byte[] value)
		{
			E(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void k(byte[] value)
		{
			G(value);
		}
	}
}
