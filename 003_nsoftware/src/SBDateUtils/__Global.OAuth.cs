// Written from its caller (SBOAuth2's token expiry).
namespace SBDateUtils
{
	public partial class __Global
	{
		public static System.DateTime DateTimeAddSeconds(System.DateTime Value, int Seconds)
		{
			return Value.AddSeconds(Seconds);
		}
	}
}
