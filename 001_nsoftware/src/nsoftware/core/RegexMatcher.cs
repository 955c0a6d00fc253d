/*
 * Wraps .NET regular expressions: a matcher keeps a pattern and options built from integer flags,
 * and collects all matches of an input, while a static helper uses it for replacements.
 */
namespace nsoftware.core
{
    //! @cond NONPUB
	/// <summary>
	/// Summary description for RegexMatcher.
	/// </summary>
    class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0) { }


        System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        string pattern = "";
        /// <summary>
        /// Bit 1 sets Singleline, and bit 2 sets Multiline only when bit 1 is clear; bit 4 adds
        /// IgnoreCase on its own, so flags 3 give Singleline alone and 6 give Multiline with
        /// IgnoreCase.
        /// </summary>
        public RegexMatcher(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            if((flags&1) == 1) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if((flags&2) == 2) {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            } if((flags&4) == 4) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            this.pattern = pattern;
        }

        public ipw80ay Matches(string input)
        {
            // The input is passed along with its match collection.
            return new ipw80ay(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
        }

        public static string Replace(string input, string pattern, string replacement)
        {


            // Flags of 0 mean matching uses no options.
            RegexMatcher matcher = new RegexMatcher(pattern, 0);
            ipw80ay matches = matcher.Matches(input);
            // When d() is false the input comes back as it was.
            if(!matches.d()) return input;
            return matches.a(replacement);
        }
    }
//! @endcond
}
