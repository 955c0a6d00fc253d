/*
 * Acts as a .NET license provider for FileMailer. At runtime it reads a saved key from the
 * context, wraps it in a ComponentLicense and copies the key to the instance. Otherwise it looks a
 * key up and saves it into the context.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.Text;
using CertificateTools;

namespace nsoftware.IPWorks {
    internal class FileMailerExtraValues
        : LicenseProvider {

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            ComponentLicense lic = null;
        // With no context there is nothing to read or save, so null is returned.
        if (context == null) {return null;}
        if (context.UsageMode == LicenseUsageMode.Runtime) {
            string key = null;
            try {
            key = context.GetSavedLicenseKey(type, null);
            } catch (Exception) {}
            if (key != null) {
            // A null character is appended to the key before it is turned into bytes.
            lic = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
            ((FileMailer)instance).RuntimeLicense = key;
            }
            if (lic != null) {return lic;}
        }
        if (lic == null) {
            string found = null;
            int status = 0;
            // Exceptions from the lookup are swallowed, which leaves found null, so nothing is
            // saved.
            try {found = LicenseHelper.FindLicense(41,type,ref status);} catch (Exception) {}
            if(found != null) {context.SetSavedLicenseKey(type, found);}
        }
        // Reached whenever no runtime key was found, and it returns a license with no key data.
        return new ComponentLicense(null);	}
    }
}
