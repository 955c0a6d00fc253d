/*
 * Holder of a JPN reference, a long, a JJP value and a flag behind SpecialName accessors; L is
 * written through b, and the other three each have a getter and a setter.
 */
using velsaNo;
using SBUtils;

namespace velsaNo
{
	internal sealed class JPb
	{
		protected internal JPN L;

		protected internal long ggc;

		protected internal JJP ggd;

		protected internal bool gge;

		[System.Runtime.CompilerServices.SpecialName]
		public void b(JPN value)
		{
			L = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long U()
		{
			return ggc;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(long value)
		{
			ggc = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public JJP f()
		{
			return ggd;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void n(JJP value)
		{
			ggd = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool e()
		{
			return gge;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void s(bool value)
		{
			gge = value;
		}
	}
}
