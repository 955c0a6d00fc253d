// Written from its callers (the built-in DSA crypto, which reads the key's group, values and hash algorithm, and the key's own
// Clone, which reads them from the source key): TElBuiltInDSACryptoKey.GetKeyProp is absent from the first commit (the class
// has SetKeyProp only). It returns what SetKeyProp stores; other IDs go to the base.
using static SBBufferUtils.__Global;
using static SBCryptoProv.__Global;

namespace SBCryptoProvBuiltInPKI
{
	internal partial class TElBuiltInDSACryptoKey
	{
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (CompareContent(PropID, SB_KEYPROP_DSA_P))
				return CloneArray(PrimeModulus);
			if (CompareContent(PropID, SB_KEYPROP_DSA_Q))
				return CloneArray(SubgroupOrder);
			if (CompareContent(PropID, SB_KEYPROP_DSA_G))
				return CloneArray(Generator);
			if (CompareContent(PropID, SB_KEYPROP_DSA_X))
				return CloneArray(PrivateValue);
			if (CompareContent(PropID, SB_KEYPROP_DSA_Y))
				return CloneArray(PublicValue);
			if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				return SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			return base.GetKeyProp(PropID, Default);
		}
	}
}
