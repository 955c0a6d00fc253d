/*
 * Event data with a read-only host and a writable Abort flag that reads false unless a handler or
 * internal code sets it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTLSHandshakeEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Host;
		internal bool _Abort;

		public string Host {
			get { return _Host; }
		}

		public bool Abort {
			set { _Abort = value; }
			get { return _Abort; }
		}

		public XAdESVerifierTLSHandshakeEventArgs() : base() {
		}
	}
}
