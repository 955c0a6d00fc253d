using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	// Used by Visual Studio to associate a license with the control during the design phase
	// and to provide the runtime key for forms applications.
	class LDAPExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			License lic = null;
			if (context == null)
				return null;
			// At run time a key saved in the license context wins. It is also copied onto the
			// instance, so its RuntimeLicense property reports that key.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String serializedKey = null;
				try {
					serializedKey = context.GetSavedLicenseKey(type, null);
				} catch(Exception) {
				}
				
				if (serializedKey != null) {
					lic = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(serializedKey + "\0"));
					((LDAP)instance).RuntimeLicense = serializedKey;
				}
				if (lic != null)
					return lic;
			}

			// Otherwise a key is derived for the type and, when one comes back, saved into the
			// context. An empty license is still returned either way.
			if (lic == null) {
				string licKey = null;
				int parent = 0;
				try {
					licKey = CertificateTools.LicenseHelper.GetRuntimeKey(33, type, ref parent);
				} catch(Exception) {
				}
				if (licKey != null) {
					context.SetSavedLicenseKey(type, licKey);
				}
			}
			return new CertificateTools.ComponentLicense(null);
		}
	}
}
