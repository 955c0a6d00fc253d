/*
 * Supplies the license object for an Xmlencryptor. At runtime it first reads a key saved in the
 * license context; if there is one, it builds an sbx220w.K from it, copies the key onto the
 * instance's RuntimeLicense and returns at once. Otherwise it fetches a key from sbx220w.f.S and
 * saves it into the context for this type. It then returns a fresh sbx220w.K.
 */
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.SecureBlackbox {
    sealed class XmlencryptorExtraValues: LicenseProvider {
        override public License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int rt = 0;
            sbx220w.K ls = null;
            // With no context, none of the later steps can run, so the caller gets null rather
            // than a license.
            if(null == context)
                return null;
            if(context.UsageMode == LicenseUsageMode.Runtime) {
                //this may be null
                string licenseKey = null;
                try {
                    licenseKey = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException) {
                    //Just keep going
                }
                if (!(null == licenseKey)) {
                    // The key is given a trailing NUL before it is converted with the system
                    // default encoding, so the bytes end in a zero byte.
                    ls = new sbx220w.K(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
                    // The direct cast throws if instance is some other type.
                    Xmlencryptor l = (Xmlencryptor)instance;
                    l.RuntimeLicense = licenseKey;
                }
                if (!(ls == null)) {
                    return ls;
                }
            }
            if(ls == null) {
                string key = null;
                try {
                    key = sbx220w.f.S(785, type, ref rt);
                }
                catch(Exception) {
                    //Just keep going to the next step
                }
            // Only a non-null key is written back.
            if (!(null == key))
                {
                    context.SetSavedLicenseKey(type, key);
                }
            }
            return ls ?? new sbx220w.K(null);
        }
    } //XmlencryptorExtraValues
} // SecureBlackbox
