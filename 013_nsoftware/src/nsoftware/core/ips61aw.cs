/*
 * Maps four numeric codes to fixed error texts, storing the text in dy on first request and
 * passing any other code to the base class's a().
 */
namespace nsoftware.core
{
	internal class ips61aw : ips61a7
	{
  
		internal ips61aw(int code):base(code, null)
		{
		}

		internal ips61aw(int code, nsoftware.core.j2cs.ips61n message):base(code, message)
		{
		}

		public  override nsoftware.core.j2cs.ips61n a()
		{
			// Once dy is set, later calls return it without building the text again.
			if (this.dy == null)
			{
				switch (this.dx)
				{

					case 321:
						this.dy = nsoftware.core.j2cs.ips61n.a("SNPP protocol error.");
						return this.dy;

					case 324:
						this.dy = nsoftware.core.j2cs.ips61n.a("Please specify a pagerId.");
						return this.dy;

					case 323:
						this.dy = nsoftware.core.j2cs.ips61n.a("Busy performing current action.");
						return this.dy;

					case 322:
						this.dy = nsoftware.core.j2cs.ips61n.a("Error communicating with server.");
						return this.dy;
				}
				// The value returned by base.a() is discarded, so this method returns whatever dy
				// holds after that call.
				base.a();
			}
			return this.dy;
		}
	}

}
