/*
 * Crypto engine choice, numbered 0 to 2: default, FIPS or custom.
 */
namespace SBCryptoProvManager
{
	public enum TSBCryptoEngineType
	{
		cetDefault = 0,
		cetFIPS = 1,
		cetCustom = 2
	}
}
