/*
 * Event data for one enumerated certificate: fields set internally are exposed through read-only
 * properties, including whether the certificate has a private key.
 */
#pragma warning disable CS1591
using Common;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Lists details about the existing certificates being enumerated.</summary>
	public class CertMgrCertListEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _CertSerialNumber;
		internal bool _HasPrivateKey;

		public CertMgrCertListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Computed on every read by decoding CertEncodedB with Charset; no decoded copy is kept,
		/// so each access decodes again.
		/// </summary>
		public string CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string CertSerialNumber { get { return _CertSerialNumber; } }
		public bool HasPrivateKey { get { return _HasPrivateKey; } }
	}
}
