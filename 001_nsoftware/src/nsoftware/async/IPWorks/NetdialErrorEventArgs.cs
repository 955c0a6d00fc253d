/*
 * Event data exposing an error code and description read-only; they stay zero and null until the
 * internal fields are set.
 */
using System;

namespace nsoftware.@async.IPWorks {
	public class NetdialErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public NetdialErrorEventArgs() { }

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
