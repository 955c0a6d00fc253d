/*
 * A LicenseProvider that, at runtime, first takes a license key saved in the LicenseContext and
 * records it on the CalDAV instance. Otherwise it asks LicenseHelper for a key and saves any key
 * found back into the context. It then wraps the key, or null if none was found, in a
 * ProductLicense.
 */
using System;
using System.Text;
using System.ComponentModel;
using TlsHandshake;

#pragma warning disable 1591

namespace nsoftware.async.IPWorks {
	internal class CalDAVExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) { 
			if (context == null) return null;

			ProductLicense exactLicense = null;
			string licenseKey = null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				try {
					licenseKey = context.GetSavedLicenseKey(type, null);
				} catch (Exception) { }

				if (licenseKey != null) {
					// The key gets a trailing NUL before conversion with the system default
					// encoding.
					exactLicense = new ProductLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
					((CalDAV)instance).RuntimeLicense = licenseKey;
				}

				if (exactLicense != null) return exactLicense;
			}
			if (exactLicense == null) {
				int isEval = 0;
				try {
					licenseKey = LicenseHelper.GetLicenseKey(98, type, ref isEval);
				} catch (Exception) { }

				if (licenseKey != null) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
			}
			exactLicense = new ProductLicense(licenseKey == null ? null : Encoding.Default.GetBytes(licenseKey + "\0"));
			return exactLicense;
		}
	}
}

#pragma warning restore 1591
