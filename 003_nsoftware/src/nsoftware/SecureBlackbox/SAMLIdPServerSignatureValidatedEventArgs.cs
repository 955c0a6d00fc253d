using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSignatureValidatedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal int _Scope;
		public int Scope {
			get { return _Scope; }
		}

		internal string _Signer;
		public string Signer {
			get { return _Signer; }
		}

		internal string _TargetID;
		public string TargetID {
			get { return _TargetID; }
		}

		internal string _TargetType;
		public string TargetType {
			get { return _TargetType; }
		}

		internal string _IssuerRDN;
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		/// <summary>
		/// As in SAMLIdPServerSignatureFoundEventArgs, these getters return the stored arrays by
		/// reference, so a handler's element changes are seen by every later reader.
		/// </summary>
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		internal string _SigMethod;
		public string SigMethod {
			get { return _SigMethod; }
		}

		internal string _DigestMethod;
		public string DigestMethod {
			get { return _DigestMethod; }
		}

		/// <summary>
		/// ValidationResult has no range check; any int the handler writes replaces the value that
		/// assembly code set.
		/// </summary>
		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
			set { _ValidationResult = value; }
		}
	}
}
