/*
 * Wraps .NET Regex. The constructor turns an integer bit-flag set into RegexOptions and stores the
 * pattern. The instance method runs Regex.Matches on an input and passes the input and the matches
 * to ips81al. The static helper builds an instance with flags 0, returns the input unchanged when
 * the result's d() check fails, and otherwise returns a(replacement).
 */
namespace nsoftware.core
{
        using System.Text.RegularExpressions;

    internal class ips81lb
    {
        public ips81lb(string pattern) : this(pattern, 0)
        {
        }
                private RegexOptions options = RegexOptions.None;
        private string expression = "";
        public ips81lb(string pattern, int flags)
                {
                    options = RegexOptions.None;
            // Bit 2 is checked only when bit 1 is clear, so flags 3 give Singleline without
            // Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                notSet = !((flags & 2) == 2);
                if (!notSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase on its own, and CultureInvariant is added whatever the flags,
            // so flags 0 give only CultureInvariant.
            notSet = !((flags & 4) == 4);
            if (!notSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            options |= RegexOptions.CultureInvariant;
                    expression = pattern;
                }

        public ips81al a(string input)
        {
            // An invalid pattern throws here rather than in the constructor, because the stored
            // pattern is only parsed by this static call.
            return new ips81al(input, Regex.Matches(input, expression, options));
        }

        public static string a(string input, string pattern, string replacement)
        {
            ips81lb regex = new ips81lb(pattern, 0);
            ips81al matches = regex.a(input);
            if (!matches.d())
            {
                return input;
            }

            return matches.a(replacement);
        }
    }
}
