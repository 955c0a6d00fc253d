/*
 * Container entry whose element is an IDC; py supplies it, and P and B return O cast to IDC.
 */
namespace talvilin
{
	internal sealed class IDj : IDb
	{
		protected internal override IEO py()
		{
			return new IDC(u, M);
		}

		protected internal IDC P()
		{
			return O as IDC;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IDC B()
		{
			return P();
		}

		public IDj(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
		}
	}
}
