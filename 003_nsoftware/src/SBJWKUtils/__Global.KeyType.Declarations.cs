// Minimal declaration: the SBJWKUtils unit is absent; only the web-key type codes Core.CryptoKey2 names, given as
// the TSBJWKeyType values TElJWKey.KeyType returns.
namespace SBJWKUtils
{
	public class __Global
	{
		public const SBJWCrypto.TSBJWKeyType TSBJWKType_jktRSA = SBJWCrypto.TSBJWKeyType.jwkRSA;
		public const SBJWCrypto.TSBJWKeyType TSBJWKType_jktECDSA = SBJWCrypto.TSBJWKeyType.jwkEllipticCurve;
		public const SBJWCrypto.TSBJWKeyType TSBJWKType_jktSymmetric = SBJWCrypto.TSBJWKeyType.jwkOctetSequence;
	}
}
