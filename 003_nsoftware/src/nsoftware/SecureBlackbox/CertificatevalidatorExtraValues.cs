                /*
                 * Supplies licenses for Certificatevalidator. In runtime mode it reads the saved
                 * key from the context, wraps it in an sbx220w.K license, copies the key into the
                 * instance's RuntimeLicense and returns that license. Otherwise it asks
                 * sbx220w.f.S for a key, saves it in the context, and returns a license built from
                 * null.
                 */
                using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.SecureBlackbox {
internal sealed class CertificatevalidatorExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        int Ret_Code = 0;
        sbx220w.K secureBlackboxLicense = null;

        // A null context yields no license at all.
        if (null == context)
            return null;

        if (context.UsageMode == LicenseUsageMode.Runtime) {
            string key = null;
            try {
                // A SecurityException here is swallowed, which leaves key null so the code moves
                // on to the second branch.
                key = context.GetSavedLicenseKey(type, null);
            } catch (System.Security.SecurityException) {}
            if (key != null) {
                // The key is encoded with the platform default encoding, with a '\0' terminator
                // appended.
                secureBlackboxLicense = new sbx220w.K(Encoding.Default.GetBytes(key + '\0'));
                // instance must be a Certificatevalidator, or this cast throws.
                Certificatevalidator c = (Certificatevalidator)instance;
                c.RuntimeLicense = key;
            }
            if (secureBlackboxLicense != null)
                return secureBlackboxLicense;
        }
        if (secureBlackboxLicense == null)
        {
            string key = null;
            try {
                // Any exception is swallowed; only a non-null key is saved.
                key = sbx220w.f.S(265, type, ref Ret_Code);
            } catch (Exception) {}
            if (key != null) {
                context.SetSavedLicenseKey(type, key);
            }
        }

        // Reached when no saved runtime key was found or the context is not in runtime mode; the
        // fetched key is not passed in here.
        return new sbx220w.K(null);
    }
}
}
