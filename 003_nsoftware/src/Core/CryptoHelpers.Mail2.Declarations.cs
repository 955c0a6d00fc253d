namespace Core
{
	// Minimal declarations (replaces CryptoHelpers.Mail.Declarations.cs, without ApplySettings): the remote-signing helpers Core.MailWriter2's external signer names. Their first-commit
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

		// The validator settings' members Core.CertValidationSettings names (the mail reader's settings): the revocation-cache
		// policy text and the chain-state config values (ApplySettings: the first-commit body, in CryptoHelpers.Validator.cs). Their first-commit
		// bodies in Core/CryptoHelpers.cs need the validator unit (a declaration) and CRL/OCSP saving; they raise "unsupported".
		public static string FormatRevocationCachePolicy(int DefCrlValidity, int DefCrlGracePeriod, int DefCrlNextUpdate, int DefOcspValidity, int DefOcspGracePeriod, int DefOcspNextUpdate, int CrlValidity, int CrlGracePeriod, int CrlNextUpdate, int OcspValidity, int OcspGracePeriod, int OcspNextUpdate)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static void ParseRevocationCachePolicy(string Value, int DefCrlValidity, int DefCrlGracePeriod, int DefCrlNextUpdate, int DefOcspValidity, int DefOcspGracePeriod, int DefOcspNextUpdate, ref int CrlValidity, ref int CrlGracePeriod, ref int CrlNextUpdate, ref int OcspValidity, ref int OcspGracePeriod, ref int OcspNextUpdate)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static string EncodeConfigCert(SBX509.TElX509Certificate Cert)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static string EncodeConfigCRL(SBCRL.TElAbstractCRL Crl)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static string EncodeConfigOCSP(SBOCSPClient.TElOCSPResponse Ocsp)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}
	}
}
