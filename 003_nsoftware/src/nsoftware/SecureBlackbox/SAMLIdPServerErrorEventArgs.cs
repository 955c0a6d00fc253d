/*
 * Carries the details of one error from the SAML identity provider server as read-only values,
 * which only code in the same assembly can fill through the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerErrorEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>
		/// Fatal and Remote read false whenever assembly code leaves _Fatal and _Remote unset.
		/// </summary>
		internal bool _Fatal;
		public bool Fatal {
			get { return _Fatal; }
		}

		internal bool _Remote;
		public bool Remote {
			get { return _Remote; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}
	}
}
