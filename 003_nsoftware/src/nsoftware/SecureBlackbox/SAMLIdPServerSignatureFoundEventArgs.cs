using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSignatureFoundEventArgs : EventArgs {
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
		/// These byte array getters return the stored array itself, not a copy, so a handler that
		/// changes its elements changes what _SerialNumber and _SubjectKeyID hold.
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
		/// CertFound reads false when _CertFound is not set, so false alone does not show that a
		/// lookup ran.
		/// </summary>
		internal bool _CertFound;
		public bool CertFound {
			get { return _CertFound; }
		}

		internal bool _Validate;
		public bool Validate {
			get { return _Validate; }
			set { _Validate = value; }
		}
	}
}
