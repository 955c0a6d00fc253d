/*
 * Grants Mx component licenses through the .NET LicenseProvider model. At runtime, a key saved in
 * the license context is turned into null-terminated bytes for the returned license and set on the
 * instance's RuntimeLicense. Without a saved key, a key is looked up for the type and stored in
 * the context when found, and a license built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;
using norviNor;

namespace nsoftware.async.IPWorks {
    internal sealed class MxExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            n lic = null;
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try {
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (SecurityException) {}
                if (key != null) {
                    lic = new n(Encoding.Default.GetBytes(key + "\0"));
                    // The instance must be an Mx, because the cast throws InvalidCastException for
                    // any other type.
                    Mx c = (Mx)instance;
                    c.RuntimeLicense = key;
                }
                if (lic != null) return lic;
            }
            if (lic == null) {
                string key = null;
                int flags = 0;
                try {
                    key = m.p(29, type, ref flags);
                }
                catch (Exception) { }
                if (key != null) context.SetSavedLicenseKey(type, key);
            }
            return new n(null);
        }
    }
}
