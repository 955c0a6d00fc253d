using System;

// Written from their callers (the archive units): members of the SBDateUtils unit's absent __Global.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static DateTime DateTimeNow()
		{
			return DateTime.Now;
		}

		/// <summary>Seconds from 1970-01-01 00:00 to the given time, taken as it stands (no time zone shift).</summary>
		public static long DateTimeToUnixTime(DateTime Value)
		{
			return (long)(Value - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		public static DateTime LocalTimeToUTCTime(DateTime Value)
		{
			return DateTime.SpecifyKind(Value, DateTimeKind.Local).ToUniversalTime();
		}
	}
}
