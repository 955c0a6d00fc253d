/*
 * Issues licenses for the Soap component through the .NET LicenseProvider model: at runtime a
 * saved key becomes a ProductLicense and is copied onto the Soap instance, otherwise a helper
 * looks up a key and saves it into the context.
 */
using System;
using System.Text;
using System.ComponentModel;
namespace nsoftware.GardeLia {
  #region SoapExtraValues
    internal sealed class SoapExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        FtpClient.ProductLicense license = null;

        if (context == null)  return null;

        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string licenseKey = null;

          try {
            // A SecurityException here leaves the key null, so control falls through to the
            // design-time path.
            licenseKey = context.GetSavedLicenseKey(type, null);
          }
          catch (System.Security.SecurityException) {}

          if (licenseKey != null) {
            license = new FtpClient.ProductLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
            Soap c = (Soap)instance;
            c.RuntimeLicense = licenseKey;
          }

          if (license != null)
            return license;
        }

        if (license == null) {
          // Design-time
          string licenseKey = null;

          int licenseResult = 0;

          try {
            licenseKey = FtpClient.LicenseHelper2.d(55, type, ref licenseResult);
          }
          catch (System.Exception) {}

          if (licenseKey != null) {
            context.SetSavedLicenseKey(type, licenseKey);
          }
        }
        // Reached whenever no runtime key was found; the license returned is built from null.
        return new FtpClient.ProductLicense(null);
      }
    }
  #endregion
}
