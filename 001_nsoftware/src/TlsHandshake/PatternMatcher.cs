/*
 * Stores a regular expression and its flag bits, converts them to RegexOptions, and runs the
 * static Regex methods on each call. Matches wraps the results in a MatchEnumerator. ReplaceAll
 * returns the input unchanged when nothing matches, which the enumerator's replacement loop needs.
 */
using System.Text.RegularExpressions;
using Common;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;
namespace TlsHandshake {
  internal class PatternMatcher {
    public const int None = 0;
    public const int SingleLine = 1;
    public const int MultiLine = 2;
    public const int IgnoreCase = 4;
    private RegexOptions options;
    public PatternMatcher(string expression) : this(expression, 0)
    {
    }
    private string pattern = "";
    public PatternMatcher(string expression, int flags)
    {
      options = 0;
      // SingleLine takes precedence, so MultiLine is applied only when SingleLine is absent.
      // CultureInvariant is always added.
      if ((flags & SingleLine) == SingleLine)
        options |= RegexOptions.Singleline;
      else if ((flags & MultiLine) == MultiLine)
        options |= RegexOptions.Multiline;
      if ((flags & IgnoreCase) == IgnoreCase)
        options |= RegexOptions.IgnoreCase;
      options |= RegexOptions.CultureInvariant;
      pattern = expression;
    }

    public string GetPattern()
    {
      return pattern;
    }

    public bool IsMatch(string input)
    {
      return Regex.IsMatch(input, pattern, options);
    }
    public MatchEnumerator Matches(string input)
    {
      return new MatchEnumerator(input, Regex.Matches(input, pattern, options));
    }

    public static string ReplaceAll(string input, string expression, string replacement)
    {
      PatternMatcher matcher = new PatternMatcher(expression, None);
      MatchEnumerator matches = matcher.Matches(input);
      if (!matches.HasMatch())
        return input;
      return matches.ReplaceAllMatches(replacement);
    }
  }
}
