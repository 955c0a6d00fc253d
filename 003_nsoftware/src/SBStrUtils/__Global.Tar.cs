// Written from its callers SBTar.TElTarReaderLow and SBArcTar.TElTarArchiveDirectoryEntry (absent from the first commit).
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>ASCII letters made upper case (a new array).</summary>
		public static byte[] SBUppercase(byte[] Buffer)
		{
			byte[] r = (byte[])Buffer.Clone();
			for (int i = 0; i < r.Length; i++)
				if (r[i] >= (byte)'a' && r[i] <= (byte)'z')
					r[i] -= 32;
			return r;
		}

		/// <summary>The first part of a path of several parts ("a/b/c" gives "a"); "" for a single part (a trailing '/' ignored).</summary>
		public static string ZipPathFirstComponent(string Path)
		{
			string P = ZipPathTrim(Path);
			int I = P.IndexOf('/');
			return I < 0 ? "" : P.Substring(0, I);
		}

		/// <summary>The path without its first part ("a/b/" gives "b/").</summary>
		public static string PathCutFirstComponent(string Path)
		{
			string P = ZipPathNormalizeSlashes(Path).TrimStart('/');
			int I = P.IndexOf('/');
			return I < 0 ? "" : P.Substring(I + 1);
		}

		/// <summary>Whether the path names a directory (ends with a separator).</summary>
		public static bool PathIsDirectory(string Path)
		{
			return !string.IsNullOrEmpty(Path) && (Path.EndsWith("/") || Path.EndsWith("\\"));
		}

		public static string PathReverseSlashes(string Path)
		{
			return ZipPathNormalizeSlashes(Path);
		}

		/// <summary>The path without leading and trailing separators, with '/' only.</summary>
		public static string ZipPathTrim(string Path)
		{
			return ZipPathNormalizeSlashes(Path).Trim('/');
		}
	}
}
