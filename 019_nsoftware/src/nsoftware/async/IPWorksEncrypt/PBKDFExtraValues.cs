/*
 * Provides licenses for the PBKDF component. At runtime a saved key found in the license context
 * becomes the license and is copied onto the component; failing that, a key is read, saved into
 * the context, and a license built from null is returned.
 */
namespace nsoftware.@async.IPWorksEncrypt {
        using System;
    using System.ComponentModel;
    using nsoftware.IPWorksEncrypt;
    
    
    internal sealed class PBKDFExtraValues : LicenseProvider {
        
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            License license = null;
            if ((context == null)) {
                return null;
            }
            if ((context.UsageMode == LicenseUsageMode.Runtime)) {
                string key = null;
                try
                {
                    // Any failure reading the saved key is swallowed, leaving key null so the
                    // fallback path runs.
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch(Exception)
                {}
                if ((key != null)) {
                    // Bytes are the key plus a null terminator in the default encoding; instance
                    // must be a PBKDF.
                    license = new XmlEncryption.LicenseFile(System.Text.Encoding.Default.GetBytes((key + "\0")));
                    PBKDF c = ((PBKDF)(instance));
                    c.RuntimeLicense = key;
                }
                if ((license != null)) {
                    return license;
                }
            }
            if ((license == null)) {
                string lic = null;
                int result = 0;
                try
                {
                    lic = XmlEncryption.LicenseKeyReader.GetKey(21, type, ref result);
                }
                catch(Exception)
                {}
                if ((lic != null)) {
                        context.SetSavedLicenseKey(type, lic);
                    }
            }
            return new XmlEncryption.LicenseFile(null);
        }
    }
}
