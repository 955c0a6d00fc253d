/*
 * Supplies licenses to Rijndael components through the .NET LicenseProvider model. At runtime a
 * saved key becomes a LicenseFile and is copied to the instance's RuntimeLicense. Otherwise a key
 * from LicenseKeyReader.C is saved to the context, and an empty LicenseFile is returned.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.IPWorksEncrypt {
  internal sealed class RijndaelExtraValues : LicenseProvider {
     public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        XmlEncryption.LicenseFile license = null;
        // A null context yields no license at all.
        if (context == null) {
           return null;
        }
        if (context.UsageMode == LicenseUsageMode.Runtime) {
           string licenseKey = null;
           try {
              licenseKey = context.GetSavedLicenseKey(type, null);
           }
           catch (Exception) {
              // ignore it.
           }
           if (licenseKey != null) {
              // The key gets a trailing NUL and is converted with the default encoding before the
              // license is built.
              license = new XmlEncryption.LicenseFile(Encoding.Default.GetBytes(licenseKey + "\0"));
              // The instance must be a Rijndael, or this cast throws.
              Rijndael c = (Rijndael)instance;
              c.RuntimeLicense = licenseKey;
           }
           if (license != null) {
              return license;
           }
        }

        if (license == null) {
           string licenseKey = null;
           int tempValue = 0;
           try {
              licenseKey = XmlEncryption.LicenseKeyReader.C(34, type, ref tempValue);
           }
           catch (Exception) {
              //ignore it.
           }
           if (licenseKey != null) {
              context.SetSavedLicenseKey(type, licenseKey);
           }
        }
        return new XmlEncryption.LicenseFile(null);
     }
  }
}
