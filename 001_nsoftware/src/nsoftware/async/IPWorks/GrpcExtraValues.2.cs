/*
 * Supplies the Grpc component's license: at runtime it uses a saved key and copies it to the
 * instance, otherwise it tries SecureStore and saves any key it finds into the context.
 */
using System;
using System.ComponentModel;
using norviNor;

namespace nsoftware.async.IPWorks {
  /* license values */
  internal sealed class GrpcExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ComponentLicense lic = null;
      if (context == null) {
        // A null context returns null instead of a license object.
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string rtkey = null;
        try {
          rtkey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {
          // ignore it
        }
        if (rtkey != null) {
          lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(rtkey + "\u0000"));
          // The cast fails with InvalidCastException if instance is not a Grpc.
          Grpc ctrl = (Grpc) instance;
          ctrl.RuntimeLicense = rtkey;
        }
        if (lic != null) {
          return lic;
        }
      }
      if (lic == null) {
        // try discovering the key
        string key = null;
        int rt = 0;
        try {
          key = SecureStore.Get(35, type, ref rt);
        } catch (Exception) {
          // ignore it
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      // Reached when no runtime key was found; a discovered key is only saved to the context.
      return new ComponentLicense(null);
    }
  }
}
