// Written from its caller (TElPublicKeyCrypto.SignDetached sizes the output before signing): the first-commit
// TElECDSAPublicKeyCrypto has no output estimate. As its siblings (EdDSA, ML-DSA): detached signing and verification only.
namespace SBPublicKeyCrypto
{
	public partial class TElECDSAPublicKeyCrypto
	{
		/// <summary>
		/// A detached signature is at most the DER SEQUENCE of two INTEGERs of the order's size (each with a sign octet):
		/// 2 * (n + 3) + 3 bytes for an n-byte order, which also covers the plain r||s form; verification writes nothing.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (Operation == TSBPublicKeyOperation.pkoSignDetached)
			{
				if (!(FKeyMaterial is TElECKeyMaterial) || !FKeyMaterial.SecretKey)
					throw new EElPublicKeyCryptoError("Bad key material");
				return 2 * ((FKeyMaterial.Bits + 7) / 8 + 3) + 3;
			}
			if (Operation == TSBPublicKeyOperation.pkoVerifyDetached)
				return 0;
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
	}
}
