/*
 * Subclass whose only code gives three static members inherited from the base class the values 0,
 * 1 and 2.
 */
using System.Resources;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;


namespace nsoftware.core {
	internal class ips81et : ips81e5 {

		/// <summary>
		/// The runtime runs this once, before the first ips81et instance is created.
		/// </summary>
		static ips81et() {
			ips81et.a = 0;
			ips81et.b = 1;
			ips81et.c = 2;
		}
	}
}
