/*
 * Exposes an error code and its description to handlers as read-only values; only code in the same
 * assembly can set the backing fields.
 */
using System;
namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary> Information about errors from Keymgr. </summary>
	public class KeymgrErrorEventArgs : EventArgs {
		internal string Charset = null;

		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;
	}
}
