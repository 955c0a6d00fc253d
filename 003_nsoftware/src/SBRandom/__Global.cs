// Written from its callers (the built-in ML-KEM key's seed, SBX509's random block, SBCRL's seeding): the SBRandom unit's __Global is absent from the first commit. Only
// the members called, drawing from the system's cryptographic generator. The first-commit SBRandom.cs (the Fortuna generator)
// stays out: it needs the absent SBAES, SBBigIntegerUtils and key-factory units.
namespace SBRandom
{
	public partial class __Global
	{
		/// <summary>Fills Buffer[StartIndex..StartIndex+Count) with random bytes.</summary>
		public static void SBRndGenerate(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] R = new byte[Count];
			using (var Rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				Rng.GetBytes(R);
			System.Array.Copy(R, 0, Buffer, StartIndex, Count);
		}

		/// <summary>Seeding (SBCRL's loads): the system generator takes no seed, so nothing is added.</summary>
		public static void SBRndSeed(byte[] Seed)
		{
		}

		/// <summary>Fills the first Count bytes of Buffer with random bytes.</summary>
		public static void SBRndGenerate(ref byte[] Buffer, int Count)
		{
			SBRndGenerate(Buffer, 0, Count);
		}
	}
}
