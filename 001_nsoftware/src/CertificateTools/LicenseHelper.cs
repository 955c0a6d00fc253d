using System;

namespace CertificateTools {
	// Absent licence check of the components, written from its callers. It refuses: no runtime key is
	// produced and no key passes, so a component fails as its own code does on a bad key; the FIPS
	// switch is refused the same way and the edition/platform switch grants nothing.
	internal static partial class LicenseHelper {
		public const int ErrorNoLicense = 9999;

		public static string GetRuntimeKey(int product, Type type, ref int status) {
			status = -1;
			return null;
		}

		public static void CheckRuntimeKey(int product, Type type, string key) {
			throw new NativeException(ErrorNoLicense, "No valid runtime license key was found for " + type.Name + ".");
		}

		// There is no licence to describe.
		public static string GetLicenseInfo(int product, Type type, string key, string extra) {
			return "";
		}

		public static void SetEditionAndPlatform(string editionAndPlatform) { }

		public static void EnableFips(string key) {
			throw new NativeException(ErrorNoLicense, "No valid runtime license key was found.");
		}
	}

	// The licence object the providers hand out (the key bytes, or none).
	internal sealed class ComponentLicense : System.ComponentModel.License {
		private readonly byte[] key;
		public ComponentLicense(byte[] key) { this.key = key; }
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
	}
}
