using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.PITrail event. 
	///</summary>
	public class IMAPPITrailEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Direction is an int whose values this class does not define. Both fields are read-only
		/// to handlers.
		/// </summary>
		internal int _Direction;
		
		internal string _Message;
		
		// The direction of the message.
		public int Direction { get { return _Direction; } }

		// The message.
		public string Message { get { return _Message; } }


      public IMAPPITrailEventArgs() {}
	}
}
