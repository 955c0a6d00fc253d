/*
 * Supplies a component license through the .NET LicenseProvider hook: at runtime it reuses a saved
 * key, building a license from its bytes and passing the key to the instance; otherwise it
 * requests a new key, saves it in the context, and returns a license built from null.
 */
using System;
using System.ComponentModel;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  internal class S3ExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      if ( null == context )
        return null;

      ProductLicense license = null;
      
      if (LicenseUsageMode.Runtime == context.UsageMode) {
        string savedKey = null;

        try {
          // Any exception here is swallowed, so a failed lookup acts like a missing key and falls
          // through to the request path.
          savedKey = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {}

        if (null != savedKey) {
          // The key gets a trailing null character before encoding with the platform default
          // encoding; the instance must be an SmppComponent or the next cast throws.
          license = new ProductLicense((System.Text.Encoding.Default.GetBytes(savedKey + "\0")));
          ((SmppComponent)instance).RuntimeLicense = savedKey;
        }

        if (null != license)
          return license;
      }
      
      if (null == license) {
        string newKey = null;
        int error = 0;

        try {
          newKey = LicenseHelper.RequestLicenseKey(96, type, ref error);
        } catch (Exception) { }

        if (null != newKey)
          context.SetSavedLicenseKey(type, newKey);
      }
      
      return new ProductLicense(null);
    }
  }
}
