/*
 * Holds a DateTime together with an optional TimeZoneInfo, and converts between that value and
 * text in several fixed layouts, including two-digit-year and four-digit-year ASN.1 time strings.
 * Text comes in through ParseDateFormats, which tries every entry of ParseFormats and retries once
 * after swapping a trailing zone abbreviation for a numeric offset, or through ParseWithFormat,
 * which strips a trailing -XXxx, -XX:xx, Z or GMT marker before ParseExact and keeps the zone on
 * the side. Output goes through ToDateTime, ToUtc and GetOffsetString, which resolve the stored
 * wall-clock value against the kept zone or, without one, against the value's Kind. The Add
 * methods change the instance and return it, while ToUtc and ToLocal build new instances. One
 * lazily cached format provider is shared by every parse and format call.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;



namespace NamedPipes
{
internal class FlexibleDateTime
{
  #region "Constants"
  /// <summary>
  /// Used by ToString, CurrentUsString and ParseLooseDate, and also listed in ParseFormats, so text
  /// written this way can be parsed back.
  /// </summary>
  public const string UsFormat = "MM/dd/yyyy HH:mm:ss";
  public const string RfcShortFormat = "ddd, d MMM yy HH:mm:ss zzz";
  public const string RfcFormat = "ddd, d MMM yyyy HH:mm:ss zzz";
  public const string RfcShortYearFormat = "d MMM yy HH:mm:ss zzz";
  public const string RfcLongYearFormat = "d MMM yyyy HH:mm:ss zzz";
  public const string DashedDateFormat = "dd-MMM-yyyy HH:mm:ss";
  public const string CompactFractionFormat = "yyyyMMddHHmmssffff";
  public const string IsoUtcFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
  #endregion

  #region "Private Variables"
  /// <summary>
  /// Filled on first use by GetFormatInfo and then shared by all instances, so every parse and
  /// format uses the same culture rules.
  /// </summary>
  private static DateTimeFormatInfo formatInfo = null;
  private DateTime dateValue;
  /// <summary>
  /// Zero ticks; IsEmptyDate compares ticks only, so a zero-tick value of any Kind counts as empty.
  /// </summary>
  private static DateTime emptyDate = new DateTime((long)0);
  /// <summary>
  /// Null means the zone follows dateValue.Kind, as GetTimeZone shows: UTC for Utc values and the
  /// machine zone otherwise.
  /// </summary>
  private TimeZoneInfo timeZone;
  #endregion

  #region "Static"
  /// <summary>
  /// Returns invariant-culture date rules when the runtime's globalization-invariant switch is on,
  /// and en-US rules otherwise, so month and day names in the formats parse the same on every
  /// machine.
  /// </summary>
  private static System.Globalization.DateTimeFormatInfo GetFormatInfo()
  {
    if (formatInfo == null)
    {
      // TryGetSwitch returns false when the switch is not set, which leads to the en-US branch.
      bool invariantMode = false;
      if (AppContext.TryGetSwitch("System.Globalization.Invariant", out invariantMode)
		  && invariantMode)
      {
        formatInfo = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat;
      }
      else
      {
        formatInfo = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
      }
    }
    return formatInfo;
  }
  /// <summary>
  /// Returns a boxed DateTime, or null on any failure, including null input. Unlike
  /// ParseDateFormats it makes no second try with a zone abbreviation swapped out.
  /// </summary>
  internal static Object ParseOrNull(string sValue)
  {
    try
    {
      return DateTime.ParseExact(sValue, ParseFormats, GetFormatInfo(), DateTimeStyles.AllowWhiteSpaces);
    }
    catch
    {
      return null;
    }
  }
  private static bool IsEmptyDate(DateTime dUtc) {
    return (dUtc == emptyDate);
  }
  /// <summary>
  /// Turns a .NET pattern into the Java style. Example: "yyyy-MM-ddTHH:mm:ss.fffZ" ends in Z and
  /// becomes "...fff'Z'", its T is followed by H so every T is quoted, and fff becomes SSS, giving
  /// "yyyy-MM-dd'T'HH:mm:ss.SSS'Z'".
  /// </summary>
  private static string ToJavaDateFormat(string sDotNetDateFormat) {
    string sDt = sDotNetDateFormat;
    // Change all 'Z' to quoted value
    if (sDt.EndsWith("Z", StringComparison.Ordinal))
      sDt = sDt.Substring(0, sDt.Length - 1) + "'Z'";
    // Quote all single 'T' letters between numbers
    int nIdx = sDt.IndexOf("T", StringComparison.Ordinal);
    // Only the first T is checked. When it is already followed by a quote, nothing is replaced, so
    // quoting is not applied twice.
    if (nIdx >= 0 && nIdx+1 < sDt.Length && sDt[nIdx+1] != '\'')
      sDt = sDt.Replace("T", "'T'");
    // Quote ending GMT
    if (sDt.EndsWith("GMT", StringComparison.Ordinal))
      sDt = sDt.Substring(0, sDt.Length - 3) + "'GMT'";
    // Microseconds notations
    sDt = sDt.Replace("ffff", "SSSS").Replace("fff", "SSS").Replace(".ff", ".SS").Replace(".f", ".S");
    // Days of Week notations
    sDt = sDt.Replace("dddd", "EEEE").Replace("ddd", "EEE");
    return sDt;
  }
  /// <summary>
  /// With bUTC the input has a two-digit year, which gets a century first: a year above 50 gets
  /// "19" and 50 or below gets "20". For example "230115123045Z" becomes "20230115123045Z", whose
  /// length of 15 selects yyyyMMddHHmmssZ. The lengths checked below are counted after this prefix.
  /// </summary>
  public static FlexibleDateTime ParseAsn1Time(string sValue, bool bUTC) {
    string sOriginal = sValue;
    int len;
    if (bUTC) {
      // A value shorter than two characters or with non-digits at the start throws from int.Parse,
      // not as a MailException.
      if (int.Parse(sValue.Substring(0, 2)) > 50) {
        sValue = "19" + sValue;
      }
      else {
        sValue = "20" + sValue;
      }
      len = sValue.Length;
      // Z form: 13 characters means minutes precision, and 15 characters includes seconds.
      if (sValue.EndsWith("Z", StringComparison.Ordinal)) {
        if (len == 13)
          return ParseWithFormat("yyyyMMddHHmmZ", sValue);
        else if (len == 15)
          return ParseWithFormat("yyyyMMddHHmmssZ", sValue);
        else
          throw new MailException(202, "Invalid UTCTime '" + sOriginal + "'");
      }
      else if ((sValue.IndexOf("-", StringComparison.Ordinal) > -1) || (sValue.IndexOf("+", StringComparison.Ordinal) > -1)) {
        // Offset form: 12 digits plus a five-character offset such as "+0130" gives 17, and with
        // seconds it gives 19.
        if (len == 17)
          return ParseWithFormat("yyyyMMddHHmm-XXxx", sValue);
        else if (len == 19)
          return ParseWithFormat("yyyyMMddHHmmss-XXxx", sValue);
        else
          throw new MailException(202, "Invalid UTCTime '" + sOriginal + "'");
      }
      else
        throw new MailException(202, "Invalid UTCTime '" + sOriginal + "'");
    }
    else {
      // Without bUTC the year already has four digits, so there is no prefix. Fractional seconds
      // of one to three digits add two to four characters, the dot included.
      len = sValue.Length;
      // The date digits contain no sign, so any '-' or '+' marks a numeric offset.
      if ((sValue.IndexOf("-", StringComparison.Ordinal) == -1) && (sValue.IndexOf("+", StringComparison.Ordinal) == -1)) {
        if (len == 11)
          return ParseWithFormat("yyyyMMddHHZ", sValue);
        else if (len == 13)
          return ParseWithFormat("yyyyMMddHHmmZ", sValue);
        else if (len == 15)
          return ParseWithFormat("yyyyMMddHHmmssZ", sValue);
        else if (len == 17)
          return ParseWithFormat("yyyyMMddHHmmss.fZ", sValue);
        else if (len == 18)
          return ParseWithFormat("yyyyMMddHHmmss.ffZ", sValue);
        else if (len == 19)
          return ParseWithFormat("yyyyMMddHHmmss.fffZ", sValue);
        else
          throw new MailException(202, "Invalid UTCTime '" + sOriginal + "'");
      }
      else {
        // Example: "20230115123045.5+0130" has 21 characters and is read with
        // "yyyyMMddHHmmss.f-XXxx", so it keeps a +01:30 zone.
        if (len == 15)
          return ParseWithFormat("yyyyMMddHH-XXxx", sValue);
        else if (len == 17)
          return ParseWithFormat("yyyyMMddHHmm-XXxx", sValue);
        else if (len == 19)
          return ParseWithFormat("yyyyMMddHHmmss-XXxx", sValue);
        else if (len == 21)
          return ParseWithFormat("yyyyMMddHHmmss.f-XXxx", sValue);
        else if (len == 22)
          return ParseWithFormat("yyyyMMddHHmmss.ff-XXxx", sValue);
        else if (len == 23)
          return ParseWithFormat("yyyyMMddHHmmss.fff-XXxx", sValue);
        else
          throw new MailException(202, "Invalid UTCTime '" + sOriginal + "'");
      }
    }
  }

  /// <summary>
  /// Formats the UTC value with a literal trailing Z, for example "20230115123045Z". With bUTC,
  /// that text is passed to StringHelper.SubstringFrom with 2, which gives the two-digit-year form
  /// that ParseAsn1Time reads back.
  /// </summary>
  public string ToAsn1Time(bool bUTC)
  {
    if (bUTC) {
      return StringHelper.SubstringFrom( ToUtc().Format("yyyyMMddHHmmssZ"), 2);
    }
    else {
      return ToUtc().Format("yyyyMMddHHmmssZ");
    }
  }

  public static string CurrentUsString() {
    return FormatNow(UsFormat);
  }

  /// <summary>
  /// Builds an instance from the current local time and formats it through Format.
  /// </summary>
  public static string FormatNow(string sDateFormat) {
    FlexibleDateTime eDate = new FlexibleDateTime();
    return eDate.Format(sDateFormat);
  }


  #endregion

  #region Static Methods
  /// <summary>
  /// Passes reverse as true, so the daylight-saving shift in ParseDateFormats can apply.
  /// </summary>
  internal static DateTime ParseDate(string sDate) {
    return ParseDateLenient(sDate, true);
  }
  internal static DateTime ParseDateLenient(string sDate, bool reverse)
  {
    return ParseDateFormats(sDate, ParseFormats, reverse);
  }
  /// <summary>
  /// Any failure in either parse attempt ends in MailException 202, because the outer catch drops
  /// the original exception. When the text carries an offset, ParseExact returns the moment
  /// converted to local time.
  /// </summary>
  internal static DateTime ParseDateFormats(string sDate, string[] formats, bool reverse)
  {
    try {
      DateTime dt;
      try {
        dt = DateTime.ParseExact(sDate,
                                 formats,
                                 GetFormatInfo(),
                                 System.Globalization.DateTimeStyles.AllowWhiteSpaces);
      }
      catch (Exception e) {
        // The TZ format is not supported (such as HKT) so we can replace it with the +xx:00 value
        string[] rx = new string[] {
          "ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00",
          "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00",
          "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00",
          "AWDT", "+09:00", "AWST", "+08:00", "BAT", "+03:00",
          "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00",
          "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30",
          "CAST", "+09:30", "CAT", "-10:00", "CCT", "+08:00",
          "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00",
          "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00",
          "EDT", "-04:00", "EED", "+03:00", "EET", "+02:00",
          "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00",
          "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00",
          "HDT", "-09:00", "HST", "-10:00", "IDLE", "+12:00",
          "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30",
          "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00",
          "MED", "+02:00", "MET", "+01:00", "MEST", "+02:00",
          "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00",
          "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00",
          "NST", "+06:30", "NZ", "+11:00", "NZST", "+12:00",
          "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00",
          "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00",
          "SAST", "+09:00", "SAT", "+09:00", "SDT", "+10:00",
          "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00",
          "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00",
          "UT", "-00:00", "UTC", "-00:00", "UZ10", "+11:00",
          "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00",
          "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00",
          "ZP5", "+05:00", "ZP6", "+06:00", "Z", "+00:00",
        };
        // Check for TZ (at the end)
        bool bDone = false;
        // The table holds pairs: even indexes are abbreviations and the next index is the offset
        // that replaces them.
        int i = 0;
        int nBest = 0;
        for (i = 0; i < rx.Length; i += 2) {
          // Every suffix in the table is tried and the longest match wins, so "SAST" is not
          // taken for the shorter "AST".
          if (sDate.ToUpper().EndsWith(rx[i], StringComparison.Ordinal)
              && (!bDone || rx[i].Length > rx[nBest].Length)) {
            bDone = true;
            nBest = i;
          }
        }
        // nBest is still 0 when nothing matched, so rx[i] is used only under bDone.
        i = nBest;
        if (bDone) {
          // Example: "Mon, 15 Jan 2024 10:00:00 EST" becomes "Mon, 15 Jan 2024 10:00:00 -05:00",
          // which RfcFormat's zzz accepts. The match ignores case, and the cut uses the length of
          // the table entry.
          sDate = sDate.Substring(0, sDate.Length - rx[i].Length) + rx[i+1];
          dt = DateTime.ParseExact(sDate,
            formats,
            GetFormatInfo(),
            DateTimeStyles.AllowWhiteSpaces);
        }
        else {
          // Rethrows the first ParseExact failure. The outer catch turns it into the generic
          // MailException.
          throw e;
        }
      }
      // Runs only when reverse is set and FipsState._KEb() returns true.
      if (reverse && FipsState._KEb()) {
        // We need to adjust the time for daylight savings
        try {
          // Shifts by one hour when the parsed date and the current moment are on different sides
          // of local daylight saving time. For example, a July date read in January loses an hour.
          // Any exception in this block is swallowed, and dt is returned unshifted.
          if (RegistryHelper.IsDaylightTimeDisabled() == false) {
            // Adjust time if daylight savings
            TimeZoneInfo tz = TimeZoneInfo.Local;
            if (tz.IsDaylightSavingTime(dt) && tz.IsDaylightSavingTime(DateTime.Now) == false) {
              dt = dt.AddHours(-1);
            }
            else if (tz.IsDaylightSavingTime(dt) == false && tz.IsDaylightSavingTime(DateTime.Now) == true) {
              dt = dt.AddHours(1);
            }
          }
        }
        catch {
        }
      }
      return dt;
    }
    catch (Exception ) {
    }
    // Reached only through the outer catch, because every successful path returns above.
    throw new MailException(202, "Date string is in an unknown format.");
  }
  /// <summary>
  ///   Formats the given date.
  /// </summary>
  /// <param name="date">Date object to format</param>
  /// <param name="format">The formatting string</param>
  internal static String FormatDate(DateTime date, String format)
  {
    try {
      // Uses the shared provider, so names and separators do not depend on the current thread
      // culture.
      string result = date.ToString(format, GetFormatInfo());
    	// Remove the colon from the timezone (+xx:xx becomes +xxxx)
      result = AeadCipher.RegexPattern.ReplacePattern(result, "([+-]\\d\\d):(\\d\\d)", "$1$2");
      return result;
    }
    catch (Exception ex) {
      // Any format error, such as an invalid pattern, comes out as MailException 202.
      throw new MailException(202, "Could not parse date format string. (" + ex.Message + ")");
    }
  }
  /// <summary>
  /// Drops the first parenthesised comment, for example "(PST)" in "Mon, 15 Jan 2024 10:00:00 -0800
  /// (PST)". It then parses the rest with DateTime.Parse under the current culture and returns it
  /// as local time in UsFormat. A parse failure throws FormatException, not MailException.
  /// </summary>
  internal static string ParseLooseDate(string sHTTPDate) {
    int nIdx = sHTTPDate.IndexOf('(');
    int j = sHTTPDate.IndexOf(')');
    // Cuts only when a ')' follows the first '('.
    if (nIdx > -1 && j > nIdx) {
      sHTTPDate = StringHelper.SubstringRange(sHTTPDate, 0, nIdx) + StringHelper.SubstringFrom(sHTTPDate, j + 1);
    }

    // DateTime.Parse returns an offset-bearing string already converted to local time, and the new
    // instance has no zone.
    FlexibleDateTime oDate = new FlexibleDateTime(DateTime.Parse(sHTTPDate));
    oDate = oDate.ToLocal();
    // UsFormat has no zone suffix, so FormatWithZone just formats the value that ToDateTime
    // returns.
    return oDate.FormatLocal(UsFormat);
  }
  public static string RfcNowString()
  {
    return FormatNow(RfcFormat);
  }
  public static string FormatCurrentWith(string sDateFormat)
  {
    return FormatNow(sDateFormat);
  }
  /// <summary>
  /// Returns only the hour part of the machine zone's offset at that date: +05:30 gives 5, and
  /// -03:30 gives -3. A zero-tick date is replaced by the current time.
  /// </summary>
  public static int GetUtcOffsetHours(DateTime dUtc)
  {
    if (IsEmptyDate(dUtc))
      dUtc = DateTime.Now;
    TimeZoneInfo localZone = TimeZoneInfo.Local;
    TimeSpan tOffset = localZone.GetUtcOffset(dUtc);
    return tOffset.Hours;
  }
  /// <summary>
  /// Returns the whole offset in minutes: +05:30 gives 330, and -03:30 gives -210.
  /// </summary>
  public static int GetUtcOffsetMinutes(DateTime dUtc)
  {
    if (IsEmptyDate(dUtc))
      dUtc = DateTime.Now;
    TimeZoneInfo localZone = TimeZoneInfo.Local;
    TimeSpan tOffset = localZone.GetUtcOffset(dUtc);
    return (int)tOffset.TotalMinutes;
  }
  public static FlexibleDateTime Create()
  {
    FlexibleDateTime date = new FlexibleDateTime();
    return date;
  }

  /// <summary>
  /// ToUtc on an instance with no zone uses ToUniversalTime, so the result has Kind Utc and still
  /// no zone.
  /// </summary>
  public static FlexibleDateTime CreateUtc()
  {
    FlexibleDateTime date = new FlexibleDateTime();
    return date.ToUtc();
  }

  #endregion

  #region Internal Functions
  /// <summary>
  /// Gets the timezone to use for this date object.  If none is set, UTC is used for UTC values and the local machine timezone otherwise.
  /// </summary>
  private TimeZoneInfo GetTimeZone()
  {
    // Unspecified and Local kinds both fall to the machine zone when no zone was set.
    if (timeZone == null) {
      if (dateValue.Kind == DateTimeKind.Utc)
        return TimeZoneInfo.Utc;
      else
        return TimeZoneInfo.Local;
    }
    return timeZone;
  }
  /// <summary>
  /// Returns the UTC offset (in milliseconds) for this DateTime based on the current timezone.
  /// </summary>
  private int GetUtcOffsetMillis()
  {
    // The offset is taken at dateValue itself, so daylight saving time on that date counts.
    TimeZoneInfo tInfo = GetTimeZone();
    TimeSpan tOffset = tInfo.GetUtcOffset(dateValue);
    return (int)tOffset.TotalMilliseconds;
  }
  #endregion

  #region "Constructors"

  /// <summary>
  /// DateTime.Now has Kind Local, and no zone is kept.
  /// </summary>
  public FlexibleDateTime() : this(DateTime.Now)
  {
  }

  public FlexibleDateTime(DateTime dt)
  {
    dateValue = dt;
    timeZone = null; // use the same timezone as the machine
  }

  /// <summary>
  /// Handles pseudo-tokens at the end of the format. Example: value "20230115123045+0130" with
  /// "yyyyMMddHHmmss-XXxx" gives format "yyyyMMddHHmmss", sTz "+0130" and value "20230115123045".
  /// The date part is parsed as a plain wall-clock time, and +01:30 is kept as the zone.
  /// </summary>
  public static FlexibleDateTime ParseWithFormat(string sFormatString, string sValue) {
    string sOriginal = sValue;
    // Handle the ZZZ case (this is just for convenience)
    if (sFormatString.EndsWith("zzz", StringComparison.Ordinal)) {
      // A trailing zzz is rewritten to -XXxx, so the value must end in a five-character offset
      // without a colon.
      sFormatString = StringHelper.SubstringRange(sFormatString, 0, sFormatString.Length - 3) + "-XXxx";
    }

    // Fix up the timezones
    string sTz      = "";               // TimeZone value defining offset from UTC/GMT
    bool   bGmt     = false;            // parse the date in UTC/GMT
    FlexibleDateTime   oResult   = null;            // Ending date result

    if (sFormatString.EndsWith("-XXxx", StringComparison.Ordinal)) {
      sFormatString   = sFormatString.Substring(0, (sFormatString.Length - 5));
      // The last five characters are taken as the offset without any check, and a value shorter
      // than five characters throws here, before the try.
      sTz             = sValue.Substring(sValue.Length - 5);
      sValue          = sValue.Substring(0, (sValue.Length - 5));
    }
    else if (sFormatString.EndsWith("-XX:xx", StringComparison.Ordinal)) {
      sFormatString   = sFormatString.Substring(0, (sFormatString.Length - 6));
      // The colon is removed so that sTz has the same "+hhmm" shape as the branch above.
      sTz             = sValue.Substring(sValue.Length - 6).Replace(":", "");
      sValue          = sValue.Substring(0, (sValue.Length - 6));
    }
    else if (sFormatString.EndsWith("Z", StringComparison.Ordinal)) {
      // GMT/UTC
      if (sValue.EndsWith("Z", StringComparison.Ordinal))
        sValue = sValue.Substring(0, sValue.Length - 1);
      // The format's Z is removed even when the value has none, and the date is then marked as
      // GMT.
      sFormatString = sFormatString.Substring(0, (sFormatString.Length - 1));
      bGmt = true;
    }
    else if (sFormatString.EndsWith("GMT", StringComparison.Ordinal)) {
      // GMT/UTC
      if (sValue.EndsWith("GMT", StringComparison.Ordinal))
        sValue = sValue.Substring(0, sValue.Length - 3).Trim();
      sFormatString = sFormatString.Substring(0, (sFormatString.Length - 3)).Trim();
      bGmt = true;
    }

    // Parse the date
    try {
      // After the suffix is removed, the text normally has no zone information left, so the parsed
      // DateTime has Kind Unspecified.
      oResult = new FlexibleDateTime(DateTime.ParseExact(sValue, sFormatString, GetFormatInfo(), (DateTimeStyles.AllowWhiteSpaces)));
    }
    catch (Exception ) {
      throw new MailException(202, "Failed to parse date string '" + sOriginal + "'");
    }

    // If the date is GMT/UTC, set the DateTimeKind to Utc, otherwise parse the timezone given (if specified)
    if (bGmt)
      oResult.timeZone = TimeZoneInfo.Utc;
    else if (sTz.Length > 0) {
      try {
        // Example: "-0330" gives 3 hours and 30 minutes, which is 210 minutes, made negative as
        // -210, and a custom zone named "-0330". Letters in the offset, or an offset that
        // CreateCustomTimeZone rejects, leave timeZone null without an error.
        int nTzHours = int.Parse(sTz.Substring(1, 2));
        int nTzMins = int.Parse(sTz.Substring(3, 2));
        bool bHoursNegative = (sTz[0] == '-');
        nTzMins = (nTzHours * 60) + nTzMins;
        if (bHoursNegative) {
          // Reverse the offset (otherwise the times will be off)
          nTzMins = -nTzMins;
        }
        oResult.timeZone = TimeZoneInfo.CreateCustomTimeZone(sTz, TimeSpan.FromMinutes(nTzMins), sTz, sTz);
        // Reset timezone to Local if the timezone is the same.
        if (oResult.timeZone.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset) {
          // A matching base offset switches to the machine zone, so ToDateTime marks the value as
          // local and the local daylight rules apply.
          oResult.timeZone = TimeZoneInfo.Local;
        }
      }
      catch (Exception ) {
      }
    }

    return oResult;
  }
  /// <summary>
  /// Wraps dt with no zone, so offsets come from its Kind.
  /// </summary>
  public static String FormatWith(DateTime dt, String sFormatString)
  {
    FlexibleDateTime eDateTime = new FlexibleDateTime(dt);
    return eDateTime.FormatWithZone(sFormatString);
  }
  /// <summary>
  /// Returns the given date object formatted in the given .NET DateTime format.
  /// </summary>
  private string FormatWithZone(String sFormatString) {
    // Fix up the timezones
    if (sFormatString.EndsWith("zzz", StringComparison.Ordinal))
      sFormatString = StringHelper.SubstringRange(sFormatString, 0, sFormatString.Length - 3) + "-XXxx";

    // For -XXxx and -XX:xx the raw wall-clock value is printed and then the zone's offset is
    // appended. For example, 10:00 kept with +01:30 prints "20230115100000+0130". A trailing Z
    // instead prints the UTC value, and the Z is copied as a literal.
    try {
      // Fix up the timezones
      DateTime value = ToDateTime();
      string sTz = "";      // TimeZone value defining offset from UTC/GMT
      if (sFormatString.EndsWith("-XXxx", StringComparison.Ordinal)) {
        sFormatString = StringHelper.SubstringRange(sFormatString, 0, (sFormatString.Length - 5));
        sTz           = GetOffsetString().Replace(":", "");
        value         = dateValue;
      }
      else if (sFormatString.EndsWith("-XX:xx", StringComparison.Ordinal)) {
        sFormatString = StringHelper.SubstringRange(sFormatString, 0, (sFormatString.Length - 6));
        sTz           = GetOffsetString();
        value         = dateValue;
      }
      else if (sFormatString.EndsWith("Z", StringComparison.Ordinal)) {
        // GMT / UTC
        value = ToUtc().ToDateTime();
      }
      return value.ToString(sFormatString, GetFormatInfo()) + sTz;
    }
    catch (Exception) {
      // Any failure, such as an invalid pattern, comes out as MailException 202.
      throw new MailException(202, "Could not parse date format string.");
    }
  }

  /// <summary>
  /// Parses through ParseDate, so the daylight shift can apply, and no zone is kept.
  /// </summary>
  public FlexibleDateTime(string sDate) : this(ParseDate(sDate))
  {
  }

  /// <summary>
  /// Counts from 1970-01-01 UTC and stores the result as local time. For example, 0 on a UTC+02:00
  /// machine gives 02:00 on 1 January 1970. Negative values go before 1970.
  /// </summary>
  public FlexibleDateTime(long milliseconds) {
    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    epoch = epoch.AddMilliseconds(milliseconds);
    dateValue = epoch.ToLocalTime();
  }

  /// <summary>
  /// Copies the parsed fields into this instance, because a constructor cannot return the instance
  /// that ParseWithFormat built.
  /// </summary>
  public FlexibleDateTime(string sValue, string sFormatString) {
    FlexibleDateTime parsed = ParseWithFormat(sFormatString, sValue);
    dateValue = parsed.dateValue;
    timeZone = parsed.timeZone;
  }
  #endregion

  #region Methods

  /// <summary>
  /// Example: "01/15/2024 10:00:00", in 24-hour time.
  /// </summary>
  public override string ToString()
  {
    return Format(UsFormat);
  }

  public string Format(string format)
  {
    // ToDateTime resolves the kept zone first, and FormatDate then removes the colon from any
    // offset.
    return FormatDate(ToDateTime(), format);
  }
  public string FormatLocal(string sFormatString)
  {
    return FormatWithZone(sFormatString);
  }
  /// <summary>
  /// Compares only base offsets, so a kept zone whose base offset equals the machine's is treated
  /// as local even if its daylight rules differ. Example: a value kept with +05:30 on a UTC+01:00
  /// machine reaches the last branch, which converts through ToUtc and then calls this method on
  /// that result.
  /// </summary>
  public DateTime ToDateTime()
  {
    if (timeZone != null) {
      if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes) {
        if (dateValue.Kind == DateTimeKind.Local) {
          // Already local
          return dateValue;
        }
        else {
          // Indicate that it is local
          return DateTime.SpecifyKind(dateValue, DateTimeKind.Local);
        }
      }
      else if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes) {
        if (dateValue.Kind == DateTimeKind.Utc) {
          // Already UTC
          return dateValue;
        }
        else {
          // Indicate that it is UTC
          return DateTime.SpecifyKind(dateValue, DateTimeKind.Utc);
        }
      }
      else {
        // We're using a different timezone than the system timezone, so we need to convert
        // the datetime to UTC before returning it
        return ToUtc().ToDateTime();
      }
    }
    // No timezone specified, just return the DateTime assuming that it is in the local timezone
    return dateValue;
  }

    /// <summary>
    /// Converts this date to UTC and returns a number representing that date.
    /// </summary>
 public long ToUnixMillisecondsUtc() {
   // ToUtc first, so the count starts from a UTC wall-clock value.
   FlexibleDateTime utc = ToUtc();
   return utc.ToUnixMilliseconds();
 }

    /// <summary>
    /// Returns the number of milliseconds between midnight 1/1/1970 and
    /// the stored value of this date.
    /// </summary>
    public long ToUnixMilliseconds() {
      // Don't do an adjust
      DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
      // DateTime subtraction ignores Kind, so this counts from the stored wall-clock value as it
      // stands. For example, 1970-01-01 00:00:01 gives 1000, and the fraction of a millisecond is
      // cut off.
      return (long)(dateValue - epoch).TotalMilliseconds;
    }

  public String FormatUtc( String sFormatString ) {
    // Ignores the kept zone: ToUniversalTime reads an Unspecified value as local time.
    return FormatDate( dateValue.ToUniversalTime(), sFormatString );
  }
  /// <summary>
  /// Returns a new FlexibleDateTime with this date converted to UTC (DateTimeKind Utc)
  /// </summary>
  public FlexibleDateTime ToUtc() {
    // Starts at the current time, which is overwritten below.
    FlexibleDateTime dt = new FlexibleDateTime();
    if (timeZone == null) {
      // ToUniversalTime leaves Utc values unchanged and reads Unspecified values as local time.
      dt.dateValue = dateValue.ToUniversalTime();
    }
    else {
      // Example: 10:00 kept with +01:30 gives an offset of 90, so the result is 08:30 with the UTC
      // zone. The result keeps Kind Unspecified, and ToDateTime marks it as Utc later.
      DateTime dtt = DateTime.SpecifyKind(dateValue, DateTimeKind.Unspecified);
      dt.dateValue = dtt.AddMinutes(-GetOffsetMinutes());
      dt.timeZone = TimeZoneInfo.Utc;
    }
    return dt;
  }
  /// <summary>
  /// Returns a new FlexibleDateTime with this date converted to the system local date
  /// </summary>
  public FlexibleDateTime ToLocal()
  {
    FlexibleDateTime dt = new FlexibleDateTime();
    // Without a zone, ToLocalTime reads an Unspecified value as UTC, which is the reverse of how
    // ToUtc reads it.
    if (timeZone == null) {
      dt.dateValue = dateValue.ToLocalTime();
    }
    else {
      FlexibleDateTime dtlocal = ToUtc();
      // The result of ToUtc is Unspecified in this branch, so it must be marked Utc before
      // ToLocalTime shifts it.
      dt.dateValue = DateTime.SpecifyKind(dtlocal.dateValue, DateTimeKind.Utc).ToLocalTime();
      // Ensure that the timezone is marked as local
      dt.timeZone = TimeZoneInfo.Local;
    }
    return dt;
  }
  /// <summary>
  /// Returns the UTC offset (in minutes) for this DateTime based on the current timezone.
  /// </summary>
  private int GetOffsetMinutes()
  {
    // Without a zone, an Unspecified value uses the machine's offset at the current moment rather
    // than at the value's own date.
    if (timeZone == null) {
      if (dateValue.Kind == DateTimeKind.Utc) {
        return 0;
      }
      else if (dateValue.Kind == DateTimeKind.Local) {
        return (int)(TimeZoneInfo.Local.GetUtcOffset(dateValue)).TotalMinutes; 
      }
      else {
        return (int)(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)).TotalMinutes; 
      }
    }
    else {
      // Clearing the Kind makes GetUtcOffset read the value as a time in the kept zone.
      DateTime dt = DateTime.SpecifyKind(dateValue, DateTimeKind.Unspecified);
      TimeSpan tOffset = timeZone.GetUtcOffset(dt);
      return (int)tOffset.TotalMinutes;
    }
  }
  /// <summary>
  /// Returns the timezone of this date in either -XX:XX or +XX:XX representation.
  /// </summary>
  public string GetOffsetString()
  {
    // The sign is handled on its own so that the division and remainder work on a positive count.
    // Example: -12600000 ms is negated, giving 3 hours and 30 minutes, so the result is "-03:30".
    int nOffset = GetUtcOffsetMillis();
    int nHours;
    int nMinutes;
    if (nOffset >= 0) {
      nHours = nOffset / (1000 * 60 * 60);
      nMinutes = (nOffset % (1000 * 60 * 60)) / (1000 * 60);
      return "+" + (nHours < 10 ? "0" + nHours.ToString() : nHours.ToString()) + ":" + (nMinutes < 10 ? "0" + nMinutes.ToString() : nMinutes.ToString());
    }
    else {
      nOffset = -nOffset;
      nHours = nOffset / (1000 * 60 * 60);
      nMinutes = (nOffset % (1000 * 60 * 60)) / (1000 * 60);
      return "-" + (nHours < 10 ? "0" + nHours.ToString() : nHours.ToString()) + ":" + (nMinutes < 10 ? "0" + nMinutes.ToString() : nMinutes.ToString());
    }
  }
  /// <summary>
  /// Like the other getters, this one reads the stored wall-clock value with no zone conversion.
  /// </summary>
  public int GetDay()
  {
    return dateValue.Day;
  }
  public int GetDayOfWeek()
  {
    // Sunday is 0 and Saturday is 6, following the DayOfWeek enum.
    return (int) dateValue.DayOfWeek;
  }
  public int GetDayOfYear()
  {
    return dateValue.DayOfYear;
  }
  public int GetHour()
  {
    return dateValue.Hour;
  }
  public int GetHourValue()
  {
    // Returns the same value as GetHour.
    return dateValue.Hour;
  }
  public int GetMillisecond()
  {
    return dateValue.Millisecond;
  }
  public int GetMinute()
  {
    return dateValue.Minute;
  }
  public int GetMonth()
  {
    return dateValue.Month;
  }
  public int GetSecond()
  {
    return dateValue.Second;
  }
  public int GetYear()
  {
    return dateValue.Year;
  }

  /// <summary>
  /// The Add methods change this instance, keep its zone and return the instance so calls can be
  /// chained.
  /// </summary>
  public FlexibleDateTime AddDays(int nDays)
  {
    dateValue = dateValue.AddDays(Convert.ToDouble(nDays));
    return this;
  }
  public FlexibleDateTime AddHours(int nHours)
  {
    dateValue = dateValue.AddHours(Convert.ToDouble(nHours));
    return this;
  }
  public FlexibleDateTime AddMilliseconds(long nMilliseconds)
  {
    dateValue = dateValue.AddMilliseconds(Convert.ToDouble(nMilliseconds));
    return this;
  }
  public FlexibleDateTime AddMinutes(int nMinutes)
  {
    dateValue = dateValue.AddMinutes(Convert.ToDouble(nMinutes));
    return this;
  }
  public FlexibleDateTime AddMonths(int nMonths)
  {
    // Month and year steps clamp the day, so Jan 31 plus one month gives the last day of February.
    dateValue = dateValue.AddMonths(nMonths);
    return this;
  }
  public FlexibleDateTime AddSeconds(int nSeconds)
  {
    dateValue = dateValue.AddSeconds(Convert.ToDouble(nSeconds));
    return this;
  }
  public FlexibleDateTime AddYears(int nYears)
  {
    dateValue = dateValue.AddYears(nYears);
    return this;
  }

  /// <summary>
  /// Returns a negative number, zero or a positive number in the way DateTime.CompareTo does.
  /// </summary>
  public int CompareTo2(FlexibleDateTime other)
  {
    // Both sides are converted to UTC before they are compared.
    return ToUtc().ToDateTime().CompareTo(other.ToUtc().ToDateTime());
  }
  #endregion

  #region String arrays of date-time formats
  /**
   * Array containing DateTime formats that should be supported
   * for DateTime.Parse
   */
   public static string[] ParseFormats = new string[] {
      RfcShortFormat,
      RfcFormat,
      RfcShortYearFormat,
      RfcLongYearFormat,
      UsFormat,

      // Add time zone specific
      RfcShortFormat.Replace("zzz", "zz"),
      RfcFormat.Replace("zzz", "zz"),
      RfcShortFormat,
      RfcFormat,
      RfcShortFormat.Replace("zzz", "z"),
      RfcFormat.Replace("zzz", "z"),
      "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
      // Standard DateTime formats
      "dddd, MMMM dd, yyyy h:mm:ss tt",
      "dddd, MMMM dd yyyy h:mm tt",

      // UTC Tests
      "R",
      "s",
      "U",
      "u",
      "G",
      "g",
      "F",
      "f",

      "yyMMddHHmmssZ",
      "yyyyMMddHHmmssZ",
      "yyMMddHHmmsszzzz",
      "yyyyMMddHHmmsszzzz",
      "yyyyMMddHHmmssffff",
      DashedDateFormat,
      "yyyy'-'MM'-'dd HH':'mm':'ss",
      "MMM dd yyyy HH:mm:ss"
  };
  #endregion
}
}
