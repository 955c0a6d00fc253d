/*
 * Event data for one certificate in a chain: fields set internally by the component are exposed
 * through read-only properties, including its trust status and trust info.
 */
#pragma warning disable CS1591
using Common;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Fires for each certificate in the chain.</summary>
	public class CertMgrCertChainEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _CertSerialNumber;
		internal int _TrustStatus;
		internal int _TrustInfo;

		public CertMgrCertChainEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Decodes the raw encoded bytes on each read using this event's Charset, so the text form
		/// depends on Charset being set alongside _CertEncodedB.
		/// </summary>
		public string CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string CertSerialNumber { get { return _CertSerialNumber; } }
		public int TrustStatus { get { return _TrustStatus; } }
		public int TrustInfo { get { return _TrustInfo; } }
	}
}
