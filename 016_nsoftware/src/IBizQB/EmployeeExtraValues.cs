/*
 * Supplies component licenses through the .NET LicenseProvider mechanism. At runtime it takes the
 * key saved in the license context. When none is saved and there is no entry assembly, it fetches
 * one from the core library instead. The key is wrapped in an ibq42z license, which is returned if
 * built. Otherwise it fetches a key, caches it in the context and returns an ibq42z built from
 * null. With no context it returns null.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace nsoftware.IBizQB {
  internal class EmployeeExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      int rc = 0;
      nsoftware.core.ibq42z license = null;

      if (context != null) {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          String licenseKey = context.GetSavedLicenseKey(type, null);
          if ((licenseKey == null) && (Assembly.GetEntryAssembly() == null)) {
            licenseKey = nsoftware.core.ibq42ba.a(37, type, ref rc);
          }

          if (licenseKey != null) {
            license = new nsoftware.core.ibq42z(nsoftware.core.ibq42bt.c(nsoftware.core.j2cs.ibq42d.a(licenseKey + "\0")));
          }

          // This call runs even when no key was found, passing a null license.
          nsoftware.core.ibq42ba.a(37, type, license);
          if (license != null) {
            return license;
          }
        }

        if (license == null) {
          String runtimeLicense = null;
          try {
            runtimeLicense = nsoftware.core.ibq42ba.a(37, type, ref rc);
          } catch (Exception) {
            // not available
          }

          // Caching lets later GetSavedLicenseKey calls on this context return the key without
          // another lookup.
          if (runtimeLicense != null) {
            //cache the license
            context.SetSavedLicenseKey(type, runtimeLicense);
          }
        }
        return new nsoftware.core.ibq42z(null);
      }

      return license;
    }
  }
}
