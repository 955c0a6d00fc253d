/*
 * Resolves a license for the component framework. At runtime a saved key becomes a sbx220w.K and
 * is copied to the Certificatestorage instance's RuntimeLicense. In other modes, or when no key
 * was saved, a key from sbx220w.f.S is saved into the context and a K built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  sealed class CertificatestorageExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int keyValid = 0;
      K lic = null;

      if (null == context) return null;

      // Runtime mode
      if (LicenseUsageMode.Runtime == context.UsageMode)  {
        string key = null;
        
        //Get the key from context.
        try{
          key = context.GetSavedLicenseKey(type, null);
        }
        catch(System.Security.SecurityException) {
        }
        
        if(null != key)
        {
          lic = new sbx220w.K(Encoding.Default.GetBytes(key + '\0'));

          // The instance must be a Certificatestorage or the cast throws, and a null instance
          // throws on the assignment below.
          Certificatestorage oObj = (Certificatestorage)instance;
          oObj.RuntimeLicense = key;
        } 
        
        if(null != lic) 
          return lic;
      }

      // All other modes
      if (null == lic) {
        string key = null;
        try {
          key = sbx220w.f.S(262, type, ref keyValid);
        } catch(Exception) {}

        if (null != key) {
          context.SetSavedLicenseKey(type, key);
        }

      }
      return new sbx220w.K(null);
    }
  }
}
