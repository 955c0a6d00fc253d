/*
 * Holds a regex pattern and options decoded from integer flag bits, then matches it against input
 * strings and wraps the input and its match collection in ipz82ds. The options are fixed at
 * construction, so each call to a reuses them.
 */
namespace nsoftware.core
{
    using System.Text.RegularExpressions;

    internal class ipz82a8
    {
        public ipz82a8(string pattern) : this(pattern, 0)
        {
        }
        
        private RegexOptions options = RegexOptions.None;
        private string regexPattern = "";
        public ipz82a8(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 selects Singleline. Bit 2 selects Multiline only when bit 1 is clear, so flags
            // 3 yields Singleline alone.
            bool flagMissing = !((flags & 1) == 1);
            if (!flagMissing)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else 
            {            
                flagMissing = !((flags & 2) == 2);
                if (!flagMissing)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase independently of the other bits.
            flagMissing = !((flags & 4) == 4);
            if (!flagMissing)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is always added, whatever the flags are.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        
        public ipz82ds a(string input)
        {
            // A null input throws ArgumentNullException.
            return new ipz82ds(input, Regex.Matches(input, regexPattern, options));
        }
    }
}
