using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	///The event args class for the ICMP.ReadyToSend event.
	///</summary>
	public class ICMPReadyToSendEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

      /// <summary>
      /// Carries nothing but Charset; the event only signals readiness.
      /// </summary>
      public ICMPReadyToSendEventArgs() {}
	}
}
