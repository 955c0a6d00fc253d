/*
 * Grants Mime component licenses through the .NET LicenseProvider model. At runtime, a key saved
 * in the license context becomes null-terminated bytes for the returned license and is assigned to
 * the instance's RuntimeLicense. Otherwise a key is looked up for the type and saved into the
 * context if found, and a license built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;
using norviNor;

namespace nsoftware.async.IPWorks {
    internal sealed class MimeExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            n lic = null;
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try {
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (SecurityException) {}
                // A SecurityException while reading leaves key null, so control falls through to
                // the lookup below.
                if (key != null) {
                    lic = new n(Encoding.Default.GetBytes(key + "\0"));
                    Mime c = (Mime)instance;
                    c.RuntimeLicense = key;
                }
                if (lic != null) return lic;
            }
            if (lic == null) {
                string key = null;
                int flags = 0;
                try {
                    key = m.p(28, type, ref flags);
                }
                catch (Exception) { }
                if (key != null) context.SetSavedLicenseKey(type, key);
            }
            return new n(null);
        }
    }
}
