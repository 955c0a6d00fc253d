/*
 * Event data carrying an integer error code and a text description; both are read-only to callers
 * and are filled through the internal fields by code in the same assembly.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierAsyncCompletedEventArgs : System.EventArgs {
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public string Description {
			get { return _Description; }
		}

		public XAdESVerifierAsyncCompletedEventArgs() : base() {
		}
	}
}
