// Written from their callers (Core.RandomCore, Core.ProviderSettings, Core.StreamUtils): members of the SBRandom unit's absent
// __Global, additive to SBRandom/__Global.cs. The generator there is the system one, so the source flags start as
// system-only; the internal (Fortuna) source of the first-commit SBRandom.cs is not in the build.
namespace SBRandom
{
	public partial class __Global
	{
		public static bool G_UseSystemRandom = true;
		public static bool G_UseInternalRandom = false;

		const string DefaultAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public static string SBRndString(int Length)
		{
			return SBRndString(Length, DefaultAlphabet);
		}

		/// <summary>Length characters drawn uniformly from Alphabet.</summary>
		public static string SBRndString(int Length, string Alphabet)
		{
			if (Length <= 0)
				return "";
			var sb = new System.Text.StringBuilder(Length);
			byte[] b = new byte[4];
			uint n = (uint)Alphabet.Length, limit = uint.MaxValue - uint.MaxValue % n;
			while (sb.Length < Length)
			{
				SBRndGenerate(b, 0, 4);
				uint v = System.BitConverter.ToUInt32(b, 0);
				if (v < limit)
					sb.Append(Alphabet[(int)(v % n)]);
			}
			return sb.ToString();
		}

		/// <summary>Seeding: the system generator takes no seed, so nothing is added (as SBRndSeed(byte[])).</summary>
		public static void SBRndSeed(string Seed)
		{
		}

		public static void SBRndSeedTime()
		{
		}
	}
}
