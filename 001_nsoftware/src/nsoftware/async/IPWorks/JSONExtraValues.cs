/*
 * Supplies a license for a JSON component: at runtime it reads the saved key, wraps it as a
 * license and copies it onto the instance; otherwise it asks a helper for a key, saves it to the
 * context, and returns a keyless license.
 */
using System;
using System.ComponentModel;
using System.Text;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
internal class JSONExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        ProductLicense license = null;
		string key = null;
        if (context == null) {
            return null;
        }
        if (context.UsageMode == LicenseUsageMode.Runtime) {
            try {
                key = context.GetSavedLicenseKey(type, null);
            } catch (Exception e) {}
			if (key != null) {
				// A trailing NUL is appended before encoding, so the license bytes end with a
				// terminator.
				license = new ProductLicense(Encoding.Default.GetBytes((key + "\0")));
				((JSON)instance).RuntimeLicense = key;
			}
			if (license != null) {
				return license;
			}
        }
        
        if (license == null) {
			int status = 0;
			try {
				key = LicenseHelper._dqh(68, type, ref status);
			} catch (Exception e) {}
			if (key != null) {
				context.SetSavedLicenseKey(type, key);
			}
        }

       // Reached whenever no saved runtime key was found.
       return new ProductLicense(null);
    }
}
}
