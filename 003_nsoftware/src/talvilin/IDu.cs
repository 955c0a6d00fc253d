/*
 * Container entry whose element is an IDa; py creates it from u and M, and P and B return it
 * typed.
 */
namespace talvilin
{
	internal sealed class IDu : IDb
	{
		protected internal override IEO py()
		{
			return new IDa(u, M);
		}

		protected internal IDa P()
		{
			return O as IDa;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IDa B()
		{
			return P();
		}

		public IDu(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
		}
	}
}
