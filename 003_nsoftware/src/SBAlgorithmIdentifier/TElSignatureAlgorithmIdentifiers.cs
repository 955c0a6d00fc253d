// Written from their callers (SBPublicKeyCrypto's EC, EdDSA and GOST key materials and cryptos): the ECDSA, EdDSA and GOST R 34.10
// algorithm identifier classes are absent from the first commit. Only the members called: the hash algorithm an ECDSA signature
// identifier names, the EdDSA variant, and the GOST public-key parameter set; for SBPKCS10, that ECDSA and EdDSA identifiers name
// signatures, and their copies (Assign).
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

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return FHashAlgorithm;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElECDSAAlgorithmIdentifier)
				FHashAlgorithm = ((TElECDSAAlgorithmIdentifier)Source).FHashAlgorithm;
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

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElEdDSAAlgorithmIdentifier)
				FVariant = ((TElEdDSAAlgorithmIdentifier)Source).FVariant;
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
