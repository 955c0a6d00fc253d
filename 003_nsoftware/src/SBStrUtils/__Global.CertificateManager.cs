namespace SBStrUtils
{
	// Written from their callers (Core.CertificateLoader, CryptoHelpers.SetGeneralName).
	public partial class __Global
	{
		/// <summary>Zero-based ordinal index of Sub in S, or -1.</summary>
		public static int StringIndexOf(string S, string Sub)
		{
			return (S ?? "").IndexOf(Sub, System.StringComparison.Ordinal);
		}

		public static string StringToLower(string S)
		{
			return (S ?? "").ToLowerInvariant();
		}
	}
}
