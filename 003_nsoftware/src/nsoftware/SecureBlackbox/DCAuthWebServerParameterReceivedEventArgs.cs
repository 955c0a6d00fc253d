/*
 * Reports one named parameter and its value received on a connection. Unlike the custom-parameters
 * event, it carries a name alongside the value.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerParameterReceivedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal string _Name;
		internal string _Value;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public string Name {
			get { return _Name; }
		}
		
		public string Value {
			get { return _Value; }
		}
		
		public DCAuthWebServerParameterReceivedEventArgs() : base() { }
	}
}
