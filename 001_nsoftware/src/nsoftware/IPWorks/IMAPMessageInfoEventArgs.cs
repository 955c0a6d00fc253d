using System;
using System.Drawing;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.MessageInfo event. 
	///</summary>
	public class IMAPMessageInfoEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Values are read-only to handlers. MessageDate is a string, so any date parsing is up to
		/// the caller.
		/// </summary>
		internal string _MessageId;
		
		internal string _Subject;
		
		internal string _MessageDate;
		
		internal string _From;
		
		internal string _Flags;
		
		/// <summary>
		/// A long, so sizes above 2,147,483,647 fit without overflow.
		/// </summary>
		internal long _Size;
		
		// The unique identifier for the message.
		public string MessageId { get { return _MessageId; } }

		// The message subject.
		public string Subject { get { return _Subject; } }

		// The date the message was sent.
		public string MessageDate { get { return _MessageDate; } }

		// The message sender.
		public string From { get { return _From; } }

		// The message's flags.
		public string Flags { get { return _Flags; } }

		// The size of the message.
		public long Size { get { return _Size; } }


      public IMAPMessageInfoEventArgs() {}
	}
}
