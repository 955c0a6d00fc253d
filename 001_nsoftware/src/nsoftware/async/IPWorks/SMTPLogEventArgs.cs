/*
 * Read-only event data for one log entry: a numeric level, the message text and a log type string,
 * all set internally.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPLogEventArgs : AsyncEventArgs {
		internal String Charset;
		internal int _LogLevel;
		internal String _Message;
		internal String _LogType;

		public SMTPLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int LogLevel { get { return _LogLevel; } }

		public String Message { get { return _Message; } }

		public String LogType { get { return _LogType; } }

	}
}
