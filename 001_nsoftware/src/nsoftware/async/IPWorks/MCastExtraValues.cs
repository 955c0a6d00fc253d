/*
 * Supplies licenses for the MCast component through the .NET LicenseProvider mechanism. At runtime
 * it first tries a key saved in the license context. Otherwise it asks LicenseHelper for a key,
 * saves it in the context, and returns a license built from null.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Cryptography;

using nsoftware.IPWorks;

using TlsHandshake;

namespace nsoftware.async.IPWorks {
  class MCastExtraValues : LicenseProvider
  {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      ProductLicense license = null;

      // With no context there is nowhere to read or save a key, so null is returned.
      if (context == null) return null;

      //behavior in runtime
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        string key = null;
        //check if user has a context accessible licensekey
        try { key = context.GetSavedLicenseKey(type, null);} catch(Exception) {}

          if (key != null)
          {
            // The key becomes bytes in the system default encoding with a trailing NUL; instance
            // must be an MCast or the cast throws.
            license = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
            ((MCast)instance).RuntimeLicense = key;
          }

        if (license != null)
          return license;
      }


      // Reached at design time, or at runtime when no saved key was found.
      if (license == null)
      {
        string key = null;
        int active = 0;
        try { key = LicenseHelper._dqh(26, type, ref active);} catch(Exception) {}

        // Saving the key lets a later runtime call read it back through GetSavedLicenseKey.
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }

      return new ProductLicense(null);
    }
  }
}
