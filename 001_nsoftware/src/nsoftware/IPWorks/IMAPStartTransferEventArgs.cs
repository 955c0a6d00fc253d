using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.StartTransfer event. 
	///</summary>
	public class IMAPStartTransferEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Read-only to handlers. Direction is an int whose values are not defined in this class.
		/// </summary>
		internal int _Direction;
		
		// Indicates whether the data to be transferred will be read from or written to the remote host.
		public int Direction { get { return _Direction; } }


      public IMAPStartTransferEventArgs() {}
	}
}
