using System;
using System.Globalization;

namespace TlsHandshake
{
    /// <summary>
    /// Represents a moment in time.
    /// </summary>
    internal class DateTimeValue
	{
		/// <summary>
		///  Month, day, and year time.
		/// </summary>
		public const string FormatUsDate = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		///  Abbreviated day of the week; day; month; two-digit year; 24-hour time; time zone.
		/// </summary>
		public const string FormatRfc822Short = "ddd, d MMM yy HH:mm:ss zzz";
		/// <summary>
		///  Abbreviated day of the week; day; month; four-digit year; 24-hour time; time zone.
		/// </summary>
		public const string FormatRfc822 = "ddd, d MMM yyyy HH:mm:ss zzz";
		/// <summary>
		///  Numeric day; month; two-digit year; 24-hour time; time zone.
		/// </summary>
		public const string FormatShortDayYear2 = "d MMM yy HH:mm:ss zzz";
		/// <summary>
		///  Numeric day; month; four-digit year; 24-hour time; time zone.
		/// </summary>
		public const string FormatShortDayYear4 = "d MMM yyyy HH:mm:ss zzz";
		/// <summary>
		///  Day; month; four-digit year; 24-hour time.
		/// </summary>
		public const string FormatDashDate = "dd-MMM-yyyy HH:mm:ss";
		/// <summary>
		///  Year; month; day; hour; minute; second; fractions of a second. This is a custom format.
		/// </summary>
		public const string FormatCompactTicks = "yyyyMMddHHmmssffff";
		/// <summary>
		///  ISO 8601 date time (in UTC).
		/// </summary>
		public const string FormatIso8601Millis = "yyyy-MM-ddTHH:mm:ss.fffZ";
		
		/// <summary>
		/// The stored wall-clock value. When timeZone is set, the digits are read in that zone
		/// whatever value.Kind says, which is why ToUtc and GetOffsetMinutes drop the Kind.
		/// </summary>
		private DateTime value;
		/// <summary>
		/// Null means the zone follows value.Kind: Utc kind is UTC, any other kind is local time.
		/// </summary>
		private TimeZoneInfo timeZone;
		
		/// <summary>
		/// Builds the shared format data once and keeps it in formatInfo. Under invariant
		/// globalization the invariant culture replaces en-US; both supply the English day and
		/// month names the mail formats need.
		/// </summary>
		private static DateTimeFormatInfo GetFormatInfo()
		{
			if (formatInfo == null)
			{
				if ((AppContext.TryGetSwitch("System.Globalization.Invariant", out var invariant) && invariant))
				{
					formatInfo = CultureInfo.InvariantCulture.DateTimeFormat;
				}
				else
				{
					formatInfo = (new CultureInfo("en-US")).DateTimeFormat;
				}
			}
			return formatInfo;
		}

		/// <summary>
		/// Returns a boxed DateTime, or null when the text is null or matches none of ParseFormats.
		/// Unlike ParseWithFormats it neither maps zone names nor adjusts for daylight saving.
		/// </summary>
		internal static object TryParseDate(string text)
		{
			try
			{
				// AssumeLocal reads text without an offset as local time; text with an offset is
				// converted to local time.
				return DateTime.ParseExact(text, ParseFormats, GetFormatInfo(), (DateTimeStyles.AssumeLocal | DateTimeStyles.AllowWhiteSpaces));
			}
			catch
			{
			}
			return null;
		}
		private static bool IsMinValue(DateTime date)
		{
			// minValue holds zero ticks, the same as DateTime.MinValue. Equality compares ticks
			// only, so Kind plays no part.
			return date == minValue;
		}
		

