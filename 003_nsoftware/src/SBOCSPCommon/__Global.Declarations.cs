// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBOCSPCommon
{
	public class __Global
	{
		// The unit is not in the build, so it has no error table to register.
		public static void RegisterErrors()
		{
		}

		// The PKCS#7 message unit's revocation info (issue 21). The first-commit __Global.cs has both as empty strings.
		/// <summary>id-ri-ocsp-response, 1.3.6.1.5.5.7.16.2 (RFC 5940).</summary>
		public static readonly byte[] SB_OID_OCSP_RESPONSE = new byte[] { 0x2b, 0x06, 0x01, 0x05, 0x05, 0x07, 0x10, 0x02 };
		/// <summary>id-pkix-ocsp-basic, 1.3.6.1.5.5.7.48.1.1 (RFC 6960).</summary>
		public static readonly byte[] SB_OCSP_OID_BASIC_RESPONSE = new byte[] { 0x2b, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x01 };
	}
}
