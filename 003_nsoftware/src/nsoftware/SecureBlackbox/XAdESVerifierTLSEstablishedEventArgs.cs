/*
 * Event data reporting a host, a version string, a cipher suite and connection ID bytes, all
 * read-only, with a writable Abort flag that a handler sets to signal back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTLSEstablishedEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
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
		/// ConnectionId returns the stored array itself, not a copy, so edits to it change this
		/// event's data.
		/// </summary>
		public byte[] ConnectionId {
			get { return _ConnectionId; }
		}

		public bool Abort {
			set { _Abort = value; }
			get { return _Abort; }
		}

		public XAdESVerifierTLSEstablishedEventArgs() : base() {
		}
	}
}
