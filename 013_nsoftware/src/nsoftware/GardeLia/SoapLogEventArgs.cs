/*
 * Carries a log level, a message and a log type to log handlers. All three are set through
 * internal fields and exposed read-only, with defaults of 0 and null.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapLogEventArgs : EventArgs {
		internal string Charset = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;

		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }

	}

}
