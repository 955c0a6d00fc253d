/*
 * Answers the component model's license request for a Kmipserver. At run time a key saved in the
 * context is copied to the instance and returned inside a K. Otherwise a key from sbx220w.f.S is
 * stored in the context and an empty K is returned. No context gives null.
 */
using System;
using System.ComponentModel;
using System.Text;
using sbx220w;
using System.Security;
namespace nsoftware.SecureBlackbox {
  internal sealed class KmipserverExtraValues : System.ComponentModel.LicenseProvider {
  
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      int res = 0;
      K lic;
      if (context != null) {
        string key = null;
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          try {
            key = context.GetSavedLicenseKey(type, null);
          } catch (SecurityException ex) {
          }
          if (key != null) {
            // The key gets a trailing NUL character before it is encoded into bytes.
            lic = new K(ASCIIEncoding.Default.GetBytes(key + '\0'));
            Kmipserver c = (Kmipserver)instance;
            c.RuntimeLicense = key;
            return lic;
          }
        }
        key = null;
        try {
          key = sbx220w.f.S(212, type, ref res);
        } catch (Exception exception) {
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
        return new K(null);
      }
      return null;
    }
  }
}
