/*
 * Acts as a license provider: at runtime it turns the saved key into an ibq42z license and returns
 * it. Failing that, it fetches a key through ibq42ba.a, saves it in the context and returns an
 * ibq42z built from null. A null context yields null.
 */
using System;
using System.ComponentModel;

using nsoftware.core;
using nsoftware.core.j2cs;


namespace nsoftware.IBizQB{
    class CreditmemoExtraValues : LicenseProvider{
		
		public override License GetLicense(LicenseContext context,Type type,object instance, bool allowExceptions) {
			int sc = 0;
			ibq42z license = null;
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					String key = context.GetSavedLicenseKey(type,null); 
					// Without a saved key, one is fetched here only when GetEntryAssembly returns
					// null.
					if (key == null && System.Reflection.Assembly.GetEntryAssembly() == null) {
						key = ibq42ba.a('#', type, ref sc);
					}
					if (key != null) {
						license = new ibq42z(ibq42bt.c(ibq42d.a(key + "\0")));
					}
					ibq42ba.a('#', type, license);
					if (license != null) return license;
				}
				if (license == null) {
					String newKey = null;
					try {
						newKey = ibq42ba.a('#', type, ref sc); 
					} catch (System.Exception) {}
					if (newKey != null)
						context.SetSavedLicenseKey(type, newKey);
				}
				return new ibq42z(null);
			}
			return license;
		} /* method GetLicense */
	}
}
