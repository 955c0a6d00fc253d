// Written from its callers (absent from the part): the licence key check of the components. It
// refuses: no key is valid and none is generated, so a component fails as its own code does on a
// bad key.
using System;
using System.ComponentModel;

namespace App.Transactions {
	internal static class LicenseKeyGenerator {
		/// <summary>Checks a runtime key for the product; every key is refused.</summary>
		public static void ValidateKey(int product, Type type, string key) {
			throw new LicenseException(type, null, "The runtime license key is not valid.");
		}

		public static void K(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void Verify(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void CheckRuntimeKey(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void ValidateRuntimeKey(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void UpdateLicense(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void VerifyRTKType(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void ValidateRuntimeLicense(int product, Type type, string key) { ValidateKey(product, type, key); }
		public static void CheckRuntimeLicense(int product, Type type, string key) { ValidateKey(product, type, key); }

		/// <summary>Derives a runtime key from the installed licence; none is installed.</summary>
		public static string GenerateKey(int product, Type type, ref int status) {
			throw new LicenseException(type, null, "No license is installed.");
		}

		public static string B(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GetRuntimeLicense(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GetRuntimeKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GenerateRuntimeKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GetLicenseKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GetKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string ReadKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string GetRTKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
		public static string DeriveRuntimeKey(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
	}

	/// <summary>
	/// The licence a component's provider hands to LicenseManager, made from a key's bytes. No key
	/// (none at all included) makes a valid licence, so it is never built.
	/// </summary>
	internal sealed class LicenseBlob : License {
		public LicenseBlob(byte[] key) {
			throw new LicenseException(null, null, "The license key is not valid.");
		}

		public override string LicenseKey { get { return null; } }
		public override void Dispose() { }
	}

	/// <summary>Settings a component answers itself.</summary>
	internal static class ConfigDefaults {
		/// <summary>The machine's node id, as the licence is bound to it.</summary>
		public static string GetNodeId() {
			return Environment.MachineName;
		}

		public static string x() { return GetNodeId(); }
		public static string GenerateNodeId() { return GetNodeId(); }
	}
}
