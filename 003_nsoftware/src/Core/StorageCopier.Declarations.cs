namespace Core
{
	// Minimal declaration (issue 21): the certificate copy Core.MailWriter2's S/MIME setup names. The first-commit
	// StorageCopier.cs stays out (its CRL/OCSP list copies need Core.CrlHolder and the SB CRL units); the S/MIME setup that
	// calls this is itself stopped by the S/MIME handler declaration, so copying raises "unsupported".
	public partial class StorageCopier
	{
		public static void CopyCertificates(CertificateList2 Source, SBCustomCertStorage.TElMemoryCertStorage Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
