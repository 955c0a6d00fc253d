namespace Core
{
	// Minimal declaration (issue 21): the certificate copy Core.ArchiveReader2 names for signed archives (the engine's signer
	// list into the zip reader's storage). The first-commit StorageCopier.cs stays out (see StorageCopier.Declarations.cs);
	// signed zip entries are not read (their hashing unit raises "not supported"), so copying raises "unsupported".
	public partial class StorageCopier
	{
		public static void CopyCertificates(CertificateList2 Source, SBCustomCertStorage.TElCustomCertStorage Destination, bool ClearDestination)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
