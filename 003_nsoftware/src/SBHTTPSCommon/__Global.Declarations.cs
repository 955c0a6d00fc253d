// Minimal declaration: only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBHTTPSCommon
{
	public class __Global
	{
		// The unit is not in the build, so it has no error table to register.
		public static void RegisterErrors()
		{
		}

		// Written from its callers (the SAML SP/IdP hosts' resource events): the method's name as the
		// request line has it (custom methods give "").
		public static string GetHTTPMethodString(TSBHTTPMethod Method)
		{
			return Method == TSBHTTPMethod.hmConnect ? "CONNECT" : (int)Method < SBHTTPSConstants.__Global.HTTPCommandStrings.Length ? SBHTTPSConstants.__Global.HTTPCommandStrings[(int)Method] : "";
		}
	}
}
