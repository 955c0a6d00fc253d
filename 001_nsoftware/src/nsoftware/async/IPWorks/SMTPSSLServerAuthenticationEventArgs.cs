/*
 * Event data for checking the server certificate during the TLS handshake: the raw encoded
 * certificate, its subject, issuer and a status string. Accept is the only writable value, so a
 * handler can set it.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPSSLServerAuthenticationEventArgs : AsyncEventArgs {
		internal String Charset;
		internal byte[] _CertEncodedB;
		internal String _CertSubject;
		internal String _CertIssuer;
		internal String _Status;
		internal bool _Accept;

		public SMTPSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public byte[] CertEncodedB { get { return _CertEncodedB; } }

		/// <summary>
		/// Decodes CertEncodedB with the internal Charset on every read; the byte array itself is
		/// returned unchanged by CertEncodedB.
		/// </summary>
		public String CertEncoded { 
			get { 
				return global::Common.TextCodec.DecodeText(CertEncodedB,Charset); 
			} 
		}

		public String CertSubject { get { return _CertSubject; } }

		public String CertIssuer { get { return _CertIssuer; } }

		public String Status { get { return _Status; } }

		public bool Accept { 
			get { 
				return _Accept; 
			} 
			set {
				_Accept = value;
			}
		}

	}
}
