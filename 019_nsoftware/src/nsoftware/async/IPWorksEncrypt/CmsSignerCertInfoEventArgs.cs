using System;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	using ipc220B;
 /// <summary>
 /// Signer certificate details; the certificate is kept as bytes and its string form is derived on
 /// demand.
 /// </summary>
 public class CmsSignerCertInfoEventArgs : EventArgs {		
		public string Issuer { get { return _Issuer; } }
		public string SerialNumber { get { return _SerialNumber; } }
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
   /// <summary> The certificate encoded as a byte array. </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// The certificate represented by a String, converted from the encoded bytes using the specified charset.
		/// </summary>
		public string CertEncoded { get {
			// Decoded on every read from the raw bytes using Charset, so setting Charset later
			// changes the result.
			return jUb.s(CertEncodedB, Charset);
			}
		}
		internal string Charset = null;
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal byte[] _CertEncodedB = null;
		public CmsSignerCertInfoEventArgs() {
		}
	}
}
