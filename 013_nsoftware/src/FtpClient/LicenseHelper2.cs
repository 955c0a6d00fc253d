using System;
using System.ComponentModel;

namespace FtpClient {
	/// <summary>
	/// The components' runtime licence check. No licence data ships with this build, so no key
	/// passes: there is no saved or derived key, and every runtime check refuses.
	/// </summary>
	internal static partial class LicenseHelper2 {
		/// <summary>The key found for the component on this machine: none.</summary>
		public static string GetLicense(int product, Type type, ref int result) {
			result = -1;
			return null;
		}

		public static string GetRuntimeLicense(int product, Type type, ref int result) {
			return GetLicense(product, type, ref result);
		}

		/// <summary>FIPS use needs a valid licence; none is, so nothing is switched on.</summary>
		public static void CheckFipsLicense(string key) {
		}

		public static string GetRuntimeKey(int product, Type type, ref int result) {
			return GetLicense(product, type, ref result);
		}

		public static void CheckRuntimeKey(int product, Type type, string key) {
			CheckRuntime(product, type, key);
		}

		public static void ApplyFipsSetting(string key) {
			EnableFips(key);
		}

		public static void F(int product, Type type, string key) {
			CheckRuntime(product, type, key);
		}

		public static string xE(int product, Type type, string key, string extra) {
			return GetLicenseInfo(product, type, key, extra);
		}

		public static void V(string key) {
			EnableFips(key);
		}

		public static void CheckFIPS(string key) {
			EnableFips(key);
		}

		public static void ValidateLicense(int product, Type type, string key) {
			CheckRuntime(product, type, key);
		}

		public static string GetLicenseKey(int product, Type type, ref int result) {
			return GetLicense(product, type, ref result);
		}

		public static void UseLicenseKey(int product, Type type, string key) {
			CheckRuntime(product, type, key);
		}

		public static void EnableFipsMode(string key) {
			EnableFips(key);
		}

		public static void CheckRuntimeLicense(int product, Type type, string key) {
			CheckRuntime(product, type, key);
		}

		/// <summary>The usage key to save for the component: none.</summary>
		public static string d(int product, Type type, ref int result) {
			result = -1;
			return null;
		}

		/// <summary>The licence described for Config("LicenseInfo"): there is none.</summary>
		public static string GetLicenseInfo(int product, Type type, string key, string extra) {
			return "No valid license found.";
		}

		/// <summary>FIPS mode needs a valid licence; none is, so the mode is never switched on.</summary>
		public static void EnableFips(string key) {
		}

		/// <summary>Refuses every key, as the check does on a bad one.</summary>
		public static void CheckRuntime(int product, Type type, string key) {
			throw new LicenseException(type, null, "No valid runtime license was found for " + type.Name + ".");
		}
	}

	/// <summary>The licence context a component uses in a web host: it holds no saved keys.</summary>
	internal sealed class RuntimeLicenseContext : LicenseContext {
		public override LicenseUsageMode UsageMode {
			get { return LicenseUsageMode.Runtime; }
		}

		public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) {
			return null;
		}
	}
}
