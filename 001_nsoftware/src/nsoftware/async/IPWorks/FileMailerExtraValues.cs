using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorks {
  internal class FileMailerExtraValues : LicenseProvider{
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense license = null;
      // A null context yields no license at all, while every other path returns one.
      if (context == null) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          // Any failure reading the saved key is swallowed and leaves key null, so a runtime call
          // without a stored key falls through to the lookup below.
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Exception){
        }
        if (key != null) {
          // The saved key gets a trailing NUL and is turned into bytes with the system default
          // encoding before building the license. The instance must be a FileMailer, or the cast
          // throws.
          license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          ((FileMailer)instance).RuntimeLicense = key;
        }
        
        if (license != null) {
          return license;
        }
  
      }
      if (license == null) {
        string privateLicKey = null;
        int siteIndex = 0;
        try {
          // A failed lookup also leaves the key null, and then nothing is saved.
          privateLicKey = TlsHandshake.LicenseHelper._dqh(41, type, ref siteIndex);
        }
        catch (System.Exception){
        }
        if (privateLicKey != null) {
          // Saving the key in the context lets a later runtime call read it back through
          // GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, privateLicKey);
        }
  
      }
      
      // Reached at design time or when no runtime key was found. The license holds no key bytes,
      // even if a key was just saved.
      return new TlsHandshake.ProductLicense(null);
    }    
  }
}
