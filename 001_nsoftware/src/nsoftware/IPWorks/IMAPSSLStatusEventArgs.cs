using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.SSLStatus event. 
	///</summary>
	public class IMAPSSLStatusEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Read-only to handlers. It starts null until set within the assembly.
		/// </summary>
		internal string _Message;
		
		// The security message sent by the server.
		public string Message { get { return _Message; } }


      public IMAPSSLStatusEventArgs() {}
	}
}
