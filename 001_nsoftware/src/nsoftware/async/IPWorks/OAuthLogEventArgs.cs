/*
 * Passes a log entry to an asynchronous handler as a numeric level, a message and a log type
 * string. All three are read-only outside the assembly.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthLogEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		
		public OAuthLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public int LogLevel { get {
			return _LogLevel; }
		}

		public string Message { get {
			return _Message; }
		}

		public string LogType { get {
			return _LogType; }
		}

	}
}
