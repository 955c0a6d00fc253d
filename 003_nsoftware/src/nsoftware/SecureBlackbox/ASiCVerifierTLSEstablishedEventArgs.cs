/*
 * Gives a handler the host, protocol version, ciphersuite and connection id of an established TLS
 * connection; the handler can set Abort.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ASiCVerifierTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		public string Host {get{ return _Host; }}
		internal string _Version;
		public string Version {get{ return _Version; }}
		internal string _Ciphersuite;
		public string Ciphersuite {get{ return _Ciphersuite; }}
		internal byte[] _ConnectionId;
		/// <summary>
		/// Returns the stored array itself, so changing its bytes changes the internal field as
		/// well.
		/// </summary>
		public byte[] ConnectionId {get{ return _ConnectionId; }}
		internal bool _Abort;
		/// <summary>
		/// Handlers can set this value as well as read it.
		/// </summary>
		public bool Abort {get{ return _Abort; } set{ _Abort = value; }}

	}
}
