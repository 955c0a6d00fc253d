using System;

namespace CertificateTools {
	// The names the components call the refusing licence check by (their dialects of one API).
	// Each is the matching member of LicenseHelper.cs: lookups find no key, checks throw, the FIPS
	// switches are refused, and the licence description is empty.
	internal static partial class LicenseHelper {
		// Key lookups: (product, component type, ref status) -> key. None is found.
		public static string GetRuntimeLicense(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string GetLicenseKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string FindLicense(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string FindLicenseKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string RequestLicenseKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string LookupLicenseKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string GenerateKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string GetDesignLicense(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string GetDesignTimeKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string FindDesignTimeKey(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }
		public static string _4Th(int product, Type type, ref int status) { return GetRuntimeKey(product, type, ref status); }

		// Runtime key checks: no key passes.
		public static void CheckRuntimeLicense(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
		public static void ValidateRuntimeLicense(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
		public static void ValidateRuntimeKey(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
		public static void VerifyRuntimeKey(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
		public static void _8Ci(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }

		// The FIPS switch ("UseFIPSCompliantAPI"): refused.
		public static void ApplyFipsSetting(string key) { EnableFips(key); }
		public static void CheckFipsLicense(string key) { EnableFips(key); }
		public static void EnableFipsMode(string key) { EnableFips(key); }
		public static void UseFipsCompliantApi(string key) { EnableFips(key); }
		public static void ValidateFips(string key) { EnableFips(key); }
		public static void _GoB(string key) { EnableFips(key); }

		// Licence description and the edition/platform switch.
		public static string _zVD(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
		public static void _fIg(string editionAndPlatform) { SetEditionAndPlatform(editionAndPlatform); }
	}

	// SOAP's and MIME's name for the node id.
	internal static partial class NodeIdProvider {
		public static string _3Hj() { return GetNodeId(); }
	}
}
