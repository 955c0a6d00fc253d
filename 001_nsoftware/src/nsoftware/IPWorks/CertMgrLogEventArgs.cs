/*
 * Passes a log message, its level and its type to handlers as read-only values.
 */
namespace nsoftware.IPWorks {
	public class CertMgrLogEventArgs : System.EventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		
		public int LogLevel {
			get { return _LogLevel; }
		}
		
		public string Message {
			get { return _Message; }
		}
		
		public string LogType {
			get { return _LogType; }
		}
	}
}
