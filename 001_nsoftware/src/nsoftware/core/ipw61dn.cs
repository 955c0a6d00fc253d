/*
 * Supplies message text for error codes 5001 and 5002, setting the cached message only on first
 * request while it is null and passing other codes to the base class.
 */
namespace nsoftware.core
{
	internal class ipw61dn : nsoftware.core.ipw61c1
	{
		public override nsoftware.core.j2cs.ipw61s b7()
		{
			if (ho == null)
				switch (hn)
			{
				
				case 5002: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("Busy performing other action."); 
					break;
				
				case 5001: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("Address (All addresses) is (are) in use in this moment."); 
					break;
				
				default:
					base.b7();
					break;
				}
			return ho;
		}
		internal ipw61dn(int code):base(code, (nsoftware.core.j2cs.ipw61s) null)
		{
		}
	}
}
