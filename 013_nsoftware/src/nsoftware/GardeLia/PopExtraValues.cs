/*
 * Supplies Pop's license to the .NET component licensing system. At runtime it reuses a saved key;
 * otherwise it asks LicenseHelper2 for a key and saves any result in the context.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Text;
using System.ComponentModel;
using FtpClient;

namespace nsoftware.GardeLia {
internal sealed class PopExtraValues: LicenseProvider {

  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    License license = null;

    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string savedLicense = null;
      try {
        // A SecurityException is swallowed and leaves savedLicense null, so the lookup below runs
        // instead.
        savedLicense = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {}
      if (savedLicense != null) {
        // The key bytes use the default code page plus a trailing NUL.
        license = new ProductLicense(Encoding.Default.GetBytes(savedLicense + "\0"));
        nsoftware.GardeLia.Pop c = (nsoftware.GardeLia.Pop)instance;
        c.RuntimeLicense = savedLicense;
      }
      if (license != null) return license;
    }

    // Reached at design time, or at runtime when no saved key exists.
    if (license == null) {
      string licResult = null;
      int licError = 0;
      try {
        licResult = LicenseHelper2.d(24, type, ref licError);
      } catch (Exception) {}
      if (licResult != null) {
        context.SetSavedLicenseKey(type, licResult);
      }
    }

    return new ProductLicense(null);
  }
}
}
