/*
 * Event data describing a server certificate by its raw bytes, subject, issuer and status, with a
 * writable Accept flag for the handler's verdict.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPSSLServerAuthenticationEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded {
			get {
				// Decodes the raw certificate bytes with the Charset field on every read, so both
				// views come from the same array.
				return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);
			}
		}
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
}
