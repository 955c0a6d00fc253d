/*
 * Supplies the license provider that the component framework consults for the Icharge type, and a
 * property-grid editor for its About value. At runtime a key saved in the license context becomes
 * the license and is copied onto the instance; otherwise a development key is looked up and saved
 * into the context, and an empty license is returned.
 */
namespace nsoftware.InPay {
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

internal sealed class IchargeExtraValues : LicenseProvider {
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    PaymentGateway.ByteLicense  lic = null;  string key; int opc = 0;
    if (null == context) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      try { key = context.GetSavedLicenseKey(type, null); }
      catch (System.Security.SecurityException) { }
      if (key != null) {
        // The key plus a trailing NUL is encoded with the system default code page before it is
        // wrapped.
        lic = new PaymentGateway.ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        Icharge p = (Icharge) instance;
        p.RuntimeLicense = key;
      }
      if (lic != null) return lic;
    }
    if (lic == null) {
        key = null;  opc = 0;
        try { key = PaymentGateway.LicenseHelper.GetDevelopmentLicenseKey(24, type, ref opc); }
        catch (Exception) {}
        if (key != null) context.SetSavedLicenseKey(type, key);
    }
    return new PaymentGateway.ByteLicense(null);
  }
}

#region TypeEditors
[ComVisible(false)]
public class AboutIchargeTypeEditor : PaymentGateway.TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return EditAboutValue(24, context, provider, value);
  }

}
#endregion
}
