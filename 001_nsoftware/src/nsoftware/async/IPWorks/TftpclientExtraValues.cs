/*
 * Supplies licenses to the .NET component licensing system for the TFTP client. At runtime it
 * first tries a key saved in the license context and copies that key onto the client instance.
 * Otherwise, and always at design time, it obtains a key through a separate call, stores it in the
 * context when one comes back, and returns a license object built with no key bytes.
 */
using System;
using System.ComponentModel;
using norviNor;
namespace nsoftware.@async.IPWorks {
    internal sealed class TftpclientExtraValues : LicenseProvider {
        public TftpclientExtraValues() {
        }
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            n license = null;
            // A null context yields no license rather than an exception, whatever allowExceptions
            // says.
            if (context == null) return null; else {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    String savedKey = null;
                    // A SecurityException while reading the saved key is swallowed, leaving
                    // savedKey null so control falls through to the key-creation path below.
                    try {
                        savedKey = context.GetSavedLicenseKey(type, null);
                    }
                    catch (System.Security.SecurityException) {
                    }
                    if (savedKey != null) {
                        // The saved key is null-terminated and encoded with the platform default
                        // encoding; the cast below throws if instance is not a Tftpclient.
                        license = new n(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
                        Tftpclient client = (Tftpclient)instance;
                        client.RuntimeLicense = savedKey;
                    }
                    if (license != null) return license;
                }
                if (license == null) {
                    String newKey = null;
                    int status = 0;
                    // Any exception here leaves newKey null, so nothing is saved to the context.
                    try {
                        newKey = m.p(46, type, ref status);
                    }
                    catch (Exception) {
                    }
                    if (newKey != null) context.SetSavedLicenseKey(type, newKey);
                }
                // Reached at design time or when no saved key existed; the returned object carries
                // no key whether or not a new key was stored.
                return new n(null);
            }
        }
    }
}
