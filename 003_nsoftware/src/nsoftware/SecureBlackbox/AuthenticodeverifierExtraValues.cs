using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Licence provider consulted when a component is created; returns a K built from the saved
  /// runtime key when one exists, otherwise an empty K.
  /// </summary>
  internal sealed class AuthenticodeverifierExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int errCode = 0;

      sbx220w.K lic_validated = null;

      if (context == null)
        return null;

      string key;

      //Runtime mode.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        // Reset so a failed lookup leaves no stale value.
        key = null;

        try {
          // A security exception means no saved key is reachable; the caller proceeds as if none
          // were set.
          key = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) { /*There is no saved license */ }

        //If a key has been explicitly set, use it
        if (key != null) {
          // The key is passed zero-terminated in the system default encoding.
          lic_validated = new sbx220w.K(System.Text.Encoding.Default.GetBytes(key + "\0"));
          // The cast throws if the instance is not an Authenticodeverifier.
          Authenticodeverifier ctl = (Authenticodeverifier)instance;
          ctl.RuntimeLicense = key;
        }

        if (lic_validated != null)
          return lic_validated;
      }

      //Design mode - embed developer's serial number into the designer-generated code
      if (lic_validated == null) {
        key = null;
        try {
          // Any failure here is swallowed, so design mode never throws from this step.
          key = sbx220w.f.S(217, type, ref errCode);
        } catch (Exception) { }

        if (key != null) {
          // Saving the key lets the designer embed it for later runtime lookup.
          context.SetSavedLicenseKey(type, key);
        }
      }

      // Reached in design mode and whenever no runtime key was found.
      return new sbx220w.K(null);
    }
  }
}
