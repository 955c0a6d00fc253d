/*
 * A license provider for the Imap control. At runtime, a key saved in the context is wrapped, with
 * a trailing null character, in a ProviderLicense and also copied into the control's
 * RuntimeLicense. Otherwise a key from FtpClient.LicenseHelper is saved into the context and an
 * empty ProviderLicense is returned.
 */
namespace nsoftware.@async.GardeLia {
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using nsoftware.async.GardeLia;

internal sealed class ImapExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
    FtpClient.ProviderLicense license = null;
    if (context == null)
      return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      } 
      catch (SecurityException) {}
      if (key != null) {
        license = new FtpClient.ProviderLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        // The cast assumes instance is an Imap: any other type throws InvalidCastException, and a
        // null instance fails on the next line.
        nsoftware.@async.GardeLia.Imap control = (nsoftware.@async.GardeLia.Imap)instance;
        control.RuntimeLicense = key;
      }
      if (license != null)
        return license;
    }
    if (license == null) {
      string runtime_key = null;
      int res = 0;
      try {
        runtime_key = FtpClient.LicenseHelper.t(31, type, ref res);
      } 
      catch (Exception) {}
      if (runtime_key != null)
        context.SetSavedLicenseKey(type, runtime_key);
    }
    return new FtpClient.ProviderLicense(null);
  }
}
}
