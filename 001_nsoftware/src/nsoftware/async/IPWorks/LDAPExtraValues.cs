/*
 * Issues licenses for LDAP instances through the .NET LicenseProvider model. At runtime, a key
 * saved in the license context becomes a ProductLicense and is copied to the instance's
 * RuntimeLicense. Otherwise, a key from LicenseHelper is saved into the context, and a
 * ProductLicense built from null is returned.
 */
using Common;
using TlsHandshake;
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.IPWorks {
    internal class LDAPExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
            ProductLicense lic = null;
            if (context == null) {
                return null;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string s = null;
                try {
                    // Any exception here is swallowed, leaving s null so the runtime path is
                    // skipped.
                    s = context.GetSavedLicenseKey(type, null);
                }
                catch (Exception) {}

                if (s != null) {
                    // The key gets a trailing NUL and is encoded with the platform default code
                    // page before ProductLicense receives it.
                    lic = new ProductLicense(Encoding.Default.GetBytes(s + "\0"));
                    LDAP currentInstance = (LDAP) instance;
                    currentInstance.RuntimeLicense = s;
                }

                if (lic != null) {
                    return lic;
                }
            }

            if (lic == null) {
                string s = null;
                int x = 0;
                try {
                    s = LicenseHelper.GetLicenseKey(33, type, ref x);
                }
                catch (Exception) {}

                if (s != null) {
                    context.SetSavedLicenseKey(type, s);
                }
            }

            return new ProductLicense(null);
        }
    }
}
