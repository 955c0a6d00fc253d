/*
 * Supplies Ocspmanager's .NET license: at runtime, a key saved in the license context is returned
 * wrapped in sbx220w.K and copied to RuntimeLicense. Otherwise sbx220w.f.S is asked for a key,
 * which is saved into the context.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	internal sealed class OcspmanagerExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			int messageCode = 0;
			sbx220w.K key = null;

			if (null == context) return null;

			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				String keyString = null;

				try {
					keyString = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
					// Ignore the exception and move on; we're done.
				}

				if (null != keyString) {
					// A trailing NUL character is appended before the string is turned into
					// Default-encoding bytes.
					key = new sbx220w.K(System.Text.Encoding.Default.GetBytes(keyString + '\0'));
					Ocspmanager ctl = (Ocspmanager) instance;
					ctl.RuntimeLicense = keyString;
				}

				if(null != key) return key;
			}

			if (null == key) {
				String keyString = null;

				try {
					keyString =  nsoftware.SecureBlackbox.sbx220w.f.S(267, type, ref messageCode);
				} catch (Exception) {
					// Ignore the exception and move on; we're done.
				}

				if (null != keyString) {
					context.SetSavedLicenseKey(type, keyString);
				}
			}
			// A key from S is only saved, never returned, so this path always yields
			// sbx220w.K(null).
			return new sbx220w.K(null);
		}
	}
}
