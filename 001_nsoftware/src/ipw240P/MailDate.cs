using ipw0391;
using ipw240P;
using System;
using System.Globalization;

namespace ipw240P
{
    /// <summary>
    /// This class allows you to manipulate a message date.  Create with a date string, then get the date in  your choice of formats.
    /// </summary>
    internal sealed class MailDate
    {
        /// <summary>
        /// The date formats that we will try when parsing.
        /// </summary>
        public static string[] DateFormats = new string[]
        {
            "ddd, d MMM yy HH:mm:ss zzz",
            "ddd, d MMM yyyy HH:mm:ss zzz",
            "d MMM yy HH:mm:ss zzz",
            "d MMM yyyy HH:mm:ss zzz",
            "MM/dd/yyyy HH:mm:ss",
            "ddd, d MMM yy HH:mm:ss zz",
            "ddd, d MMM yyyy HH:mm:ss zz",
            "ddd, d MMM yy HH:mm:ss zzz",
            "ddd, d MMM yyyy HH:mm:ss zzz",
            "ddd, d MMM yy HH:mm:ss z",
            "ddd, d MMM yyyy HH:mm:ss z",
            "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
            "dddd, MMMM dd, yyyy h:mm:ss tt",
            "dddd, MMMM dd yyyy h:mm tt",
            "R",					// RFC1123 pattern
            "s",					// Sortable
            "U",					// Universal full date/time
            "u",					// Universal sortable
            "G",					// General date, long time
            "g",					// General date, short time
            "F",					// Full date, long time
            "f",					// Full date, short time
            "yyMMddHHmmssZ",
            "yyyyMMddHHmmssZ",
            "yyMMddHHmmsszzzz",
            "yyyyMMddHHmmsszzzz",
			"yyyyMMddHHmmssffff",
			"dd-MMM-yyyy HH:mm:ss",		// Date parts separated by -, no time zone
			"yyyy'-'MM'-'dd HH':'mm':'ss",
			"MMM dd yyyy HH:mm:ss"

        };

        private static System.Globalization.DateTimeFormatInfo formatInfo = null;
        private static System.Globalization.DateTimeFormatInfo GetFormatInfo()
        {
            if (formatInfo == null)
            {
                formatInfo = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
            }
            return formatInfo;
        }

        /// <summary>
        /// Parse a certificate time string (UTCTime or GeneralizedTime).
        /// </summary>
        /// <param name="text">The time string to parse</param>
        /// <param name="utcTime">True if the string is a UTCTime with a two digit year</param>
        /// <returns>The parsed date.</returns>
        public static MailDate ParseAsn1Time(string text, bool utcTime)
        {
            string original = text;

            int year, length;

            if (utcTime)
            {
                year = int.Parse(euT.Sy(text, 0, 2));
                if (year > 50)
                    text = "19" + text;
                else
                    text = "20" + text;

                length = text.Length;

                if (text.EndsWith("Z", System.StringComparison.Ordinal))
                {
                    if (length == 13)
                    {
                        return Parse("", text);
                    }
                    if (length == 15)
                    {
                        return Parse("", text);
                    }
                    throw new euS(202, "Invalid UTCTime '" + original + "'");
                }

                if (text.Contains("-") || text.Contains("+"))
                {
                    if (length == 17)
                    {
                        return Parse("", text);
                    }
                    if (length == 19)
                    {
                        return Parse("", text);
                    }
                    throw new euS(202, "Invalid UTCTime '" + original + "'");
                }

                throw new euS(202, "Invalid UTCTime '" + original + "'");
            }
            else
            {
                int size = text.Length;

                if (!text.Contains("-") && !text.Contains("+"))
                {
                    if (size == 11)
                    {
                        return Parse("", text);
                    }
                    if (size == 13)
                    {
                        return Parse("", text);
                    }
                    if (size == 15)
                    {
                        return Parse("", text);
                    }
                    if (size == 17)
                    {
                        return Parse("", text);
                    }
                    if (size == 18)
                    {
                        return Parse("", text);
                    }
                    if (size == 19)
                    {
                        return Parse("", text);
                    }

                    throw new euS(202, "Invalid UTCTime '" + original + "'");
                }

                if (size == 15)
                {
                    return Parse("", text);
                }
                else if (size == 17)
                {
                    return Parse("", text);
                }
                else if (size == 19)
                {
                    return Parse("", text);
                }
                else if (size == 21)
                {
                    return Parse("", text);
                }
                else if (size == 22)
                {
                    return Parse("", text);
                }
                else if (size == 23)
                {
                    return Parse("", text);
                }
                else
                {
                    throw new euS(202, "Invalid UTCTime '" + original + "'");
                }

            }
        }
        /// <summary>
        /// Return this date in UTC as a certificate time string.
        /// </summary>
        /// <param name="utcTime">If true, the first two digits of the year are dropped (UTCTime format).</param>
        /// <returns>Return this date as a string.</returns>
        public string ToAsn1Time(bool utcTime)
        {
            if (utcTime)
            {
                MailDate utc = ToUtc();
                string text = utc.Format("");

                // Chop the first two in the year. Cause that's all the old UTCTime certificate formats have.
                return euT.JC(text, 2);
            }
            else
            {
                MailDate utc = ToUtc();
                return utc.Format("");
            }
        }

