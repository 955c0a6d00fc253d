/*
 * Supplies FTP component licenses through the .NET LicenseProvider mechanism. At runtime, a key
 * saved in the context becomes a ComponentLicense and the instance's RuntimeLicense. Otherwise a
 * key is looked up and saved, and a license built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.IPWorks {
  class FTPExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      License license = null;

      if (context == null) {
        return null;
      }

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedLicense = null;
        try {
          savedLicense = context.GetSavedLicenseKey(type, null);
        } catch (Exception) { }
        if (savedLicense != null) {
          license = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(savedLicense + "\0"));
          ((FTP)instance).RuntimeLicense = savedLicense;
        }

        if (license != null) {
          return license;
        }
      }

      if (license == null) {
        string key = null;
        int jkey = 0;
        try {
          key = CertificateTools.LicenseHelper.GetLicenseKey(17, type, ref jkey);
        } catch (Exception) { }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      // Reached even when no key was found, since exceptions from both key lookups are swallowed.
      return new CertificateTools.ComponentLicense(null);
    }
  }
}
