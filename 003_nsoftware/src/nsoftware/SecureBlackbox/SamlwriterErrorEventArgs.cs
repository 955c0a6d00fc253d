/*
 * Event data that carries an error code and its description, set internally and read-only to
 * handlers.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class SamlwriterErrorEventArgs : EventArgs {
		internal String Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal String _Description = null;
		public String Description { get { return _Description; } }
	}
}
