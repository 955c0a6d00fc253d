/*
 * Hands the .NET licensing framework an sbx220evl for a Dtlsserver. At runtime a saved key, when
 * present, is wrapped and also copied to the instance's RuntimeLicense. In every other case a key
 * from sbx220util.HexActivate, if one comes back, is saved to the context and an sbx220evl over
 * null is returned.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox
{
  internal sealed class DtlsserverExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      int ret_code = 0;
      sbx220evl res = null;
      // A null context yields no license object at all.
      if (context == null) {
        return null;
      } else {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string rt = null;
          try {
            rt = context.GetSavedLicenseKey(type, null);
          } catch (System.Security.SecurityException) { }
          if (rt != null) {
            // The key gets a trailing NUL and is encoded with the system default encoding before
            // wrapping.
            res = new sbx220evl(System.Text.Encoding.Default.GetBytes(rt + "\0"));
            Dtlsserver rt_obj = (Dtlsserver)instance;
            rt_obj.RuntimeLicense = rt;
          }
          if (res != null) {
            return res;
          }
        }
        if (res == null) {
          string key = null;
          try {
            key = sbx220util.HexActivate(861, type, ref ret_code);
          } catch (Exception) { }
          if (key != null) {
            context.SetSavedLicenseKey(type, key);
          }
        }

        return new sbx220evl(null);
      }
    }
  }
}
