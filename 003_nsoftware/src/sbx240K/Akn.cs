/*
 * A list type whose factory overrides create a new Akn list and Akk items, and whose AC checks
 * that its argument is an Akn before calling the base.
 */
using System.Collections;

namespace sbx240k
{
	public class Akn : fM, System.Collections.IList
	{
		public override fM Bd()
		{
			return new sbx240k.Akn();
		}

		public override fh BC()
		{
			return new sbx240k.Akk();
		}

		public Akn()
		{
		}

		public override void BV()
		{
			base.BV();
		}

		public override void AC(fM a)
		{
			if (!(a is sbx240k.Akn))
				fo.x();
			base.AC(a);
		}
	}
}
