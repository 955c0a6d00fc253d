/*
 * Supplies licenses for OData: at runtime a saved key is wrapped and copied onto the instance;
 * otherwise a looked-up key is saved into the context.
 */
namespace nsoftware.async.IPWorks {
  using System;
  using System.Text;
  using System.ComponentModel;

  using TlsHandshake;

  internal class ODataExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type,
        object instance, bool allowExceptions) {
      ProductLicense lr = null;
      if (context == null) {
        return null;
      }
      // Only runtime use reads a saved key; design time goes straight to the lookup below.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string rtl = null;
        try {
          rtl = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {}
        if (rtl != null) {
          // The key is encoded with Encoding.Default plus a trailing NUL byte.
          lr = new ProductLicense(Encoding.Default.GetBytes(rtl + "\0"));
          ((OData)instance).RuntimeLicense = rtl;
        }
        if (lr != null) {
          // Runtime license stored, successfully created LicenseRecord; return
          return lr;
        }
      }
      if (lr == null) {
        string message = null;
        int hr = 0;
        try {
          message = LicenseHelper.GetLicenseKey(81, type, out hr);
        } catch (Exception) {}
        // Lookup failures are swallowed, so nothing is saved.
        if (message != null)
          context.SetSavedLicenseKey(type, message);
      }
      return new ProductLicense(null);
    }

  }
}
