/*
 * Event data naming a server host and IP address, both read-only, with a writable Accept flag that
 * reads false unless a handler or internal code sets _Accept.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTLSCertValidateEventArgs : System.EventArgs {
		internal string Charset;
		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;

		public string ServerHost {
			get { return _ServerHost; }
		}

		public string ServerIP {
			get { return _ServerIP; }
		}

		public bool Accept {
			set { _Accept = value; }
			get { return _Accept; }
		}

		public XAdESVerifierTLSCertValidateEventArgs() : base() {
		}
	}
}
