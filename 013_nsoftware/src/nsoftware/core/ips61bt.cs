/*
 * Supplies message text for a set of POP-related error codes, building it on the first call to a()
 * and handing other codes to the base implementation.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ips61bt : ips61a7
	{
		internal ips61bt(int code) : base(code, null)
		{
		}

		internal ips61bt(int code, ips61n message) : base(code, message)
		{
		}

		public override ips61n a()
		{
			// Text is built only while dy is null, so later calls return the stored value.
			if (dy == null)
			{
				switch (dx)
				{
					case 171  :
						dy = ips61n.a(@"POP protocol error.");
						break;
					case 172  :
						dy = ips61n.a(@"Error communicating with server.");
						break;
					case 173  :
						dy = ips61n.a(@"Please specify a valid MailServer");
						break;
					case 174  :
						dy = ips61n.a(@"Busy performing current action.");
						break;
					case 10000  :
						dy = ips61n.a(@"APOP timestamp not found.");
						break;
					default  :
						base.a();
						break;
				}
			}
			ips61n result = dy;
			return result;
		}

	}
}
