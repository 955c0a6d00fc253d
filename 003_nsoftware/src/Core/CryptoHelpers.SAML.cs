namespace Core
{
	// The members of the first-commit CryptoHelpers.cs the SAML reader engine (Core.SamlMessageLoader) and the SAML SP host name, moved here
	// unchanged.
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

		/// <summary>
		/// Code 1 has no matching result here and becomes pkvrFailure, like every other unknown
		/// code.
		/// </summary>
		public static SBPublicKeyCrypto.TSBPublicKeyVerificationResult ConvertPublicKeyVerificationResultBack(int VR)
		{
			SBPublicKeyCrypto.TSBPublicKeyVerificationResult result;
			switch (VR)
			{
				case 0:
					result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					break;
				case 2:
					result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;
				case 3:
					result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;
				case 4:
					result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
					break;
				default:
					result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
					break;
			}
			return result;
		}
	}
}
