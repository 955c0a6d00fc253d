/*
 * Signals that TLS is established on a connection, identified only by its ID.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public DCAuthWebServerTLSEstablishedEventArgs() : base() { }
	}
}
