/*
 * Supplies licenses for Poly1305 components. At runtime, a key saved in the license context
 * becomes the license and is copied onto the instance. Otherwise a key is looked up, saved back
 * into the context for later runs, and an empty license is returned.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
internal sealed class Poly1305ExtraValues:LicenseProvider {
  
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {

   XmlEncryption.LicenseData my_license = null;

  if (context == null) {
    return null;
  } else {
    // try to get the runtime license first
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string license_key = null;
      // Exceptions are swallowed, so a missing or unreadable saved key falls through to the lookup
      // below.
      try {
        license_key = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception) {
      }
      if (license_key != null) {
        // Appending "\0" makes the byte array end in a zero byte.
        my_license = new XmlEncryption.LicenseData(Encoding.Default.GetBytes(license_key + "\0"));
        // The cast throws InvalidCastException if instance is not a Poly1305.
        Poly1305 current_obj = (Poly1305)instance;
        current_obj.RuntimeLicense = license_key;
      }

      if (my_license != null)
        return my_license;
    } // !Runtime

    // any valid licenses left in the context at this point can be cached
    if (my_license == null) {
      string license_key = null;
      int ret_code = 0;
      try {
      license_key = XmlEncryption.LicenseKeys.C(83, type, ref ret_code);
      }
      catch (Exception) {
      }

      if (license_key != null)
        context.SetSavedLicenseKey(type, license_key);
    }

    // A license object is returned even when no key was found; only a null context yields null.
    return new XmlEncryption.LicenseData(null);
  }
} // GetLicense()
} // Poly1305ExtraValues

}
