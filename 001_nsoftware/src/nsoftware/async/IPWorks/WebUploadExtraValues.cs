/*
 * Supplies a license for WebUpload: at run time it first tries a key saved in the license context,
 * otherwise it asks LicenseHelper for a key and saves it back into the context.
 */
using System;
using System.ComponentModel;
using Common;
using System.Text;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {

	class WebUploadExtraValues : LicenseProvider {
		public override License GetLicense( LicenseContext context, Type type, object instance, bool allowExceptions ) {
			ProductLicense license = null;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedKey = null;
				try {
					savedKey = context.GetSavedLicenseKey( type, null );
				}
				catch (Exception) {
				}
				if (savedKey != null) {
					// A NUL byte is appended to the key bytes before they reach ProductLicense,
					// and the same key is copied to the instance, which must be a WebUpload or the
					// cast throws.
					license = new ProductLicense( Encoding.Default.GetBytes( savedKey + "\0" ) );
					((WebUpload)instance).RuntimeLicense = savedKey;
				}
				if (license != null)
					return license;
			}
			if (license == null) {
				string key = null;
				int status = 0;
				try {
					// Failures in the lookup are swallowed, so key stays null and nothing is
					// saved.
					key = LicenseHelper.GetLicenseKey( 51, type, ref status );
				}
				catch (Exception) {
				}
				if (key != null)
					context.SetSavedLicenseKey( type, key );
			}

			// Reached when no saved runtime key was found, returning a license built from null.
			return new ProductLicense( null );
		}
	}
}
