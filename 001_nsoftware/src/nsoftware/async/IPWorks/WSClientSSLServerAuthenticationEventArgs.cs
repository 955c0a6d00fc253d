/*
 * Event data for checking a server certificate: the encoded certificate, subject, issuer and
 * status are read-only, while Accept is the one value a handler can write back.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientSSLServerAuthenticationEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientSSLServerAuthenticationEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal byte[] _CertEncodedB; 
		public byte[] CertEncodedB
		{
			get { return _CertEncodedB; }
		}

		/// <summary>
		/// Decoded on every read from CertEncodedB with the Charset field, so the raw bytes stay
		/// available unchanged.
		/// </summary>
		public string CertEncoded
		{
			get { return TextCodec.DecodeText(CertEncodedB, Charset); }
		}

		internal string _CertSubject; 
		public string CertSubject
		{
			get { return _CertSubject; }
		}

		internal string _CertIssuer; 
		public string CertIssuer
		{
			get { return _CertIssuer; }
		}

		internal string _Status; 
		public string Status
		{
			get { return _Status; }
		}

		/// <summary>
		/// Settable so the handler can record its decision on the certificate in this same
		/// instance.
		/// </summary>
		internal bool _Accept; 
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}


	}

}
