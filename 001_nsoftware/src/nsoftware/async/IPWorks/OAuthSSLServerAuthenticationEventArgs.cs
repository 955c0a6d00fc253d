/*
 * Presents a server certificate to a handler as raw bytes, decoded text, subject, issuer and a
 * status string. The handler can set Accept, the only writable property.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthSSLServerAuthenticationEventArgs : AsyncEventArgs {

		/// <summary>
		/// Encoding name that CertEncoded passes to DecodeText.
		/// </summary>
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		
		public OAuthSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public byte[] CertEncodedB { get {
			return _CertEncodedB; }
		}

		/// <summary>
		/// Decodes CertEncodedB with Charset on every read, and nothing is cached.
		/// </summary>
		public string CertEncoded { get {
			return Common.TextCodec.DecodeText(CertEncodedB,Charset); }
		}

		public string CertSubject { get {
			return _CertSubject; }
		}

		public string CertIssuer { get {
			return _CertIssuer; }
		}

		public string Status { get {
			return _Status; }
		}

		public bool Accept { get {
			return _Accept; }
			set { _Accept = value; }
		}

	}
}
