using System;
using System.ComponentModel;
using System.Security;
using System.Text;
namespace nsoftware.InEDI {
  /// <summary>Supplies licences for Gisbsender (id 97), as the other providers do.</summary>
  internal sealed class GisbsenderExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      int trialStatus = 0;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string rtk = null;
        try {
          rtk = context.GetSavedLicenseKey(type, null);
        } catch (SecurityException) {}
        if (rtk != null) {
          ((Gisbsender)instance).RuntimeLicense = rtk;
          return new ibe160C.Y(Encoding.Default.GetBytes(rtk + "\0"));
        }
      }
      string key = null;
      try {
        key = ibe160C.n.E(97, type, ref trialStatus);
      } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new ibe160C.Y(null);
    }
  }
}
