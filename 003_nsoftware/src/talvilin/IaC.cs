/*
 * List type whose aI returns a new IaC and whose ay creates Iaa items.
 */
using System.Collections;

namespace talvilin
{
	public class IaC : OW, IList
	{
		public override OW aI()
		{
			return new IaC();
		}
		public override OT ay()
		{
			return new Iaa();
		}
		public IaC() : base()
		{
		}
		public override void av()
		{
			base.av();
		}
	}
}
