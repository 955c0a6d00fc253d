using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.MailboxList event. 
	///</summary>
	public class IMAPMailboxListEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Separator and Flags are plain strings exactly as assigned. This class does no splitting
		/// or parsing.
		/// </summary>
		internal string _Mailbox;
		
		internal string _Separator;
		
		internal string _Flags;
		
		// The name of the mailbox.
		public string Mailbox { get { return _Mailbox; } }

		// The separator used to indicate subfolders in this mailbox.
		public string Separator { get { return _Separator; } }

		// The mailbox's flags.
		public string Flags { get { return _Flags; } }


      public IMAPMailboxListEventArgs() {}
	}
}
