/*
 * Reports a named option value being written on a connection. Unlike the read-option event, Value
 * here is read-only and there is no success flag.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerWriteOptionEventArgs : EventArgs {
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
		
		public DCAuthWebServerWriteOptionEventArgs() : base() { }
	}
}
