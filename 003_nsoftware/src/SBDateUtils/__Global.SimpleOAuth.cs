// Written from its caller (SBSimpleOAuth2's expiry messages and trace lines).
namespace SBDateUtils
{
	public partial class __Global
	{
		public static string DateTimeToString(System.DateTime Value)
		{
			return Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
