/*
 * Passes an error code and description to handlers read-only; they stay 0 and null until code in
 * the assembly sets them.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}

		public EdireaderErrorEventArgs() {

		}

	}
}
