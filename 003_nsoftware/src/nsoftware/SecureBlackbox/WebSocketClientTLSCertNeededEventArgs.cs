namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// All read-only; a handler uses Host and CANames to decide which client certificate to offer.
	/// </summary>
	public class WebSocketClientTLSCertNeededEventArgs : EventArgs {

		internal string Charset;
		internal string _Host;
		internal string _CANames;

		/// <summary>Name of the server host.</summary>
		public string Host {
			get { return _Host; }
		}

		/// <summary>Lists CAs that the server trusts.</summary>
		public string CANames {
			get { return _CANames; }
		}

		/// <summary>Creates a new WebSocketClientTLSCertNeededEventArgs</summary>
		public WebSocketClientTLSCertNeededEventArgs() {

		}
	}
}
