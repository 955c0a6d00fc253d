// Written from its caller (SBSimpleOAuth2's trace lines).
namespace SBUtils
{
	public partial class __Global
	{
		public static string SBBoolToYesNo(bool Value)
		{
			return Value ? "yes" : "no";
		}
	}
}
