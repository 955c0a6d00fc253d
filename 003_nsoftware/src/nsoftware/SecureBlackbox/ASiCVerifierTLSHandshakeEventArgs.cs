/*
 * Gives a handler the host of a TLS handshake, and lets the handler set Abort.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ASiCVerifierTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		public string Host {get{ return _Host; }}
		internal bool _Abort;
		public bool Abort {get{ return _Abort; } set{ _Abort = value; }}

	}
}
