/*
 * Supplies a license object through the .NET LicenseProvider mechanism. At runtime a key saved in
 * the license context is used first: it is encoded with a trailing NUL into a new K, copied to the
 * instance's RuntimeLicense, and returned. Otherwise a key from f.S is stored in the context, and
 * a K built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Text;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
    internal sealed class AsicsignerExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
        {
            int ret_code = 0;
            K mainLic = null;
            // Without a context there is nothing to read or save, so null is returned.
            if (context == null)
                return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
                string savedLicenseKey = null;
                try
                {
                    // A SecurityException is swallowed, which leaves the key null and falls
                    // through to the later branch.
                    savedLicenseKey = context.GetSavedLicenseKey(type, null);
                }
                catch(SecurityException)
                {
                    //ignore
                }

                if (savedLicenseKey != null)
                {
                    // Encoding.Default makes the bytes depend on the system code page; instance
                    // must be an Asicsigner here, otherwise the cast throws.
                    mainLic = new K(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\0"));
                    ((Asicsigner)instance).RuntimeLicense = savedLicenseKey;
                }

                if (mainLic != null)
                    return mainLic;
            }
            if (mainLic == null) {
                string mainLicKey = null;
                try
                {
                    // Any exception is swallowed, so no key is saved in that case.
                    mainLicKey = f.S(911, type, ref ret_code);
                }
                catch (Exception)
                {
                }
                if (mainLicKey != null)
                {
                    context.SetSavedLicenseKey(type, mainLicKey);
                }
            }
            // Reached with a null argument whether or not a key was found.
            return new K(null);
        }
    }
}
