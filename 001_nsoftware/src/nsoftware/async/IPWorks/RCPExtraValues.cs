/*
 * Implements a .NET LicenseProvider for RCP. A null context returns null. At runtime a saved key,
 * when present, becomes the returned license and is copied onto the instance. Otherwise the helper
 * looks a key up, saves any it finds in the context, and a license built from null is returned.
 */
using System;

namespace nsoftware.@async.IPWorks {
  internal class RCPExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense license = null;
      if (context == null) {
        return null;
      }
      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        String key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception e) {
        }
        if (key != null) {
          // The key is encoded with Encoding.Default and a trailing NUL character before it
          // reaches the ProductLicense constructor.
          license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\u0000"));
          ((RCP)instance).RuntimeLicense = key;
        }
        if (license != null) return license;
      }
      if (license == null) {
        string key = null;
        int error_code = 0;
        try {
          // Any exception from the lookup leaves key null, so nothing is saved to the context.
          key = TlsHandshake.LicenseHelper.FindLicenseKey(45, type, ref error_code);
        }
        catch (Exception e) {
        }
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }
      return new TlsHandshake.ProductLicense(null);
    }
  }
}
