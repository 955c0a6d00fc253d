using System;

// Written from their callers (the SBMIME unit: TElMessage, TElMessageHeaderField, TElMailAddressList, TElConverter): members of
// the SBStrUtils unit's absent __Global, additive to the other written parts. Byte strings are 8-bit ("ansi") strings.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static byte[] SBConcatAnsiStrings(byte[] S1, byte[] S2)
		{
			int l1 = S1 == null ? 0 : S1.Length, l2 = S2 == null ? 0 : S2.Length;
			byte[] r = new byte[l1 + l2];
			if (l1 > 0) Buffer.BlockCopy(S1, 0, r, 0, l1);
			if (l2 > 0) Buffer.BlockCopy(S2, 0, r, l1, l2);
			return r;
		}

		public static byte[] SBConcatAnsiStrings(byte[] S1, byte Ch)
		{
			return SBConcatAnsiStrings(S1, new byte[] { Ch });
		}

		public static byte[] SBConcatAnsiStrings(byte[] S1, byte[] S2, byte[] S3)
		{
			return SBConcatAnsiStrings(SBConcatAnsiStrings(S1, S2), S3);
		}

		public static byte[] SBConcatAnsiStrings(byte[] S1, byte[] S2, byte[] S3, byte[] S4)
		{
			return SBConcatAnsiStrings(SBConcatAnsiStrings(S1, S2, S3), S4);
		}

		/// <summary>Each byte becomes one character (0..255).</summary>
		public static string AnsiStringToByteWideString(byte[] S)
		{
			if (S == null || S.Length == 0) return "";
			char[] c = new char[S.Length];
			for (int i = 0; i < S.Length; i++) c[i] = (char)S[i];
			return new string(c);
		}

		public static int CompareText(string S1, string S2)
		{
			return string.Compare(S1 ?? "", S2 ?? "", StringComparison.OrdinalIgnoreCase);
		}

		public static string IntToStrPadLeft(int Value, int Width, char PadChar)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(Width, PadChar);
		}

		/// <summary>Index of SubStr in S at or after Offset (zero-based), -1 when absent; Count -1 searches to the end.</summary>
		public static int PosExSafe(byte[] SubStr, byte[] S, int Offset, int Count)
		{
			if (SubStr == null || S == null || SubStr.Length == 0 || Offset < 0) return -1;
			int end = Count < 0 ? S.Length : Math.Min(S.Length, Offset + Count);
			for (int i = Offset; i + SubStr.Length <= end; i++)
			{
				int j = 0;
				while (j < SubStr.Length && S[i + j] == SubStr[j]) j++;
				if (j == SubStr.Length) return i;
			}
			return -1;
		}

		public static string SBExtractFileName(string FileName)
		{
			if (string.IsNullOrEmpty(FileName)) return "";
			int p = Math.Max(FileName.LastIndexOf('/'), FileName.LastIndexOf('\\'));
			return p < 0 ? FileName : FileName.Substring(p + 1);
		}

		public static string StringTrim(string S)
		{
			return (S ?? "").Trim();
		}

		public static string StringTrimStart(string S)
		{
			return (S ?? "").TrimStart();
		}

		public static string WideTrimRight(string S)
		{
			return (S ?? "").TrimEnd();
		}

		public static bool TryStrToInt(string S, out int Value)
		{
			return int.TryParse(S, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Value);
		}

		/// <summary>Zero-based index of the last SubStr in S, -1 when absent.</summary>
		public static int WidePosLast(string SubStr, string S)
		{
			if (string.IsNullOrEmpty(SubStr) || S == null) return -1;
			return S.LastIndexOf(SubStr, StringComparison.Ordinal);
		}

		public static string StringRemove(string S, int StartIndex, int Count)
		{
			return (S ?? "").Remove(StartIndex, Count);
		}
	}
}
