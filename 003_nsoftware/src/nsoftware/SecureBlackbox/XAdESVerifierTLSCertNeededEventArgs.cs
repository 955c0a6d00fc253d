/*
 * Read-only event data giving the handler a host name and a CANames string, with nothing for the
 * handler to write back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTLSCertNeededEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Host;
		internal string _CANames;

		public string Host {
			get { return _Host; }
		}

		public string CANames {
			get { return _CANames; }
		}

		public XAdESVerifierTLSCertNeededEventArgs() : base() {
		}
	}
}
