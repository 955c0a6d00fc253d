using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data raised once a TLS session is set up. It reports the negotiated protocol version,
	/// cipher suite and connection identifier.
	/// </summary>
	public class PDFVerifierTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The name of the host we are connected to.
		/// </summary>
		internal string _Host;
		/// <summary>
		/// The version of the SSL/TLS protocol that is being used.
		/// </summary>
		internal string _Version;
		/// <summary>
		/// The cryptographic parameters of the chosen cipher suite.
		/// </summary>
		internal string _Ciphersuite;
		/// <summary>
		/// The connection identifier, assigned by the server.
		/// </summary>
		internal byte[] _ConnectionId;
		/// <summary>
		/// Whether the TLS connection is to be closed.
		/// </summary>
		internal bool _Abort;
		public string Host {
			get { return _Host; }
		}
		public string Version {
			get { return _Version; }
		}
		public string Ciphersuite {
			get { return _Ciphersuite; }
		}
		/// <summary>
		/// This is a raw array handed out directly, so a handler that modifies it changes the same
		/// bytes the event holds.
		/// </summary>
		public byte[] ConnectionId {
			get { return _ConnectionId; }
		}
		/// <summary>
		/// Setting this to true asks for the connection to be closed even though the handshake has
		/// completed.
		/// </summary>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}
	}
}
