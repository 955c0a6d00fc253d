/*
 * Hands event handlers a read-only error code and description, both filled in through internal
 * fields by assembly code.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestErrorEventArgs : EventArgs {

		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;
		internal string Charset = null;

	}
}
