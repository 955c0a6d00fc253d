namespace TlsHandshake {
	internal partial class LicenseChecker {
		// The first licence branch of the async FileMailer, HTMLMailer, POP and SMPP: no component is pre-licensed, bypassed
		// or exempt from the check.
		public static bool IsPreLicensed() { return false; }
		public static bool IsBypassed() { return false; }
		public static bool IsCheckDisabled() { return false; }
		public static bool IsLicenseCheckDisabled() { return false; }
	}
	// The key lookups of the async SMPP and its licence provider, under the names they call: the refusing lookups of LicenseHelper.cs.
	internal static partial class LicenseHelper {
		public static string GetRuntimeLicenseKey(int product, System.Type type, ref int status) { return GetRuntimeLicense(product, type, ref status); }
		public static string GetDesignTimeKey(int product, System.Type type, ref int languageId) { return FindDesignTimeKey(product, type, ref languageId); }
	}
}
