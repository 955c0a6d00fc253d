/*
 * Wraps a DateTime together with an optional TimeZoneInfo so that date strings, above all ASN.1
 * UTCTime and GeneralizedTime, can be parsed, moved between zones and formatted again.
 * ParseAsn1Time picks a fixed pattern from the input's length and ending and hands it to
 * ParseWithFormat, which strips a trailing zone token itself and records the zone.
 * ParseDateWithCandidates instead tries the whole ParseFormats list and retries once after
 * swapping a zone abbreviation for a numeric offset. When _timeZone is null the zone follows the
 * DateTime's Kind; when it is set, _value is read as clock time in that zone, and ToUtc, ToLocal
 * and ToDateTimeValue convert on that basis. ToUtc and ToLocal return new instances while the Add
 * methods change this one, and all parsing and formatting share the format info cached by
 * GetFormatInfo.
 */
using System;
using System.Globalization;

namespace CertificateTools
{
   internal partial class Asn1DateTime
   {
      /// <summary>
      /// The Rfc patterns end in "zzz", which ParseWithFormat and FormatWithOffset rewrite to a
      /// five-character offset without a colon such as "+0530"; inside ParseFormats the same
      /// strings reach DateTime.ParseExact unchanged.
      /// </summary>
      public const string UsDateTimeFormat = "MM/dd/yyyy HH:mm:ss";
      public const string RfcShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";
      public const string RfcFullYearFormat = "ddd, d MMM yyyy HH:mm:ss zzz";
      public const string RfcShortYearNoDayFormat = "d MMM yy HH:mm:ss zzz";
      public const string RfcFullYearNoDayFormat = "d MMM yyyy HH:mm:ss zzz";
      public const string DashedDateFormat = "dd-MMM-yyyy HH:mm:ss";
      /// <summary>
      /// ffff means four fractional-second digits, so 1234 after the seconds stands for 0.1234 s.
      /// </summary>
      public const string CompactUtcFormat = "yyyyMMddHHmmssffff";
      /// <summary>
      /// Through FormatWithOffset a trailing Z makes the value convert to UTC first; through Format
      /// or FormatDate the Z is printed literally next to whatever clock time the value holds.
      /// </summary>
      public const string IsoUtcFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

      // Internal variables
      DateTime _value;
      /// <summary>
      /// Null means the zone is taken from _value.Kind, with Unspecified counted as local; once
      /// set, by ParseWithFormat, ToUtc or ToLocal, _value is read as clock time in this zone
      /// whatever its Kind.
      /// </summary>
      private TimeZoneInfo _timeZone;

      /// <summary>
      /// Built on the first call and cached in _formatInfo: invariant-culture data when the
      /// runtime's globalization-invariant switch is on, since creating the en-US culture can throw
      /// in that mode, otherwise en-US. Either way month and day names are English, so parsing and
      /// formatting do not follow the machine's culture.
      /// </summary>
      private static DateTimeFormatInfo GetFormatInfo()
      {
         if (_formatInfo == null)
         {
            bool b_invTest = false;
            if (AppContext.TryGetSwitch("System.Globalization.Invariant", out b_invTest) && b_invTest)
            {
               _formatInfo = CultureInfo.InvariantCulture.DateTimeFormat;
            }
            else
            {
               _formatInfo = new CultureInfo("en-US").DateTimeFormat;
            }
         }
         return _formatInfo;
      }

      /// <summary>
      /// Tries every ParseFormats pattern and returns the boxed DateTime, or null for null input or
      /// any failure; unlike ParseDateWithCandidates it neither retries with zone abbreviations nor
      /// shifts for daylight saving.
      /// </summary>
      internal static object TryParseObject(string s_DateTime)
      {
         try
         {
            return DateTime.ParseExact(s_DateTime, ParseFormats, Asn1DateTime.GetFormatInfo(), DateTimeStyles.AllowWhiteSpaces);
         }
         catch
         {
            return null;
         }
      }

      /// <summary>
      /// DateTime equality compares ticks only, so a zero-tick value of any Kind counts as empty;
      /// GetUtcOffsetHours and GetUtcOffsetMinutes then measure the offset at the current time
      /// instead.
      /// </summary>
      private static bool IsEmptyDateTime(DateTime dt)
      {
         return (dt == _emptyDateTime); // _emptyDateTime is an empty DateTime value
      }

