namespace Core
{
	// Minimal declarations (issue 21): the remote-signing helpers Core.MailWriter2's external signer names. Their first-commit
	// bodies in Core/CryptoHelpers.cs (not built) need the DC units (SBDCSec); the signer is only reached through the S/MIME
	// declarations, which raise "unsupported", and so do these.
	public partial class CryptoHelpers
	{
		public static string BuildAsyncSignRequest(ExternalCryptoSettings Settings, string Reserved1, string Reserved2, string SchemeParams, string HashValue)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static string ProcessAsyncSignResponse(ExternalCryptoSettings Settings, string Response)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static string GetPSSSchemeParamsFromCert(SBX509.TElX509Certificate Cert)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}
	}
}
