using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data raised when the server asks for a client certificate. It carries no writable
	/// members, so the handler cannot answer through these args.
	/// </summary>
	public class PDFVerifierTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The name of the host that TLS is trying to connect to.
		/// </summary>
		internal string _Host;
		/// <summary>
		/// The list of CA names that the server will trust, delimited by CRLFs.
		/// </summary>
		internal string _CANames;
	    public string Host {
	      get { return _Host; }
	    }
	    public string CANames {
	      get { return _CANames; }
	    }
	}
}
