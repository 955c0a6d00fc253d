/*
 * Event data for a log entry: an integer level, message text and a log type string, all read-only.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPLogEventArgs : EventArgs
	{
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}
}
