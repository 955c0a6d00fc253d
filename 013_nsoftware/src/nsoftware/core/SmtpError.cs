/*
 * Supplies fixed English messages for the SMTP error numbers 161, 162 and 164 to 166, building the
 * text into dy on the first call to a() and returning dy afterwards.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class SmtpError : ips61a7
	{
		internal SmtpError(int code, ips61n message) : base(code, message)
		{
		}
		
		internal SmtpError(int code) : base(code, null)
		{
		}
		
		public override ips61n a()
		{
			if (dy == null)
			{
				switch (dx)
				{
					
					case 161: 
						dy = ips61n.a("SMTP protocol error.");
						break;
					
					case 164: 
						dy = ips61n.a("Please specify a sender (From).");
						break;
					
					case 165: 
						dy = ips61n.a("Please specify a recepient (To).");
						break;
					
					case 166: 
						dy = ips61n.a("Busy performing current action.");
						break;
					
					case 162: 
						dy = ips61n.a("Error communicating with server.");
						break;
					
					// Numbers not listed here go to base.a(). Its return value is ignored, and dy
					// is returned as it stands.
					default: 
						base.a();
						break;
					
				}
			}
			return dy;
		}
	}
}
