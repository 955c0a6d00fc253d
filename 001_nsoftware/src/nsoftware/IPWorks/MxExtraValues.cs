/*
 * Supplies Mx licenses to the LicenseManager. At runtime, a saved context key becomes the license
 * and is copied into the Mx instance's RuntimeLicense. Otherwise, a key from XTi.P with 29 is
 * saved into the context, and an XTf built from null is returned.
 */
using norviNor;
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;


namespace nsoftware.IPWorks {
    sealed class MxExtraValues : LicenseProvider       {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
            XTf license = null;
            if (context == null)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
                if (key != null) {
                    // The key is encoded with Encoding.Default plus a trailing NUL. instance must
                    // be an Mx, or the cast on the next line throws.
                    license = new XTf(Encoding.Default.GetBytes(key + "\0"));
                    Mx control = (Mx) instance;
                    control.RuntimeLicense = key;
                }
                if (license != null)
                    return license;
            }

            // License is always still null here, so this runs at design time or when the runtime
            // context had no saved key.
            if (license == null ) {
                string devKey = null;
                int devStatus = 0;
             
                try {
                    devKey = XTi.P(29, type, ref devStatus);
                } catch (System.Exception) {
                }
                if (devKey != null)
                    context.SetSavedLicenseKey(type, devKey);
            }
		return new XTf(null);
        }
    }
}
