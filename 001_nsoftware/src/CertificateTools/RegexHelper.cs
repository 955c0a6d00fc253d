using System.Text.RegularExpressions;

namespace CertificateTools {
	// Absent regular expression wrapper, written from its callers: a compiled pattern whose Match gives a
	// DirEntryFields cursor over the matches, and a static Replace.
	internal class RegexHelper {
		private readonly Regex regex;

		public RegexHelper(string pattern) { regex = new Regex(pattern); }
		// FtpSession's listing patterns pass 5 as their flags; no .NET option is known to match, so the
		// pattern is compiled as written.
		public RegexHelper(string pattern, int flags) : this(pattern) { }
		public DirEntryFields _VEj(string input) { return Match(input); }
		public static string _ivG(string input, string pattern, string replacement) { return Replace(input, pattern, replacement); }

		public DirEntryFields Match(string input) { return new DirEntryFields(regex.Match(input)); }
		public static string Replace(string input, string pattern, string replacement) { return Regex.Replace(input, pattern, replacement); }
	}

	// Absent match cursor, written from its callers: the current match's groups, and a step to the next.
	internal class DirEntryFields {
		private Match match;

		public DirEntryFields(Match match) { this.match = match; }

		public bool Success() { return match.Success; }
		public string Group(int index) { return match.Groups[index].Value; }
		public string GetGroup(int index) { return match.Groups[index].Success ? match.Groups[index].Value : null; }
		public bool IsGroupEmpty(int index) { return match.Groups[index].Value.Length == 0; }
		public bool _OLI() { return Success(); }
		public string _faH(int index) { return Group(index); }
		public bool NextMatch() { match = match.NextMatch(); return match.Success; }
	}
}
