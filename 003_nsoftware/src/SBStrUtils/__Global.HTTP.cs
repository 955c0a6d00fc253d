// Written from its callers (TElHTTPSClient): members of the SBStrUtils unit's absent __Global, additive to the
// other written parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>ParseURL with a default scheme (taken when the URL names none); the query comes back with its leading '?',
		/// as the caller appends it to the path.</summary>
		public static void ParseURL(string URL, bool Flag, ref string Protocol, ref string Username, ref string Password, ref string Host,
			ref ushort Port, ref string Path, ref string Anchor, ref string Parameters, string DefaultProtocol)
		{
			ParseURL(URL, Flag, ref Protocol, ref Username, ref Password, ref Host, ref Port, ref Path, ref Anchor, ref Parameters);
			if (Protocol.Length == 0)
				Protocol = DefaultProtocol ?? "";
			string u = URL ?? "";
			int q = u.IndexOf('?'), h = u.IndexOf('#');
			if (q >= 0 && (h < 0 || q < h))
				Parameters = "?" + Parameters;
		}

		public static string StringToUpper(string S)
		{
			return (S ?? "").ToUpperInvariant();
		}

		/// <summary>The index of the last occurrence of Sub in S, or -1.</summary>
		public static int SBRightPos(string Sub, string S)
		{
			return (S ?? "").LastIndexOf(Sub ?? "", System.StringComparison.Ordinal);
		}

		public static bool StringSplitPV(string S, out string Name, out string Value)
		{
			return StringSplitPV(S, out Name, out Value, '=');
		}
	}
}
