/*
 * Event data for a log entry: its level, message text and log type, set internally and read-only
 * outside the assembly; the level defaults to 0.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapLogEventArgs : EventArgs {
		internal string Charset = null;
		public int LogLevel {
			get {
				return _LogLevel;
			}
		}
		internal int _LogLevel = 0;

		public string Message {
			get {
				return _Message;
			}
		}
		internal string _Message = null;

		public string LogType {
			get {
				return _LogType;
			}
		}
		internal string _LogType = null;
		public SoapLogEventArgs() {}
	}
}