		/// <summary>
		/// Rewrites a .NET pattern so T, Z and GMT become quoted literals, second fractions use S
		/// and day names use E. Example: "yyyy-MM-ddTHH:mm:ss.fffZ" becomes
		/// "yyyy-MM-dd'T'HH:mm:ss.SSS'Z'".
		/// </summary>
		private static string ConvertToJavaPattern(string format)
		{
			string pattern = format;
			//need to handle the ISO 8601 codes as used in most RFCs
			//such as RFC 3339 which is a profile of ISO 8601
			
			//replace Z with the quoted literal Z
			if (pattern.EndsWith("Z", System.StringComparison.OrdinalIgnoreCase))
			{
				pattern = pattern.Substring(0, pattern.Length - 1) + "'Z'";
			}
			
			//replace T with quoted literal T
			int iTpos = pattern.IndexOf("T", System.StringComparison.OrdinalIgnoreCase);
			if (iTpos >= 0)
			{
				// A T already followed by a quote is left alone, so a quoted 'T' is not quoted
				// twice.
				if (iTpos + 1 < pattern.Length && pattern[iTpos + 1] != '\'')
					pattern = pattern.Replace("T", "'T'");
			}

			//we will also need to handle localized date/time strings
			if (pattern.EndsWith("GMT", System.StringComparison.OrdinalIgnoreCase))
			{
				pattern = pattern.Substring(0, pattern.Length - 3) + "'GMT'";
			}
			
			//seconds fractions are fff here and SSS in the target pattern
			pattern = pattern.Replace("ffff", "SSSS").Replace("fff", "SSS").Replace (".ff",".SS").Replace(".f",".S");
			// Same order rule: replacing "ddd" first would turn "dddd" into "EEEd".
			pattern = pattern.Replace("dddd", "EEEE").Replace("ddd", "EEE");
			return pattern;
		}

		/// <summary>
		/// Converts a date time string which is in UTCTime or GeneralTime format as specified in the X.509 specification.
		/// </summary>
		public static DateTimeValue ParseAsn1Time(string text, bool isUtcTime)
		{
			// Lengths below are counted after the century prefix and include the trailing Z or the
			// five-character ±hhmm offset. Any other length raises MailException 202.
			string original = text;
			if (isUtcTime)
			{
				// Two-digit years above 50 fall in the 1900s, the rest in the 2000s: "51" gives
				// 1951, "50" gives 2050. Non-digit leading characters make Int32.Parse throw
				// FormatException, not MailException.
				if (Int32.Parse(StringUtil.SubstringRange(text, 0, 2)) > 50)
					text = "19" + text;
				else
					text = "20" + text;

				int length = text.Length;
				if (text.EndsWith("Z", System.StringComparison.OrdinalIgnoreCase))
				{
					// 13 is yyyyMMddHHmm plus Z, 15 adds seconds; "2405011230Z" becomes 13
					// characters after the prefix.
					if (length == 13)
						return ParseExactValue("yyyyMMddHHmmZ", text);
					if (length == 15)
						return ParseExactValue("yyyyMMddHHmmssZ", text);
					throw new MailException(202, "Invalid UTCTime '" + original + "'");
				}

				else if (text.Contains("-") || text.Contains("+"))
				{
					// 17 is twelve digits plus ±hhmm; 19 adds seconds.
					if (length == 17)
						return ParseExactValue("yyyyMMddHHmm-XXxx", text);
					if (length == 19)
						return ParseExactValue("yyyyMMddHHmmss-XXxx", text);
					throw new MailException(202, "Invalid UTCTime '" + original + "'");
				}
				else
					throw new MailException(202, "Invalid UTCTime '" + original + "'");
			}
			else
			{
				// GeneralizedTime carries a four-digit year, so no prefix is added. Without a sign
				// the lengths run from 11 (hour only) to 19 (milliseconds), all ending in Z.
				int textLength = text.Length;
				if (!text.Contains("-") && !text.Contains("+"))
				{
					if (textLength == 11)
						return ParseExactValue("yyyyMMddHHZ", text);
					else if (textLength == 13)
						return ParseExactValue("yyyyMMddHHmmZ", text);
					if (textLength == 15)
						return ParseExactValue("yyyyMMddHHmmssZ", text);
					if (textLength == 17)
						return ParseExactValue("yyyyMMddHHmmss.fZ", text);
					if (textLength == 18)
						return ParseExactValue("yyyyMMddHHmmss.ffZ", text);
					if (textLength == 19)
						return ParseExactValue("yyyyMMddHHmmss.fffZ", text);
					throw new MailException(202, "Invalid UTCTime '" + original + "'");
				}
				else
				{
					// With a sign the Z is replaced by ±hhmm, so each length is four more than the
					// matching Z form.
					if (textLength == 15)
						return ParseExactValue("yyyyMMddHH-XXxx", text);
					if (textLength == 17)
						return ParseExactValue("yyyyMMddHHmm-XXxx", text);
					if (textLength == 19)
						return ParseExactValue("yyyyMMddHHmmss-XXxx", text);
					if (textLength == 21)
						return ParseExactValue("yyyyMMddHHmmss.f-XXxx", text);
					if (textLength == 22)
						return ParseExactValue("yyyyMMddHHmmss.ff-XXxx", text);
					if (textLength == 23)
						return ParseExactValue("yyyyMMddHHmmss.fff-XXxx", text);
					throw new MailException(202, "Invalid UTCTime '" + original + "'");
				}
			}
		}

