/*
 * Supplies a license when a component is created. At runtime, a saved key becomes the license and
 * is copied onto the IMAP instance. Otherwise, a key from LicenseHelper is saved into the context
 * and a license with no key is returned.
 */
using System;
using System.ComponentModel;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	internal class IMAPExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ProductLicense stringArrayLicenseProvider = null;
			// Without a context, no license object is produced at all.
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					// A failed lookup is treated like a missing key.
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {
					// not actually an error
				}

				if (key != null) {
					// The key is encoded with a trailing NUL character appended.
					stringArrayLicenseProvider = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((IMAP)instance).RuntimeLicense = key;
				}

				if (stringArrayLicenseProvider != null)
					return stringArrayLicenseProvider;
			}

			if (stringArrayLicenseProvider == null) {
				string license = null;
				int cookie = 0;
				try { license = LicenseHelper.GetLicenseKey(31, type, ref cookie); }
				catch (Exception) { license = null; }
				if (license != null) {
					context.SetSavedLicenseKey(type, license);
				}
			}

			return new ProductLicense(null);
		}
	}
}
