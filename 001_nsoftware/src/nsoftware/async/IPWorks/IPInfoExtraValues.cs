/*
 * Supplies IPInfo's license through the ComponentModel licensing framework: at runtime, a saved
 * key becomes the license and is copied into the instance's RuntimeLicense. Otherwise a runtime
 * key is looked up and saved.
 */
using System;
using System.ComponentModel;
using System.Runtime;
using System.Text;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
internal class IPInfoExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    ProductLicense license = null;
    // A null context yields null rather than a license.
    if (context == null) return null;
    if(context.UsageMode == LicenseUsageMode.Runtime){
      String key = null;
    
      try{
        key = context.GetSavedLicenseKey(type, null);
      } catch(Exception){}
      if(key != null){
        // The key is null-terminated before being encoded.
        license = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        ((@async.IPWorks.IPInfo)instance).RuntimeLicense = key;
      }
      if(license != null) return license;
    }
    if(license == null){
      String lic = null;
      int lrstate = 0;
      try{
        lic = LicenseHelper.GetRuntimeKey(44, type, ref lrstate);
      } catch(Exception) {}
      // Saving the key lets a later runtime GetSavedLicenseKey call find it.
      if(lic != null) context.SetSavedLicenseKey(type, lic);
    }
    return new ProductLicense(null);
  }
}
}
