/*
 * Delivers one log entry to OnLog handlers: the level, message text and log type string that
 * FireLog received, plus the component's Charset, which is assigned after construction.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcLogEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal int _LogLevel;
		
		public string Message {
			get { return _Message; }
		}
		internal string _Message;
		
		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType;
		
		public GrpcLogEventArgs(int logLevel, string message, string logType) {
			_LogLevel = logLevel;
			_Message = message;
			_LogType = logType;
		}
		
	}
	
}
