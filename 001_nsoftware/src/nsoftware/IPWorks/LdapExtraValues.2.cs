/*
 * A license provider for Ldap, consulted by the component model's LicenseManager. At run time it
 * tries the key saved in the license context; if one exists it builds a license from it and copies
 * the key onto the Ldap instance. Otherwise it calls XTi.P with 33, saves any key it returns into
 * the context, and returns a license built from null.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorks.norviNor;

namespace nsoftware.IPWorks {
internal sealed class LdapExtraValues: LicenseProvider {

  public override System.ComponentModel.License GetLicense(LicenseContext context, 
											Type type, 
											object instance,
											bool allowExceptions)
  {
	XTf license = null;
	
	if(context == null){ return null; }

	if(context.UsageMode == LicenseUsageMode.Runtime) {
		String key = null;
		
		try {
			key = context.GetSavedLicenseKey(type, null);
		} catch (System.Security.SecurityException) { }

		if (key != null) {
			// The key gets a trailing '\0' before it is encoded with Encoding.Default.
			license = new XTf(System.Text.Encoding.Default.GetBytes(key + '\0'));

			// instance must be a non-null Ldap: the cast or the property assignment throws
			// otherwise.
			Ldap o = (Ldap)instance;
			o.RuntimeLicense = key;
		}
		
		if(license != null) {
			return license;
		}
	}

	// Reached at design time, or at run time when no saved key was found.
	if(license == null){
		String key = null;
		int pass = 0;
		try { key = XTi.P(33, type, ref pass);
		} catch(Exception) { 
		}
		
		if(key != null) {
		  context.SetSavedLicenseKey(type, key);
		}
	}

    // This path returns a license object, never null, even when no key was obtained.
    return new XTf(null);
  }

}
}
