/*
 * Supplies a component license through the .NET LicenseProvider hook. At runtime, a key saved in
 * the license context becomes the license and is also copied onto the SOAP instance. Failing that,
 * a key from the license helper is stored into the context, and a license built from null is
 * returned.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {
  //class SOAPExtraValues
  internal class SOAPExtraValues: LicenseProvider {
    //LicenseProvider
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, System.Object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense l = null;
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {  //runtime
        string key = null;
        // A lookup that throws is swallowed and leaves key null, which sends control on to the OEM
        // path.
        try {
          key = context.GetSavedLicenseKey(type,null);
        }
        catch (Exception ex) {
        }
        if (key != null) {
          // The key gets a trailing NUL before it is encoded with the default code page.
          l = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          ((SOAP)instance).RuntimeLicense = key;
        }
        if (l != null) {
          return l;//continue only if there is no key, try to set it now
        }
      }
      //try OEM Key
      if (l == null) {
        string OEMKey = null;//only used for OEM keys
        int retcode = 0;
        try {
          OEMKey = TlsHandshake.LicenseHelper.GetLicenseKey(55,type, ref retcode);
        }
        catch (Exception ex) {
        }
        if (OEMKey != null) {
          context.SetSavedLicenseKey(type,OEMKey);
        }
      }
      return new TlsHandshake.ProductLicense(null);
    }
  }
}
