// Written from its callers (the built-in hash function, which takes HMAC, UMAC and GOST MAC keys of this class and reads their
// Value and IV): the built-in MAC key class is absent from the first commit. Only what is called: a built-in key of the MAC group.
namespace SBCryptoProvBuiltInHash
{
	public class TElBuiltInMACKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		public TElBuiltInMACKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}
	}
}
