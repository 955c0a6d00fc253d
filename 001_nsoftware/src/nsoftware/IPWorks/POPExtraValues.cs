/*
 * Supplies the license for the POP component. At runtime a key saved in the license context
 * becomes the license and is also copied into the instance's RuntimeLicense. Otherwise a runtime
 * key is obtained and saved into the context, and a license without a key is returned.
 */
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Text;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

class POPExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    CertificateTools.ComponentLicense license = null;
    if (context != null) {
      try {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string licenseKey = null;
          try {
            licenseKey = context.GetSavedLicenseKey(type, null);
          }
          catch (Exception ex) {
            System.Diagnostics.Debug.WriteLine(ex.Message);
          }

          if (licenseKey != null) {
            // A NUL is appended before encoding, so the key "ABC" becomes the four bytes of
            // "ABC\0".
            license = new CertificateTools.ComponentLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
            if (instance != null)
              ((POP)instance).RuntimeLicense = licenseKey;
          }

          if (license != null)
            return license;
        }

        // Reached at design time, or at runtime when no saved key was found.
        if (license == null) {
          string key = null;
          int x = 0;
          try {
            key = CertificateTools.LicenseHelper.GetRuntimeKey(24, type, ref x);
          }
          catch (Exception ex) {
            System.Diagnostics.Debug.WriteLine(ex.Message);
          }

          if (key != null)
            context.SetSavedLicenseKey(type, key);
        }
      }
      catch (Exception ex) {
        // A failed cast of the instance lands here too, so the license built above is dropped and
        // the keyless one is returned.
        System.Diagnostics.Debug.WriteLine(ex.Message);
      }
    }
    return new CertificateTools.ComponentLicense(null);
  }
}
}
