using System;

// Written from its caller (the KMIP TTLV encoder's date-time values): a member of the SBDateUtils unit's absent __Global.
namespace SBDateUtils
{
	public partial class __Global
	{
		/// <summary>The time Value seconds after 1970-01-01 00:00 (no time zone shift; the reverse of DateTimeToUnixTime).</summary>
		public static DateTime UnixTimeToDateTime(long Value)
		{
			return new DateTime(1970, 1, 1).AddSeconds(Value);
		}
	}
}
