using System;

using SBCustomCertStorage;

namespace Core
{
	// Minimal declaration (issue 21) of Core/CertificateChainValidator.cs, which stays out: it runs the first-commit
	// SBCertValidator.TElX509CertificateValidator, which is not built. The settings are CertValidationSettings';
	// validating a chain raises "unsupported".
	public class CertificateChainValidator : CertValidationSettings
	{
		public void Validate(TElCustomCertStorage Certs, DateTime ValidationTime)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Certificate chain validation is not supported");
		}
	}
}
