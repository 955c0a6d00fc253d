using SBCustomCertStorage;
using SBX509;
using SBX509Ext;
using System;

// Absent from the first commit, written from its callers (the HTTP retrievers judge a server certificate while the
// validator that uses them is validating): ValidateForSSL with the InternalValidation flag. An internal validation runs on the
// validation stack the validator exposes during a retrieval (FCurrentValidationStack), so the outer chain is not reset.
namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		public void ValidateForSSL(TElX509Certificate Certificate, string DomainName, string IPAddress, SBTypes.TSBHostRole HostRole,
			TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, bool InternalValidation,
			ref TSBCertificateValidity Validity, ref int Reason)
		{
			if (!InternalValidation || FCurrentValidationStack == null)
			{
				ValidateForSSL(Certificate, DomainName, IPAddress, HostRole, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
				return;
			}
			Validity = TSBCertificateValidity.cvChainUnvalidated;
			Reason = 0;
			InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, SBDateUtils.__Global.EmptyDateTime(),
				SBDateUtils.__Global.EmptyDateTime(), FCurrentValidationStack, ref Validity, ref Reason);
			bool match = true;
			if (!string.IsNullOrEmpty(DomainName))
				match = NameMatches(Certificate, TSBGeneralName.gnDNSName, DomainName, Certificate.SubjectName.CommonName);
			if (match && !string.IsNullOrEmpty(IPAddress))
				match = NameMatches(Certificate, TSBGeneralName.gnIPAddress, IPAddress, Certificate.SubjectName.CommonName);
			MarkIdentity(match, ref Validity, ref Reason);
		}
	}
}
