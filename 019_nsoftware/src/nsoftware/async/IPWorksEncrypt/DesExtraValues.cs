/*
 * Supplies licenses to the Des component through the LicenseProvider hook. At runtime a key saved
 * in the context is read, stored on the Des instance as RuntimeLicense and wrapped in a license.
 * Otherwise a key obtained for the type is saved to the context, and a license built from null is
 * returned.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Text;
using System.Security;
using System.Security.Permissions;
using ipc220B;

namespace nsoftware.@async.IPWorksEncrypt {

internal sealed class DesExtraValues: LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    ipc220B.v license = null;
    if (context == null) return(null);

    if (context.UsageMode == LicenseUsageMode.Runtime)
    {   
      string key_ = null;
      try
      {
        key_ = context.GetSavedLicenseKey(type, null);
      }catch (SecurityException){}

      if (key_ != null)
      {
        // Appends a terminating NUL before encoding the key with the system default code page.
        byte[] keybytes_ = Encoding.Default.GetBytes(key_ + '\0');
        license = new ipc220B.v(keybytes_);
        Des theObject = (Des)instance;                  
        theObject.RuntimeLicense = key_;                
      }

      if (license != null)
        return license;
    }

    if (license == null)
    {
      string key_ = null;
      int unlockcode_ = 0;

      try
      {
        key_ =  ipc220B.j.n(39, type, ref unlockcode_);
      }catch (Exception){}
        
      if (key_ != null)
        context.SetSavedLicenseKey(type, key_);   
    }
    return new ipc220B.v(null);
  }
}

}
