/*
 * Issues licenses for Cccredit components: at runtime a saved key becomes the license and is
 * copied onto the component; otherwise a generated key is saved into the context and an empty
 * license returned.
 */
using System;
using System.ComponentModel;
using App.Transactions;
namespace nsoftware.ZenviRio {
sealed class CccreditExtraValues : LicenseProvider { 
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int state = 0;
    LicenseBlob ret = null;
    if (null == context) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string privateKey = null;
      // A security exception here is treated as no saved key.
      try {
        privateKey = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      if (null != privateKey) {
        ret = new LicenseBlob(System.Text.Encoding.Default.GetBytes(privateKey + "\0"));
        // The cast fails if instance is not a Cccredit.
        Cccredit comp = (Cccredit)instance;
        comp.RuntimeLicense = privateKey;
      }
      if (null != ret) {
        return ret;
      }
    }
    if (null == ret) {
      string key = null;
      try {
        key = LicenseKeyGenerator.B(34, type, ref state);
      }
      catch (Exception) { }
      if (null != key) { 
        context.SetSavedLicenseKey(type, key);
      }
    }
    return new LicenseBlob(null);
  }
}
}
