/*
 * Signals a TLS shutdown on a connection, identified only by its ID.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public DCAuthWebServerTLSShutdownEventArgs() : base() { }
	}
}
