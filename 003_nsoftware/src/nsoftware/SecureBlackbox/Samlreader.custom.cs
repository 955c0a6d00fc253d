/*
 * Provides Samlreader licenses through the .NET LicenseProvider scheme. At runtime a saved key is
 * wrapped in K and copied to the control's RuntimeLicense. Otherwise a key from f.S is saved in
 * the context and K(null) is returned.
 */
using System;
using System.ComponentModel;

using sbx220w;

namespace nsoftware.SecureBlackbox {
internal sealed class SamlreaderExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int ret_code = 0;
		K lic = null;
		if (context == null)
			return null;
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string key = null;
			try {
				key = context.GetSavedLicenseKey(type, null);
			} catch (System.Security.SecurityException) {}
			if (key != null) {
				lic = new K(System.Text.Encoding.Default.GetBytes( key + "\0"));
				Samlreader ctl = (Samlreader)instance;
				ctl.RuntimeLicense = key;
			}
			if (lic != null)
				return lic;
		}
		if (lic == null) {
			string key = null;
			try {
				key = f.S(787, type, ref ret_code);
			} catch (Exception) {}
			if (key != null) {
				context.SetSavedLicenseKey(type, key);
			}
		}
		// Reached in design mode, or at runtime when no saved key was found.
		return new K(null);
	}
}
}
