/*
 * Supplies licenses for Check through the LicenseProvider model. A null context yields null. At
 * runtime, a key saved in the context is wrapped in a LicenseBlob, assigned to the Check's
 * RuntimeLicense and returned. Otherwise LicenseKeyGenerator.B is asked for a key, which is saved
 * into the context when one is produced, and a LicenseBlob built from null is returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using App.Transactions;

namespace nsoftware.ZenviRio
{
internal sealed class CheckExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int keyState = 0;
    LicenseBlob lic = null;
    String licKey;

    if (context == null)
      return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      licKey = null;
      // A SecurityException while reading the saved key is swallowed, which leaves licKey null so
      // the generation step below runs.
      try {
        licKey = context.GetSavedLicenseKey(type, null);
      }
      catch(SecurityException){}

      if (licKey != null) {
        // The key gets a trailing NUL character before Encoding.Default turns it into bytes.
        lic = new LicenseBlob(System.Text.Encoding.Default.GetBytes(licKey + "\0"));
        ((Check)instance).RuntimeLicense = licKey;
      }

      if (lic != null)
        return lic;
    }

    if (lic == null) {
      licKey = null;
      try {
        licKey = LicenseKeyGenerator.B(32, type, ref keyState);
      }
      catch (Exception){}

      if (licKey != null) {
        context.SetSavedLicenseKey(type, licKey);
      }
    }

    // Reached at design time and when no saved key exists; the blob is built from null whether or
    // not a key was generated.
    return new LicenseBlob(null);
  }
}

}
