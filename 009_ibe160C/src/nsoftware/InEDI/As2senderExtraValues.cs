/*
 * Licenses As2sender components: at runtime a key saved in the license context is copied onto the
 * instance and used to build an ibe160C.Y license; otherwise ibe160C.n.E supplies a key that is
 * saved into the context.
 */
namespace nsoftware.InEDI {
  using System.ComponentModel;
  using System.ComponentModel.Design.Serialization;
  using System.Drawing.Design;
  using System.Windows.Forms.Design;
  using System;
  using System.Windows.Forms;
  using Microsoft.Win32;
  using System.Reflection;

  sealed class As2senderExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context,
        Type type, object instance, bool allowExceptions) {
      int ikn = 0;
      License l = null;
      string ki;
      As2sender c = null;
      if (context == null) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        ki = null;
        try { 
          // A SecurityException leaves the key null, so control falls through to the key-lookup
          // path below.
          ki = context.GetSavedLicenseKey(type, (Assembly) null);
        } catch (System.Security.SecurityException) {
        };
        if (ki != null) {
          l = new ibe160C.Y((System.Text.Encoding.Default.GetBytes(ki + '\0')));
          c = (As2sender) instance;
          c.RuntimeLicense = ki;
        }
        if (l != null) return l;
      }
      if (l == null) {
        ki = null;
        try {
          ki = ibe160C.n.E(91, type, ref ikn);
        } catch (System.Exception) {
        };
        if (ki != null)
          context.SetSavedLicenseKey(type, ki);
      }
      // Only a null context yields null; every other path returns a license.
      return new ibe160C.Y(null);
    }
  }
}
