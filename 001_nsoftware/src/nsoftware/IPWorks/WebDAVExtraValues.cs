/*
 * Supplies the WebDAV component's license: at runtime it reuses a key saved in the license
 * context; otherwise it searches for a license, saves any key it finds, and returns a license
 * built from null.
 */
using System;
using System.ComponentModel;
using System.Text;

using nsoftware.IPWorks;

namespace nsoftware.IPWorks{
	class WebDAVExtraValues : LicenseProvider{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) 
		{
			CertificateTools.ComponentLicense instanceLicense = null;
	
			// Without a context there is nowhere to read or save a key, so no license is returned.
			if (context == null) {
				return null;
			}
	
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedLicenseKey = null;
				try {
					savedLicenseKey = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception ) { }
				
				if (savedLicenseKey != null) {
					// The saved key is encoded with a trailing NUL character before the license is
					// built.
					instanceLicense = new CertificateTools.ComponentLicense(Encoding.Default.GetBytes(savedLicenseKey + "\0"));
					((nsoftware.IPWorks.WebDAV)instance).RuntimeLicense = savedLicenseKey;
				}
	
				if (instanceLicense != null) {
					return instanceLicense;
				}
			}
	
			if (instanceLicense == null) {
				string validLicense = null;
				int dbIndex = 0;
				try {
					validLicense = CertificateTools.LicenseHelper.FindLicense(61, type, ref dbIndex);
				}
				catch (Exception ) { }
	
				if (validLicense != null) {
					context.SetSavedLicenseKey(type, validLicense);
				}
			}
	
			// This is reached even when the search failed or found nothing.
			return new CertificateTools.ComponentLicense(null);
		}
	}
}
