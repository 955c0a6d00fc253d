/*
 * Supplies the licence for a POP component through the .NET LicenseProvider mechanism. In runtime
 * mode, a key saved in the context becomes the licence and is copied onto the instance. Otherwise
 * a key is looked up and saved into the context, and a licence built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {

  internal class POPExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ProductLicense e = null;
      if (context == null)
        return null;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;

        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch(Exception) { }

        if (key != null) {
          // The key is turned into bytes with the system default encoding, with a trailing zero
          // byte added.
          e = new ProductLicense(Encoding.Default.GetBytes(key + '\0'));
           ((POP)instance).RuntimeLicense = key;
        }

        if (e != null)
          return e;
      }


      if (e == null) {
        string key = null;
        int mode = 0;

        try {
          key = LicenseHelper.FindLicenseKey(24, type, ref mode);
        }
        catch(Exception) { }

        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }
      return new ProductLicense(null);
    }
  }
}
