using System;
using System.ComponentModel;
using System.Text;

using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Licence provider for Soapquicksigner. It checks the licence context's saved key first, then
    /// the assembly resource.
    /// </summary>
    internal sealed class SoapquicksignerExtraValues : LicenseProvider
    {
        /// <summary>
        /// A null context returns null. At run time a saved key returns early. Otherwise it always
        /// falls through and ends with the final return.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int sbx_status = 0;
            K lic = null;

            if (context == null) {
                return null;
            } else if (context.UsageMode == LicenseUsageMode.Runtime) {
                // At Run-time we first try to read license from the LicenseContext
                //   context.GetSavedLicenseKey method allows to store license key
                //   in the current AppDomain, which is quite similar to environment variable
                //   in terms of key - value system, and can be accessed only from the current
                //   AppDomain. By default the context is empty, but Visual Studio uses it
                //   and pushes all in-app licenses there. So, if the user wrote license
                //   key en Visual Studio - it will end up in this LicenseContext,
                //   and we will just return it from here, without any additional checks.

                string actualLic = null;
                try {
                    // A SecurityException under restricted permissions leaves actualLic null, so
                    // the lookup falls back to the assembly resource instead of failing.
                    actualLic = context.GetSavedLicenseKey(type, null);
                } catch (System.Security.SecurityException) {}

                if (actualLic != null) {
                    // The key gets a trailing NUL and is encoded with the machine's default ANSI
                    // code page, so non-ASCII keys produce different bytes on different systems.
                    lic = new K(Encoding.Default.GetBytes(actualLic + "\0"));
                    // If instance is null, obj is null and the next line throws
                    // NullReferenceException. An instance of any other type makes the cast throw
                    // InvalidCastException.
                    Soapquicksigner obj = (Soapquicksigner)instance;
                    obj.RuntimeLicense = actualLic;
                }

                if (lic != null)
                    return lic;
            }

            // Reached at design time, or at run time when the context had no saved key.
            if (lic == null) {
                // In case we can't load any license from the context, or
                //   it is design-time - we try to load one from the assembly
                //   resource. This action can fail as well.
                string actualLic = null;
                try {
                    // Any failure here is swallowed and leaves actualLic null.
                    actualLic = f.S(921, type, ref sbx_status);
                } catch (Exception) {}

                if (actualLic != null) {
                    // if we found an in-assembly license - we put it into
                    //   License Context. This is not language-specific, just
                    //   replicating the mechanics of .NET licensing system.
                    if (context != null)
                        context.SetSavedLicenseKey(type, actualLic);
                }
            }

            // Finalizing the work - returning the license object.
            return new K(null);
        }
    }
}
