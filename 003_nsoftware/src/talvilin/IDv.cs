/*
 * Container entry whose element is an IDh key element; IDD treats entries of this type as keys.
 */
namespace talvilin
{
	internal sealed class IDv : IDb
	{
		protected internal override IEO py()
		{
			return new IDh(u, M);
		}

		protected internal IDh P()
		{
			return O as IDh;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IDh B()
		{
			return P();
		}

		public IDv(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
		}
	}
}
