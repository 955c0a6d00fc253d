/*
 * Supplies message text for busy and file-related error codes, built only when no message was
 * given to the constructor or set earlier. Codes 9306 and 9307 are rewritten to 306 and 307 as
 * their text is set, so later reads of the code see the shorter value.
 */
namespace nsoftware.core
{	
	internal class ipw61h : nsoftware.core.ipw61c1
	{
		public override nsoftware.core.j2cs.ipw61s b7()
		{
			if (ho == null)
				switch (hn)
			{
				
				case 305: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("Busy performing current action."); 
					break;
				
				
				case 309: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("A valid local file is required for this operation."); 
					break;
				
				
				case 310: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("Cannot write to local file."); 
					break;
				
				case 9306: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("A valid local file is required for this operation."); 
					hn = 306;
					break;
				
				case 9307: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("A valid remote file is required for this operation."); 
					hn = 307;
					break;
				
				
				case 344: 
					
					ho = nsoftware.core.j2cs.ipw61s.a("Cannot read from local file."); 
					break;
				
				// Any other code, including 306 and 307 themselves, goes to the base lookup; its
				// return value is discarded and the field is returned instead.
				default:
					base.b7();
					break;
				}
			return ho;
		}
		internal ipw61h(int code, nsoftware.core.j2cs.ipw61s message):base(code, message)
		{
		}
		internal ipw61h(int code):base(code, (nsoftware.core.j2cs.ipw61s) null)
		{
		}
	}
}
