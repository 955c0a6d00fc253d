/*
 * Supplies As4client licenses via LicenseProvider: at run time a key saved in the license context
 * is used first; otherwise a key from n.E is saved into the context.
 */
using ibe160C;
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
namespace nsoftware.InEDI {
#region As4clientExtraValues
//Required for the As4client control's licensing
internal sealed class As4clientExtraValues : LicenseProvider {
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, Object instance, bool allowExceptions) {
    if (context == null) return null;
    Y license = null;
    string key;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      // A SecurityException just leaves key null, so the lookup falls through.
      try { key = context.GetSavedLicenseKey(type, null); } catch (SecurityException) {}
      if (key != null) {
        // The key gets a trailing NUL and is encoded in the system default code page.
        license = new Y(Encoding.Default.GetBytes(key + "\0"));
        As4client client = instance as As4client;
        if (client != null) client.RuntimeLicense = key;
      }
      if (license != null) return license;
    }
    int status = 0;
    key = null;
    try { key = n.E(86, type, ref status); } catch (Exception) {}
    if (key != null) context.SetSavedLicenseKey(type, key);
    return new Y(null);
  }

}
#endregion
}
