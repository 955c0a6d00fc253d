/*
 * Provides a PipeClient's license: at runtime a key saved in the license context is used;
 * otherwise a key is looked up and saved into the context for later runtime calls.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.RalsaZa {

  #region PipeClientExtraValues
  class PipeClientExtraValues : LicenseProvider {
    #region Licensing
    
    public override License GetLicense(LicenseContext context, System.Type type, 
         object instance, bool allowExceptions)
    {
      License lic = null;
      if (context == null)  
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime)  
      {
        string licenseKey = null;
        
        try
        {
          // A failure here is ignored, leaving licenseKey null.
          licenseKey = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception) { }
              
        if (licenseKey != null)
        {
          // The key's bytes get a trailing NUL, and the key is also copied onto the PipeClient.
          lic = new NamedPipes.LicenseBlob(Encoding.Default.GetBytes(licenseKey + "\0"));
          ((PipeClient)instance).RuntimeLicense = licenseKey;
        }
        
        if (lic != null) 
          return lic;
      }
      
      if (lic == null)     
      {
        string licenseKey = null;        
        int offset = 0;
        
        try 
        {
          licenseKey = NamedPipes.LicenseHelper.GetLicenseKey(11, type, ref offset);
        }
        catch (Exception) { }
     
        if (licenseKey != null) 
          context.SetSavedLicenseKey(type, licenseKey);
      }
        
      // At design time or with no saved key, this returns a blob with no data rather than null.
      return new NamedPipes.LicenseBlob(null);
    }
    #endregion    
  }
  #endregion

}
