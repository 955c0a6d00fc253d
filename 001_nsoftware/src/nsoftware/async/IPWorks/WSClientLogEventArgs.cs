/*
 * Event data for one log entry: the level, message text and log type sit in internal fields, and
 * handlers read them through getter-only properties.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientLogEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientLogEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal int _LogLevel; 
		public int LogLevel
		{
			get { return _LogLevel; }
		}

		internal string _Message; 
		public string Message
		{
			get { return _Message; }
		}

		internal string _LogType; 
		public string LogType
		{
			get { return _LogType; }
		}


	}

}
