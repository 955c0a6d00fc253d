/*
 * Wraps .NET regular-expression matching: a numeric flag word is turned into RegexOptions once at
 * construction, and each Matches call runs the stored pattern against the input and hands the
 * results to a MatchSet.
 */
using System.Text.RegularExpressions;

namespace App.Transactions
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0) { }
        RegexOptions options = RegexOptions.None;
        string pattern = "";

        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 yields Singleline only; bit 4 adds
            // IgnoreCase independently, e.g. flags 6 gives Multiline plus IgnoreCase.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;

            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Matches(string input)
        {
            return new MatchSet(input, Regex.Matches(input, pattern, options));
        }

        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            // With flags 0, CultureInvariant is the only option set.
            PatternMatcher matcher = new PatternMatcher(pattern, 0);
            MatchSet matches = matcher.Matches(input);

            if (!matches.o())
            {
                return input;
            }
            return matches.L(replacement);
        }
    }
}
