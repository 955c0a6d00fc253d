/*
 * Supplies licenses through the .NET LicenseProvider mechanism. At runtime it reads a saved key
 * from the context, builds a license from it and copies the key onto the Xadessigner instance.
 * Otherwise it computes a key and saves it into the context, then returns a license built from
 * null.
 */
using System;
using System.ComponentModel;
using System.Security;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    internal sealed class XadessignerExtraValues : LicenseProvider {
      // Overriding the license behavior
      public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
        int __e = 0;
        sbx220w.K __result = null;
        if (null == context) {
          return null;      
        }
        
        // at runtime use the saved license
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          // try to get license
          String __key = null;
          // A SecurityException while reading is swallowed, which leaves the key null and falls
          // through to the second branch.
          try {
            __key = context.GetSavedLicenseKey(type, null);                
          } catch(System.Security.SecurityException) { }
          if (__key != null) {
            // The key gets a trailing NUL character and is encoded with the platform default
            // encoding. The instance must be a Xadessigner.
            __result = new sbx220w.K(System.Text.Encoding.Default.GetBytes((string)(__key + '\0')));
            Xadessigner lc = (Xadessigner)instance;
            lc.RuntimeLicense = __key;
          }
                                    
          if (__result != null)
            return __result;
        }               
        
        if (__result == null) {
          String __key = null;
          try { 
            __key = sbx220w.f.S(782, type, ref __e);
                  
          } catch(Exception) { }
          
          if (__key !=null) {
            context.SetSavedLicenseKey(type, __key);
          }
        } 
          
        return new sbx220w.K(null);
      }
    }
}
