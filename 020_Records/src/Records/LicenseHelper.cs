namespace Records {
using System;

// Written from its callers (absent from the repo): the licence check of the components. It refuses: no key is produced
// and no key passes, so a component fails as its own code does on a bad key.
internal static class LicenseHelper {
	public const string ProductCode = "";

	public static string T(int product, Type type, ref int status) {
		status = -1;
		return null;
	}

	public static void K(int product, Type type, string key) {
		throw new EngineException(9999, "No valid runtime license key was found for " + type.Name + ".");
	}

	// Licence information: there is no licence to describe.
	public static string A(int product, Type type, string key, string extra) {
		return "";
	}

	// The edition/platform switch grants nothing here.
	public static void X(string editionAndPlatform) {}

	// The FIPS-mode licence check refuses as K does.
	public static void r(string key) {
		throw new EngineException(9999, "No valid runtime license key was found.");
	}

	public static string GetLicense(int product, string key, ref int status, ref string ident, bool design) {
		return T(product, null, ref status);
	}
}

// The licence object the providers hand out (the key bytes).
internal sealed class ValidatedLicense : System.ComponentModel.License {
	private byte[] key;
	public ValidatedLicense(byte[] key) { this.key = key; }
	public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key); } }
	public override void Dispose() {}
}

// The runtime licence context the components switch to for a validation.
internal sealed class RuntimeLicenseContext : System.ComponentModel.LicenseContext {
	public override System.ComponentModel.LicenseUsageMode UsageMode { get { return System.ComponentModel.LicenseUsageMode.Runtime; } }
}

// Written from its callers: waits on a lock object for up to the given milliseconds (B), wakes those waiting on it (C),
// and gives the current thread (B()).
internal static class ThreadWaiter {
	public static void B(object lockObject, int milliseconds) { lock (lockObject) System.Threading.Monitor.Wait(lockObject, milliseconds); }
	public static void C(object lockObject) { lock (lockObject) System.Threading.Monitor.PulseAll(lockObject); }
	public static System.Threading.Thread B() { return System.Threading.Thread.CurrentThread; }
}

// Written from its callers: the machine's node id shown on the About page.
internal static class NodeIdProvider {
	public static string GetNodeId() { return Environment.MachineName; }
	public static string K() { return GetNodeId(); }
}
}
