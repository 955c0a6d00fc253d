/*
 * Base for a container entry that pairs an RDN, H, with one element, O, whose concrete type the
 * subclass picks by overriding py. P reads a SEQUENCE of exactly two constructed fields, loading
 * the first into H and handing the second to O. Before that it passes gry to O through BP, so gry
 * should be set with h before P is called. B writes the same two-part SEQUENCE, and d clears H,
 * resets O and zeroes grz.
 */
namespace talvilin
{
	internal class IDb : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBCryptoProv.TElCustomCryptoProvider u;

		protected internal IEZ M;

		protected internal SBRDN.TElRelativeDistinguishedName H;

		protected internal IEO O;

		protected internal IDQ gry;

		protected internal int grz;

		protected internal virtual IEO py()
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
		}

		public IDb(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
		{
			u = provider;
			M = owner;
			H = new SBRDN.TElRelativeDistinguishedName();
			O = py();
			d();
		}

		public override void Destroy()
		{
			d();
			object item = H;
			SBUtils.__Global.FreeAndNil(ref item);
			H = (SBRDN.TElRelativeDistinguishedName)item;
			item = O;
			SBUtils.__Global.FreeAndNil(ref item);
			O = (IEO)item;
			base.Destroy();
		}

		public void P(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			if (tag.TagId != 48)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			if (tag.Count != 2 || !tag.GetField(0).CheckType(48, true) || !tag.GetField(1).IsConstrained)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			H.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0), false);
			O.BP(gry);
			O.l((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
		}

		public void B(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
			constrainedTag.TagId = 48;
			H.SaveToTag(constrainedTag);
			constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
			constrainedTag.TagId = 48;
			O.q(constrainedTag);
		}

		public void d()
		{
			H.Clear();
			O.pI();
			grz = 0;
		}

		public IEO V()
		{
			IEO element = O;
			// Follows grg links from O and returns the last element; with no links it returns O
			// itself.
			while (element.grg != null)
			{
				element = element.grg;
			}
			return element;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(IDQ value)
		{
			gry = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IEO A()
		{
			return O;
		}
	}
}
