using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Event data for one server log entry; values are filled through the internal fields, so
	/// handlers see read-only properties and any field left unset reads as null or zero.
	/// </summary>
	public class TftpserverLogEventArgs : EventArgs {
		/// <summary>
		/// Charset is never read by the members of this class.
		/// </summary>
		internal string Charset = null;
		
		internal string _ConnectionId = null;
		/// <summary>
		///   The Id of the connection to which the log message pertains.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		
		internal int _LogLevel = 0;
		/// <summary>
		///   The verbosity level of the message.
		/// </summary>
		public int LogLevel {
			get { return _LogLevel; }
		}
		
		internal string _Message = null;
		/// <summary>
		///   The logged message.
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		
		internal string _LogType = null;
		/// <summary>
		///   The type of information that is getting logged.
		/// </summary>
		public string LogType {
			get { return _LogType; }
		}
		
	}

}
