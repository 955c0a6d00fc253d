/*
 * Identifies a new connection by its ID, remote address and port. Every property is read-only, so
 * handlers can observe the connection but not alter it.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerConnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _RemoteAddress;
		internal int _RemotePort;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public string RemoteAddress {
			get { return _RemoteAddress; }
		}
		
		public int RemotePort {
			get { return _RemotePort; }
		}
		
		public DCAuthWebServerConnectEventArgs() : base() { }
	}
}
