using System;
using System.Timers;
using System.Windows.Forms;

using System.Net.Sockets;
using System.Net.Security;
using System.Net.Mime;
using System.Security.Cryptography.X509Certificates;

namespace ibe160C
{
	internal class IAP : IAu {
		// TextValue object for holding the cipher's mode string.
		protected internal TextValue O = new TextValue(); // Note: Need to directly deal with this (as opposed to properties) so that derived classes can directly modify.
		
		public IAP(Object owner, Object context) : base(owner, context) { 
		}
		// whether a block cipher mode
		protected internal bool x () { 
			return (IAu.equalsUp(O.x (), "AES128") || IAu.equalsUp(O.x (), "AES192") || IAu.equalsUp(O.x (), "AES256") || K());
		}
		// whether block cipher mode is GCM
		protected internal bool K () { 
			return (IAu.equalsUp(O.x (), "AES128GCM") || IAu.equalsUp(O.x (), "AES192GCM") || IAu.equalsUp(O.x (), "AES256GCM"));
		}
	}

}
