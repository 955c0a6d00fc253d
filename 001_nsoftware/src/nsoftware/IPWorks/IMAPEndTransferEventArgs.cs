using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.EndTransfer event. 
	///</summary>
	public class IMAPEndTransferEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Read-only to handlers. Its int values are not defined in this class.
		/// </summary>
		internal int _Direction;
		
		// Indicates whether the data was read from or written to the remote host.
		public int Direction { get { return _Direction; } }


      public IMAPEndTransferEventArgs() {}
	}
}
