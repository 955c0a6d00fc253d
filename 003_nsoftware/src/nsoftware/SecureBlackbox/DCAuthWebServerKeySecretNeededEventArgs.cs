/*
 * Asks a handler for the secret of the key named by KeyId on a connection. KeySecret is writable
 * so the handler can supply it, and it starts null until assigned.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerKeySecretNeededEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal string _KeyId;
		internal string _KeySecret;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public string KeyId {
			get { return _KeyId; }
		}
		
		public string KeySecret {
			get { return _KeySecret; }
			set { _KeySecret = value; }
		}
		
		public DCAuthWebServerKeySecretNeededEventArgs() : base() { }
	}
}
