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
		/// <summary>The last part of a path ("a/b/c" gives "c"; '/' and '\' alike; a trailing separator is ignored).</summary>
		public static string PathLastComponent(string Path)
		{
			string P = (Path ?? "").TrimEnd('/', '\\');
			int I = Math.Max(P.LastIndexOf('/'), P.LastIndexOf('\\'));
			return I < 0 ? P : P.Substring(I + 1);
		}

		/// <summary>The path without its last part ("a/b/c" gives "a/b"; "c" gives "").</summary>
		public static string PathCutLastComponent(string Path)
		{
			string P = (Path ?? "").TrimEnd('/', '\\');
			int I = Math.Max(P.LastIndexOf('/'), P.LastIndexOf('\\'));
			return I < 0 ? "" : P.Substring(0, I);
		}

		/// <summary>Archive paths use '/' only.</summary>
		public static string ZipPathNormalizeSlashes(string Path)
		{
			return (Path ?? "").Replace('\\', '/');
		}

		public static string ZipTrimLeadingSlash(string Path)
		{
			return ZipPathNormalizeSlashes(Path).TrimStart('/');
		}

		public static string ZipPathLastComponent(string Path)
		{
			return PathLastComponent(ZipPathNormalizeSlashes(Path));
		}

		public static string ZipPathCutLastComponent(string Path)
		{
			return PathCutLastComponent(ZipPathNormalizeSlashes(Path));
		}

		/// <summary>Joins two archive path parts with '/'.</summary>
		public static string ZipPathConcatenate(string Path1, string Path2)
		{
			return ZipPathNormalizeSlashes(PathConcatenate(ZipPathNormalizeSlashes(Path1), ZipPathNormalizeSlashes(Path2)));
		}

		public static bool ZipPathMatchesMask(string Path, string Mask, bool CaseSensitive)
		{
			return PathMatchesMask(ZipPathNormalizeSlashes(Path), Mask, CaseSensitive);
		}

		/// <summary>The extension of a file name with its dot ("" when there is none).</summary>
		public static string SBExtractFileExt(string Path)
		{
			string Name = PathLastComponent(Path);
			int I = Name.LastIndexOf('.');
			return I < 0 ? "" : Name.Substring(I);
		}
	}
}
