/*
 * Event data for an HTMLMailer server certificate check: the certificate's encoded bytes, subject,
 * issuer and a status string. It also carries a writable Accept flag that a handler can set.
 */
using Common;
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerSSLServerAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		public HTMLMailerSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}
		/// <summary>
		/// Decodes CertEncodedB with the event's Charset on each read, so no decoded copy is
		/// stored.
		/// </summary>
		public string CertEncoded {
			get {
				return TextCodec.DecodeText(CertEncodedB, Charset);
			}
		}
		public string CertSubject {
			get {
				return _CertSubject;
			}
		}
		public string CertIssuer {
			get {
				return _CertIssuer;
			}
		}
		public string Status {
			get {
				return _Status;
			}
		}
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
