/*
 * License provider: at runtime it builds a license from a saved or freshly fetched key and returns
 * it. If that fails, or outside runtime, it fetches a key and saves it into the context.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
  internal class CcchargeExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int errorCode = 0;
      ibq42z license = null;
      string s1;
      if (context != null) {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          s1 = context.GetSavedLicenseKey(type, null);
          if (s1 == null && Assembly.GetEntryAssembly() == null)
            s1 = ibq42ba.a(33, type, ref errorCode);
          if (s1 != null)
            license = new ibq42z(ibq42bt.c(ibq42d.a(s1 + "\0")));
          ibq42ba.a(33, type, license);
          if (license != null)
            return license;
        }
        if (license == null) {
          string s2 = null;
          try {
            s2 = ibq42ba.a(33, type, ref errorCode);
          } catch (Exception ex) {
          }
          if (s2 != null)
            context.SetSavedLicenseKey(type, s2);
        }
        // This path returns a license built from null bytes even when no key was saved.
        return new ibq42z((byte[]) null);
      }
      // This is reached only when the context is null, so null is returned.
      return license;
    }
  }
}
