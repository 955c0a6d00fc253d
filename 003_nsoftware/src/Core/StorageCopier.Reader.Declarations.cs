namespace Core
{
	// Minimal declarations (issue 21): the copies Core.MailLoader and its settings (Core.CertValidationSettings) name. The
	// first-commit StorageCopier.cs stays out (see StorageCopier.Declarations.cs); these run only when a signature is checked,
	// which the validator declaration does not do, so they raise "unsupported".
	public partial class StorageCopier
	{
		// The mail reader's copy of the certificates a signature check used (after the validator, which is a declaration).
		public static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage Source, CertificateList2 Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}

		// The validator settings' CRL/OCSP store copies (CertValidationSettings.CopyAllStores, run when a signature is checked).
		public static void CopyCRLs(CrlList Source, SBCRLStorage.TElCustomCRLStorage Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void CopyOCSPs(OcspResponseList Source, SBOCSPStorage.TElOCSPResponseStorage Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
