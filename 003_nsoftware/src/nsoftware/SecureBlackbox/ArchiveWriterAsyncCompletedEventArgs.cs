/*
 * Read-only completion result: an integer error code and its description, filled through internal
 * fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterAsyncCompletedEventArgs : EventArgs {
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
