namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Reports the negotiated session; Abort is the only value a handler can set.
	/// </summary>
	public class WebSocketClientTLSEstablishedEventArgs : EventArgs {

		internal string Charset;
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		internal bool _Abort;

		/// <summary>The name of the secure server.</summary>
		public string Host {
			get { return _Host; }
		}

		/// <summary>Version of the SSL or TLS protocol in use.</summary>
		public string Version {
			get { return _Version; }
		}

		/// <summary>The cipher suite in use on the current connection.</summary>
		public string Ciphersuite {
			get { return _Ciphersuite; }
		}

		/// <summary>Connection ID that can be used for session resumption.</summary>
		public byte[] ConnectionId {
			get { return _ConnectionId; }
		}

		/// <summary>Set this to True to close the secure connection.</summary>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}

		/// <summary>Creates a new WebSocketClientTLSEstablishedEventArgs</summary>
		public WebSocketClientTLSEstablishedEventArgs() {

		}
	}
}
