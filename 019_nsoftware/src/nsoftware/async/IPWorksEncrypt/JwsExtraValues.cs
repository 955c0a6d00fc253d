/*
 * Lets the .NET licensing system get licenses for Jws. At runtime, a saved license key becomes a v
 * license and is also copied onto the Jws instance. Otherwise, such as at design time or when no
 * key is saved, a key from j.n is saved into the context and a v built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security;
using ipc220B;
namespace nsoftware.@async.IPWorksEncrypt {
internal sealed class JwsExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		v license = null;
		if (context == null) return null;
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string value = null;
			try {
				value = context.GetSavedLicenseKey(type, null);
			}
			catch (SecurityException) {}
			if (value != null) {
				// Appends a null terminator, then encodes the key with the system default code
				// page before v receives it.
				license = new v(System.Text.Encoding.Default.GetBytes(value + "\0"));
				Jws c = (Jws)instance;
				c.RuntimeLicense = value;
			}
			if (license != null)
				return license;
		}
		if (license == null) {
			string value = null;
			int retVal = 0;
			try {
				value = j.n(60, type, ref retVal);
			}
			catch (Exception) {}
			if (value != null)
				context.SetSavedLicenseKey(type, value);
		}
		return new v(null);
	}
}
}
