/*
 * Carries the server certificate, as raw bytes plus subject, issuer and status text, for a WebForm
 * SSL server authentication event. A handler can set Accept to answer whether the certificate is
 * accepted.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormSSLServerAuthenticationEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		
		public WebFormSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		public byte[] CertEncodedB { get { return _CertEncodedB; } }

		/// <summary>
		/// Decoded from CertEncodedB with Charset on every read and never cached, so each read
		/// returns a new string.
		/// </summary>
		public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
		
		public string CertSubject { get { return _CertSubject; } }
		
		public string CertIssuer { get { return _CertIssuer; } }
		
		public string Status { get { return _Status; } }
		
		public bool Accept { set { _Accept = value; } get { return _Accept; } }
		

		
	}
}
