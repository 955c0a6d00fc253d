// Declarations (issue 21) of the validator members the JAdES units name, in the pattern of TElX509CertificateValidator.Declarations.cs:
// known OCSP storages are held (copies), validation raises "unsupported".
namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		public void AddKnownOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage Storage)
		{
			Storage.ExportTo(KnownOCSPResponses);
		}

		public void AddKnownOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage Storage, System.DateTime ValidityMoment, short Options)
		{
			Storage.ExportTo(KnownOCSPResponses);
		}

		public void Validate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, System.DateTime ValidityMoment, System.DateTime InternalValidityMoment, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Core.ValueUtilities.ThrowNotSupported();
		}
	}
}
