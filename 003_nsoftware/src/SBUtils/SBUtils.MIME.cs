// Written from their callers (the SBMIME unit): members of the SBUtils unit's absent __Global. 8-bit ("ansi") strings are byte
// arrays with one byte per character.
namespace SBUtils
{
	public partial class __Global
	{
		public static void ReleaseString(ref string S)
		{
			S = "";
		}

		public static void ReleaseString(ref byte[] S)
		{
			S = EmptyArray();
		}

		public static byte[] EmptyAnsiString()
		{
			return new byte[0];
		}

		/// <summary>Each character's low byte, as the units keep 8-bit text in strings.</summary>
		public static byte[] AnsiStringOfString(string S)
		{
			if (string.IsNullOrEmpty(S)) return new byte[0];
			byte[] r = new byte[S.Length];
			for (int i = 0; i < S.Length; i++) r[i] = (byte)S[i];
			return r;
		}

		public static string StringOfAnsiString(byte[] S)
		{
			return SBStrUtils.__Global.AnsiStringToByteWideString(S);
		}

		/// <summary>The trial length of a time-limited build: 1 means the build is not time-limited (no trial branch runs; the
		/// licence itself is checked by CheckLicenseKey, which refuses).</summary>
		public static int GetTimeLen()
		{
			return 1;
		}

		/// <summary>Days left of a time-limited build's trial: none.</summary>
		public static int GetRemainingDays()
		{
			return 0;
		}
	}
}
