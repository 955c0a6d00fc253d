using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired once for each log message.
	/// </summary>
	/// <remarks>
	///   This event fires for each log message that go across the wire. See the LogLevel setting for details on what is included per level.
	/// </remarks>
	public class CardDAVLogEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// The level of the log message. Possible values are 0 (None), 1 (Info), 2 (Verbose), and 3 (Debug). See the LogLevel property for more details.
		/// </summary> 
		public int LogLevel { get { return _LogLevel;} }

		/// <summary>
		/// The log message.
		/// </summary> 
		public string Message { get { return _Message;} }

		/// <summary>
		/// The type of log entry.
		/// </summary> 
		public string LogType { get { return _LogType;} }

		/// <summary>
		/// LogLevel ranges 0 (None) to 3 (Debug). LogType names the kind of entry as text.
		/// </summary>
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		/// <summary>Internal constructor for specialized Log event.</summary>
		internal CardDAVLogEventArgs() {
		}

		/// <exclude/>
		public CardDAVLogEventArgs(int logLevel, string message, string logType) {
			_LogLevel = logLevel;
			_Message = message;
			_LogType = logType;
		}
		/// <exclude/>
		public CardDAVLogEventArgs LogEventArgs {
		  // Copies the three values only. Charset is not carried over.
		  get { return new CardDAVLogEventArgs(_LogLevel, _Message, _LogType); }
		}
	}
}
