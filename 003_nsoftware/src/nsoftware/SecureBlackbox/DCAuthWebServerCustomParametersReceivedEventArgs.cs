/*
 * Hands a connection ID and a single string of custom parameters to handlers as read-only values
 * set through internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerCustomParametersReceivedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal string _Value;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public string Value {
			get { return _Value; }
		}
		
		public DCAuthWebServerCustomParametersReceivedEventArgs() : base() { }
	}
}