		/// <summary>
		/// Format value used in X.509 certificate dates.
		/// </summary>
        public string FormatAsn1Time(bool shortYear)
		{
			// Drops the century: "20240501123000Z" becomes "240501123000Z".
			if (shortYear)
				return StringUtil.SubstringFrom(ToUtc().Format("yyyyMMddHHmmssZ"), 2);
            return ToUtc().Format("yyyyMMddHHmmssZ");
		}

		/// <summary>
		/// Returns the current date and time of the current environment in "MM/dd/yyyy HH:mm:ss" format.
		/// </summary>
		public static string FormatNowUs()
		{
			return FormatNow(FormatUsDate);
		}

		/// <summary>
		/// Returns the current date and time of the current environment using a specified format.
		/// </summary>
		public static string FormatNow(string format)
		{
			// The new instance holds DateTime.Now with no explicit zone, so output is local time.
			return new DateTimeValue().Format(format);
		}

		internal static DateTime ParseDate(string text)
		{
			return ParseLenient(text, true);
		}


		
		internal static DateTime ParseLenient(string text, bool adjustDaylight)
		{
			return ParseWithFormats(text, ParseFormats, adjustDaylight);
		}

		/// <summary>
		/// Tries every format; on failure swaps a trailing zone name for its numeric offset and
		/// tries once more. Any failure ends as MailException 202.
		/// </summary>
		internal static DateTime ParseWithFormats(string text, string[] formats, bool adjustDaylight)
		{
			try
			{
				DateTime result;
				try
				{
					result = DateTime.ParseExact(text, formats, GetFormatInfo(), (DateTimeStyles.AssumeLocal | DateTimeStyles.AllowWhiteSpaces));
				}
				catch (Exception parseError)
				{
					// Pairs of zone name and offset. The first pair in array order whose name ends
					// the text wins, so a name ending in another listed name only matches if it
					// comes before it. Case is ignored.
					string[] zones = { "ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00", "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00", "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00", "AWDT", "+09:00", "AWST", "+08:00", "BAT", "+03:00", "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00", "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30", "CAST", "+09:30", "CAT", "-10:00", "CCT", "+08:00", "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00", "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00", "EDT", "-04:00", "EED", "+03:00", "EET", "+02:00", "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00", "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00", "HDT", "-09:00", "HST", "-10:00", "IDLE", "+12:00", "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30", "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00", "MED", "+02:00", "MET", "+01:00", "MEST", "+02:00", "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00", "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00", "NST", "+06:30", "NZ", "+11:00", "NZST", "+12:00", "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00", "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00", "SAST", "+09:00", "SAT", "+09:00", "SDT", "+10:00", "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00", "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00", "UT", "-00:00", "UTC", "-00:00", "UZ10", "+11:00", "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00", "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00", "ZP5", "+05:00", "ZP6", "+06:00", "Z", "+00:00" };
					bool found = false;
					int index = 0;
					for (index = 0; index < zones.Length; index += 2)
					{
						if (text.ToUpper().EndsWith(zones[index], System.StringComparison.OrdinalIgnoreCase))
						{
							found = true;
							break;
						}
					}
				
					if (found)
					{						
						// Example: "Mon, 1 Jan 2024 10:00:00 PST" becomes "Mon, 1 Jan 2024
						// 10:00:00 -08:00", which the zzz formats accept.
						text = text.Substring(0, text.Length -zones[index].Length) + zones[index + 1];
						result = DateTime.ParseExact(text, formats, GetFormatInfo(), (DateTimeStyles.AssumeLocal | DateTimeStyles.AllowWhiteSpaces));
					}
					else
					{
						// No zone name matched, so the first parse error stands; the outer catch
						// turns it into MailException.
						throw parseError;
					}
					
				}
				// Runs only on Windows, when
				// RegistryHelper.IsDaylightTimeDisabled() is false. Exceptions here are swallowed
				// and the unadjusted result is kept.
				if (adjustDaylight && LicenseChecker.IsWindows())
				{
					try
					{
						if (!CertificateTools.RegistryHelper.IsDaylightTimeDisabled())
						{
							TimeZoneInfo local = TimeZoneInfo.Local;
							// Shifts one hour when the parsed date and the current moment differ
							// in daylight state: a summer date read in winter moves back, a winter
							// date read in summer moves forward.
							if (local.IsDaylightSavingTime(result) && !local.IsDaylightSavingTime(DateTime.Now))
							{
								result = result.AddHours(-1);
							}
							else if (!local.IsDaylightSavingTime(result) && local.IsDaylightSavingTime(DateTime.Now))
							{
								result = result.AddHours(1);
							}
						}
					}
					catch
					{
					}
				}
				return result;
			}
			catch (Exception)
			{
			}
            throw new MailException(202, "Date string is in an unknown format.");
		}

