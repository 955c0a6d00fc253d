using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data for a TLS connection being closed. It is informational only, since nothing here
	/// is writable.
	/// </summary>
	public class PDFVerifierTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The name of the host the TLS connection is being closed on.
		/// </summary>
		internal string _Host;
	    public string Host {
	      get { return _Host; }
	    }
	}
}
