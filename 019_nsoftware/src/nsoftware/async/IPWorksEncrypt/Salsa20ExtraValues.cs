/*
 * Acts as the license provider for the Salsa20 component: at runtime it turns a saved key into a
 * license and copies it to the instance's RuntimeLicense, otherwise it reads a key through
 * LicenseKeyReader, saves it to the context and returns an empty license.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary>
 	/// LicenseProvider class for IPWorksEncrypt controls.
 	/// </summary>
    internal sealed class Salsa20ExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            XmlEncryption.LicenseFile license = null;
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try {
                    key = context.GetSavedLicenseKey(type, null);
                } catch (Exception) {}
                if (key != null) {
                    // The key gets a trailing NUL character before encoding with the system
                    // default code page.
                    license = new XmlEncryption.LicenseFile(System.Text.Encoding.Default.GetBytes(key + '\0'));
                    nsoftware.@async.IPWorksEncrypt.Salsa20 p = (nsoftware.@async.IPWorksEncrypt.Salsa20)instance;
                    p.RuntimeLicense = key;
                }
                if (license != null) return license;
            }
            if (license == null) {
                string key = null;
                int keyType = 0;
                try {
                    key = XmlEncryption.LicenseKeyReader.C(85, type, ref keyType);
                } catch (Exception) {}

                // Only a key that was found is saved; a failed read leaves the context unchanged.
                if (key != null) context.SetSavedLicenseKey(type, key);
            }
            // Reached in design mode or after a runtime miss; this license carries no key bytes.
            return new XmlEncryption.LicenseFile(null);
        }
    }
}
