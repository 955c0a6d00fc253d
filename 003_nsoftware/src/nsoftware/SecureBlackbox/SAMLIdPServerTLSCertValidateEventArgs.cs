using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised to check a client certificate on a secure connection; the handler sets Accept to
	/// allow it.
	/// </summary>
	public class SAMLIdPServerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
}
