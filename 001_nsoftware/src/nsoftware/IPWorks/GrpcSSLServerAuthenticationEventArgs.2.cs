/*
 * Presents the server certificate to OnSSLServerAuthentication handlers as encoded bytes, subject,
 * issuer and a status string, and carries their accept decision back to the component.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcSSLServerAuthenticationEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject;
		
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer;
		
		public string Status {
			get { return _Status; }
		}
		internal string _Status;
		
		/// <summary>
		/// Starts as accept[0] from FireSSLServerAuthentication; whatever value it holds after
		/// handlers return, or after one throws, is written back into accept[0].
		/// </summary>
		public bool Accept {
			set { _Accept = value; }
			get { return _Accept; }
		}
		internal bool _Accept;
		
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB;
		
		public GrpcSSLServerAuthenticationEventArgs(byte[] certEncoded, string certSubject, string certIssuer, string status, bool accept) {
			_CertEncodedB = certEncoded;
			_CertSubject = certSubject;
			_CertIssuer = certIssuer;
			_Status = status;
			_Accept = accept;
		}
		
	}
	
}
