/*
 * Holds an integer error code and a text description for an async completion; handlers can only
 * read both.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ASiCVerifierAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		public int ErrorCode {get{ return _ErrorCode; }}
		internal string _Description;
		public string Description {get{ return _Description; }}

	}
}
