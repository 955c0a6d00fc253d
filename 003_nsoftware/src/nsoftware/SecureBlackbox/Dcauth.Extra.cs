/*
 * Supplies licenses for the Dcauth component through the ComponentModel license provider
 * mechanism. At run time it first tries a key saved in the license context and copies that key
 * onto the component. Otherwise it looks the key up, saves it into the context, and returns a
 * license built with no key bytes.
 */
namespace nsoftware.SecureBlackbox{
	using System;
  using System.Text;
	using System.ComponentModel;
  
  internal sealed class DcauthExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int v = 0;
      SecureBlackboxLicense license = null;
      // A null context yields no license at all.
      if (null == context) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          // A SecurityException leaves key null, so control falls through to the lookup branch.
          key = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {
          // no permission to read the key
        }
        if (key != null) {
          // The key is encoded with the platform default encoding and a trailing NUL character is
          // appended before the bytes are used.
          license = new SecureBlackboxLicense(Encoding.Default.GetBytes(key + "\0"));
          // Instance must be a Dcauth, or this cast throws InvalidCastException.
          Dcauth inst = (Dcauth)instance;
          inst.RuntimeLicense = key;
        }
        if (license != null) {
          return license;
        }
      }
      
      if (license == null) {
        string key = null;
        try {
          key = LicenseKeyReader.GetLicenseKey(999, type, ref v);
        } catch (Exception) {
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      return new SecureBlackboxLicense(null);
    }
  }
}
