/*
 * Read-only event data carrying just a host name; a handler has nothing to set.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTLSShutdownEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Host;

		public string Host {
			get { return _Host; }
		}

		public XAdESVerifierTLSShutdownEventArgs() : base() {
		}
	}
}
