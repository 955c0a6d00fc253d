/*
 * Read-only error event data with a code and a description. Both are set through internal fields
 * and default to zero and null.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class ImapErrorEventArgs : EventArgs {

		internal String Charset = null;
		internal int    _ErrorCode = 0;
		internal String _Description = null;
    
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public String Description {
			get { return _Description; }
		}

		public ImapErrorEventArgs() {
		}
	}
}
