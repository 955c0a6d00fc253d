/*
 * Read-only error code and description; internal fields let only this assembly set them.
 */
using System;

namespace nsoftware.IPWorks {
	public class MxErrorEventArgs : EventArgs {
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}
}
