// Written from their callers: the string helpers the FTPS client (SBSimpleFTPS) calls.
using System.Text;
using System.Text.RegularExpressions;

namespace SBStrUtils
{
	public partial class __Global
	{
		public static int StringGetLength(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static long StrToInt64Def(string S, long Default)
		{
			long v;
			return long.TryParse((S ?? "").Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : Default;
		}

		/// <summary>A file-name mask match: '*' any run of characters, '?' one character; an empty mask matches all.</summary>
		public static bool FilenameMatchesMask(string Name, string Mask, bool CaseSensitive)
		{
			if (string.IsNullOrEmpty(Mask))
				return true;
			StringBuilder sb = new StringBuilder("^");
			foreach (char c in Mask)
			{
				if (c == '*')
					sb.Append(".*");
				else if (c == '?')
					sb.Append('.');
				else
					sb.Append(Regex.Escape(c.ToString()));
			}
			sb.Append('$');
			return Regex.IsMatch(Name ?? "", sb.ToString(), CaseSensitive ? RegexOptions.Singleline : RegexOptions.Singleline | RegexOptions.IgnoreCase);
		}
	}
}
