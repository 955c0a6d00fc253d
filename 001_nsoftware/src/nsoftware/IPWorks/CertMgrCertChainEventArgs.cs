/*
 * Carries one certificate from a chain event to its handlers. Other code in the assembly fills the
 * internal fields, and the read-only properties return them.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;

	
	public class CertMgrCertChainEventArgs : System.EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _CertSerialNumber;
		internal int _TrustStatus;
		internal int _TrustInfo;
		
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		
		public string CertEncoded {
			// Decodes the bytes again on every read, using the Charset field.
			get { return EncodingHelper.ToText(CertEncodedB, Charset); }
		}
		
		public string CertSubject {
			get { return _CertSubject; }
		}
		
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		
		public string CertSerialNumber {
			get { return _CertSerialNumber; }
		}
		
		public int TrustStatus {
			get { return _TrustStatus; }
		}
		
		public int TrustInfo {
			get { return _TrustInfo; }
		}
	}
}