      /// <summary>
      /// Rewrites a .NET custom format string into a pattern style where literals are quoted,
      /// fractional seconds use S and day names use E. For "yyyy-MM-ddTHH:mm:ss.fffZ" the trailing
      /// Z becomes 'Z', the T becomes 'T' and fff becomes SSS, giving
      /// "yyyy-MM-dd'T'HH:mm:ss.SSS'Z'".
      /// </summary>
      private static string ToPatternFormat(string s_DateTime)
      {
         string s_OutDT = s_DateTime;
         if (s_OutDT.EndsWith("Z", StringComparison.Ordinal))
         {
            s_OutDT = StringUtil.SubstringRange(s_OutDT, 0, s_OutDT.Length - 1) + "'Z'";
         }

         // since .net version 4.0, single T in datetime format string is recognized as Time designator 
         //  so it needs to be quoted like this.
         int i_Tpos = s_OutDT.IndexOf("T", StringComparison.Ordinal);
         // Only the first T is tested, and only when it is not the last character and not already
         // followed by a quote, so a T at the very end, as in GMT, is left for the next step; once
         // the test passes, Replace quotes every T in the string.
         if ((i_Tpos >= 0) && ((i_Tpos + 1) < s_OutDT.Length) && (s_OutDT[i_Tpos + 1] != '\''))
         {
            s_OutDT = s_OutDT.Replace("T", "'T'");
         }

         if (s_OutDT.EndsWith("GMT", StringComparison.Ordinal))
         {
            s_OutDT = StringUtil.SubstringRange(s_OutDT, 0, s_OutDT.Length - 3) + "'GMT'";
         }

         // Change fractional seconds from f to S.
         s_OutDT = s_OutDT.Replace("ffff", "SSSS").Replace("fff", "SSS").Replace(".ff", ".SS").Replace(".f", ".S");

         // Change days from ddd and dddd to EEE and EEEE.
         s_OutDT = s_OutDT.Replace("dddd", "EEEE").Replace("ddd", "EEE");

         // The runs above are replaced longest first, ffff before fff and dddd before ddd, because
         // otherwise dddd would turn into EEEd.
         return s_OutDT;
      }

