// Written from their callers (the IMAP client unit and SBIMAPUtils): members of the SBStrUtils unit's absent
// __Global, additive to the other written parts. Indexes are zero-based, as in the other parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>S as a decimal 64-bit integer, or Default when it is not one.</summary>
		public static long StrToIntDef(string S, long Default)
		{
			long v;
			return long.TryParse((S ?? "").Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : Default;
		}

		/// <summary>S with C inserted before index Index (Index = length appends).</summary>
		public static string StringInsert(string S, int Index, char C)
		{
			return (S ?? "").Insert(Index, new string(C, 1));
		}
	}
}
