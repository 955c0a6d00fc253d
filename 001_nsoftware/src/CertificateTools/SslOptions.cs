namespace CertificateTools {
	// Absent TLS/DTLS option set, written from its callers: the revocation checks (SSLCheckCRL and
	// SSLCheckOCSP: 0 off, 1 best effort, 2 required), extra CA certificates, raw public keys, session
	// reuse, extended master secret and early data.
	internal class SslOptions {
		public int CheckCrl;
		public int CheckOcsp;
		public string CaCertificates = "";
		public string ExcludedCaCerts = "";
		public bool UseRawPublicKeys;
		public bool RequireReuseSession;
		public bool UseExtendedMasterSecret = true;
		public int MaxEarlyDataSize;

		public bool _M0H { get { return UseRawPublicKeys; } set { UseRawPublicKeys = value; } }
		public int _m8H { get { return CheckCrl; } set { CheckCrl = value; } }
		public int _xFD { get { return CheckOcsp; } set { CheckOcsp = value; } }

		// The ChainValidator revocation mode: 0 none, 1 CRL required, 2 OCSP required, 3 both
		// required, 4 CRL best effort, 5 OCSP best effort, 6 either (one required), 7 either best effort.
		public int GetRevocationCheck() {
			if (CheckCrl == 0 && CheckOcsp == 0) return 0;
			if (CheckOcsp == 0) return CheckCrl >= 2 ? 1 : 4;
			if (CheckCrl == 0) return CheckOcsp >= 2 ? 2 : 5;
			if (CheckCrl >= 2 && CheckOcsp >= 2) return 3;
			return CheckCrl >= 2 || CheckOcsp >= 2 ? 6 : 7;
		}
	}
}
