using System;
using System.Globalization;

// Written from their callers (the SBMIME unit's TElMessage: Date fields, message IDs): members of the SBDateUtils unit's absent
// __Global, additive to the other written parts.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static void DecodeDateTime(DateTime Value, out ushort Year, out ushort Month, out ushort Day, out ushort Hour, out ushort Minute, out ushort Second, out ushort MilliSecond)
		{
			Year = (ushort)Value.Year; Month = (ushort)Value.Month; Day = (ushort)Value.Day;
			Hour = (ushort)Value.Hour; Minute = (ushort)Value.Minute; Second = (ushort)Value.Second; MilliSecond = (ushort)Value.Millisecond;
		}

		/// <summary>RFC 822 date text to UTC; false when Value is empty or not a date.</summary>
		public static bool ParseRFC822TimeString(string Value, ref DateTime Result)
		{
			if (string.IsNullOrEmpty(Value)) return false;
			string s = Value;
			int c = s.IndexOf('(');
			if (c >= 0) s = s.Substring(0, c); // a trailing zone comment, "(UTC)"
			return RFC822TimeStringToUniversalTime(s, ref Result);
		}

		/// <summary>A UTC time as RFC 822 date text, "Tue, 15 Nov 1994 08:12:31 +0000".</summary>
		public static string UniversalDateTimeToRFC822DateTimeString(DateTime Value)
		{
			return Value.ToString("ddd, d MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " +0000";
		}

		/// <summary>A local time as RFC 822 date text with the local zone offset, "Tue, 15 Nov 1994 10:12:31 +0200".</summary>
		public static string LocalDateTimeToRFC822DateTimeString(DateTime Value)
		{
			TimeSpan off = TimeZoneInfo.Local.GetUtcOffset(Value);
			return Value.ToString("ddd, d MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " + (off < TimeSpan.Zero ? "-" : "+") + Math.Abs(off.Hours).ToString("00") + Math.Abs(off.Minutes).ToString("00");
		}
	}
}
