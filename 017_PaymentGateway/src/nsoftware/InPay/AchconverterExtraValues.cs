/*
 * Supplies licenses for Achconverter through LicenseManager. At runtime a saved key, if any, is
 * wrapped in a ByteLicense and copied into the instance's RuntimeLicense. Otherwise
 * LicenseHelper.K(73, ...) is tried and any key found is saved in the context.
 */
namespace nsoftware.InPay {
  using System;
  using System.Text;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Security.Permissions;
  using PaymentGateway;


  using System.Windows.Forms;
  using System.Drawing.Design;

  internal sealed class AchconverterExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ByteLicense l = null;
      {
        if(null == context) return null;

        if(context.UsageMode == LicenseUsageMode.Runtime) {
          string key = null;
          {
            try {
              key = context.GetSavedLicenseKey(type, null);
            } catch(SecurityException) {
            }
          }
          if(key != null) {
            // The key's bytes gain a trailing NUL; the cast means this provider works only for
            // Achconverter instances.
            l = new ByteLicense(Encoding.Default.GetBytes(key + "\0"));
            {
              Achconverter r = (Achconverter) instance;
              r.RuntimeLicense = key;
            }
          }
          if(l != null) return l;
        }

        if(l == null) {
          string key = null;
          {
            int _x = 0;
            try {
              key = LicenseHelper.K(73, type, ref _x);
            }
            catch (Exception) {
            }
          }
          if(key != null) context.SetSavedLicenseKey(type, key);
        }
      }
      // Returned whenever no saved key was found, even if no key was obtained.
      return new ByteLicense(null);
    }
  }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutAchconverterTypeEditor : TypeEditorBase { 
     /// <summary>
     /// Passes 73 and the editor arguments to the base class's h.
     /// </summary>
     public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return h(73, context, provider, value); }
    }



}
