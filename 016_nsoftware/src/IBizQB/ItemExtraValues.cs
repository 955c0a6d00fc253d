/*
 * Returns a license at runtime when a saved key, or a looked-up key when there is no entry
 * assembly, yields one. Otherwise it looks up a key, saves it in the context, and returns a
 * license built from null. A null context yields null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using nsoftware.core;
using nsoftware.core.j2cs;
using System.Windows.Forms;
using System.Drawing.Design;

namespace nsoftware.IBizQB {
  internal class ItemExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
		
      int[] errorCode = {0};
      ibq42z license = null;
      if (context != null) {
        // A null runtime license falls through to the key-saving path, which design mode also
        // uses.
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          String savedKey = (String)context.GetSavedLicenseKey(type, null);
          if (savedKey == null && Assembly.GetEntryAssembly() == null)
          	savedKey = ibq42ba.a(65, type, ref errorCode[0]);
          if (savedKey != null)
            license = new ibq42z(ibq42bt.c(ibq42d.a(savedKey + "\0")));
          ibq42ba.a(65, type, license);
          if (license != null) return license;
        }
        if (license == null) {
          String designKey = null;
          try {
            designKey = ibq42ba.a(65, type, ref errorCode[0]);
          } catch (Exception) {}
          // Saving the key lets later runtime calls read it back through GetSavedLicenseKey.
          if (designKey != null)
            context.SetSavedLicenseKey(type, designKey);
        }
        // A non-null context never gets null here, and allowExceptions is never consulted.
        return new ibq42z(null);
      }
      return license;
    
    }
  }

}
