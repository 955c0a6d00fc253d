using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.ConnectionStatus event. 
	///</summary>
	public class IMAPConnectionStatusEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// These fields are filled inside the assembly before the event fires. The public
		/// properties expose them read-only, so handlers cannot change them.
		/// </summary>
		internal string _ConnectionEvent;
		
		internal int _StatusCode;
		
		internal string _Description;
		
		// The connection status event that has occurred.
		public string ConnectionEvent { get { return _ConnectionEvent; } }

		// A numeric code indicating the status of the connection event.
		public int StatusCode { get { return _StatusCode; } }

		// A text description of the current status of the connection.
		public string Description { get { return _Description; } }


      public IMAPConnectionStatusEventArgs() {}
	}
}
