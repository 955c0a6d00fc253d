// Written from its callers: the SBDateUtils unit is absent from the first commit. Only the members the X.509 path
// (SBX509, SBCRL, SBOCSPCommon, SBPKCS7) calls: the ASN.1 UTCTime/GeneralizedTime texts, the empty date, comparisons.
using System;
using System.Globalization;

namespace SBDateUtils
{
	public partial class __Global
	{
		/// <summary>The empty date (DateTime.MinValue).</summary>
		public static DateTime EmptyDateTime()
		{
			return DateTime.MinValue;
		}

		public static bool IsEmptyDateTime(DateTime Value)
		{
			// The first-commit units also use the OLE date origin (DateTimeFromOADate(0)) as the empty date (SBCMS' signing time).
			return Value == DateTime.MinValue || Value == DateTimeFromOADate(0);
		}

		public static DateTime DateTimeUtcNow()
		{
			return DateTime.UtcNow;
		}

		/// <summary>True when A is later than B.</summary>
		public static bool DateTimeAfter(DateTime A, DateTime B)
		{
			return A > B;
		}

		/// <summary>True when A is earlier than B.</summary>
		public static bool DateTimeBefore(DateTime A, DateTime B)
		{
			return A < B;
		}

		public static int DateTimeGetYear(DateTime Value)
		{
			return Value.Year;
		}

		/// <summary>YYYYMMDDHHMMSSZ.</summary>
		public static string DateTimeToGeneralizedTime(DateTime Value)
		{
			return Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>YYMMDDHHMMSSZ. The flag is taken as the callers pass it; it does not change the text.</summary>
		public static string DateTimeToUTCTime(DateTime Value, bool Flag)
		{
			return Value.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>YYMMDDHHMM[SS](Z|+hhmm|-hhmm), two-digit years 50..99 read as 19xx (X.509); the result is UTC.
		/// The flag is taken as the callers pass it; it does not change the result.</summary>
		public static DateTime UTCTimeToDateTime(string Value, bool Flag)
		{
			int yy = int.Parse(Value.Substring(0, 2), CultureInfo.InvariantCulture);
			return GeneralizedTimeToDateTime((yy >= 50 ? "19" : "20") + Value);
		}

		/// <summary>YYYYMMDDHH[MM[SS[.fff]]][Z|+hhmm|-hhmm]; the result is UTC.</summary>
		public static DateTime GeneralizedTimeToDateTime(string Value)
		{
			string s = Value.Trim();
			TimeSpan offset = TimeSpan.Zero;
			int z = s.IndexOfAny(new[] { 'Z', '+', '-' });
			if (z >= 0)
			{
				if (s[z] != 'Z')
				{
					offset = new TimeSpan(int.Parse(s.Substring(z + 1, 2), CultureInfo.InvariantCulture), s.Length >= z + 5 ? int.Parse(s.Substring(z + 3, 2), CultureInfo.InvariantCulture) : 0, 0);
					if (s[z] == '-')
						offset = -offset;
				}
				s = s.Substring(0, z);
			}
			double frac = 0;
			int dot = s.IndexOfAny(new[] { '.', ',' });
			if (dot >= 0)
			{
				frac = double.Parse("0." + s.Substring(dot + 1), CultureInfo.InvariantCulture);
				s = s.Substring(0, dot);
			}
			DateTime d = DateTime.ParseExact(s.PadRight(14, '0'), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(d.AddSeconds(frac) - offset, DateTimeKind.Utc);
		}
	}
}
