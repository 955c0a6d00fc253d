/*
 * Supplies the component's license through the .NET LicenseProvider mechanism. At runtime, a key
 * saved in the license context is wrapped in a LicenseFile and copied onto the ElGamal instance.
 * Otherwise, a key from LicenseKeyReader is stored in the context for later use.
 */
namespace nsoftware.@async.IPWorksEncrypt {
using System;
using System.ComponentModel;
using System.Security.Permissions;

internal sealed class ElGamalExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    XmlEncryption.LicenseFile license = null;
    if (context == null) {
      return null;
    } else {
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        String savedKey = null;
        try {
          savedKey = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {}
        if (savedKey != null) {
          // A NUL terminator is appended before encoding with the system default code page.
          license = new XmlEncryption.LicenseFile(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          ElGamal elGamalObj = (ElGamal)instance;
          elGamalObj.RuntimeLicense = savedKey;
        }
        if (license != null) {
          return license;
        }
      }
      if (license == null) {
        String licenseKey = null;
        int keyState = 0;
        try {
          licenseKey = XmlEncryption.LicenseKeyReader.ReadLicenseKey(43, type, ref keyState);
        } catch (Exception) {}
        if (licenseKey != null) {
          context.SetSavedLicenseKey(type, licenseKey);
        }
      }
      // This is reached whenever no saved runtime key was found, even after a newly read key was
      // stored.
      return new XmlEncryption.LicenseFile(null);
    }
  }
}
}
