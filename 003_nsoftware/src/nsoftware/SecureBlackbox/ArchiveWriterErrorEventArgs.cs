/*
 * Read-only error report: an integer code and its description, filled through internal fields like
 * the completion arguments.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return	_ErrorCode; }
		}

		public string Description {
			get { return	_Description; }
		}

	}
}
