// Written from their caller (SBOTPCommon's generators): members of the SBUtils unit's absent __Global, additive to the
// other written parts.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Upper-case hexadecimal text of Value, left-padded with zeros to at least Digits characters.</summary>
		public static string IntToHex(long Value, int Digits)
		{
			return Value.ToString("X" + Digits.ToString());
		}

		public static string SBBoolToStr(bool Value)
		{
			return Value ? "True" : "False";
		}
	}
}
