/*
 * Supplies Mime licenses to the LicenseManager. At runtime, a key saved in the license context
 * becomes the license and is also copied into the Mime instance's RuntimeLicense. Otherwise, a key
 * from XTi.P is saved into the context and an XTf built from null is returned.
 */
using norviNor;
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;


namespace nsoftware.IPWorks {
    sealed class MimeExtraValues : LicenseProvider       {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
            XTf license = null;
            if (context == null)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
                if (key != null) {
                    // The key is encoded with Encoding.Default plus a trailing NUL. instance must
                    // be a Mime, or the cast on the next line throws.
                    license = new XTf(Encoding.Default.GetBytes(key + "\0"));
                    Mime control = (Mime) instance;
                    control.RuntimeLicense = key;
                }
                if (license != null)
                    return license;
            }

            // Reached only when no license was produced, that is at design time or when no saved
            // key exists. The number 28 matches the one Mime itself passes.
            if (license == null ) {
                string devKey = null;
                int devStatus = 0;
             
                try {
                    devKey = XTi.P(28, type, ref devStatus);
                } catch (System.Exception) {
                }
                if (devKey != null)
                    context.SetSavedLicenseKey(type, devKey);
            }
		return new XTf(null);
        }
    }
}
