// Written from their callers (the certificate validator's OCSP signer search): whether a certificate is the one the
// response names as its responder, and the responder certificate among those the response carries.
using SBX509;

namespace SBOCSPClient
{
	public partial class TElOCSPResponse
	{
		public bool IsSignerCertificate(TElX509Certificate Certificate)
		{
			if (!SBUtils.__Global.IsAlive(Certificate))
				return false;
			return FResponderID.Name.Count > 0 ? SBRDN.__Global.CompareRDN(Certificate.SubjectRDN, FResponderID.Name)
				: SBBufferUtils.__Global.CompareContent(SBOCSPServer.__Global.publicKeyHash(Certificate), FResponderID.SHA1KeyHash);
		}

		/// <summary>The carried certificate named by the responder ID, or null.</summary>
		public TElX509Certificate GetSignerCertificate()
		{
			for (int i = 0; i < FCertificates.Count; i++)
				if (IsSignerCertificate(FCertificates[i]))
					return FCertificates[i];
			return null;
		}
	}
}
