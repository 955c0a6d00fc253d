/*
 * Supplies a license to the .NET component licensing framework for the Chacha component. At
 * runtime, a saved license key becomes the license and is copied onto the Chacha instance.
 * Otherwise a key from another routine is saved into the context.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	internal sealed class ChachaExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			ipc220B.v license = null;

			if(context == null)
				return null;

			if(context.UsageMode == LicenseUsageMode.Runtime) {
				String key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch(System.Security.SecurityException) {}

				if(key != null) {
					license = new ipc220B.v(Encoding.Default.GetBytes(key + '\0'));
					// The instance must be a Chacha or this cast throws.
					Chacha c = (Chacha)instance;
					c.RuntimeLicense = key;
				}
				if(license != null)
					return license;
			}

			if(license == null) {
				String key = null;
				int msg = 0;
				try {
					key = ipc220B.j.n(81, type, ref msg);
				} catch(Exception) {}
				if(key != null)
					context.SetSavedLicenseKey(type, key);
			}
			// Reached in design mode or without a saved key, whether or not a key was found.
			return new ipc220B.v(null);
		}
	}
}
