/*
 * Keeps a pattern string and option bits, turns the bits into RegexOptions and runs the static
 * Regex methods. Matches are handed to MatchCursor for iteration and replacement.
 */
using System.Text.RegularExpressions;

namespace NamedPipes {
// Searches are always case-insensitive in the invariant culture unless the option flags request otherwise.
internal class RegexPattern {
	public const int None = 0;

	public const int Singleline = 1;

	public const int Multiline = 2;

	public const int IgnoreCase = 4;

	private string pattern = "";

	private RegexOptions options;

	public RegexPattern(string a):this(a, 0) {
	}

	public RegexPattern(string a, int b) {
		this.options = 0;
		// Singleline takes precedence: with both bits set (3), only RegexOptions.Singleline is
		// applied. CultureInvariant is always added.
		if ((b & Singleline) == Singleline) {
			this.options |= RegexOptions.Singleline;
		}
		else if ((b & Multiline) == Multiline) {
			this.options |= RegexOptions.Multiline;
		}
		if ((b & IgnoreCase) == IgnoreCase) {
			this.options |= RegexOptions.IgnoreCase;
		}
		this.options |= RegexOptions.CultureInvariant;
		this.pattern = a;
	}

	public string GetPattern() {
		return this.pattern;
	}

	public bool IsMatch(string a) {
		return Regex.IsMatch(a, this.pattern, this.options);
	}

	public MatchCursor Match(string a) {
		return new MatchCursor(a, Regex.Matches(a, this.pattern, this.options));
	}

	/// <summary>
	/// The pattern b is used with no option flags. When nothing matches, the input is returned
	/// unchanged, so ReplaceAll only ever runs with a current match.
	/// </summary>
	public static string Replace(string a, string b, string c) {
		var d = new RegexPattern(b, 0);
		var e = d.Match(a);
		if (!e.HasMatches()) {
			return a;
		}
		return e.ReplaceAll(c);
	}
}

}
