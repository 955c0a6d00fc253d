// Written from their callers (the SBXML units): members of the SBStrUtils unit's absent __Global.
using System.Globalization;

namespace SBStrUtils
{
	public partial class __Global
	{
		public static int Length(string S)
		{
			return S == null ? 0 : S.Length;
		}

		// Decimal text to integer; raises on text that is not a number.
		public static int StrToInt(string S)
		{
			return int.Parse(S, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		public static string IntToStr(long Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string StringToLowerInvariant(string S)
		{
			return S == null ? "" : S.ToLowerInvariant();
		}

		public static string StringToUpperInvariant(string S)
		{
			return S == null ? "" : S.ToUpperInvariant();
		}
	}
}
