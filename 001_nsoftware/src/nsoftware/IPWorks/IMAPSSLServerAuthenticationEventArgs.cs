using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.SSLServerAuthentication event. 
	///</summary>
	public class IMAPSSLServerAuthenticationEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		internal byte[] _CertEncodedB;
		
		internal string _CertSubject;
		
		internal string _CertIssuer;
		
		internal string _Status;
		
		/// <summary>
		/// Accept starts false and is the only value a handler can change.
		/// </summary>
		internal bool _Accept;
		

		// The Base64 encoded certificate (PEM/base64 format).
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		// The Base64 encoded certificate (PEM/base64 format).
		public string CertEncoded { 
                // Decoded from CertEncodedB with Charset on every read, so a new string is built
                // each time.
                get { 
                  return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); 
                }
        }
		

		// The subject of the certificate presented by the server.
		public string CertSubject { get { return _CertSubject; } }

		// The issuer of the certificate presented by the server.
		public string CertIssuer { get { return _CertIssuer; } }

		// The status of the certificate presented by the server.
		public string Status { get { return _Status; } }

		// Set this to true to accept the certificate.
		public bool Accept {
			 get {
				 return _Accept; 
			 }
			 set { 
				 _Accept = value; 
			 }
		}


      public IMAPSSLServerAuthenticationEventArgs() {}
	}
}
