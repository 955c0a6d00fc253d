namespace Core
{
	// The member of the first-commit CryptoHelpers.cs the SAML reader engine (Core.SamlMessageLoader) names, moved here
	// unchanged (issue 21).
	public partial class CryptoHelpers
	{
		public static int ConvertPublicKeyVerificationResult(SBPublicKeyCrypto.TSBPublicKeyVerificationResult VR)
		{
			int result;
			switch (VR)
			{
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
					result = 0;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
					result = 2;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
					result = 3;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure:
					result = 4;
					break;
				default:
					result = 1;
					break;
			}
			return result;
		}
	}
}
