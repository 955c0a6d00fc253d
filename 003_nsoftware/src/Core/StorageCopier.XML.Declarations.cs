namespace Core
{
	// Minimal declaration (issue 21): the certificate copies into a certificate list the XML decryptor engine names (for
	// the certificates of a KeyInfo's X509Data). The first-commit StorageCopier.cs stays out (its CRL/OCSP list copies need
	// Core.CrlHolder and the SB CRL units): copying raises "unsupported".
	public partial class StorageCopier
	{
		public static void CopyCertificate(SBX509.TElX509Certificate Source, CertificateList2 Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage Source, CertificateList2 Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
