using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.MailboxACL event. 
	///</summary>
	public class IMAPMailboxACLEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Mailbox, User and Rights are assigned within the assembly and read-only to handlers.
		/// Rights stays one string, not parsed here.
		/// </summary>
		internal string _Mailbox;
		
		internal string _User;
		
		internal string _Rights;
		
		// Specifies the name of the mailbox whose access list is being reported.
		public string Mailbox { get { return _Mailbox; } }

		// Specifies the identifier for the user whose access rights are being reported.
		public string User { get { return _User; } }

		// Specifies the rights associated with the user.
		public string Rights { get { return _Rights; } }


      public IMAPMailboxACLEventArgs() {}
	}
}
