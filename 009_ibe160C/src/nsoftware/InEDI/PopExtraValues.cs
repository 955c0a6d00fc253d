/*
 * Supplies licenses for Pop. At runtime, a saved key becomes the license and is also copied onto
 * the Pop instance. Otherwise an evaluation key is fetched and saved in the context.
 */
using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
  internal sealed class PopExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      // A null context returns null. A SecurityException while reading the saved key, or any
      // exception while fetching the evaluation key, leaves that key null. The fallback license is
      // built from null either way.
      int index = 0;  Global.EDIPLib.LicRunTime licObj = null;  string key;  Pop instance2;  if (context == null)     return null;  if (context.UsageMode == LicenseUsageMode.Runtime) {     key = null;     try {       key = context.GetSavedLicenseKey(type, null);     } catch (System.Security.SecurityException) {     }     if (key != null) {       licObj = new Global.EDIPLib.LicRunTime(System.Text.Encoding.Default.GetBytes(key + '\x0'));       instance2 = (Pop)instance;       instance2.RuntimeLicense = key;     }     if (licObj != null)       return licObj;  }  if (licObj == null) {     key = null;     try {       key = Global.EDIPLib.INSoftClasses.getEvalKey(24, type, ref index);     } catch (Exception) {     }     if (key != null)        context.SetSavedLicenseKey(type, key);  }  return new Global.EDIPLib.LicRunTime(null);
    }
  }
}
