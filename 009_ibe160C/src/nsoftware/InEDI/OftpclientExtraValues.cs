/*
 * License provider for Oftpclient. At runtime it reuses a key saved in the license context, wraps
 * it in an ibe160C.Y and copies it to the control's RuntimeLicense. If there is no saved key, or
 * the context is not in runtime mode, it asks ibe160C.n.E for a key, saves any result into the
 * context, and returns an ibe160C.Y built from null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;

namespace nsoftware.InEDI {
sealed class OftpclientExtraValues : System.ComponentModel.LicenseProvider {
  public override License GetLicense (System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
    int key = 0;
    ibe160C.Y lic = null;
    if (context == null) {
      return null;
    }

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string s = null;
      // A SecurityException while reading the saved key is swallowed and leaves s null, which
      // sends control to the lookup below.
      try { s = context.GetSavedLicenseKey(type,null); }
      catch (System.Security.SecurityException) {}

      if(s != null) {
        // A NUL character is appended to the key before it is encoded with the platform default
        // encoding.
        lic = new ibe160C.Y(Encoding.Default.GetBytes(s + '\x00'));
        // The cast requires instance to be an Oftpclient; any other type throws
        // InvalidCastException here.
        Oftpclient controlInstance = (Oftpclient)instance;
        controlInstance.RuntimeLicense = s;
      }
      if(lic != null)
        return lic;
    }

    if(lic == null) {
      string s = null;
      // Any exception from this lookup leaves s null, so nothing is written to the context.
      try { s = ibe160C.n.E(88,type,ref key); } catch(System.Exception) {}
      if(s != null)
        context.SetSavedLicenseKey(type,s);
    }
    return new ibe160C.Y(null);
  }
}
}
