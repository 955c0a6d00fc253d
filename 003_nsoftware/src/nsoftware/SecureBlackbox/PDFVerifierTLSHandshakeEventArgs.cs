using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data raised when a TLS handshake starts. Abort lets the handler stop the handshake
	/// before the session is set up.
	/// </summary>
	public class PDFVerifierTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The name of the host we are connected to.
		/// </summary>
		internal string _Host;
		/// <summary>
		/// Whether to abort the SSL connection.
		/// </summary>
		internal bool _Abort;
	    public string Host {
	      get { return _Host; }
	    }
	    public bool Abort {
	      get { return _Abort; }
	      set { _Abort = value; }
	    }
	}
}
