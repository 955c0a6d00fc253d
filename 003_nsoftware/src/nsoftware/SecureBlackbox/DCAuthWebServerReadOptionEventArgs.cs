/*
 * Asks a handler to read the option named by Name on a connection, and the handler answers by
 * writing Value and setting Success.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerReadOptionEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal string _Name;
		internal string _Value;
		/// <summary>
		/// Success starts false, so a handler that ignores the request leaves it false and Value
		/// unchanged.
		/// </summary>
		internal bool _Success;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public string Name {
			get { return _Name; }
		}
		
		public string Value {
			get { return _Value; }
			set { _Value = value; }
		}
		
		public bool Success {
			get { return _Success; }
			set { _Success = value; }
		}
		
		public DCAuthWebServerReadOptionEventArgs() : base() { }
	}
}
