/*
 * Translates an integer bit mask into regex options for a stored pattern and hands an input plus
 * all its matches to an ips80gv result; the static Replace builds a flagless pattern and returns
 * the input untouched on one branch.
 */
namespace nsoftware.core {
	// Regular Expression (Regex) Class.
	using System.Text.RegularExpressions;

	internal class RegexPattern
	{
		public RegexPattern( string pattern ) : this( pattern, 0 ) {
		}

		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		public RegexPattern( string pattern, int flags ) {
			options = RegexOptions.None;
			// Bit 1 wins over bit 2: flags 3 yields Singleline only; bit 4 adds IgnoreCase
			// independently, so 5 gives Singleline plus IgnoreCase.
			if ( ( flags & 1 ) == 1 )
				options |= RegexOptions.Singleline;
			else if ( ( flags & 2 ) == 2 )
				options |= RegexOptions.Multiline;
			if ( ( flags & 4 ) == 4 )
				options |= RegexOptions.IgnoreCase;
			this.pattern = pattern;
		}

		public ips80gv Match( string input ) {
			return new ips80gv( input, Regex.Matches( input, pattern, options ) );
		}

		public static string Replace( string input, string pattern, string replacement ) {
			RegexPattern re = new RegexPattern( pattern, 0 );
			ips80gv match = re.Match( input );
			if ( ! match.d() )
				return input;
			return match.a( replacement );
		}

	}

}
