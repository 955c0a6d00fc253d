/*
 * Supplies component licenses. At runtime it reads a saved key, or fetches one when none is saved
 * and there is no entry assembly. It wraps any key in a license object and reports that object,
 * even when null, back to core.
 */
namespace nsoftware.IBizQB {
  using System;
  using System.ComponentModel;
  using System.Reflection;
  using core;
  internal class VendorExtraValues : LicenseProvider {    
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
    
        {
		int tst=0;
		nsoftware.core.ibq42z lic = null;
        if (context != null) {
            if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
		        String key;
                key = context.GetSavedLicenseKey(type, null);
		        if (key == null && Assembly.GetEntryAssembly() == null)
				{
                    key = nsoftware.core.ibq42ba.a(40, type, ref tst);
                } 
                if(key != null) {
                    // The key gets a trailing null character before being transformed and wrapped.
                    lic = new core.ibq42z(core.ibq42bt.c(core.j2cs.ibq42d.a(key+'\u0000')));
                };
                core.ibq42ba.a(40, type, lic);
                if (lic != null) {
                    return lic;
                }
            }
            // Reached in design mode, or at runtime when no key existed. A failed fetch leaves
            // nothing to save, and a placeholder license is returned.
            if (lic == null) {
                String newKey = null;
                try {
                    newKey = nsoftware.core.ibq42ba.a(40, type, ref tst);
                }
                catch(Exception) {}
		        if(newKey != null) {
	                context.SetSavedLicenseKey(type, newKey);
		        }
            }
            return new core.ibq42z(null);
        }

    // A null context yields a null license.
    return lic;
}

  }
}
