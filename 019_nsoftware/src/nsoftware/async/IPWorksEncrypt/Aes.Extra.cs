/*
 * Acts as the license provider for Aes. At runtime it reads a saved key from the context, copies
 * it onto the Aes instance and returns a license built from the key's bytes. Otherwise it fetches
 * a key, saves it into the context, and returns a license built from null.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {

    internal sealed class AesExtraValues : System.ComponentModel.LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            ipc220B.v lic = null;

			if (context == null) return null;
			
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {

					string licenseKey = null;
					
                    try {
						licenseKey = context.GetSavedLicenseKey(type, null);
                    } catch(System.Security.SecurityException) { }

					if (licenseKey != null) {
						// validate key
						lic = new ipc220B.v(Encoding.Default.GetBytes(licenseKey + "\0"));

						// set license string at runtime
						Aes p = (Aes)instance;
						// Casting instance to Aes means this provider only works with Aes objects.
						p.RuntimeLicense = licenseKey;
					}
					 
					if (lic != null) return lic;
				}

				if (lic == null) {
                    string licenseKey = null;
					int licErr = 0;
					
                    try {
						licenseKey = ipc220B.j.n(33, type, ref licErr);
                    } catch (Exception) { }

					if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
				}
			}
			
			return new ipc220B.v(null);
		}
    }
}