		internal static string FormatDate(DateTime date, string format)
		{
			try
			{
				// Removes the colon from numeric offsets, so "+05:30" becomes "+0530". The pattern
				// runs over the whole output, so any sign, two digits, colon and two digits is
				// changed.
				return PatternMatcher.ReplaceAll(date.ToString(format, GetFormatInfo()), @"([+-]\d\d):(\d\d)", "$1$2");
			}
			catch (Exception ex)
			{
                throw new MailException(202, "Could not parse date format string. (" + ex.Message + ")");
			}
		}

		/// <summary>
		/// Returns the string of the date stripped of the comment after the GMT offset
		/// http://en.wikipedia.org/wiki/UTC_offset
		/// http://en.wikipedia.org/wiki/List_of_time_zone_abbreviations
		/// </summary>
		internal static string NormalizeDateString(string text)
		{
			//Sun, 28 Nov 2010 19:17:55 +0000 (GMT)
			int open = text.IndexOf('(');
			// Only the first parenthesized comment is removed, and only when ")" follows "(".
			int close = text.IndexOf(')');
			if (open > -1 && close > open)
			{
				text = StringUtil.SubstringRange(text, 0, open) + StringUtil.SubstringFrom(text, close + 1);
			}
			
			// DateTime.Parse uses the current culture and throws FormatException, not
			// MailException, on text it cannot read.
			DateTimeValue d = new DateTimeValue(DateTime.Parse(text));
			// The US format has no zone suffix, so the local time is returned without an offset.
			return d.ToLocal().FormatWithZone(FormatUsDate);
		}

		/// <summary>
		/// Returns the current date and time of the current environment in "ddd, d MMM yyyy HH:mm:ss zzz" format.
		/// </summary>
		public static string FormatNowRfc822()
		{
			return FormatNow(FormatRfc822);
		}

		/// <summary>
		/// Converts the current date and time to its string representation using a specified format.
		/// </summary>
		public static string FormatNowCustom(string format)
		{
			return FormatNow(format);
		}

		/// <summary>
		/// Gets the number of hours offset from UTC of the current environment's time zone.
		/// </summary>
		public static int GetLocalOffsetHours(DateTime date)
		{
	        // MinValue stands for now. Only the hour part is returned: +05:30 gives 5, -03:30
	        // gives -3.
	        return (int)TimeZoneInfo.Local.GetUtcOffset(IsMinValue(date) ? DateTime.Now : date).Hours;
	    }

		/// <summary>
		/// Gets the number of minutes offset from UTC of the current environment's time zone.
		/// </summary>
		public static int GetLocalOffsetMinutes(DateTime date)
		{
			// Whole offset in minutes: +05:30 gives 330.
			return (int)TimeZoneInfo.Local.GetUtcOffset(IsMinValue(date) ? DateTime.Now : date).TotalMinutes;
		}

		/// <summary>
		/// Creates a new instance holding the current local date and time.
		/// </summary>
        public static DateTimeValue CreateNow()
		{
			return new DateTimeValue();
		}

		/// <summary>
		/// Creates a new instance with current date and time in UTC time zone
		/// </summary>
        public static DateTimeValue CreateUtcNow()
		{
			// ToUtc leaves the zone null here; the Utc Kind of the converted value marks it as
			// UTC.
			return CreateNow().ToUtc();
		}

		/// <summary>
		/// Gets the time zone of the value, based on the explicit time zone or the kind of the stored date.
		/// </summary>
		private TimeZoneInfo GetTimeZone()
		{
			//if no time zone was explicitly provided
			if (timeZone == null)
			{				
				//and the date/time is stored in UTC
				if (value.Kind == DateTimeKind.Utc)
				{
					//it's a UTC time, since it's stored in UTC
					
					return TimeZoneInfo.Utc;
				}
				//it's a local time
				return TimeZoneInfo.Local;
			}
			//otherwise return the explicitly provided time zone
			return timeZone;
		}
		
		
		private int GetOffsetMilliseconds()
		{
			// Offset at the stored date, so daylight saving on that date counts.
			return (int) GetTimeZone().GetUtcOffset(value).TotalMilliseconds;
		}

