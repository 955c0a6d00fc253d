// Written from their callers (the POP3 client unit, Core/Pop3ServerState.cs, SBSASL): members of the SBStrUtils unit's
// absent __Global, additive to the other written parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static string StringJoin(char Separator, string[] Values)
		{
			return Values == null ? "" : string.Join(Separator.ToString(), Values);
		}

		public static bool TryStrToInt64(string S, out long Value)
		{
			return long.TryParse(S, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Value);
		}

		public static string LowerCase(string S)
		{
			return S == null ? "" : S.ToLowerInvariant();
		}
	}
}
