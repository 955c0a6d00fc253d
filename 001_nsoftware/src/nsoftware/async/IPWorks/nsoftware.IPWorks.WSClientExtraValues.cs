/*
 * Resolves a license for WSClient through the LicenseProvider mechanism. At run time, a key saved
 * in the license context becomes the returned license and is also handed to the WSClient instance.
 * Otherwise a runtime key is fetched from LicenseHelper, saved into the context, and an empty
 * ProductLicense is returned.
 */
using System;
using Common;
using TlsHandshake;
using System.ComponentModel;
using System.Text;

namespace nsoftware.async.IPWorks {
internal class WSClientExtraValues: LicenseProvider {
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    ProductLicense license = null;

    // With no context there is nothing to read or save, so no license is returned.
    if (context == null)
      return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string licenseKey = null;

      try {
        // Any exception from the lookup is swallowed, leaving licenseKey null, so control falls
        // through to the LicenseHelper path.
        licenseKey = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception ex) {}

      if (licenseKey != null) {
        // The key gets a trailing null character appended and is converted to bytes with the
        // system default encoding.
        license = new ProductLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
        ((WSClient)instance).RuntimeLicense = licenseKey;
      }

      if (license != null)
        return license;
    }

    if (license == null) {
      string key = null;
      int len = 0;

      try {
        key = LicenseHelper.GetRuntimeLicense(20, type, ref len);
      }
      catch (Exception ex) {}

      // Saving the key lets a later runtime call find it in the context.
      if (key != null)
        context.SetSavedLicenseKey(type, key);
    }

    // Reached at design time and whenever no saved key was found, whether or not LicenseHelper
    // produced one.
    return new ProductLicense(null);
  }
}
}