		/// <summary>
		/// Initializes a new instance holding the current local date and time.
		/// </summary>
		public DateTimeValue()
		: this(DateTime.Now)
		{
		}

		/// <summary>
		/// Initializes a new instance using the DateTime value provided.
		/// </summary>
		public DateTimeValue(DateTime date)
		{
			value = date;
			timeZone = null;
		}

		/// <summary>
		/// Converts a string representation of a date and time value to its DateTime equivalent.
		/// <remarks>
		/// Returns DateTime within a new instance having Local Kind.
		/// </remarks>
		/// </summary>
		/// <param name="format">The format of the date and time.</param>
		/// <param name="text">A string containing a date and time to parse.</param>
		/// <returns>The equivalent of the date and time contained in text. If text is in an invalid format, an exception is thrown.</returns>
		public static DateTimeValue ParseExactValue(string format, string text)
		{
			// Zone suffixes in format: zzz and -XXxx take the last five characters of text as
			// ±hhmm, -XX:xx the last six as ±hh:mm, Z and GMT mean UTC and are optional in text.
			// zzz maps to -XXxx, so it also expects no colon.
			string original = text;

			if (format.EndsWith("zzz", System.StringComparison.OrdinalIgnoreCase))
				format = StringUtil.SubstringRange(format, 0, format.Length - 3) + "-XXxx";

			string s_timePart = "";
			bool b_hasOnlyZ = false;
			DateTimeValue l = null;

			if (format.EndsWith("-XXxx", System.StringComparison.OrdinalIgnoreCase))
			{
				format = format.Substring(0, format.Length - 5);
				// Text shorter than the suffix makes Substring throw ArgumentOutOfRangeException,
				// not MailException.
				s_timePart = text.Substring(text.Length - 5);
				text = text.Substring(0, text.Length - 5);
			}
			else if (format.EndsWith("-XX:xx", System.StringComparison.OrdinalIgnoreCase))
			{
				format = format.Substring(0, format.Length - 6);
				s_timePart = text.Substring(text.Length - 6).Replace(":", "");
				text = text.Substring(0, text.Length - 6);
			}
			else if (format.EndsWith("Z", System.StringComparison.OrdinalIgnoreCase))
			{
				if (text.EndsWith("Z", System.StringComparison.OrdinalIgnoreCase))
					text = text.Substring(0, text.Length - 1);
				format = format.Substring(0, format.Length - 1);
				b_hasOnlyZ = true;
			}
			else if (format.EndsWith("GMT", System.StringComparison.OrdinalIgnoreCase))
			{
				if (text.EndsWith("GMT", System.StringComparison.OrdinalIgnoreCase))
					text = text.Substring(0, text.Length - 3).Trim();
				format = format.Substring(0, format.Length - 3).Trim();
				b_hasOnlyZ = true;
			}
			try
			{
				// Parse failures become MailException 202 carrying the original text.
				l = new DateTimeValue(DateTime.ParseExact(text, format, GetFormatInfo(), DateTimeStyles.AssumeLocal | DateTimeStyles.AllowWhiteSpaces));
			}
			catch (Exception)
			{
				throw new MailException(202, "Failed to parse date string '" + original + "'");
			}
			
			if (b_hasOnlyZ)
			{
				// The parsed digits stay as they are; only the zone marks them as UTC.
				l.timeZone = TimeZoneInfo.Utc;
			}
			else if (s_timePart.Length > 0)
			{
				try
				{
					// Example: "-0330" gives 3 and 30, then -210 minutes.
					int i_hours = Int32.Parse(s_timePart.Substring(1, 2));
					int i_minutes = Int32.Parse(s_timePart.Substring(3, 2));
					bool b_neg = s_timePart[0] == '-';
					i_minutes = i_hours * 60 + i_minutes;
					if (b_neg)
						i_minutes = -i_minutes;
					// The custom zone has no daylight rules. If the digits fail to parse or the
					// offset is out of range, the exception is swallowed and timeZone stays null,
					// so the value reads as local time.
					l.timeZone = TimeZoneInfo.CreateCustomTimeZone(s_timePart, TimeSpan.FromMinutes(i_minutes), s_timePart,s_timePart);
					// An offset equal to the local standard offset becomes the local zone, which
					// then applies local daylight rules.
					if (l.timeZone.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset)
						l.timeZone = TimeZoneInfo.Local;
				}
				catch (Exception)
				{
				}
			}
			return l;
		}

