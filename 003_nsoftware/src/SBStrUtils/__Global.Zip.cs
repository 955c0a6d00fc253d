using System;
using System.Text.RegularExpressions;

// Written from their callers (the archive units): members of the SBStrUtils unit's absent __Global.
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>Ordinal comparison: negative, zero or positive.</summary>
		public static int CompareStr(string S1, string S2)
		{
			return string.CompareOrdinal(S1 ?? "", S2 ?? "");
		}

		/// <summary>Joins two path parts with one separator ('\' when the first part uses it, else '/').</summary>
		public static string PathConcatenate(string Path1, string Path2)
		{
			Path1 = Path1 ?? "";
			Path2 = Path2 ?? "";
			if (Path1.Length == 0) return Path2;
			if (Path2.Length == 0) return Path1;
			char Sep = Path1.IndexOf('\\') >= 0 && Path1.IndexOf('/') < 0 ? '\\' : '/';
			return Path1.TrimEnd('/', '\\') + Sep + Path2.TrimStart('/', '\\');
		}

		/// <summary>Whether Path matches Mask ('*' any run of characters, '?' one character; '/' and '\' alike).</summary>
		public static bool PathMatchesMask(string Path, string Mask, bool CaseSensitive)
		{
			string P = (Path ?? "").Replace('\\', '/');
			string M = (Mask ?? "").Replace('\\', '/');
			string Pattern = "^" + Regex.Escape(M).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(P, Pattern, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		}

		/// <summary>The directory part of a path, with its trailing separator ("" when there is none).</summary>
		public static string SBExtractFilePath(string Path)
		{
			Path = Path ?? "";
			int I = Math.Max(Path.LastIndexOf('/'), Path.LastIndexOf('\\'));
			return I < 0 ? "" : Path.Substring(0, I + 1);
		}
	}
}
