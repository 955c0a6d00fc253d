/*
 * Turns numeric error codes into message objects, filling in the text for a few codes on first
 * request and passing any other code to the base class.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
  internal class ips61ac : ips61a7
  {
    internal ips61ac(int code, ips61n message) : base(code, message)
    {
    }
    internal ips61ac(int code) : base(code, null)
    {
    }
    
    public override ips61n a()
		{
			// The message is built only when none exists yet, so later calls return the same
			// object.
			if (dy == null)
			{
				switch (dx)
				{
					
					case 331:  dy = ips61n.a("Bad attribute index."); break;
					case 332:  dy = ips61n.a("Attribute count too large."); break;
					case 333:  dy = ips61n.a("Invalid action code."); break;
					case 334:  dy = ips61n.a("Busy performing current action."); break;
					case 335:  dy = ips61n.a("Error in filter."); break;
					case 336:  dy = ips61n.a("Protocol error."); break;
					case 7301:  dy = ips61n.a("Index out of range."); break;
					
					// For an unlisted code such as 7302, the return value of base.a() is not used,
					// so the returned message is whatever dy holds afterward.
					default:  base.a(); break;
				}
			}
			
			return dy;
		}

  }
}
