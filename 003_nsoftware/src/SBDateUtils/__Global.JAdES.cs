// Written from the JAdES units' callers: ISO 8601 time text (UTC, "Z"), as the JAdES sigT and time members carry it.
using System;
using System.Globalization;

namespace SBDateUtils
{
	public partial class __Global
	{
		/// <summary>UTC time as "yyyy-MM-ddTHH:mm:ssZ", with milliseconds when EncodeMilliseconds.</summary>
		public static string DateTimeToISO8601Time(DateTime Time, bool EncodeMilliseconds)
		{
			return Time.ToString(EncodeMilliseconds ? "yyyy-MM-dd'T'HH:mm:ss.fff'Z'" : "yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>An ISO 8601 date-time (a zone offset or "Z"; none is taken as UTC) as UTC.</summary>
		public static DateTime ISO8601TimeToDateTime(string Value)
		{
			DateTime Result;
			if (!DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out Result))
				throw new FormatException("Invalid ISO 8601 time: " + Value);
			return DateTime.SpecifyKind(Result, DateTimeKind.Unspecified);
		}
	}
}
