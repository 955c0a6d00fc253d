/*
 * Builds the DNS component's license. At runtime, a saved key becomes the license and is copied to
 * the instance. Otherwise a key from LicenseHelper is saved into the context, and an empty license
 * is returned.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

using TlsHandshake;

namespace nsoftware.@async.IPWorks { 
	internal class DNSExtraValues:LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ProductLicense rteLicense = null;

	      if (context == null) {
        	return null;
	      }
	      if (context.UsageMode == LicenseUsageMode.Runtime) {
	        string licenseKeyValue = null;
	        try {
            // Errors here are swallowed, so an unreadable saved key takes the same path as a
            // missing one.
            licenseKeyValue = context.GetSavedLicenseKey(type, null);
	        }
	        catch (Exception) {
	        }
	        if (licenseKeyValue != null) {
	          // The key is NUL-terminated and encoded with the system default code page.
	          rteLicense = new ProductLicense(Encoding.Default.GetBytes(licenseKeyValue + "\0"));

        	 ((DNS)instance).RuntimeLicense = licenseKeyValue;
	        }
	        if (rteLicense != null) {
	          return rteLicense;
	        }
	      }
	      if (rteLicense == null) {
	        string licenseKey = null;
	        int nBits = 0;
	        try {
            licenseKey = LicenseHelper.GetLicenseKey(58, type, ref nBits);
		    }
	        catch (Exception) {
	        }
	        if (licenseKey != null) {
            context.SetSavedLicenseKey(type, licenseKey);
	        }
        }
	      // Reached when not at runtime or when no saved key exists.
	      return new ProductLicense(null);


		}


	}
}
