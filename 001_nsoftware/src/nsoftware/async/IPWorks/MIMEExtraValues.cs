/*
 * Supplies licenses for the MIME component through the .NET LicenseManager: at runtime a saved key
 * becomes the license and is copied to the instance's RuntimeLicense; otherwise a key from
 * LicenseHelper is saved into the context and a keyless license is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	internal class MIMEExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			ProductLicense result = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String text = null;
				try {
					text = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {
				}
				if (text != null) {
					// The key is null-terminated and encoded with the system default code page
					// before wrapping.
					result = new ProductLicense(System.Text.Encoding.Default.GetBytes((text + "\0")));
					((MIME) instance).RuntimeLicense = text;
				}
				if (result != null) {
					return result;
				}
			}
			if (result == null) {
				String licenseKey = null;
				Int32 licenseStatus = 0;
				try {
					licenseKey = LicenseHelper._dqh(28, type, ref licenseStatus);
				} catch (Exception) {
				}
				if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
			}
			return new ProductLicense(null);
		}
	}
}