		/// <summary>
		/// Converts a local time to its string representation using the specified format.
		/// </summary>
		public static string FormatWith(DateTime date, string format)
		{
			DateTimeValue d = new DateTimeValue(date);
            return d.FormatZoned(format);
		}

		/// <summary>
		/// Converts a local time to its string representation using the specified format.
		/// </summary>
		private string FormatZoned(string format)
		{
			//handle the Z and zzz by forcing them into -XXxx
			//having the date.ToString handle these doesn't convert to UTC, but simply
			//outputs the formatted time as if it was in local time and the Z or z was actually specified in the format
			
			if (format.EndsWith("zzz", System.StringComparison.OrdinalIgnoreCase))
				format = StringUtil.SubstringRange(format, 0, format.Length - 3) + "-XXxx";

			try
			{
				// zzz and -XXxx append offsets like "+0530", -XX:xx like "+05:30"; a trailing Z
				// converts to UTC first and DateTime.ToString copies the letter through.
				DateTime date = ToDateTime();
				string offset = "";
				if (format.EndsWith("-XXxx", System.StringComparison.OrdinalIgnoreCase))
				{
					format = StringUtil.SubstringRange(format, 0, format.Length - 5);
                    offset = FormatOffset().Replace(":", "");
				}
				else if (format.EndsWith("-XX:xx", System.StringComparison.OrdinalIgnoreCase))
				{
					format = StringUtil.SubstringRange(format, 0, format.Length - 6);
                    offset = FormatOffset();
				}
				else if (format.EndsWith("Z", System.StringComparison.OrdinalIgnoreCase))
				{
                    date = ToUtc().ToDateTime();
				}

				// The offset is appended after formatting, so it always ends the string.
				return date.ToString(format, GetFormatInfo()) + offset;
			}
			catch (Exception)
			{
                throw new MailException(202, "Could not parse date format string.");
			}
		}

		/// <summary>
		/// Initializes a new instance using the date time value provided in a string.
		/// </summary>
		public DateTimeValue(string text)
		: this(ParseDate(text))
		{
		}

		/// <summary>
		/// Initializes a new instance using the date time value provided in milliseconds (since Jan 1, 1970).
		/// <remarks>The instance created by this constructor has Local Kind</remarks>
		/// </summary>
		/// <param name="milliseconds">Long number of milliseconds since 1970.</param>
		public DateTimeValue(long milliseconds)
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			epoch = epoch.AddMilliseconds(milliseconds);
			// Example: 0 is 1970-01-01 00:00 UTC, stored as the local time of that instant.
			value = epoch.ToLocalTime();
		}

		/// <summary>
		/// Initializes a new instance using the date time value and format provided in strings.
		/// </summary>
		public DateTimeValue(string text, string format)
		{
			DateTimeValue d = ParseExactValue(format, text);
			// The zone is copied too, so an offset parsed from text survives.
			value = d.value;
			timeZone = d.timeZone;
		}

		/// <summary>
		/// Converts the current date and time to its string representation.
		/// </summary>
		public override string ToString()
		{
			return Format(FormatUsDate);
		}

		/// <summary>
		/// Converts the value to its string representation using the specified format.
		/// </summary>
		public string Format(string format)
		{
            // No offset handling here; zzz is left to DateTime.ToString and FormatDate then strips
            // its colon.
            return FormatDate(ToDateTime(), format);
		}

		/// <summary>
		/// Converts a local time to its string representation using the specified format.
		/// </summary>		
        public string FormatWithZone(string format)
		{
            return FormatZoned(format);
		}

