/*
 * Builds the license for the component. At runtime, a key saved in the licensing context is stored
 * on the Asicverifier instance and returned in a K. Otherwise, any key from f.S is saved into the
 * context, and a K built from null is returned.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	using sbx220w;

	internal sealed class AsicverifierExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int lic_code = 0;
			K lic = null;

			if(null == context)  return null;

			if(context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if(key != null) {
					// The key gets a trailing NUL and is encoded with the system default code page
					// before it reaches K.
					lic = new K(System.Text.Encoding.Default.GetBytes(key + "\0"));
					Asicverifier p = (Asicverifier)instance; p.RuntimeLicense = key;
				}
				if(lic != null)  return lic;
			}		
			
			if(null == lic) {
				string key = null;
				try {
					key = f.S(0x390, type, ref lic_code);
				} catch (System.Exception) {}
				if(key != null)  context.SetSavedLicenseKey(type, key);
			}

			return new K(null);
		}
	}
}
