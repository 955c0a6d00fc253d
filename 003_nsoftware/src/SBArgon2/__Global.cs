// Written from its caller (TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm): the SBArgon2 unit's __Global is absent from the first
// commit (only Argon2Hash). Argon2 (RFC 9106) over BouncyCastle; Variant is the caller's 0 = Argon2i, 1 = Argon2d, 2 = Argon2id,
// Version 19 = 0x13.
namespace SBArgon2
{
	public partial class __Global
	{
		public static byte[] Argon2Hash(uint TimeCost, uint MemoryCost, uint Parallelism, byte[] Password, byte[] Salt, uint OutputLength, int Variant, int Version)
		{
			int Type = Variant == 0 ? Org.BouncyCastle.Crypto.Parameters.Argon2Parameters.Argon2i
				: Variant == 1 ? Org.BouncyCastle.Crypto.Parameters.Argon2Parameters.Argon2d : Org.BouncyCastle.Crypto.Parameters.Argon2Parameters.Argon2id;
			var Params = new Org.BouncyCastle.Crypto.Parameters.Argon2Parameters.Builder(Type).WithVersion(Version).WithIterations((int)TimeCost)
				.WithMemoryAsKB((int)MemoryCost).WithParallelism((int)Parallelism).WithSalt(Salt ?? new byte[0]).Build();
			var Gen = new Org.BouncyCastle.Crypto.Generators.Argon2BytesGenerator();
			Gen.Init(Params);
			byte[] Result = new byte[OutputLength];
			Gen.GenerateBytes(Password ?? new byte[0], Result);
			return Result;
		}
	}
}
