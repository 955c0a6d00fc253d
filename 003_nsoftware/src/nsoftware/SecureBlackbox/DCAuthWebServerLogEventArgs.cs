/*
 * Carries a log entry for a connection as an integer log type and a details string, all read-only
 * to handlers.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerLogEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal int _LogType;
		internal string _Details;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public int LogType {
			get { return _LogType; }
		}
		
		public string Details {
			get { return _Details; }
		}
		
		public DCAuthWebServerLogEventArgs() : base() { }
	}
}
