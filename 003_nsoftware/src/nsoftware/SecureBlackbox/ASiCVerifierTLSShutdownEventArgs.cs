/*
 * Gives a handler the host of a TLS shutdown as a read-only value.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ASiCVerifierTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		public string Host {get{ return _Host; }}

	}
}
