/*
 * Holder of a JPw reference, a long, a Tr value and a flag, each reached only through SpecialName
 * accessors; J can be set through a but has no matching getter here.
 */
using velsaNo;
using SBUtils;

namespace velsaNo
{
	internal sealed class JPY
	{
		protected internal JPw J;

		protected internal long ggf;

		protected internal Tr C;

		protected internal bool ggg;

		[System.Runtime.CompilerServices.SpecialName]
		public void a(JPw value)
		{
			J = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long uO()
		{
			return ggf;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void q(long value)
		{
			ggf = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Tr uA()
		{
			return C;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void R(Tr value)
		{
			C = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool uV()
		{
			return ggg;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void U(bool value)
		{
			ggg = value;
		}
	}
}
