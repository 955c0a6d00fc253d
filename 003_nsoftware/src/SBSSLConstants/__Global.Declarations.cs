// Minimal declaration: only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) and the TLS engines name. The unit is not in the build.
namespace SBSSLConstants
{
	public class __Global
	{
		// The SSL engine's cipher-suite name table (indexed by its suite codes 0..241) is in no file of the repo. Written for the
		// suites the written engines (BouncyCastle's TLS client/server) negotiate: code i names the suite whose IANA number is
		// SSLCipherSuiteIANACodes[i] (code 0: none); the other codes have empty names.
		public static readonly int[] SSLCipherSuiteIANACodes = { 0, 0x002F, 0x0033, 0x0035, 0x0039, 0x003C, 0x003D, 0x0067, 0x006B,
			0x009C, 0x009D, 0x009E, 0x009F, 0xC009, 0xC013, 0xC014, 0xC023, 0xC027, 0xC028, 0xC02B, 0xC02F, 0xC030, 0xCCA8, 0xCCA9,
			0xCCAA, 0x1301, 0x1302, 0x1303 };

		public static readonly string[] SSLCipherSuiteNames = SuiteNames("", "TLS_RSA_WITH_AES_128_CBC_SHA",
			"TLS_DHE_RSA_WITH_AES_128_CBC_SHA", "TLS_RSA_WITH_AES_256_CBC_SHA", "TLS_DHE_RSA_WITH_AES_256_CBC_SHA",
			"TLS_RSA_WITH_AES_128_CBC_SHA256", "TLS_RSA_WITH_AES_256_CBC_SHA256", "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256",
			"TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", "TLS_RSA_WITH_AES_128_GCM_SHA256", "TLS_RSA_WITH_AES_256_GCM_SHA384",
			"TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA",
			"TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256",
			"TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256",
			"TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256",
			"TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256", "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256", "TLS_AES_128_GCM_SHA256",
			"TLS_AES_256_GCM_SHA384", "TLS_CHACHA20_POLY1305_SHA256");

		static string[] SuiteNames(params string[] Known)
		{
			string[] Result = new string[242];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = i < Known.Length ? Known[i] : "";
			return Result;
		}

		/// <summary>The suite code of a suite's IANA number (0 for one the table does not name).</summary>
		public static short CipherSuiteOfIANACode(int Code)
		{
			return (short)System.Math.Max(0, System.Array.IndexOf(SSLCipherSuiteIANACodes, Code));
		}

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