      /// <summary>
      /// Picks a pattern from the input's length and its ending, a trailing Z or a + or - offset,
      /// and delegates to ParseWithFormat; any other length throws NativeException 202 quoting the
      /// original input. With b_UTC the input is UTCTime with a two-digit year, otherwise
      /// GeneralizedTime with a four-digit year and up to three fractional-second digits.
      /// </summary>
      public static Asn1DateTime ParseAsn1Time(string s_DateTime, bool b_UTC)
      {
         Asn1DateTime dt = null;
         string s_InDT = s_DateTime;

         // Two-digit years above 50 get the prefix 19 and all others 20, so a leading 49 means
         // 2049, 50 means 2050 and 51 means 1951. int.Parse throws its own FormatException if the
         // first two characters are not digits.
         if (b_UTC == true)
         {
            // get 4-digit year
            if (int.Parse(StringUtil.SubstringRange(s_DateTime, 0, 2)) > 50)
            {
               s_DateTime = "19" + s_DateTime;
            }
            else
            {
               s_DateTime = "20" + s_DateTime;
            }

            // Lengths below are measured after the century prefix, so 13 characters is the
            // 11-character UTCTime form without seconds and 15 the form with seconds.
            int i_Len = s_DateTime.Length;

            if (s_DateTime.EndsWith("Z", StringComparison.Ordinal))
            {
               if (i_Len == 13) // YYYYMMddHHmmZ
               {
                  return Asn1DateTime.ParseWithFormat("yyyyMMddHHmmZ", s_DateTime);
               }
               else if (i_Len == 15) // YYYYMMddHHMMssZ
               {
                  return Asn1DateTime.ParseWithFormat("yyyyMMddHHmmssZ", s_DateTime);
               }
               else
               {
                  throw new NativeException(202, "Invalid UTCTime '" + s_InDT + "'");
               }
            }
            else if (s_DateTime.Contains("-") || s_DateTime.Contains("+"))
            {
               // The five-character offset replaces the Z, so each length is the Z form's plus
               // four: "0001011200+0530" has 15 characters and becomes 17 with its prefix.
               if (i_Len == 17) // YYYYMMddmmHHmm-XXxx
               {
                  return Asn1DateTime.ParseWithFormat("yyyyMMddHHmm-XXxx", s_DateTime);
               }
               else if (i_Len == 19) // YYYYMMddmmHHmmss-XXxx
               {
                  return Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss-XXxx", s_DateTime);
               }
               else
               {
                  throw new NativeException(202, "Invalid UTCTime '" + s_InDT + "'");
               }
            }
            // Reached when the text has neither a trailing Z nor a + or -; UTCTime is not accepted
            // without a zone indicator.
            throw new NativeException(202, "Invalid UTCTime '" + s_InDT + "'");
         }

         // Non-UTC
         int i_InDTLen = s_DateTime.Length;
         // Without a sign, length alone picks the pattern, from 11 characters with hours only up
         // to 19 with three fractional digits.
         if ((!s_DateTime.Contains("-")) && (!s_DateTime.Contains("+")))
         {
            if (i_InDTLen == 11) // yyyyMMddHHZ
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHZ", s_DateTime);
            }
            else if (i_InDTLen == 13) // yyyyMMddHHmmZ
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmZ", s_DateTime);
            }
            else if (i_InDTLen == 15) // yyyyMMddHHmmssZ
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmssZ", s_DateTime);
            }
            else if (i_InDTLen == 17) // yyyyMMddHHmmss.fZ
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.fZ", s_DateTime);
            }
            else if (i_InDTLen == 18) // yyyyMMddHHmmss.ffZ 
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.ffZ", s_DateTime);
            }
            else if (i_InDTLen == 19) // yyyyMMddHHmmss.fffZ 
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.fffZ", s_DateTime);
            }
            else
            {
               throw new NativeException(202, "Invalid UTCTime '" + s_InDT + "'");
            }
         }
         else
         {
            // With a + or - the last five characters are the offset, so each length is the Z
            // form's plus four: 15 for hours only up to 23 for three fractional digits.
            if (i_InDTLen == 15) // yyyyMMddHH-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHH-XXxx", s_DateTime);
            }
            else if (i_InDTLen == 17) // yyyyMMddHHmm-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmm-XXxx", s_DateTime);
            }
            else if (i_InDTLen == 19) // yyyyMMddHHmmss-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss-XXxx", s_DateTime);
            }
            else if (i_InDTLen == 21) // yyyyMMddHHmmss.f-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.f-XXxx", s_DateTime);
            }
            else if (i_InDTLen == 22) // yyyyMMddHHmmss.ff-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.ff-XXxx", s_DateTime);
            }
            else if (i_InDTLen == 23) // yyyyMMddHHmmss.fff-XXxx
            {
               dt = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss.fff-XXxx", s_DateTime);
            }
            else
            {
               throw new NativeException(202, "Invalid UTCTime '" + s_InDT + "'");
            }
         }

         return dt;
      }

      /// <summary>
      /// Both forms are printed from the UTC clock value with the Z literal and no fractional
      /// seconds; for UTCTime only the text from index 2 on is kept, dropping the century, so the
      /// 15-character string becomes 13 characters.
      /// </summary>
      public string ToAsn1String(bool b_UTC)
      {
         if (b_UTC)
         {
            return StringUtil.SubstringFrom(ToUtc().Format("yyyyMMddHHmmssZ"), 2);
         }
         else
         {
            return ToUtc().Format("yyyyMMddHHmmssZ");
         }
      }

      public static string NowUsFormatted()
      {
         return FormatCurrent(UsDateTimeFormat);
      }

      /// <summary>
      /// Formats the current local time through FormatDate, so a zzz offset loses its colon:
      /// "+02:00" comes out as "+0200". NowUsFormatted, NowRfcFormatted and FormatDateString all
      /// pass through here.
      /// </summary>
      public static string FormatCurrent(string s_Fmt)
      {
         Asn1DateTime dtNow = new Asn1DateTime();
         return dtNow.Format(s_Fmt);
      }

      /// <summary>
      /// Uses the whole ParseFormats list and asks for the daylight-saving shift done in
      /// ParseDateWithCandidates.
      /// </summary>
      internal static DateTime ParseDate(string s_DateTime)
      {
         return ParseDateInternal(s_DateTime, true);
      }

      internal static DateTime ParseDateInternal(string s_DateTime, bool b_AdjustFromGmTtoLocalTime)
      {
         return ParseDateWithCandidates(s_DateTime, ParseFormats, b_AdjustFromGmTtoLocalTime);
      }

      /// <summary>
      /// Tries DateTime.ParseExact with all candidate patterns; if that fails, a trailing zone
      /// abbreviation is swapped for its numeric offset and parsing is tried once more. Every
      /// failure, including the rethrown first one, lands in the outer catch and becomes
      /// NativeException 202 with a fixed message.
      /// </summary>
      internal static DateTime ParseDateWithCandidates(string s_DateTime, string[] s_DateFormats, bool b_AdjustFromGmTtoLocalTime)
      {
         try
         {
            DateTime dt;
            try
            {
               dt = DateTime.ParseExact(s_DateTime, s_DateFormats, Asn1DateTime.GetFormatInfo(), DateTimeStyles.AllowWhiteSpaces);
            }
            catch (Exception exx)
            {
               // Pairs of abbreviation and offset; the loop steps by two and stops at the first
               // abbreviation, in table order, that ends the upper-cased input, so where one
               // abbreviation is a suffix of another the one listed first wins, and the one-letter
               // Z is tested last. A string ending in "EST" ends in "-05:00" after the swap, which
               // the zzz patterns can read.
               string[] s_TimeZonesRg = { "ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00", "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00", "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00", "AWDT", "+09:00", "AWST", "+08:00", "BAT", "+03:00", "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00", "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30", "CAST", "+09:30", "CAT", "-10:00", "CCT", "+08:00", "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00", "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00", "EDT", "-04:00", "EED", "+03:00", "EET", "+02:00", "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00", "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00", "HDT", "-09:00", "HST", "-10:00", "IDLE", "+12:00", "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30", "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00", "MED", "+02:00", "MET", "+01:00", "MEST", "+02:00", "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00", "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00", "NST", "+06:30", "NZ", "+11:00", "NZST", "+12:00", "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00", "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00", "SAST", "+09:00", "SAT", "+09:00", "SDT", "+10:00", "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00", "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00", "UT", "-00:00", "UTC", "-00:00", "UZ10", "+11:00", "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00", "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00", "ZP5", "+05:00", "ZP6", "+06:00", "Z", "+00:00" };
               bool b_FoundTimeZone = false;
               int i = 0;

               // try known time zone abbreviations
               for (i = 0; i < s_TimeZonesRg.Length; i += 2)
               {
                  if (s_DateTime.ToUpper().EndsWith(s_TimeZonesRg[i], StringComparison.Ordinal))
                  {
                     b_FoundTimeZone = true;
                     break;
                  }
               }

               if (b_FoundTimeZone)
               {
                  // The abbreviation is cut off the original, not upper-cased, string and the
                  // offset appended directly, so any space before the abbreviation stays in front
                  // of the offset.
                  s_DateTime = s_DateTime.Substring(0, s_DateTime.Length - s_TimeZonesRg[i].Length) + s_TimeZonesRg[i + 1];
                  dt = DateTime.ParseExact(s_DateTime, s_DateFormats, Asn1DateTime.GetFormatInfo(), DateTimeStyles.AllowWhiteSpaces);
               }
               else
               {
                  // Rethrown only so the outer catch turns it into the common NativeException.
                  throw exx;
               }
            }

            // adjust time
            if ((b_AdjustFromGmTtoLocalTime == true) && (ByteConstants.IsWindows() == true))
            {
               // Runs only on Windows, only when the caller asked for it and only when
               // RegistryHelper.IsDaylightTimeDisabled() returns false. If the parsed time and the
               // current time lie on different sides of local daylight saving, the result moves
               // one hour: a summer date parsed in winter goes back an hour, a winter date parsed
               // in summer forward. Exceptions in this block are swallowed.
               try
               {
                  if (RegistryHelper.IsDaylightTimeDisabled() == false)
                  {
                     // adjust to local time
                     TimeZoneInfo tz = TimeZoneInfo.Local;
                     if ((tz.IsDaylightSavingTime(dt) == true) && (tz.IsDaylightSavingTime(DateTime.Now) == false))
                     {
                        dt = dt.AddHours(-1);
                     }
                     else if ((tz.IsDaylightSavingTime(dt) == false) && (tz.IsDaylightSavingTime(DateTime.Now) == true))
                     {
                        dt = dt.AddHours(1);
                     }
                  }
               }
               catch
               {
               }
            }

            return dt;
         }
         catch (Exception)
         {
         }

         // Reached only after the outer catch swallowed a failure; the original exception's text
         // is not passed on.
         throw new NativeException(202, "Date string is in an unknown format.");
      }

      /// <summary>
      /// Formats a DateTime object using the supplied string.
      /// </summary>
      internal static string FormatDate(DateTime dt, string s_FmtStr)
      {
         // The cached English format info is used, then the regex drops the colon from any sign,
         // two digits, colon, two digits run, so zzz output "+05:30" becomes "+0530". An invalid
         // format string surfaces as NativeException 202 carrying the framework's message.
         try
         {
            string s_OutDT = dt.ToString(s_FmtStr, Asn1DateTime.GetFormatInfo());

            // remove the colon from the time zone offset
            s_OutDT = RegexHelper.Replace(s_OutDT, "([+-]\\d\\d):(\\d\\d)", "$1$2");

            return s_OutDT;
         }
         catch (Exception e)
         {
            throw new NativeException(202, "Could not parse date format string. (" + e.Message + ")");
         }
      }

      /// <summary>
      /// Removes the first parenthesised comment, such as a trailing "(UTC)", then parses the rest
      /// with DateTime.Parse under the current culture rather than the cached format info, converts
      /// to local time and prints it in UsDateTimeFormat without a zone. Only one pair is removed
      /// and only when ')' follows '('; a parse failure escapes as the framework's FormatException.
      /// </summary>
      internal static string NormalizeDateString(string email_date_hdr)
      {
         string s_dt_cleaned = email_date_hdr;
         int parens_start = s_dt_cleaned.IndexOf('(');
         int parens_end = s_dt_cleaned.IndexOf(')');
         if (parens_start > -1 && parens_end > parens_start)
         {
            s_dt_cleaned = s_dt_cleaned.Substring(0, parens_start) + s_dt_cleaned.Substring(parens_end + 1);
         }

         Asn1DateTime dt_Temp = new Asn1DateTime(DateTime.Parse(s_dt_cleaned));
         dt_Temp = dt_Temp.ToLocal();
         return dt_Temp.FormatZoned(UsDateTimeFormat);
      }


      public static string NowRfcFormatted()
      {
         return FormatCurrent(RfcFullYearFormat);
      }

      public static string FormatDateString(string s_format)
      {
         return FormatCurrent(s_format);
      }

      /// <summary>
      /// Hours is the whole-hour part of the offset, so +05:30 gives 5 and -03:30 gives -3, while
      /// GetUtcOffsetMinutes uses TotalMinutes and gives 330 and -210.
      /// </summary>
      public static int GetUtcOffsetHours(DateTime dt)
      {
         return TimeZoneInfo.Local.GetUtcOffset(IsEmptyDateTime(dt) ? DateTime.Now : dt).Hours;
      }

      public static int GetUtcOffsetMinutes(DateTime dt)
      {
         return (int)TimeZoneInfo.Local.GetUtcOffset(IsEmptyDateTime(dt) ? DateTime.Now : dt).TotalMinutes;
      }

      public static Asn1DateTime Now()
      {
         Asn1DateTime dt = new Asn1DateTime();
         return dt;
      }

      /// <summary>
      /// Now has Local kind and no explicit zone, so ToUtc takes the ToUniversalTime path and the
      /// result also carries no explicit zone.
      /// </summary>
      public static Asn1DateTime NowUtc()
      {
         return Asn1DateTime.Now().ToUtc();
      }

      /// <summary>
      /// An explicit zone wins; otherwise Utc-kind values use UTC and both Local and Unspecified
      /// values use the local zone.
      /// </summary>
      private TimeZoneInfo GetTimeZone()
      {
         if (_timeZone == null)
         {
            if (_value.Kind == DateTimeKind.Utc)
            {
               return TimeZoneInfo.Utc;
            }
            return TimeZoneInfo.Local;
         }
         return _timeZone;
      }

      /// <summary>
      /// Offset of that zone at _value itself, so for the local zone daylight saving on that date
      /// counts; FormatOffset turns it into text.
      /// </summary>
      private int GetOffsetMilliseconds()
      {
         return (int)(GetTimeZone().GetUtcOffset(_value)).TotalMilliseconds;
      }

      /// <summary>
      /// Captures DateTime.Now with Local kind and no explicit zone; ToUtc and ToLocal also start
      /// from this and then overwrite the fields.
      /// </summary>
      public Asn1DateTime() : this(DateTime.Now)
      {

      }

      /// <summary>
      /// The DateTime is kept as given; with _timeZone null its Kind decides which zone it is read
      /// in.
      /// </summary>
      public Asn1DateTime(DateTime dt)
      {
         _value = dt;
         _timeZone = null; // default .NET uses local timezone
      }


      /// <summary>
      /// The pattern may end in a zone token that DateTime.ParseExact never sees. "zzz" is first
      /// rewritten to "-XXxx", which takes the input's last five characters as an offset such as
      /// "+0530"; "-XX:xx" takes six, such as "+05:30", and removes the colon; "Z" or "GMT" is
      /// stripped from the pattern, and from the input when present there, and marks the result
      /// UTC. The rest is parsed exactly with surrounding white space allowed, and any failure
      /// becomes NativeException 202 quoting the original input.
      /// </summary>
      public static Asn1DateTime ParseWithFormat(string s_Fmt, string s_DateTime)
      {
         string s_Dt = s_DateTime;

         string s__ = s_Fmt;
         if (s__.EndsWith("zzz", StringComparison.Ordinal)) s__ = StringUtil.SubstringRange(s__, 0, s__.Length - 3) + "-XXxx";

         string s_Zone = "";
         bool b_HasZ = false;
         Asn1DateTime dtResult = null;
         if (s__.EndsWith("-XXxx", StringComparison.Ordinal))
         {
            s__ = s__.Substring(0, s__.Length - 5);
            s_Zone = s_DateTime.Substring(s_DateTime.Length - 5);
            s_DateTime = s_DateTime.Substring(0, s_DateTime.Length - 5);
         }
         else if (s__.EndsWith("-XX:xx", StringComparison.Ordinal))
         {
            s__ = s__.Substring(0, s__.Length - 6);
            s_Zone = s_DateTime.Substring(s_DateTime.Length - 6).Replace(":", "");
            s_DateTime = s_DateTime.Substring(0, s_DateTime.Length - 6);
         }
         else if (s__.EndsWith("Z", StringComparison.Ordinal))
         {
            if (s_DateTime.EndsWith("Z", StringComparison.Ordinal))
            {
               s_DateTime = s_DateTime.Substring(0, s_DateTime.Length - 1);
            }
            s__ = s__.Substring(0, s__.Length - 1);
            b_HasZ = true;
         }
         else if (s__.EndsWith("GMT", StringComparison.Ordinal))
         {
            if (s_DateTime.EndsWith("GMT", StringComparison.Ordinal))
            {
               s_DateTime = s_DateTime.Substring(0, s_DateTime.Length - 3).Trim();
            }
            s__ = s__.Substring(0, s__.Length - 3).Trim();
            b_HasZ = true;
         }

         try
         {
            dtResult = new Asn1DateTime(DateTime.ParseExact(s_DateTime, s__, Asn1DateTime.GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces));
         }
         catch (Exception)
         {
            throw new NativeException(202, "Failed to parse date string '" + s_Dt + "'");
         }

         // A Z or GMT result gets the UTC zone, so ToUtc and ToDateTimeValue read the parsed clock
         // time as UTC whatever its Kind.
         if (b_HasZ)
         {
            dtResult._timeZone = TimeZoneInfo.Utc;
         }
         else if (s_Zone.Length > 0)
         {
            // The sign comes from the first character, and only '-' negates; hours come from the
            // next two characters and minutes from the last two: "+0530" gives 5*60+30 = 330
            // minutes, "-0330" gives -210. A fixed-offset zone named after the text is created,
            // but when its base offset equals the local one the local zone takes its place, so
            // local daylight-saving rules then apply. If the digits do not parse, _timeZone stays
            // null and the value is read by its Kind.
            try
            {
               int hours = int.Parse(s_Zone.Substring(1, 2));
               int mins = int.Parse(s_Zone.Substring(3, 2));
               bool b_Neg = (s_Zone[0] == '-');
               mins = hours * 60 + mins;
               if (b_Neg)
               {
                  mins = -mins;
               }
               dtResult._timeZone = TimeZoneInfo.CreateCustomTimeZone(s_Zone, TimeSpan.FromMinutes(mins), s_Zone, s_Zone);
               if (dtResult._timeZone.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset)
               {
                  dtResult._timeZone = TimeZoneInfo.Local;
               }
            }
            catch (Exception)
            {
               // leave dt local.
            }
         }


         return dtResult;
      }

      public static string FormatValue(DateTime dt, string s_Fmt)
      {
         Asn1DateTime dt2 = new Asn1DateTime(dt);
         return dt2.FormatWithOffset(s_Fmt);
      }

      /// <summary>
      /// Mirrors the zone tokens of ParseWithFormat. "zzz" and "-XXxx" are cut from the pattern and
      /// FormatOffset is appended without its colon, "-XX:xx" appends it with the colon, and a
      /// trailing Z stays in the pattern, printed literally, while the UTC clock value is
      /// formatted. A +05:30 value with "yyyyMMddHHmmss-XXxx" ends in "+0530". Any exception
      /// becomes NativeException 202.
      /// </summary>
      private string FormatWithOffset(string s_Fmt)
      {
         string s__ = s_Fmt;
         if (s__.EndsWith("zzz", StringComparison.Ordinal)) s__ = StringUtil.SubstringRange(s__, 0, s__.Length - 3) + "-XXxx";

         try
         {
            DateTime dt = ToDateTimeValue();
            string s_UseTz = "";

            if (s__.EndsWith("-XXxx", StringComparison.Ordinal))
            {
               s__ = StringUtil.SubstringRange(s__, 0, s__.Length - 5);
               s_UseTz = FormatOffset().Replace(":", "");
            }
            else if (s__.EndsWith("-XX:xx", StringComparison.Ordinal))
            {
               s__ = StringUtil.SubstringRange(s__, 0, s__.Length - 6);
               s_UseTz = FormatOffset();
            }
            else if (s__.EndsWith("Z", StringComparison.Ordinal))
            {
               dt = ToUtc().ToDateTimeValue();
            }

            return dt.ToString(s__, Asn1DateTime.GetFormatInfo()) + s_UseTz;
         }
         catch (Exception)
         {
            throw new NativeException(202, "Could not parse date format string.");
         }
      }

      /// <summary>
      /// Parses with ParseDate, so a string matching no ParseFormats pattern throws NativeException
      /// 202, the daylight-saving shift may apply and no explicit zone is kept.
      /// </summary>
      public Asn1DateTime(string s_DateTime) : this(Asn1DateTime.ParseDate(s_DateTime))
      {

      }

      /// <summary>
      /// Counts milliseconds from the Unix epoch in UTC and stores the result as local time with no
      /// explicit zone; 0 gives the local clock reading at the epoch, and negative values fall
      /// before it.
      /// </summary>
      public Asn1DateTime(long ms)
      {
         DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
         d = d.AddMilliseconds(ms);
         _value = d.ToLocalTime();
      }

      /// <summary>
      /// Copies both fields from ParseWithFormat, so the zone read from the string is kept.
      /// </summary>
      public Asn1DateTime(string s_DateTime, string s_Fmt)
      {
         Asn1DateTime t = Asn1DateTime.ParseWithFormat(s_Fmt, s_DateTime);
         this._value = t._value;
         this._timeZone = t._timeZone;
      }


      /// <summary>
      /// Prints the US pattern through Format, so the clock time appears without any zone.
      /// </summary>
      public override string ToString()
      {
         return Format(UsDateTimeFormat);
      }

      public string Format(string s_DtFmt)
      {
         return FormatDate(ToDateTimeValue(), s_DtFmt);
      }

      public string FormatZoned(string s_DtFmt)
      {
         return FormatWithOffset(s_DtFmt);
      }

      /// <summary>
      /// With an explicit zone the result is tagged by comparing base offsets, which ignore
      /// daylight saving: a match with the local offset gives the clock time as Local and a match
      /// with UTC gives it as Utc. The local test runs first, so where the local base offset is
      /// zero a UTC zone also comes back Local. Any other zone, such as +05:30 on a +01:00 machine,
      /// goes through ToUtc, whose copy carries the UTC zone, so the recursive call ends in one of
      /// the first two branches.
      /// </summary>
      public DateTime ToDateTimeValue()
      {
         if (_timeZone != null)
         {
            if (_timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes)
            {
               if (_value.Kind == DateTimeKind.Local)
               {
                  return _value;
               }
               else
               {
                  return DateTime.SpecifyKind(this._value, DateTimeKind.Local);
               }
            }
            else if (_timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes)
            {
               if (_value.Kind == DateTimeKind.Utc)
               {
                  return _value;
               }
               return DateTime.SpecifyKind(this._value, DateTimeKind.Utc);
            }

            return ToUtc().ToDateTimeValue();
         }

         return _value;
      }

      public long ToUnixMilliseconds()
      {
         // ComputeUnixMilliseconds ignores Kind, so the value is converted to UTC clock time
         // first.
         return ToUtc().ComputeUnixMilliseconds();
      }

      /// <summary>
      /// DateTime subtraction ignores Kind, so the stored clock reading is measured as if it were
      /// UTC: one second past the epoch gives 1000, and the cast to long drops ticks below a
      /// millisecond.
      /// </summary>
      public long ComputeUnixMilliseconds()
      {
         System.DateTime Jan11970 = new System.DateTime(1970, 1, 1, 0, 0, 0);
         TimeSpan t = _value - Jan11970;
         return (long)t.TotalMilliseconds;
      }

      /// <summary>
      /// Goes through ToUtc, so an explicit zone is honoured; with none, Unspecified counts as local.
      /// </summary>
      public string FormatUtc(string s_Fmt)
      {
         // Tagging the UTC copy with Utc kind makes a zzz specifier print "+00:00", which
         // FormatDate shortens to "+0000".
         return FormatDate(DateTime.SpecifyKind(ToUtc()._value, DateTimeKind.Utc), s_Fmt);
      }

      /// <summary>
      /// Returns a new instance and leaves this one unchanged. Without a zone the framework
      /// conversion is used, which counts Unspecified as local; with a zone, that zone's offset is
      /// subtracted from the clock time and the copy is tagged with the UTC zone, so 12:00 at
      /// +05:30 becomes 06:30.
      /// </summary>
      public Asn1DateTime ToUtc()
      {
         Asn1DateTime cln = new Asn1DateTime();
         if (_timeZone == null)
         {
            cln._value = _value.ToUniversalTime();
         }
         else
         {
            DateTime dtm = DateTime.SpecifyKind(_value, DateTimeKind.Unspecified);
            cln._value = dtm.AddMinutes(-GetOffsetMinutes());
            cln._timeZone = TimeZoneInfo.Utc;
         }
         return cln;
      }

      /// <summary>
      /// Returns a new instance. Without a zone DateTime.ToLocalTime is used, which counts an
      /// Unspecified value as UTC, unlike ToUtc, which counts it as local; with a zone the value
      /// goes through ToUtc, is tagged Utc, converted and given the local zone.
      /// </summary>
      public Asn1DateTime ToLocal()
      {
         Asn1DateTime cln = new Asn1DateTime();
         if (_timeZone == null)
         {
            cln._value = _value.ToLocalTime();
         }
         else
         {
            Asn1DateTime utc = ToUtc();
            cln._value = DateTime.SpecifyKind(utc._value, DateTimeKind.Utc).ToLocalTime();
            cln._timeZone = TimeZoneInfo.Local;
         }
         return cln;
      }

      /// <summary>
      /// Without a zone the offset follows Kind: 0 for Utc, the local offset at the value for
      /// Local, and for Unspecified the local offset at the current moment rather than at the
      /// value. With a zone the Kind is cleared first so the zone reads the value as its own clock
      /// time instead of converting from a Local or Utc tag.
      /// </summary>
      private int GetOffsetMinutes()
      {
         if (_timeZone == null)
         {
            if (_value.Kind == DateTimeKind.Utc)
            {
               return 0;
            }
            else if (_value.Kind == DateTimeKind.Local)
            {
               return (int)TimeZoneInfo.Local.GetUtcOffset(_value).TotalMinutes;
            }
            else
            {
               return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
            }
         }
         else
         {
            DateTime dtm = DateTime.SpecifyKind(_value, DateTimeKind.Unspecified);
            return (int)_timeZone.GetUtcOffset(dtm).TotalMinutes;
         }
      }

      /// <summary>
      /// Splits the absolute offset into whole hours and leftover minutes, each padded to two
      /// digits, with the sign in front: 19800000 ms gives "+05:30", and -12600000 ms is negated to
      /// 3 h 30 min and gives "-03:30". A zero offset gives "+00:00".
      /// </summary>
      public string FormatOffset()
      {
         int a_OffsetMs = GetOffsetMilliseconds();
         int tzHours, tzMins;

         if (a_OffsetMs >= 0)
         {
            tzHours = a_OffsetMs / 3600000;
            tzMins = ((a_OffsetMs % 3600000) / 60000);
            string tzSign = "+";
            string tzHoursStr;
            if (tzHours >= 10)
            {
               tzHoursStr = (tzHours.ToString() ?? "");
            }
            else
            {
               tzHoursStr = "0" + tzHours.ToString();
            }

            string tzColon = ":";
            string tzMinsStr;
            if (tzMins >= 10)
            {
               tzMinsStr = (tzMins.ToString() ?? "");
            }
            else
            {
               tzMinsStr = "0" + tzMins.ToString();
            }

            return tzSign + tzHoursStr + tzColon + tzMinsStr;
         }
         else
         {
            a_OffsetMs = -a_OffsetMs;
            tzHours = a_OffsetMs / 3600000;
            tzMins = ((a_OffsetMs % 3600000) / 60000);
            string tzSign = "-";
            string tzHoursStr;
            if (tzHours >= 10)
            {
               tzHoursStr = (tzHours.ToString() ?? "");
            }
            else
            {
               tzHoursStr = "0" + tzHours.ToString();
            }

            string tzColon = ":";
            string tzMinsStr;
            if (tzMins >= 10)
            {
               tzMinsStr = (tzMins.ToString() ?? "");
            }
            else
            {
               tzMinsStr = "0" + tzMins.ToString();
            }

            return tzSign + tzHoursStr + tzColon + tzMinsStr;
         }
      }

      /// <summary>
      /// The getters read _value's clock fields directly without converting, so they report time in
      /// whatever zone the value is stored in.
      /// </summary>
      public int GetDay()
      {
         return _value.Day;
      }

      /// <summary>
      /// Sunday is 0 and Saturday 6.
      /// </summary>
      public int GetDayOfWeek()
      {
         return (int)_value.DayOfWeek;
      }

      public int GetDayOfYear()
      {
         return _value.DayOfYear;
      }

      public int GetHour()
      {
         return _value.Hour;
      }

      /// <summary>
      /// Same value as GetHour, 0 to 23.
      /// </summary>
      public int GetHourOfDay()
      {
         return _value.Hour;
      }

      public int GetMillisecond()
      {
         return  _value.Millisecond;
      }

      public int GetMinute()
      {
         return _value.Minute;
      }

      public int GetMonth()
      {
         return _value.Month;
      }

      public int GetSecond()
      {
         return _value.Second;
      }

      public int GetYear()
      {
         return _value.Year;
      }

      // Manipulation
      public Asn1DateTime AddDays(int iDays)
      {
         // The Add methods change this instance in place and return it for chaining; the explicit
         // zone is untouched, so the offset stays the same. DateTime arithmetic throws
         // ArgumentOutOfRangeException if the result leaves its year range.
         _value = _value.AddDays(iDays);
         return this;
      }

      public Asn1DateTime AddHours(int iHours)
      {
         _value = _value.AddHours(iHours);
         return this;
      }

      public Asn1DateTime AddMilliseconds(long iMS)
      {
         _value = _value.AddMilliseconds(iMS);
         return this;
      }

      public Asn1DateTime AddMinutes(int iMins)
      {
         // TimeSpan accepts counts past 59 and carries them, so 90 minutes adds 1 h 30 min.
         _value += new TimeSpan(0, iMins, 0);
         return this;
      }

      public Asn1DateTime AddMonths(int iMonths)
      {
         // The day is clamped to the target month's length: day 31 plus one month into a 30-day
         // month gives day 30.
         _value = _value.AddMonths(iMonths);
         return this;
      }

      public Asn1DateTime AddSeconds(int iSecs)
      {
         _value += new TimeSpan(0, 0, iSecs);
         return this;
      }

      public Asn1DateTime AddYears(int iYears)
      {
         // Day 29 of February plus one year lands on day 28 in a non-leap year.
         _value = _value.AddYears(iYears);
         return this;
      }

      // Comparison
      public int CompareTo(Asn1DateTime dt)
      {
         // Both sides go through ToUtc first, so the same instant stored in different zones
         // compares equal, and differences below one millisecond are lost.
         long a = this.ToUnixMilliseconds();
         long b = dt.ToUnixMilliseconds();
         if (a < b)
         {
            return -1;
         }
         else if (a > b)
         {
            return 1;
         }

         return 0;         
      }

      /// <summary>
      /// Candidate patterns for DateTime.ParseExact, which accepts the input if any one of them
      /// matches. The single letters are standard patterns resolved through the cached format info,
      /// so their shape depends on whether it is invariant or en-US. Here "zzz" is the framework's
      /// own offset specifier, not the five-character token of ParseWithFormat, while "zz" and "z"
      /// accept an offset given in hours only.
      /// </summary>
      public static string[] ParseFormats = {
         RfcShortYearFormat,
         RfcFullYearFormat,
         RfcShortYearNoDayFormat,
         RfcFullYearNoDayFormat,
         UsDateTimeFormat,

         "ddd, d MMM yy HH:mm:ss zz",
         "ddd, d MMM yyyy HH:mm:ss zz",
         RfcShortYearFormat,
         RfcFullYearFormat,
         "ddd, d MMM yy HH:mm:ss z",
         "ddd, d MMM yyyy HH:mm:ss z",
         "ddd, dd MMM yyyy HH:mm:ss 'GMT'",

         "dddd, MMMM dd, yyyy h:mm:ss tt",
         "dddd, MMMM dd yyyy h:mm tt",

         "R",     // RFC1123 format
         "s",     // sortable format
         "U",     // universal full date and time
         "u",     // universal sortable format

         "G",     // General (short date, long time)
         "g",     // General (short date, short time)

         "F",     // Full Date Long Time
         "f",     // Full Date Short Time

         "yyMMddHHmmssZ",
         "yyyyMMddHHmmssZ",
         "yyMMddHHmmsszzzz",
         "yyyyMMddHHmmsszzzz",
         CompactUtcFormat,

         DashedDateFormat,
         "yyyy'-'MM'-'dd HH':'mm':'ss",
         "MMM dd yyyy HH:mm:ss",
      };

      /// <summary>
      /// Filled once by GetFormatInfo and reused by every parse and format call.
      /// </summary>
      private static DateTimeFormatInfo _formatInfo = null;
      /// <summary>
      /// Zero ticks, the earliest DateTime; IsEmptyDateTime compares against it.
      /// </summary>
      private static DateTime _emptyDateTime = new DateTime(0);

   }
}
