using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Log event.
	/// </summary>
	public class RestLogEventArgs : EventArgs {
		
		/// <summary>
		///   The level of the logged message. Loglevels range from 0 to 3 with higher numbers resulting in additional detailed information.
		/// </summary>
		public int LogLevel { 
			// Higher levels add detail; for example, a message at level 3 is more detailed than
			// one at level 1.
			get {
					return _LogLevel; }
		}
		
		/// <summary>
		///   A log message.
		/// </summary>
		public string Message { 
			get {
					return _Message; }
		}
		
		/// <summary>
		///   This shows what type of message is being logged. Some possible values are "send", "recv", "info", "error", and "debug".
		/// </summary>
		public string LogType { 
			get {
					return _LogType; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused by these getters; all three fields are assigned internally before the
		/// Log event fires.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Defaults to 0, the lowest level, until the component sets it.
		/// </summary>
		internal int _LogLevel = 0;
		internal string _Message = null;
		/// <summary>
		/// Free-form string, so handlers comparing it should match exact values.
		/// </summary>
		internal string _LogType = null;
		public RestLogEventArgs() {   }
		#endregion
	}
}
