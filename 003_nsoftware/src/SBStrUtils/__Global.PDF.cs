// SBStrUtils' members the PDF document (Pdf/*) calls, absent from the unit's files: written from those
// callers. Right-to-left detection, reversal and Arabic shaping work on the Hebrew and Arabic blocks.
using System.Text;

namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>The code point at Index (a surrogate pair read as one), moving Index past it.</summary>
		public static uint UTF16ToUCS(string S, ref int Index)
		{
			char c = S[Index++];
			if (char.IsHighSurrogate(c) && Index < S.Length && char.IsLowSurrogate(S[Index]))
				return (uint)char.ConvertToUtf32(c, S[Index++]);
			return c;
		}

		/// <summary>The extension of a file name, with or without its dot ("" when there is none).</summary>
		public static string SBExtractFileExt(string Path, bool IncludeDot)
		{
			string e = SBExtractFileExt(Path);
			return IncludeDot || e.Length == 0 ? e : e.Substring(1);
		}

		/// <summary>The file name with its extension replaced by Ext (given without a dot).</summary>
		public static string ReplaceExt(string FileName, string Ext)
		{
			return System.IO.Path.ChangeExtension(FileName, Ext);
		}

		public static long StrToInt64(string S)
		{
			return long.Parse(S.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}

		static bool IsRTLChar(char C)
		{
			return (C >= '\u0590' && C <= '\u08FF') || (C >= '\uFB1D' && C <= '\uFDFF') || (C >= '\uFE70' && C <= '\uFEFF');
		}

		public static bool IsRTLText(string S)
		{
			if (S != null)
				foreach (char c in S)
					if (IsRTLChar(c)) return true;
			return false;
		}

		/// <summary>Reverses the text for left-to-right drawing, keeping runs of left-to-right characters (digits,
		/// Latin) in their order.</summary>
		public static string ReverseRTLText(string S)
		{
			if (string.IsNullOrEmpty(S)) return S ?? "";
			StringBuilder sb = new StringBuilder(S.Length);
			int i = S.Length - 1;
			while (i >= 0)
			{
				if (IsRTLChar(S[i]) || char.IsWhiteSpace(S[i]) || char.IsPunctuation(S[i]))
				{
					sb.Append(S[i--]);
					continue;
				}
				int end = i;
				while (i >= 0 && !IsRTLChar(S[i]) && !char.IsWhiteSpace(S[i])) i--;
				sb.Append(S, i + 1, end - i);
			}
			return sb.ToString();
		}

		// Arabic letters U+0621-U+064A: isolated, final, initial and medial presentation forms (0 where the form does not exist).
		static readonly ushort[,] ArabicForms = BuildArabicForms();

		static ushort[,] BuildArabicForms()
		{
			// Isolated forms of U+0621..U+064A in the presentation-forms-B block, and how many forms each letter has
			// (2: joins only to the right; 4: joins on both sides; 1: no joining).
			ushort[] iso = { 0xFE80, 0xFE81, 0xFE83, 0xFE85, 0xFE87, 0xFE89, 0xFE8D, 0xFE8F, 0xFE93, 0xFE95, 0xFE99, 0xFE9D, 0xFEA1, 0xFEA5,
				0xFEA9, 0xFEAB, 0xFEAD, 0xFEAF, 0xFEB1, 0xFEB5, 0xFEB9, 0xFEBD, 0xFEC1, 0xFEC5, 0xFEC9, 0xFECD, 0, 0, 0, 0, 0, 0,
				0xFED1, 0xFED5, 0xFED9, 0xFEDD, 0xFEE1, 0xFEE5, 0xFEE9, 0xFEED, 0xFEEF, 0xFEF1 };
			byte[] n = { 1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4, 0, 0, 0, 0, 0, 0, 4, 4, 4, 4, 4, 4, 4, 2, 2, 4 };
			ushort[,] f = new ushort[iso.Length, 5];
			for (int i = 0; i < iso.Length; i++)
			{
				f[i, 4] = n[i];
				if (iso[i] == 0) continue;
				f[i, 0] = iso[i];
				if (n[i] >= 2) f[i, 1] = (ushort)(iso[i] + 1);
				if (n[i] == 4) { f[i, 2] = (ushort)(iso[i] + 2); f[i, 3] = (ushort)(iso[i] + 3); }
			}
			return f;
		}

		static int ArabicIndex(char C) { int i = C - '\u0621'; return i >= 0 && i < 42 && ArabicForms[i, 0] != 0 ? i : -1; }

		/// <summary>Replaces Arabic letters by their contextual presentation forms (and lam-alef by its ligature when
		/// UseLigature is set).</summary>
		public static string ReshapeArabicSymbols(string S, bool UseLigature)
		{
			if (string.IsNullOrEmpty(S)) return S ?? "";
			StringBuilder sb = new StringBuilder(S.Length);
			for (int k = 0; k < S.Length; k++)
			{
				int i = ArabicIndex(S[k]);
				if (i < 0) { sb.Append(S[k]); continue; }
				int p = k > 0 ? ArabicIndex(S[k - 1]) : -1;
				bool joinPrev = p >= 0 && ArabicForms[p, 4] == 4;
				if (UseLigature && S[k] == '\u0644' && k + 1 < S.Length && (S[k + 1] == '\u0627' || S[k + 1] == '\u0622' || S[k + 1] == '\u0623' || S[k + 1] == '\u0625'))
				{
					ushort lig = S[k + 1] == '\u0622' ? (ushort)0xFEF5 : S[k + 1] == '\u0623' ? (ushort)0xFEF7 : S[k + 1] == '\u0625' ? (ushort)0xFEF9 : (ushort)0xFEFB;
					sb.Append((char)(joinPrev ? lig + 1 : lig));
					k++;
					continue;
				}
				int q = k + 1 < S.Length ? ArabicIndex(S[k + 1]) : -1;
				bool joinNext = q >= 0 && ArabicForms[i, 4] == 4;
				int form = joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0);
				ushort c = ArabicForms[i, form];
				sb.Append(c != 0 ? (char)c : (char)ArabicForms[i, 0]);
			}
			return sb.ToString();
		}
	}
}
