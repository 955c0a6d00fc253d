/*
 * Supplies the license for a JWE component. At run time it reads the saved license key from the
 * context, wraps it in a license object and stores it on the instance. Otherwise it gets a key
 * from XmlEncryption.LicenseKeys, saves it into the context, and returns a license built from null
 * data.
 */
using nsoftware.@async.IPWorksEncrypt;
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.IPWorksEncrypt {
  /// <summary>
  /// Adds a design-time and run-time license to the object.
  /// </summary>
  /// <exclude/>
  internal sealed class JWEExtraValues : LicenseProvider {

    /// <exclude/>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      XmlEncryption.LicenseData license = null;
      if (context == null) {
        return null;
      }
      // Handle runtime-licenses
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        String lk = null;
        
        try {
          // Any failure reading the saved key is swallowed, so lk stays null and the design-mode
          // path runs instead.
          lk = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {
        }
        if (lk != null) {
          // The key gets a null terminator before conversion with the platform default encoding.
          license = new XmlEncryption.LicenseData(Encoding.Default.GetBytes(lk + "\0"));
          // The instance must be a JWE here, or the cast throws.
          JWE mp = (JWE)instance;
          mp.RuntimeLicense = lk;
        }
        
        if (license != null) return license;
      }      

      // Handle design-mode licenses (component placed in form)
      if (license == null) {
        string lk = null;
        int code = 0;
        try {
          lk = XmlEncryption.LicenseKeys.C(59, type, ref code);
        } catch (Exception) {
        }
        if (lk != null) {
          context.SetSavedLicenseKey(type, lk);
        }
      }
      // Reached in design mode or when no runtime key was found. A license object is still
      // returned, never null.
      return new XmlEncryption.LicenseData(null);
    }

    /// <exclude/>
    public JWEExtraValues() {
      // Do nothing
    }
  }
}
