// Minimal declaration (issue 21): the SBJWKUtils unit is absent; only the web-key type codes Core.CryptoKey2 names. The values are
// this file's own (no code shows them): RSA, EC, symmetric ("oct") in the JWK key-type order.
namespace SBJWKUtils
{
	public class __Global
	{
		public const int TSBJWKType_jktRSA = 1;
		public const int TSBJWKType_jktECDSA = 2;
		public const int TSBJWKType_jktSymmetric = 3;
	}
}
