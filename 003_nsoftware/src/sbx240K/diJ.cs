/*
 * Container record that holds a provider, an owner, an attribute set ght and a root element C. C
 * is built by the virtual factory pn, whose base version throws, so only subclasses that override
 * pn can be constructed. X reads SEQUENCE { attributes SEQUENCE, constructed element } into ght
 * and C, and y writes the same shape. s follows the D links from C to the last element.
 */
using SBUtils;
using SBRDN;
using SBBaseClasses;
using SBCryptoProv;

namespace sbx240K
{
	internal class diJ : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBCryptoProv.TElCustomCryptoProvider U;
		protected internal dii n;
		protected internal SBRDN.TElRelativeDistinguishedName ght;
		protected internal dit C;
		protected internal din v;
		/// <summary>
		/// Reset to 0 by d.
		/// </summary>
		protected internal int ghu;
		
		protected internal virtual dit pn()
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
		}
		
		public diJ(SBCryptoProv.TElCustomCryptoProvider provider, dii owner)
		{
			U = provider;
			n = owner;
			ght = new SBRDN.TElRelativeDistinguishedName();
			// The virtual call runs the subclass's pn before that subclass's constructor body. C
			// must be assigned before d, because d calls C.po.
			this.C = this.pn();
			d();
		}
		public override void Destroy()
		{
			// Clears state before ght and C are freed, since d uses both.
			d();
			object obj = ght;
			SBUtils.__Global.FreeAndNil(ref obj);
			ght = (SBRDN.TElRelativeDistinguishedName) obj;
			obj = this.C;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.C = (dit) obj;
			base.Destroy();
		}
		
		public void X(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			byte tagId = tag.TagId;
			int expectedTagId = 48;
			bool wrongTag = !(tagId == expectedTagId);
			if (wrongTag)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			bool badHeader;
			if (tag.Count != 2) badHeader = true;
			else badHeader = !tag.GetField(0).CheckType((byte) (48), true);
			bool invalid;
			if (badHeader) invalid = true;
			else invalid = !tag.GetField(1).IsConstrained;
			if (invalid)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			ght.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)), false);
			// The value stored through G(din) is handed to the element before the element loads
			// its content.
			this.C.JJ(v);
			this.C.d(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(1)));
		}
		
		public void y(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = (byte) (48);
			SBASN1Tree.TElASN1ConstrainedTag child = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
			child.TagId = (byte) (48);
			ght.SaveToTag(child);
			child = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
			child.TagId = (byte) (48);
			this.C.L(child);
		}
		
		public void d()
		{
			ght.Clear();
			this.C.po();
			ghu = (int) (0);
		}
		
		/// <summary>
		/// Returns C itself when it has no D link.
		/// </summary>
		public dit s()
		{
			dit element = this.C;
			while (element.D != null)
			{
				element = element.D;
			}
			return element;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void G(din value)
		{
			v = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public dit G()
		{
			return this.C;
		}
	}
}
