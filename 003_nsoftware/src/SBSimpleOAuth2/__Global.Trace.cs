// Written from its callers: the SBSimpleOAuth2 unit's globals (absent from the first commit): the trace-line
// names of the grant type, options and PKCE mode TElSimpleOAuth2Client logs, and RegisterErrors (moved from the dropped
// declaration; the unit's error table is absent, so there is nothing to register).
using SBOAuth2;

namespace SBSimpleOAuth2
{
	public class __Global
	{
		public static void RegisterErrors()
		{
		}

		public static string GrantTypeToStr(TSBOAuth2GrantType Value)
		{
			return Value.ToString();
		}

		// The options are a bit set (1, 2, 4); logged as their number.
		public static string OptionsToStr(int Value)
		{
			return Value.ToString();
		}

		public static string PkceModeToStr(TSBOAuth2PKCEMode Value)
		{
			return Value.ToString();
		}
	}
}
