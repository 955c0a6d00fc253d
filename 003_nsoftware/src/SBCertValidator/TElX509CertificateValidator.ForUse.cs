using SBCustomCertStorage;
using SBX509;
using SBX509Ext;
using System;

// Absent from the first commit, written from Core.CertificateValidator2's calls: ValidateForSSL and
// ValidateForSMIME run Validate and then check that the certificate names the host (DNS name with a one-label
// wildcard, or IP address) or the e-mail address: the subject alternative names first, else the subject's CN or
// e-mail. A name that does not match adds vrIdentityMismatch and makes a valid result invalid.
namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		public void ValidateForSSL(TElX509Certificate Certificate, string DomainName, string IPAddress, SBTypes.TSBHostRole HostRole,
			TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
			bool match = true;
			if (!string.IsNullOrEmpty(DomainName))
				match = NameMatches(Certificate, TSBGeneralName.gnDNSName, DomainName, Certificate.SubjectName.CommonName);
			if (match && !string.IsNullOrEmpty(IPAddress))
				match = NameMatches(Certificate, TSBGeneralName.gnIPAddress, IPAddress, Certificate.SubjectName.CommonName);
			MarkIdentity(match, ref Validity, ref Reason);
		}

		public void ValidateForSMIME(TElX509Certificate Certificate, string EMailAddress, TElCustomCertStorage AdditionalCertificates,
			bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
			bool match = string.IsNullOrEmpty(EMailAddress) || NameMatches(Certificate, TSBGeneralName.gnRFC822Name, EMailAddress, Certificate.SubjectName.EMailAddress);
			MarkIdentity(match, ref Validity, ref Reason);
		}

		static void MarkIdentity(bool Match, ref TSBCertificateValidity Validity, ref int Reason)
		{
			if (Match)
				return;
			Reason |= SBX509.__Global.vrIdentityMismatch;
			if (Validity == TSBCertificateValidity.cvOk || Validity == TSBCertificateValidity.cvSelfSigned)
				Validity = TSBCertificateValidity.cvInvalid;
		}

		static bool NameMatches(TElX509Certificate Certificate, TSBGeneralName Kind, string Name, string SubjectValue)
		{
			TElGeneralNames names = Certificate.Extensions != null && Certificate.Extensions.SubjectAlternativeName != null ? Certificate.Extensions.SubjectAlternativeName.FContent : null;
			bool any = false;
			if (names != null)
			{
				for (int i = names.FindNameByType(Kind, 0); i >= 0; i = names.FindNameByType(Kind, i + 1))
				{
					any = true;
					string v = Kind == TSBGeneralName.gnDNSName ? names[i].DNSName : Kind == TSBGeneralName.gnIPAddress ? names[i].IpAddress : names[i].RFC822Name;
					if (HostMatches(v, Name, Kind == TSBGeneralName.gnDNSName))
						return true;
				}
			}
			return !any && HostMatches(SubjectValue, Name, Kind == TSBGeneralName.gnDNSName);
		}

		static bool HostMatches(string Pattern, string Name, bool Wildcard)
		{
			if (string.IsNullOrEmpty(Pattern))
				return false;
			if (string.Equals(Pattern, Name, StringComparison.OrdinalIgnoreCase))
				return true;
			if (!Wildcard || !Pattern.StartsWith("*.", StringComparison.Ordinal))
				return false;
			int dot = Name.IndexOf('.');
			return dot > 0 && string.Equals(Pattern.Substring(1), Name.Substring(dot), StringComparison.OrdinalIgnoreCase);
		}
	}
}