		/// <summary>
		/// Gets the local DateTime value of the current instance if the underlying TimeZone is known.
		/// Gets the value of the underlying DateTime otherwise.
		/// </summary>
        public DateTime ToDateTime()
		{
			// Zones are matched by base offset only: the local standard offset is relabelled
			// Local, zero is relabelled Utc, any other is converted to UTC. When the local
			// standard offset is zero, the first branch also takes UTC zones.
			if (timeZone != null)
			{
				//if the time zone of this is local, we don't need to convert to local
				//since local is already local
				if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes)
				{
					//make sure it's in the Local kind
					if (value.Kind == DateTimeKind.Local)
						return value;
					else
						return DateTime.SpecifyKind(value, DateTimeKind.Local);
				}
				else if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes)
				{
					//make sure it's in the UTC Kind
					if (value.Kind == DateTimeKind.Utc)
						return value;
					else
						return DateTime.SpecifyKind(value, DateTimeKind.Utc);
				}
				else
				{
					return ToUtc().ToDateTime();
				}
			}
			else
				return value;
		}

		/// <summary>
		/// Gets the number of milliseconds since 1970 of the current value in UTC.
		/// </summary>
        public long GetUtcEpochMilliseconds()
		{
			return ToUtc().GetEpochMilliseconds();
		}
		
		/// <summary>
		/// Gets the number of milliseconds since 1970 of the stored value, without converting it.
		/// </summary>
        public long GetEpochMilliseconds()
		{
			// The epoch has Unspecified Kind and subtraction ignores Kind, so the stored digits
			// are counted: 1970-01-01 00:00:01 gives 1000 in any zone.
			DateTime epoch = new DateTime(1970, 1, 1, 0,0,0);
			return (long)(value - epoch).TotalMilliseconds;
		}

		/// <summary>
		/// Converts the value in UTC to its string representation using the specified format.
		/// </summary>
		public string FormatUtc(string format)
		{
			// Converts through ToUtc, so an explicit zone is honoured; without one, an Unspecified
			// value is treated as local.
			return FormatDate(DateTime.SpecifyKind(ToUtc().value, DateTimeKind.Utc), format);
		}

		/// <summary>
		/// Returns the UTC time of the current instance.
		/// </summary>
        public DateTimeValue ToUtc()
		{
			// Starts from the current time; value and zone are overwritten below.
			DateTimeValue utc = new DateTimeValue();
			if (timeZone == null)
			{
				utc.value = value.ToUniversalTime();
			}
			else
			{
				DateTime unspecified = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				// Subtracts the zone offset from the digits: 10:00 at +05:30 gives 04:30.
				utc.value = unspecified.AddMinutes(-GetOffsetMinutes());
				utc.timeZone = TimeZoneInfo.Utc;
			}
			return utc;
		}

		/// <summary>
		/// Returns the local time of the current instance.
		/// </summary>
        public DateTimeValue ToLocal()
		{
			DateTimeValue local = new DateTimeValue();
			if (timeZone == null)
			{
				local.value = value.ToLocalTime();
			}
			else
			{
				DateTimeValue utc = ToUtc();
				// Marking the UTC digits as Utc lets ToLocalTime apply the local offset at that
				// instant.
				local.value = DateTime.SpecifyKind(utc.value, DateTimeKind.Utc).ToLocalTime();
				local.timeZone = TimeZoneInfo.Local;
			}
			return local;
		}

		/// <summary>
		/// Returns the timezone offset in minutes
		/// </summary>
		private int GetOffsetMinutes()
		{
			// Without a zone: Utc Kind gives 0, Local uses the offset at the value, Unspecified
			// uses the offset now.
			if (timeZone == null)
			{
				//if we are UTC, return 0
				if (value.Kind == DateTimeKind.Utc)
					return 0;
				else if(value.Kind == DateTimeKind.Local)
					return (int) TimeZoneInfo.Local.GetUtcOffset(value).TotalMinutes;
				else
					return (int) TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
			}
			else
			{
				DateTime unspecified = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				// Kind is dropped so the zone's own rules apply to the digits.
				return (int) timeZone.GetUtcOffset(unspecified).TotalMinutes;
			}
		}

		/// <summary>
		/// Gets the offset of the underlying timezone.
		/// </summary>
        public string FormatOffset()
		{
			// Seconds in the offset are dropped. Example: -12600000 ms gives "-03:30"; hours
			// always get two digits.
			int offset = GetOffsetMilliseconds();

			if (offset >= 0) // we are positive (GMT+)
			{
				// calculate our hours and minutes from the milliseconds
				int hours = offset / 3600000; // this gives us hours.
				int minutes = (offset % 3600000) / 60000; // this gives us minutes.

				string hourText; 
				if (hours >= 10)
					hourText = hours.ToString() ?? "";
				else
					hourText = "0" + hours;

				// append the ':'
				string separator = ":";

				// append the right minutes
				string minuteText;
				if (minutes >= 10)
					minuteText = minutes.ToString() ?? "";
				else
					minuteText = "0" + minutes;

				return "+" + hourText + separator  + minuteText; 
			}
			else // else we are negative (GMT-)
			{
				// use the positive value and prefix the sign
				offset = -offset;
				int negHours = offset / 3600000;
				int negMinutes = (offset % 3600000) / 60000;

				string negHourText;
				if (negHours >= 10)
					negHourText = negHours.ToString() ?? "";
				else
					negHourText = "0" + negHours;

				string negSeparator = ":";

				string negMinuteText;
				if (negMinutes >= 10)
					negMinuteText = negMinutes.ToString() ?? "";
				else
					negMinuteText = "0" + negMinutes;

				return "-" + negHourText + negSeparator+ negMinuteText; 
			}
		}

		/// <summary>
		/// Gets the day of the month represented by the value.
		/// </summary>
        public int GetDay()
		{
			return value.Day;
		}

		/// <summary>
		/// Gets the day of the week represented by the value.
		/// </summary>
        public int GetDayOfWeek()
		{
			return (int)value.DayOfWeek;
		}

		/// <summary>
		/// Gets the day of the year represented by the value.
		/// </summary>
        public int GetDayOfYear()
		{
			return value.DayOfYear;
		}

		/// <summary>
		/// Gets the hour component of the time represented by the value.
		/// </summary>
        public int GetHour()
		{
			return value.Hour;
		}

		/// <summary>
		/// Gets the hour component of the time represented by the value.
		/// </summary>
		public int GetHourNumber()
		{
			return value.Hour;
		}

		/// <summary>
		/// Gets the milliseconds of the time represented by the value.
		/// </summary>
		public int GetMillisecond()
		{
			return value.Millisecond;
		}

		/// <summary>
		/// Gets the minutes of the time represented by the value.
		/// </summary>
        public int GetMinute()
		{
			return value.Minute;
		}

		/// <summary>
		/// Gets the month part of the date represented by the value.
		/// </summary>
        public int GetMonth()
		{
			return value.Month;
		}

		/// <summary>
		/// Gets the seconds of the time represented by the value.
		/// </summary>
        public int GetSecond()
		{
			return value.Second;
		}

		/// <summary>
		/// Gets the year part of the date represented by the value.
		/// </summary>
        public int GetYear()
		{
			return value.Year;
		}
		
		/// <summary>
		/// Adds the specified number of days to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddDays(int days)
		{
			// Every Add method changes this instance in place and returns it; the zone is kept, so
			// later conversions use the offset at the new date.
			value = value.AddDays(days);
			return this;
		}

		/// <summary>
		/// Adds the specified number of hours to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddHours(int hours)
		{
			value = value.AddHours(hours);
			return this;
		}

		/// <summary>
		/// Adds the specified number of milliseconds to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddMilliseconds(long milliseconds)
		{
			value = value.AddMilliseconds(milliseconds);
			return this;
		}

		/// <summary>
		/// Adds the specified number of minutes to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddMinutes(int minutes)
		{
			value = value.AddMinutes(minutes);
			return this;
		}

		/// <summary>
		/// Adds the specified number of months to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddMonths(int months)
		{
			value = value.AddMonths(months);
			return this;
		}
			
		/// <summary>
		/// Adds the specified number of seconds to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddSeconds(int second)
		{
			value = value.AddSeconds(second);
			return this;
		}

		/// <summary>
		/// Adds the specified number of years to the value and returns this instance.
		/// </summary>
        public DateTimeValue AddYears(int years)
		{
			value = value.AddYears(years);
			return this;
		}

		/// <summary>
		/// Compares two instances and returns an integer that indicates whether the first instance is earlier than, the same as, or later than the second instance.
		/// </summary>
        public int CompareTo(DateTimeValue other)
		{
            // Compares instants through UTC milliseconds, so values in different zones order
            // correctly; a null other throws NullReferenceException.
            long mine = GetUtcEpochMilliseconds();
            long theirs = other.GetUtcEpochMilliseconds();

			if (mine < theirs)
			{
				return -1;
			}
			else if (mine > theirs)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

        /// <summary>
        /// Date string formats that we will need to try to parse.
        /// </summary>
        public static string[] ParseFormats = {"ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz",  "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz",  "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz",  "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz",  "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt",  "R", "s", "U",  "u", "G", "g",  "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss", "yyyy'-'MM'-'dd HH':'mm':'ss", "MMM dd yyyy HH:mm:ss"};

		/// <summary>
		/// Filled on first use by GetFormatInfo.
		/// </summary>
		private static System.Globalization.DateTimeFormatInfo formatInfo = null;
		/// <summary>
		/// Zero ticks; offset lookups treat it as no date and use the current time.
		/// </summary>
		private static DateTime minValue = new DateTime(0); //The MinValue will always be causing issues
	}

}
