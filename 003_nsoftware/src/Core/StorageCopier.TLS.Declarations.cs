namespace Core
{
	// Minimal declaration (issue 21): the certificate copy Core.TlsClientSettingsBase's TLS validation callbacks name (the
	// offered leaf into ReceivedCertificates). The first-commit StorageCopier.cs stays out (see StorageCopier.Declarations.cs);
	// no TLS handshake runs in the built CRL/OCSP managers, so copying raises "unsupported".
	public partial class StorageCopier
	{
		public static void CopyCertificates(SBX509.TElX509Certificate Source, CertificateList2 Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
