/*
 * Event data pairing a numeric error code with a text description; both are read-only outside the
 * assembly.
 */
using System;

namespace nsoftware.@async.RalsaZa{
	public class PipeclientErrorEventArgs : EventArgs {
	
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}
		
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
		
		public PipeclientErrorEventArgs() {}
	}
}
