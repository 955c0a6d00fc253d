/*
 * Holds one container: the provider t, the owner C, a relative distinguished name p, and a root
 * element fze. H reads a two-field SEQUENCE into these, and P writes the same layout back. The
 * root element comes from the virtual XC, which the constructor calls; in AUA itself XC throws, so
 * a type that does not override it cannot be constructed. L must set fzf before H is called,
 * because H hands fzf to the root element before parsing.
 */
using SBASN1Tree;
using SBRDN;
using SBUtils;


namespace sbx240k
{
    internal class AUA : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBCryptoProv.TElCustomCryptoProvider t;
        protected internal AEo C;
        protected internal TElRelativeDistinguishedName p;
        protected internal AEM fze;
        protected internal AEI fzf;
        protected internal int fzg;

        protected internal virtual AEM XC()
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
        }

        public AUA(SBCryptoProv.TElCustomCryptoProvider provider, AEo owner)
        {
			AUA self = this;
			this.t = provider;
			this.C = owner;
			this.p = new TElRelativeDistinguishedName();
			// In C# the override of XC runs here, before the body of any derived constructor.
			fze = this.XC();
			self.i();
		}

        public override void Destroy()
        {
			AUA self = this;
			self.i();
			object obj = this.p;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.p = (TElRelativeDistinguishedName)obj;
			obj = fze;
			SBUtils.__Global.FreeAndNil(ref obj);
			fze = (AEM)obj;
			base.Destroy();
		}

		public void H(TElASN1ConstrainedTag tag)
		{
			byte tagId = tag.TagId;
			int expectedTagId = 48;
			// The outer tag must be a SEQUENCE (48).
			if(48 < 0 || (tagId != expectedTagId))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			// It also needs exactly two children: a constructed SEQUENCE for the name, then any
			// constructed tag for the element.
			if(tag.Count != 2 || (!(tag.GetField(0).CheckType(48, true))) || (!(tag.GetField(1).IsConstrained)))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			this.p.LoadFromTag((TElASN1ConstrainedTag)tag.GetField(0), false);
			// fze receives fzf before it parses; if L was never called, fzf is null at this point.
			fze.J(fzf);
			fze.i((TElASN1ConstrainedTag)tag.GetField(1));
		}

		public void P(TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			TElASN1ConstrainedTag child = (TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true)) as TElASN1CustomTag);
			child.TagId = 48;
			this.p.SaveToTag(child);
			child = (TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true)) as TElASN1CustomTag);
			child.TagId = 48;
			fze.m(child);
		}

		/// <summary>
		/// i is the reset used by both the constructor and Destroy. It clears the name, resets the
		/// root element and zeroes fzg.
		/// </summary>
		public void i()
		{
			this.p.Clear();
			fze.Xd();
			fzg = 0;
		}

		/// <summary>
		/// Follows fyp links from the root to the last element, whose fyp is null. With no links it
		/// returns fze itself.
		/// </summary>
		public AEM g()
		{
			AEM item = fze;
			while(true)
			{
				if(item.fyp == null)
				{
					break;
				}
				item = item.fyp;
			}
			return item;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void L(AEI value)
		{
			fzf = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public AEM a()
		{
			return fze;
		}
    }
}
