/*
 * Event data describing a server certificate by its raw bytes, subject, issuer and status; Accept
 * is writable by handlers and starts false.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset = null;
		public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}
		/// <summary>
		/// CertEncoded is recomputed on each read by passing the raw bytes and Charset to
		/// FtpClient.TextCodec.i, so the result follows whatever values those two fields hold at
		/// that moment.
		/// </summary>
		public string CertEncoded {
			get {
				return FtpClient.TextCodec.i(this.CertEncodedB, Charset);
			}
		}
		internal byte[] _CertEncodedB = null;

		public string CertSubject {
			get {
				return _CertSubject;
			}
		}
		internal string _CertSubject = null;

		public string CertIssuer {
			get {
				return _CertIssuer;
			}
		}
		internal string _CertIssuer = null;

		public string Status {
			get {
				return _Status;
			}
		}
		internal string _Status = null;

		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		internal bool _Accept = false;    
		public SoapSSLServerAuthenticationEventArgs() {}
	}
}
