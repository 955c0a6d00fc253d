using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.Transfer event. 
	///</summary>
	public class IMAPTransferEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		internal int _Direction;
		
		/// <summary>
		/// A long, so counts past 2,147,483,647 fit. PercentDone is a plain int that this class
		/// does not check against any range.
		/// </summary>
		internal long _BytesTransferred;
		
		internal int _PercentDone;
		
		internal string _Text;
		
		// Indicates whether data was read from or written to the remote host.
		public int Direction { get { return _Direction; } }

		// The number of bytes that have been transferred.
		public long BytesTransferred { get { return _BytesTransferred; } }

		// The current progress of the transfer.
		public int PercentDone { get { return _PercentDone; } }

		// The data currently being transferred on the data connection.
		public string Text { get { return _Text; } }


      public IMAPTransferEventArgs() {}
	}
}
