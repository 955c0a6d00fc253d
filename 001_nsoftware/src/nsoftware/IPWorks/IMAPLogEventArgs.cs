using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.Log event. 
	///</summary>
	public class IMAPLogEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// All three are read-only to handlers. The int LogLevel is not given a range in this
		/// class.
		/// </summary>
		internal int _LogLevel;
		
		internal string _Message;
		
		internal string _LogType;
		
		// An indication of the detail that is included in the log message.
		public int LogLevel { get { return _LogLevel; } }

		// The log message string.
		public string Message { get { return _Message; } }

		// The type of log event.
		public string LogType { get { return _LogType; } }


      public IMAPLogEventArgs() {}
	}
}
