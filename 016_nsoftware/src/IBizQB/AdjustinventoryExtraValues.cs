/*
 * Supplies licenses for a component type. At runtime it reads a saved key, fetching one only when
 * none is saved and there is no entry assembly. It wraps the transformed key in ibq42z and reports
 * the result to ibq42ba.a. Otherwise it tries to fetch and save a key, then returns an empty
 * ibq42z.
 */
using System;
using System.ComponentModel;
using nsoftware.core;
#pragma warning disable 1591

namespace nsoftware.IBizQB
{

internal class AdjustinventoryExtraValues : LicenseProvider
{

    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        int status = 0;
        ibq42z license = null;
        if (context != null) {
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = context.GetSavedLicenseKey(type, null);
                if (key == null && System.Reflection.Assembly.GetEntryAssembly() == null) {
                    // expose relying on this being a development machine.
                    key = ibq42ba.a(94,type,ref status);
                }
                if (key != null) {
                    // A terminating null character is appended before the key passes through
                    // ibq42d.a and then ibq42bt.c.
                    license = new ibq42z(ibq42bt.c(nsoftware.core.j2cs.ibq42d.a(key+"\0")));
                }  
                // This runs even when license is still null.
                ibq42ba.a(94, type, license);
                if (license != null)
                    return license;
            }
            // Reached after a runtime miss or outside runtime mode; any exception while fetching
            // is swallowed.
            if (license == null) {
                string key=null;
                try {
                    key = ibq42ba.a(94,type,ref status);
                } catch (Exception) { }
                if (key != null) {
                    context.SetSavedLicenseKey(type, key);
                }
            }
            return new ibq42z(null);
        }
        // Only a null context reaches here, so this returns null.
        return license;
    }

}
}
