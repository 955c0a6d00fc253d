// Written from its callers (TElSymmetricKeyMaterial, the PKCS #12 and key-wrap code that creates it with a provider): the built-in
// symmetric key is absent from the first commit (only the members called). It holds the secret value and IV in the built-in key's
// fields; its algorithm starts as the generic symmetric code (28706, what TElSymmetricKeyMaterial creates) and may be changed in
// place; the no-length-checks flag is its one key property of its own.
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	public class TElBuiltInSymmetricCryptoKey : TElBuiltInCryptoKey
	{
		protected internal int FAlgorithm = 28706;
		protected internal bool FNoLengthChecks;

		public TElBuiltInSymmetricCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected internal override int GetAlgorithm() { return FAlgorithm; }
		protected internal override int GetBits() { return (FValue == null ? 0 : FValue.Length) * 8; }
		protected internal override bool GetIsPublic() { return false; }
		protected internal override bool GetIsSecret() { return FValue != null && FValue.Length > 0; }
		protected internal override bool GetIsExportable() { return true; }
		protected internal override bool GetIsPersistent() { return false; }
		protected internal override bool GetIsValid() { return true; }

		public override void ChangeAlgorithm(int Algorithm)
		{
			FAlgorithm = Algorithm;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FNoLengthChecks);
			return base.GetKeyProp(PropID, Default);
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS))
				FNoLengthChecks = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
				base.SetKeyProp(PropID, Value);
		}

		/// <summary>A random secret of Bits bits (a multiple of 8).</summary>
		public override void Generate(int Bits, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			FValue = new byte[Bits >> 3];
			SBRandom.__Global.SBRndGenerate(FValue, 0, FValue.Length);
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			FValue = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
		}

		/// <summary>Two-pass: a too small Size is set to the size needed.</summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			int n = FValue == null ? 0 : FValue.Length;
			if (Size < n || Buffer == null)
			{
				Size = n;
				return;
			}
			SBBufferUtils.__Global.SBMove(FValue, 0, Buffer, StartIndex, n);
			Size = n;
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			var Result = new TElBuiltInSymmetricCryptoKey(CryptoProvider);
			Result.FAlgorithm = FAlgorithm;
			Result.FNoLengthChecks = FNoLengthChecks;
			Result.FValue = SBBufferUtils.__Global.CloneArray(FValue);
			Result.FIV = SBBufferUtils.__Global.CloneArray(FIV);
			Result.FMode = FMode;
			return Result;
		}
	}
}
