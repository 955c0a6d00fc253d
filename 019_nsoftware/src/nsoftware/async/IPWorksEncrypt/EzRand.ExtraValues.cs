/*
 * Supplies license objects for the EzRand component to the .NET component licensing system. At
 * runtime, a saved key, if one exists, becomes the license and is copied onto the EzRand instance.
 * Otherwise a key is looked up and saved into the context, and a license built from null is
 * returned.
 */
using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEncrypt {
 internal sealed class EzRandExtraValues: LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance,
      bool allowExceptions) {

    XmlEncryption.LicenseData license = null;

    // A null context has no key to read or save, so no license is returned.
    if (context == null) {
      return null;
    }

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string str = null;
      // A failed key read is swallowed and handled the same as a missing key.
      try { str = context.GetSavedLicenseKey(type, null); } catch(Exception) { }
      if (str != null) {
        // The key is appended with a null character before being converted to bytes.
        license = new XmlEncryption.LicenseData(System.Text.Encoding.Default.GetBytes(str + "\0"));
        EzRand ctl = (EzRand)instance;
        ctl.RuntimeLicense = str;
      }
      if (license != null) {
        return license;
      }
    }

    if (license == null) {
      string str = null;
      int result = 0;
      try { str = XmlEncryption.LicenseKeys.C(27, type, ref result); } catch(Exception) { }
      if (str != null) {
        context.SetSavedLicenseKey(type, str);
      }
    }

    return new XmlEncryption.LicenseData(null);
  }
 }
}
