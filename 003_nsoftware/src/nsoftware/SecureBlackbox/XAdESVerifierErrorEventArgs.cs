/*
 * Read-only event data with an integer error code and a description, both assigned through
 * internal fields by code in the same assembly.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierErrorEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public string Description {
			get { return _Description; }
		}

		public XAdESVerifierErrorEventArgs() : base() {
		}
	}
}
