/*
 * Acts as the .NET LicenseProvider for Messagetimestamper. At runtime, a key saved in the context
 * is wrapped in a K and also copied to the component's RuntimeLicense. Otherwise the string from
 * f.S is saved in the context, and an empty K is returned.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using System.Resources;
  using sbx220w;
  internal sealed class MessagetimestamperExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      int clear = 0;
      sbx220w.K license = null;
  
      if (null == context) {
        return null;
      }
  
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        String dat = null;
        try {
          dat = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException) {}
        if (dat != null) {
          license = new K(System.Text.Encoding.Default.GetBytes(dat + "\0"));
          // The cast throws InvalidCastException if instance is not a Messagetimestamper.
          Messagetimestamper component = (Messagetimestamper) instance;
          component.RuntimeLicense = dat;
        }
        
        if (license != null) {
          return license;
        }
      }
    
    
      if (license == null) {
        String valuesString = null;
        try {
          // Any exception here is ignored, leaving nothing to save.
          valuesString = f.S(273, type, ref clear);
        }
        catch (System.Exception) {}
        if (valuesString != null) {
          context.SetSavedLicenseKey(type, valuesString);
        }
      }
    
      return new K(null);
    }
  }
}
