/*
 * Supplies licenses for TCPClient. At runtime it reuses a key saved in the license context;
 * otherwise it looks a key up and saves it into the context.
 */
using System;
using System.ComponentModel;
using System.Text;

using CertificateTools;

namespace nsoftware.IPWorks {
	internal class TCPClientExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ComponentLicense licenseInfo = null;

			if (context == null) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string runtimeLicenseKey = null;
				try {
					runtimeLicenseKey = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {}
				if (runtimeLicenseKey != null) {
					// The key is NUL-terminated and encoded with the default code page. The
					// instance is cast to TCPClient, so any other type throws here.
					licenseInfo = new ComponentLicense(Encoding.Default.GetBytes(runtimeLicenseKey + "\0"));
					((TCPClient)instance).RuntimeLicense = runtimeLicenseKey;
				}

				if (licenseInfo != null) {
					return licenseInfo;
				}
			}
			
			if (licenseInfo == null) {
				string licenseKey = null;
				int licSize = 0;
				try {
					licenseKey = LicenseHelper.GetLicenseKey(11, type, ref licSize);
				} catch (Exception) {}
				if (licenseKey != null) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
			}

			// Reached whenever no saved runtime key exists. Any key looked up above is only stored
			// in the context, not returned.
			return new ComponentLicense(null);
		}
	}
}
