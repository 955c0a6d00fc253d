/*
 * Provides DTLSServer's license under the .NET LicenseProvider model. At runtime, a key saved in
 * the context is wrapped, null-terminated, in a ProductLicense and copied to the DTLSServer
 * instance. Otherwise LicenseHelper is asked for a key, and any key found is saved into the
 * context.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorks;
using TlsHandshake;

namespace nsoftware.async.IPWorks {
class DTLSServerExtraValues: LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      ProductLicense lic = null;
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        string key = null;
        try
        {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception) {}

        if (key != null)
        {
          // The cast on the next line throws if the instance is not a DTLSServer.
          lic = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          ((DTLSServer)instance).RuntimeLicense = key;
        }

        if (lic != null)
        {
          return lic;
        }
      }  

      if(lic==null)
      {            
        string key = null;
        int unlock = 0;
        try
        {
          key = LicenseHelper.GetLicenseKey(78, type, ref unlock);
        }
        catch (Exception) {} 

        if (key != null)
        {
          context.SetSavedLicenseKey(type, key);
        }            
      }  

      // This is reached at design time, or when no saved key exists, and builds the license from
      // null.
      return new ProductLicense(null);           
    }
  }

}
