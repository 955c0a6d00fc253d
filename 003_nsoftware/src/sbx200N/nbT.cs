/*
 * Collection whose items are nbl: MX creates a new nbl, Mo a new empty nbT, and G casts the stored
 * items.
 */
namespace sbx200N
{
	public class nbT : fr, System.Collections.IList
	{
		protected internal nbl G(int index)
		{
			return (nbl)p(index);
		}

		public override fr Mo()
		{
			return new nbT();
		}

		public override fA MX()
		{
			return new nbl();
		}

		public nbT()
		{
		}

		public override void MP()
		{
			base.MP();
		}
	}
}
