// Written from their callers (SBPublicKeyCrypto's EC, EdDSA and GOST key materials and cryptos): the ECDSA, EdDSA and GOST R 34.10
// algorithm identifier classes are absent from the first commit. Only the members called: the hash algorithm an ECDSA signature
// identifier names, the EdDSA variant, and the GOST public-key parameter set.
namespace SBAlgorithmIdentifier
{
	public class TElECDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		protected internal int FHashAlgorithm = SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
	}

	public class TElEdDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		protected internal TSBEdDSAAlgorithmVariant FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;

		public TSBEdDSAAlgorithmVariant Variant
		{
			get { return FVariant; }
			set { FVariant = value; }
		}
	}

	public class TElGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		protected internal byte[] FPublicKeyParamSet = new byte[0];

		public byte[] PublicKeyParamSet
		{
			get { return FPublicKeyParamSet; }
			set { FPublicKeyParamSet = SBBufferUtils.__Global.CloneArray(value); }
		}
	}
}
