/*
 * Carries one listed certificate to event handlers. Internal fields are set inside the assembly
 * and read through the getters, and HasPrivateKey marks whether a private key comes with it.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;

	
	public class CertMgrCertListEventArgs : System.EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _CertSerialNumber;
		internal bool _HasPrivateKey;
		
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		
		public string CertEncoded {
			// Nothing is cached, so each read turns CertEncodedB into text with Charset.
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
		
		public bool HasPrivateKey {
			get { return _HasPrivateKey; }
		}
	}
}
