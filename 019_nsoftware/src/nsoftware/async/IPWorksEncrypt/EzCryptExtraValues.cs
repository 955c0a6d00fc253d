/*
 * Acts as a .NET license provider for EzCrypt: at runtime a saved license key becomes the license
 * data and is copied onto the component; otherwise the provider tries to obtain a key, saves it in
 * the context, and returns license data built from null.
 */
#region Import directives
using System;
using System.ComponentModel;
#endregion

namespace nsoftware.@async.IPWorksEncrypt {
    #region EzCryptExtraValues Class
    sealed class EzCryptExtraValues : LicenseProvider {
    #region Public Methods
      public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) { 

        XmlEncryption.LicenseData license = null;

        if (context == null) {
          return null;
        }
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          String licenseKey = null;
          // Any failure reading the saved key is ignored, which leaves the key null.
          try {
            licenseKey = context.GetSavedLicenseKey(type, null);
          } catch (Exception) { }

          if (licenseKey != null) {
            // The key is encoded with the system default encoding and a trailing zero byte.
            license = new XmlEncryption.LicenseData(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
            // The cast expects the instance to be an EzCrypt; any other type throws
            // InvalidCastException.
            EzCrypt component = (EzCrypt) instance;
            component.RuntimeLicense = licenseKey;
          }
          if (license != null) {
            return license;
          }
        }
        if (license == null) {
          String tempKey = null;
          int lRes = 0;
          try {
            tempKey = XmlEncryption.LicenseKeys.C(25, type, ref lRes);
          } catch (Exception) { }
          if (tempKey != null) {
          context.SetSavedLicenseKey(type, tempKey);
          }
        }
        // Reached outside runtime mode, or when no saved key was found.
        return new XmlEncryption.LicenseData(null);
      }

    #endregion
    }
    #endregion
}
