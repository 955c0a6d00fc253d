/*
 * Gives a component its license: at runtime a saved key is wrapped in a sbx220w.K and copied onto
 * the component; otherwise a key from sbx220w.f.S is saved to the context.
 */
using System;
using System.Text;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  internal sealed class WebsocketserverExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int __i = 0;
      sbx220w.K __license_Local = null;
      // With no context there is nothing to read or save, so no license is returned.
      if (null == context) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string __licenseKey = null; try { __licenseKey = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (__licenseKey != null) {
          // A zero character is appended to the key before it is encoded to bytes.
          __license_Local = new sbx220w.K(System.Text.Encoding.Default.GetBytes(__licenseKey + (char) 0));
          Websocketserver __component = (Websocketserver)instance;
          __component.RuntimeLicense = __licenseKey;
        }
        if (__license_Local != null) return __license_Local;
      }
      if (__license_Local == null) {
        string __licenseKey = null;
        // Any exception from the lookup leaves the key null, so nothing is saved.
        try { __licenseKey = sbx220w.f.S(879, type, ref __i); } catch (System.Exception) { }
        if (__licenseKey != null) {
          context.SetSavedLicenseKey(type, __licenseKey);
        }
      }
      return new sbx220w.K(null);
    }
  }
}
