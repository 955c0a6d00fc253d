using System;

namespace TlsHandshake {
	// Absent licence check of the asynchronous components, written from its callers. It refuses: no
	// runtime or design-time key is found and no key passes, so a component fails as its own code does
	// on a bad key.
	internal static partial class LicenseHelper {
		public const int ErrorNoLicense = 9999;

		public static string GetRuntimeLicense(int product, Type type, ref int status) {
			status = -1;
			return null;
		}

		public static void CheckRuntimeLicense(int product, Type type, string key) {
			throw new MailException(ErrorNoLicense, "No valid runtime license key was found for " + type.Name + ".");
		}

		// There is no licence to describe.
		public static string GetLicenseInfo(int product, Type type, string key, string extra) {
			return "";
		}

		public static void CheckFipsLicense(string key) {
			throw new MailException(ErrorNoLicense, "No valid runtime license key was found.");
		}

		public static string FindDesignTimeKey(int product, Type type, ref int languageId) {
			return null;
		}
		public static string _dqh(int product, Type type, ref int languageId) {
			return FindDesignTimeKey(product, type, ref languageId);
		}

		public static string CreateRuntimeKey(int product, Type type, ref int status) {
			return GetRuntimeLicense(product, type, ref status);
		}
		public static void CheckRuntimeKey(int product, Type type, string key) {
			CheckRuntimeLicense(product, type, key);
		}

		public static string GetRuntimeKey(int product, Type type, ref int status) {
			return GetRuntimeLicense(product, type, ref status);
		}

		public static void ValidateRuntimeKey(int product, Type type, string key) {
			CheckRuntimeLicense(product, type, key);
		}

		public static void EnableFipsMode(string key) {
			CheckFipsLicense(key);
		}
		public static void EnableFips(string key) { EnableFipsMode(key); }
		public static void ApplyFipsSetting(string key) { EnableFipsMode(key); }
		public static string GetLicenseKey(int product, Type type, ref int status) { return GetRuntimeLicense(product, type, ref status); }
		public static void ValidateFipsUse(string key) { EnableFipsMode(key); }
		public static string FindLicenseKey(int product, Type type, ref int status) { return GetRuntimeLicense(product, type, ref status); }
		public static string RequestLicenseKey(int product, Type type, ref int status) { return GetRuntimeLicense(product, type, ref status); }
		public static void _wpF(int product, Type type, string key) { CheckRuntimeLicense(product, type, key); }
		public static string _EWg(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
		public static void _GUh(string key) { CheckFipsLicense(key); }
		public static string DeriveRuntimeLicense(int product, Type type, ref int status) { return GetRuntimeLicense(product, type, ref status); }
		public static void ValidateRuntimeLicense(int product, Type type, string key) { CheckRuntimeLicense(product, type, key); }
		public static string DescribeLicense(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
	}

	// The licence object the providers hand out (the key bytes, or none).
	internal sealed class ProductLicense : System.ComponentModel.License {
		private readonly byte[] key;
		public ProductLicense(byte[] key) { this.key = key; }
		public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key); } }
		public override void Dispose() { }
	}

	// The runtime licence context the components switch to for a validation.
	internal sealed class RuntimeLicenseContext : System.ComponentModel.LicenseContext {
		public override System.ComponentModel.LicenseUsageMode UsageMode { get { return System.ComponentModel.LicenseUsageMode.Runtime; } }
	}

	// The node id the components answer for Config("NodeID"): this machine's name.
	internal static partial class NodeIdProvider {
		public static string GetNodeId() { return Environment.MachineName; }
		public static string _5ZC() { return GetNodeId(); }
	}
}