        /// <summary>
        /// Return the current date as a string, using the specified format.
        /// </summary>
        /// <param name="format">The format to use</param>
        /// <returns>Return the current date as a string, using the specified format.</returns>
        public static string FormatNow(string format)
        {
            return new MailDate().Format(format);
        }

        internal static System.DateTime ParseDate(string text)
        {
            return ParseDate(text, true);
        }

        /// <summary>
        /// Given a string date that may be any one of the formats held in MailDate.DateFormats, return a DateTime object.
        /// </summary>
        /// <param name="text">The date string</param>
        /// <param name="adjustDaylight">Whether to adjust the result for daylight saving time</param>
        internal static System.DateTime ParseDate(string text, bool adjustDaylight)
        {
            return ParseDate(text, DateFormats, adjustDaylight);
        }

        /// <summary>
        /// Given some date string, a list of possible date formats, and a flag for whether or not to adjust the given date for daylight saving time, attempt to parse the given date against the given formats until one works or all fail. Return the parsed DateTime object.
        /// </summary>
        internal static System.DateTime ParseDate(string text, string[] formats, bool adjustDaylight)
        {
            System.DateTime result;
            string[] zones;
            bool found;
            int index;
            System.TimeZone zone;
            System.DateTime parsed;


            try
            {
                try
                {
                    // It's so simple. Just let DateTime do the heavy lifting.
                    result = System.DateTime.ParseExact(text, formats, (System.IFormatProvider)GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                catch (System.Exception ex)
                {

                    // Try to replace some zones first
                    zones = new string[]{
					"ACDT", "+10:30", // Australian Central Daylight Time
					"ACST", "+09:30", // Australian Central Standard Time
					"ADT", "-03:00", // Atlantic Daylight Time
                    "AEDT", "+11:00", // Australian Eastern Daylight Time
					"AEST", "+10:00", // Australian Eastern Standard Time
					"AHDT", "-09:00", // Alaska/Hawaii Daylight Time
					"AHST", "-10:00", // Alaska/Hawaii Standard Time
					"AST", "-04:00", // Atlantic Standard Time
					"AT", "-02:00", // Azores Time
                    "AWDT", "+09:00", // Australian Western Daylight Time
					"AWST", "+08:00", // Australian Western Standard Time
					"BAT", "+03:00", // Bagdad Time
					"BDST", "+02:00", // British Double Summer Time
					"BET", "-11:00", // Bering Standard Time
					"BST", "-03:00", // Brazil Standard Time
					"BT", "+03:00", // Baghdad Time
					"BZT2", "-03:00", // Brazil Zone 2 Time
					"CADT", "+10:30", //Central Australian Daylight Time
					"CAST", "+09:30", //Central Australian Standard Time
					"CAT", "-10:00", // Central Alaska Time
					"CCT", "+08:00", // China Coast Time
                    "CDT", "-05:00", // Central Daylight Time
					"CED", "+02:00", // Central European Daylight Time
					"CET", "+01:00", // Central European Time
					"CEST", "+02:00",  // Central Europe Summer Time
					"CST", "-06:00", // Central Standard Time
					"EAST", "+10:00", // East Australian Standard Time
					"EDT", "-04:00", // Eastern Daylight Time
                    "EED", "+03:00", // Eastern European Daylight Time
					"EET", "+02:00", // Eastern European Time
					"EEST", "+03:00", // Eastern Europe Summer Time
					"EST", "-05:00", // Eastern Standard Time
					"FST", "+02:00", // French Summer Time
					"FWT", "+01:00", // French Winter Time
					"GMT", "+00:00", // Greenwich Mean Time
					"GST", "+10:00", // Guam Standard Time
					"HDT", "-09:00", // Hawaii Daylight Time
					"HST", "-10:00", // Hawaii Standard Time
					"IDLE", "+12:00", // International Date Line, East
					"IDLW", "-12:00", // International Date Line, West
					"IST", "+05:30", // Israel Standard Time
					"IT", "+03:30", // Iran Time
					"JST", "+09:00", // Japan Standard Time
					"JT", "+07:00", // Java Time
					"MDT", "-06:00", // Mountain Daylight Time
					"MED", "+02:00", // Middle European Daylight Time
					"MET", "+01:00", // Middle European Time
					"MEST", "+02:00",// Middle European Summer Time
					"MEWT", "+01:00",// Middle European Winter Time
					"MST", "-07:00", // Mountain Standard Time
					"MT", "+08:00", // Malaysia Time
					"NDT", "-02:30", // Newfoundland Daylight Time
                    "NFT", "-03:30", // Newfoundland Standard Time
                    "NT", "-11:00", // Nome Time
					"NST", "+06:30", // North Sumatra Time
					"NZ", "+11:00", // New Zealand
					"NZST", "+12:00", //New Zealand Standard Time
					"NZDT", "+13:00", //New Zealand Daylight Time
					"NZT", "+12:00", //New Zealand Time
					"PDT", "-07:00", // Pacific Daylight Time
					"PST", "-08:00", // Pacific Standard Time
                    "ROK", "+09:00", // Republic of Korea
					"SAD", "+10:00", // South Australia Daylight Time
					"SAST", "+09:00", // South Australia Standard Time
					"SAT", "+09:00", // South Australia Standard Time
					"SDT", "+10:00", // South Australia Daylight Time
					"SST", "+02:00", // Swedish Summer Time
					"SWT", "+01:00", // Swedish Winter Time
					"USZ3", "+04:00", // USSR Zone 3
					"USZ4", "+05:00", // USSR Zone 4
					"USZ5", "+06:00", // USSR Zone 5
					"USZ6", "+07:00", // USSR Zone 6
					"UT", "-00:00", // Universal Time
					"UTC", "-00:00", // Universal Time Co-ordinated
					"UZ10", "+11:00", // USSR Zone 10
					"WAT", "-01:00", // West Africa Time
					"WET", "-00:00", // West European Time
					"WST", "+08:00", // West Australian Standard Time
                    "YDT", "-08:00",// Yukon Daylight Time
                    "YST", "-09:00", // Yukon Standard Time
					"ZP4", "+04:00", // USSR Zone 3
					"ZP5", "+05:00", // USSR Zone 4
					"ZP6", "+06:00", // USSR Zone 5
					"Z", "+00:00"
                };
                    found = false;
                    index = 0;
                    index = 0;
                    for (; index < zones.Length; index += 2)
                    {
                        if (text.ToUpper().EndsWith(zones[index], System.StringComparison.Ordinal))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        text = text.Substring(0, text.Length - zones[index].Length) + zones[index + 1];
                        result = System.DateTime.ParseExact(text, formats, (System.IFormatProvider)GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                    }
                    else
                    {
                        throw ex;
                    }

                }

                // Now, we are going to check the timezone that we have, and see if we need to change 
				// one of the zoned times to remain constant in respect to the timezone of the local machine
                // We are doing this because we want the user to be doing all his time calculations in the local
                // machine time.
                if (adjustDaylight)
                {
                    if (euP.X())
                    {
                        try
                        {
                            if (!eer.g())
                            {
                                // Determine if we are in daylight savings time right now and shift
                                // the parsed time by an hour if it differs.
                                zone = System.TimeZone.CurrentTimeZone;
                                if (zone.IsDaylightSavingTime(result) && !zone.IsDaylightSavingTime(System.DateTime.Now))
                                {
                                    result = result.AddHours(-1);
                                }
                                else
                                    if (!zone.IsDaylightSavingTime(result) && zone.IsDaylightSavingTime(System.DateTime.Now))
                                {
                                    result = result.AddHours(1);
                                }

                            }
                        }
                        catch {}

                        
                    }

                }

                parsed = result;
            }
            catch (System.Exception)
            {
                throw new euS(202, "Date string is in an unknown format.");
            }

            return parsed;
        }

        /// <summary>
        /// Return a string version of this date
        /// </summary>
        internal static string FormatDate(System.DateTime value, string format)
        {
            try
            {
                string text = value.ToString(format, (System.IFormatProvider)GetFormatInfo());
				// Remove the colon between the hour and minute of the timezone.
				return euc.i(text, "([+-]\\d\\d):(\\d\\d)", "$1$2");

            }
            catch (System.Exception ex)
            {
                throw new euS(202, "Could not parse date format string. (" + ex.Message + ")");
            }
        }

        internal static string ToLocalDateString(string text)
        {
            // Strip a comment (text in parenthesis) out of the date string.

            int open = text.IndexOf('(');
            int close = text.IndexOf(')');
            if (open > -1 && close > open)
            {
                text = euT.Sy(text, 0, open) + euT.JC(text, close + 1);
            }

            System.DateTime value = ParseDate(text);

            // You need to be sure to show it in the current tz
            value = value.ToLocalTime();

            return FormatDate(value, "MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Get the date string of "now".
        /// </summary>
        public static string NowString()
        {
            return FormatNow("");
        }
        /// <summary>
        /// Method for making a MailDate for the time right now.
        /// </summary>
        public static MailDate Create()
        {
            return new MailDate();
        }
        /// <summary>
        /// Method for making a MailDate for the time right now, in UTC.
        /// </summary>
        public static MailDate NowUtc()
        {
            return Create().ToUtc();
        }

        /// <summary>
        /// This date's datetime.
        /// </summary>
        private System.DateTime date;



        private System.TimeZoneInfo GetTimeZone()
        {
            if (this.timeZone == null)
            {
                if (this.date.Kind == System.DateTimeKind.Utc)
                    return System.TimeZoneInfo.Utc;
                else
                    return System.TimeZoneInfo.Local;
            }
            else
                return this.timeZone;
        }



        /// <summary>
        /// Method for making a maildate out of "now"
        /// </summary>
        public MailDate() : this(System.DateTime.Now)
        {

        }

        private System.TimeZoneInfo timeZone = null;


        /// <summary>
        ///  Create with the given date value.
        /// </summary>
        /// <param name="value"></param>
        public MailDate(System.DateTime value)
        {
            this.date = value;
            this.timeZone = null;
        }

        
		/// <summary>
		/// Create a timezone adjusted date out of a unix time 
		/// </summary>
		/// <param name="ms">milliseconds since January 1, 1970 (UTC)</param>
        public MailDate(long ms)
        {
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            epoch = epoch.AddMilliseconds(ms);
            this.date = epoch.ToLocalTime();
        }

        public static MailDate Parse(string format, string text)
        {
            string original = text;

            if (format.EndsWith("zzz", System.StringComparison.Ordinal)) // someone asked for timezone
                format = euT.Sy(format, 0, format.Length - 3) + "-XXxx"; // String on the end

            string offset = "";
            bool isUtc = false;
            MailDate result = null;


            if (format.EndsWith("-XXxx", System.StringComparison.Ordinal))
            {
                format = format.Substring(0, format.Length - 5);
                offset = text.Substring(text.Length - 5);
                text = text.Substring(0, text.Length - 5);

            }
            else if (format.EndsWith("Z", System.StringComparison.Ordinal))
            {
                if (text.EndsWith("Z", System.StringComparison.Ordinal))
                    text = text.Substring(0, text.Length - 1);
                format = format.Substring(0, format.Length - 1);
                isUtc = true;
            }
            else if (format.EndsWith("GMT", System.StringComparison.Ordinal))
            {
                if (text.EndsWith("GMT", System.StringComparison.Ordinal))
                    text = text.Substring(0, text.Length - 3).Trim();
                format = format.Substring(0, format.Length - 3).Trim();
                isUtc = true;
            }


            
            try
            {
                result = new MailDate(System.DateTime.ParseExact(text, format, (System.IFormatProvider)GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces));
            }
            catch (System.Exception)
            {
                throw new euS(202, "Failed to parse date string '" + original + "'");
            }

            if (isUtc)
            {
                result.timeZone = System.TimeZoneInfo.Utc;
            }
            else
            {
                if (offset.Length > 0)
                {
                    try
                    {
                        int hours = int.Parse(offset.Substring(1, 2));
                        int minutes = int.Parse(offset.Substring(3, 2));
                        bool negative = offset[0] == '-';
                        minutes = hours * 60 + minutes;
                        if (negative)
                        {
                            minutes = -minutes;
                        }
                        result.timeZone = System.TimeZoneInfo.CreateCustomTimeZone(offset, System.TimeSpan.FromMinutes(minutes), offset, offset);
                        if (result.timeZone.BaseUtcOffset == System.TimeZoneInfo.Local.BaseUtcOffset)
                            result.timeZone = System.TimeZoneInfo.Local;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return result;
        }

        private string FormatWithZone(string format)
        {
            if (format.EndsWith("zzz", System.StringComparison.Ordinal)) // someone asked for timezone
                format = euT.Sy(format, 0, format.Length - 3) + "-XXxx"; // String on the end

            try
            {
                System.DateTime value = GetDateTime();
                string suffix = "";
                if (format.EndsWith("-XXxx", System.StringComparison.Ordinal)) // prepare string for date
                {
                    format = euT.Sy(format, 0, format.Length - 5);
                    int offsetMs = (int)GetTimeZone().BaseUtcOffset.TotalMilliseconds;
                    if (offsetMs >= 0)
                    {
                        int hours = offsetMs / 3600000;
                        int minutes = (offsetMs % 3600000) / 60000;

                        string sign = "+";

                        string hourText;
                        if (hours >= 10)
                            hourText = hours.ToString() ?? "";
                        else
                            hourText = "0" + hours.ToString();

                        string minuteText;
                        if (minutes >= 10)
                            minuteText = minutes.ToString() ?? "";
                        else
                            minuteText = "0" + minutes.ToString();

                        suffix = sign + hourText + minuteText;
                    }
                    else
                    {
                        offsetMs = -offsetMs;
                        int hours = offsetMs / 3600000;
                        int minutes = (offsetMs % 3600000) / 60000;

                        string sign = "-";

                        string hourText;
                        if (hours >= 10)
                            hourText = hours.ToString() ?? "";
                        else
                            hourText = "0" + hours.ToString();

                        string minuteText;
                        if (minutes >= 10)
                            minuteText = minutes.ToString() ?? "";
                        else
                            minuteText = "0" + minutes.ToString();
                        suffix = sign + hourText + minuteText;
                    }
                }
                else if (format.EndsWith("Z", System.StringComparison.Ordinal))
                {
                    // This is a date with a literal Z in it. Change the
                    // date to being in UTC, and then print it.

                    value = ToUtc().GetDateTime();

                }

                return value.ToString(format, GetFormatInfo()) + suffix;

            }
            catch (System.Exception)
            {
                throw new euS(202, "Could not parse date format string.");
            }

        }


        /// <summary>
        /// Return this date as a string (using "MM/dd/yyyy HH:mm:ss" as format).
        /// </summary>
        /// <returns>Return this date as a string.</returns>
        public override string ToString()
        {
            return Format("MM/dd/yyyy HH:mm:ss");
        }



        /// <summary>
        /// Return this date as a string, using the specified format.
        /// </summary>
        /// <param name="format">One of the formats specified by MailDate.DateFormats</param>
        /// <returns>Return this date as a string, using the specified format.</returns>
        public string Format(string format)
        {
            return FormatDate(GetDateTime(), format);
        }

        // A format ending in zzz gets the time zone offset appended as +hhmm or -hhmm.
        public string FormatWithOffset(string format)
        {
            return this.FormatWithZone(format);
        }

        /// <summary>
        /// Return the DateTime of this date, with its kind matching the time zone of this date where possible.
        /// </summary>
        /// <returns>Return the DateTime of this date.</returns>
        public System.DateTime GetDateTime()
        {
            if (this.timeZone != null)
            {
                if (this.timeZone.BaseUtcOffset.TotalMinutes == System.TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes)
                {
                    if (this.date.Kind == System.DateTimeKind.Local)
                    {
                        return this.date;
                    }
                    else
                        return System.DateTime.SpecifyKind(this.date, System.DateTimeKind.Local);
                }
                else if (this.timeZone.BaseUtcOffset.TotalMinutes == System.TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes)
                {
                    if (this.date.Kind == System.DateTimeKind.Utc)
                    {
                        return this.date;
                    }
                    else
                        return System.DateTime.SpecifyKind(this.date, System.DateTimeKind.Utc);
                }
                else
                {
                    return ToUtc().GetDateTime();
                }
            }
            else
                return this.date;
        }



        /// <summary>
        /// Return the unix timestamp (so, milliseconds since Thursday, January 01, 1970) version of this date, using UTC.
        /// </summary>
        public long ToUnixTimeUtc()
        {
            return ToUtc().ToUnixTime();
        }
        /// <summary>
        /// Return the unix timestamp (so, milliseconds since Thursday, January 01, 1970) version of the held date value.
        /// </summary>
        public long ToUnixTime()
        {
            System.DateTime epoch = new System.DateTime(1970, 01, 01, 0, 0, 0);
            return (long)(this.date - epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Return this date in  UTC.
        /// </summary>
        /// <param name="format">One of the formats specified by MailDate.DateFormats</param>
        /// <returns>Return this date as a string, in UTC.</returns>
        public string FormatUtc(string format)
        {
            return FormatDate(System.DateTime.SpecifyKind(ToUtc().date, System.DateTimeKind.Utc), format);
        }

        /// <summary>
        /// Return a new MailDate, that is the same point in time as this date, except is in the UTC.
        /// </summary>
        /// <returns>a new MailDate, that is the same point in time as this date, except is in the UTC.</returns>
        public MailDate ToUtc()
        {
            MailDate result = new MailDate();

            if (timeZone == null)
            {
                result.date = this.date.ToUniversalTime();
            }
            else
            {
                System.DateTime unspecified = System.DateTime.SpecifyKind(this.date, System.DateTimeKind.Unspecified);
                result.date = unspecified.AddMinutes(-GetOffsetMinutes());
                result.timeZone = System.TimeZoneInfo.Utc;
            }

            return result;

        }

        /// <summary>
        /// Return a new MailDate, that is the same point in time as this date, except is in the local timezone.
        /// </summary>
        /// <returns>a new MailDate, that is the same point in time as this date, except is in the local timezone.</returns>
        public MailDate ToLocal()
        {
            MailDate result = new MailDate();
            if (timeZone == null)
            {
                result.date = this.date.ToLocalTime();
            }
            else
            {
                MailDate utc = ToUtc();
                result.date = System.DateTime.SpecifyKind(utc.date, System.DateTimeKind.Utc).ToLocalTime();
                result.timeZone = System.TimeZoneInfo.Local;
            }

            return result;
        }
        private int GetOffsetMinutes()
        {
            if (this.timeZone == null)
            {
                if (this.date.Kind == System.DateTimeKind.Utc)
                {
                    return 0;
                }
                else if (this.date.Kind == System.DateTimeKind.Local)
                {
                    return (int)System.TimeZoneInfo.Local.GetUtcOffset(this.date).TotalMinutes;
                }
                else
                    return (int)System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).TotalMinutes;
            }
            else
            {
                System.DateTime unspecified = System.DateTime.SpecifyKind(this.date, System.DateTimeKind.Unspecified);
                return (int)this.timeZone.GetUtcOffset(unspecified).TotalMinutes;
            }
        }
        /// <summary>
        /// returns the day of the month of this MailDate
        /// </summary>
        public int GetDay()
        {
            return this.date.Day;
        }

        /// <summary>
        /// Change the timestamp of this date, and return it
        /// </summary>
        public MailDate AddMilliseconds(long ms)
        {
            this.date = this.date.AddMilliseconds(ms);
            return this;
        }

        /// <summary>
        /// Change the timestamp of this date, and return it
        /// </summary>
        public MailDate AddSeconds(int seconds)
        {
            this.date = this.date.AddSeconds(seconds);
            return this;
        }

        /// <summary>
        /// Compare two dates.
        /// </summary>
        public int CompareTo(MailDate other)
        {
            return this.GetDateTime().CompareTo(other.GetDateTime());
        }
    }
}
