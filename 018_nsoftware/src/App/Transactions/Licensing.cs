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

		/// <summary>Derives a runtime key from the installed licence; none is installed.</summary>
		public static string GenerateKey(int product, Type type, ref int status) {
			throw new LicenseException(type, null, "No license is installed.");
		}

		public static string B(int product, Type type, ref int status) { return GenerateKey(product, type, ref status); }
	}

	/// <summary>Settings a component answers itself.</summary>
	internal static class ConfigDefaults {
		/// <summary>The machine's node id, as the licence is bound to it.</summary>
		public static string GetNodeId() {
			return Environment.MachineName;
		}

		public static string x() { return GetNodeId(); }
	}
}
