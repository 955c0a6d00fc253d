/*
 * Provides component licenses. In runtime mode it tries to build a license from a key saved in the
 * license context. Otherwise it looks a key up through CertificateTools.LicenseHelper, stores any
 * key it finds in the context, and returns an empty license.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Security.Permissions;
  using System.Text;

  internal class CalDAVExtraValues : LicenseProvider { //for license 
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      CertificateTools.ComponentLicense license = null;

      // A null context gives no license at all, unlike the empty license returned at the end.
      if (context == null)
        return null;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string runtimeKey = null;

        // Any exception from the lookup is swallowed and treated as if no key was saved.
        try {
          runtimeKey = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception) { }

        if (runtimeKey != null) {
          // The key gets a trailing zero char and is encoded with Encoding.Default before
          // wrapping. The raw string is also copied to the instance, so instance must be a CalDAV
          // here.
          license = new CertificateTools.ComponentLicense(Encoding.Default.GetBytes(runtimeKey + (char)0));
          ((CalDAV)instance).RuntimeLicense = runtimeKey;
        }

        if (license != null)
          return license;
      }

      if (license == null) {
        string key = null;
        int lenkey = 0;
        try {
          key = CertificateTools.LicenseHelper.GetLicenseKey(98, type, ref lenkey);
        }
        catch (Exception) { }

        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }

     // Reached outside runtime mode, or when no saved key was found.
     return new CertificateTools.ComponentLicense(null);
    }
  }
}
