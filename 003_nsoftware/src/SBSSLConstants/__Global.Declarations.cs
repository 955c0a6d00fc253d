// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBSSLConstants
{
	public class __Global
	{
		// The SSL engine's cipher-suite name table (indexed by its suite codes) is in no file of the repo; it is empty.
		public static readonly string[] SSLCipherSuiteNames = new string[0];

		// The engine's elliptic-curve name table (indexed by curve code - 1) is absent as well; it is empty.
		public static readonly string[] SSLEllipticCurvesNames = new string[0];

		// The engine's post-quantum group name tables (codes 512.. and 4587..) are absent as well; they are empty.
		public static readonly string[] SSLNamedGroupPQCNames = new string[0];
		public static readonly string[] SSLNamedGroupPQTNames = new string[0];

		// The unit is not in the build, so it has no error table to register.
		public static void RegisterErrors()
		{
		}
	}
}
