// Written from its callers (SBCMS' revocation check): the responder-certificate request and the signature check
// that uses it.
using SBX509;

namespace SBOCSPClient
{
	public partial class TElOCSPResponse
	{
		/// <summary>Asked for the responder certificate when the response does not include it (SBCMS' revocation check).</summary>
		public SBCMSUtils.TSBCMSCertificateNeededEvent OnCertificateNeeded;

		/// <summary>Validate(null); when the responder is not included, OnCertificateNeeded is asked for it by name or key hash.</summary>
		public SBPKICommon.TSBCMSSignatureValidity Validate()
		{
			SBPKICommon.TSBCMSSignatureValidity result = Validate(null);
			if (result == SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound && OnCertificateNeeded != null)
			{
				SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
				if (FResponderID.Name.Count > 0)
				{
					lookup.Criteria = 2;
					lookup.SubjectRDN.Assign(FResponderID.Name);
				}
				else
				{
					lookup.Criteria = 2048;
					lookup.PublicKeyHash = FResponderID.SHA1KeyHash;
					lookup.PublicKeyHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				}
				TElX509Certificate cert = null;
				OnCertificateNeeded(this, lookup, ref cert);
				if (cert != null)
					result = Validate(cert);
			}
			return result;
		}
	}
}
