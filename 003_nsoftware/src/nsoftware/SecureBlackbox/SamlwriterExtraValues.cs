/*
 * License provider that returns null when the context is null. At runtime, a saved key becomes the
 * returned K and is copied into the instance's RuntimeLicense. Otherwise S is called with 788, and
 * any string it returns is saved to the context before a K built from null is returned.
 */
using System;
namespace nsoftware.SecureBlackbox {
	internal sealed class SamlwriterExtraValues: System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
			System.ComponentModel.License l = null;
			if (context == null) return null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				String skey = null;
				try { skey = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
				if (skey != null) {
					// A NUL character is appended before encoding with the default code page.
					l = new sbx220w.K(System.Text.Encoding.Default.GetBytes(skey + '\x0'));
					// The instance must be a Samlwriter, or this cast throws.
					Samlwriter ctl = (Samlwriter)instance;
					ctl.RuntimeLicense = skey;
				}
				if (l != null) return l;
			}
			if (l == null) {
				int Lic = 0;
				String lstr = null;
				try { lstr = sbx220w.f.S(788, type, ref Lic); } catch (Exception) {}
				if (lstr != null) context.SetSavedLicenseKey(type, lstr);
			}
			return new sbx220w.K(null);
		}
	}
}
