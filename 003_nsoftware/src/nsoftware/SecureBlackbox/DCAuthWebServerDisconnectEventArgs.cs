/*
 * Names the connection that disconnected by its ID, and handlers cannot change anything.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerDisconnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public DCAuthWebServerDisconnectEventArgs() : base() { }
	}
}
