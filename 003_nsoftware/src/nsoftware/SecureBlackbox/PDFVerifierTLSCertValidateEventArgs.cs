using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data for checking a server's TLS certificate. Accept is the only member the handler
	/// can change.
	/// </summary>
	public class PDFVerifierTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The domain name of the server the certificate is associated with.
		/// </summary>
		internal string _ServerHost;
		/// <summary>
		/// The IP address of the server.
		/// </summary>
		internal string _ServerIP;
		/// <summary>
		/// If set to true, the certificate is accepted and the session is going to be continued. If set to false, the session is terminated.
		/// </summary>
		internal bool _Accept;
		public string ServerHost {
			get { return _ServerHost; }
		}
		public string ServerIP {
			get { return _ServerIP; }
		}
		/// <summary>
		/// The handler's value decides whether the session continues. Whatever value is left here
		/// when the handler returns takes effect.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
}
