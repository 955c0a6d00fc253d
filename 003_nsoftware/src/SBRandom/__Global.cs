// Written from its callers (the built-in ML-KEM key's seed): the SBRandom unit's __Global is absent from the first commit. Only
// the member called, drawing from the system's cryptographic generator. The first-commit SBRandom.cs (the Fortuna generator)
// stays out: it needs the absent SBAES, SBBigIntegerUtils and key-factory units.
namespace SBRandom
{
	public class __Global
	{
		/// <summary>Fills Buffer[StartIndex..StartIndex+Count) with random bytes.</summary>
		public static void SBRndGenerate(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] R = new byte[Count];
			using (var Rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				Rng.GetBytes(R);
			System.Array.Copy(R, 0, Buffer, StartIndex, Count);
		}
	}
}
