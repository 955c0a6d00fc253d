using System;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>Licence of Directpayment: a saved runtime key, else the development key (which the helper refuses).</summary>
  internal sealed class DirectpaymentExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string saved = null;
        try { saved = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
        if (saved != null) {
          ((Directpayment)instance).RuntimeLicense = saved;
          return new ByteLicense(System.Text.Encoding.Default.GetBytes(saved + "\0"));
        }
      }
      string key = null;
      int result = 0;
      try { key = LicenseHelper.K(18, type, ref result); } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new ByteLicense(null);
    }
  }
}
