/*
 * List type whose aI returns a new IaI and whose ay creates IaN items.
 */
using System.Collections;

namespace talvilin
{
	public class IaI : OW, IList
	{
		public override OW aI()
		{
			return new IaI();
		}
		
		public override OT ay()
		{
			return new IaN();
		}
		
		public IaI() : base()
		{
		}
		
		public override void av()
		{
			base.av();
		}
	}
}
