/*
 * Hands event handlers a read-only log level, message and log type, each set through an internal
 * field.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestLogEventArgs : EventArgs {

		public int LogLevel {
			get { return _LogLevel; }
		}
		/// <summary>
		/// Reads zero unless assembly code sets another level.
		/// </summary>
		internal int _LogLevel = 0;

		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType = null;
		internal string Charset = null;

	}
}
