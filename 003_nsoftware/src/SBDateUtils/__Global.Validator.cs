// Written from their callers (the certificate validator's result cache and revocation freshness checks).
namespace SBDateUtils
{
	public partial class __Global
	{
		public static System.DateTime DateTimeAddMillis(System.DateTime Value, int Milliseconds)
		{
			return Value.AddMilliseconds(Milliseconds);
		}

		/// <summary>As DateTimeToUnixTime: whole seconds since 1970-01-01 00:00, the time taken as it stands.</summary>
		public static long DateTimeToUnixTimeSecs(System.DateTime Value)
		{
			return DateTimeToUnixTime(Value);
		}
	}
}
