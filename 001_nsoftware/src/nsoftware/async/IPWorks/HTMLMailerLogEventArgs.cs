/*
 * Event data for one HTMLMailer log entry: a numeric level, the message text and a log type
 * string. All three are filled internally by the component and are read-only to handlers.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerLogEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		public HTMLMailerLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public int LogLevel {
			get {
				return _LogLevel;
			}
		}
		public string Message {
			get {
				return _Message;
			}
		}
		public string LogType {
			get {
				return _LogType;
			}
		}
	}
}
