namespace SBPunycode
{
	// Written from its callers (CryptoHelpers' general-name and punycode checks); the unit file SBPunycode.cs holds
	// only the error class.
	public class __Global
	{
		public static bool IsIPAddress(string S)
		{
			System.Net.IPAddress a;
			return System.Net.IPAddress.TryParse(S ?? "", out a);
		}

		public static bool IsIPv6Address(string S)
		{
			System.Net.IPAddress a;
			return System.Net.IPAddress.TryParse(S ?? "", out a) && a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
		}

		/// <summary>The host name with its "xn--" labels decoded (IDNA); raises ArgumentException on a malformed label.</summary>
		public static string PunycodeDecode(string S)
		{
			return new System.Globalization.IdnMapping().GetUnicode(S);
		}
	}
}
