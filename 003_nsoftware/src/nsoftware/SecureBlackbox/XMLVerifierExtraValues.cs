/*
 * Serves as the .NET license provider for XMLVerifier: at runtime it builds a license from a key
 * saved in the context, otherwise it looks a key up and stores it in the context.
 */
using System;

using System.ComponentModel;
using System.Text;


namespace nsoftware.SecureBlackbox {
    using Core = velsaNo;
    using LicenseStore = velsaNo.o; //end imports

    internal sealed class XMLVerifierExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int status = 0; Core.z license = null;
            if (null == context)
            {
                return null;
            }
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string savedKey = null;
                try
                {
                    // A failed read is swallowed and treated as no saved key, so control falls
                    // through to the lookup.
                    savedKey = context.GetSavedLicenseKey(type, null);
                }
                catch (Exception) { }
                if (null != savedKey)             
                {
                    // The key gets a trailing zero character before encoding with the system
                    // default code page; the instance must be an XMLVerifier or the cast throws.
                    license = new Core.z(Encoding.Default.GetBytes(savedKey + "\0"));
                    ((XMLVerifier)instance).RuntimeLicense = savedKey;
                }
                if (license != null)
                {
                    return license;
                }
            }
            if (null == license)
            {
                string lic = null;
                try
                {
                    lic = LicenseStore.x(783, type, ref status);
                }
                catch (Exception) { }
                if (null != lic)                
                {
                    context.SetSavedLicenseKey(type, lic);
                }
            }
            // Reached whether or not a key was found; the key saved above is what a later runtime
            // call reads back.
            return new Core.z(null);
        }

  }
}
