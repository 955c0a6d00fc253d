/*
 * Carries a log entry for a WebForm log event: a numeric level, the message text and a log type
 * string. The cancellation token goes to the base class, and all three are read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormLogEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		
		public WebFormLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int LogLevel { get { return _LogLevel; } }
		
		public string Message { get { return _Message; } }
		
		public string LogType { get { return _LogType; } }
		

		
	}
}
