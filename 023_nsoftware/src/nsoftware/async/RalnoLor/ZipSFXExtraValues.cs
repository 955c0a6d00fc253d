using System;
using System.ComponentModel;
using Archiving;

namespace nsoftware.@async.RalnoLor {
	sealed class ZipSFXExtraValues : LicenseProvider {
		public override License GetLicense (LicenseContext context, Type type, Object instance, bool allowExceptions)
		{
			ProductLicense license = null;

			if (context == null)
				return null;

			// First, look for a license key saved in the run-time context...
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey (type, null);
				} catch (Exception) { }
				if (key != null) {
					// The key is passed with a trailing '\0' terminator appended. The cast fails
					// for any instance that is not a ZipSFX.
					license = new ProductLicense (System.Text.Encoding.Default.GetBytes (key + '\0'));
					ZipSFX instance_ = (ZipSFX) instance;
					instance_.RuntimeLicense = key;
				}
				if (license != null)
					return license;
			}

			// .. Finally, use an embedded key
			// Use a LicenseContext to cache the key-lookup...
			if (license == null) {
				string key = null;
				int li = 0;
				try {
					key = LicenseKeyResolver.Resolve (39, type, ref li);
				} catch (Exception) { }
				if (key != null)
					context.SetSavedLicenseKey (type, key);
			}

			return new ProductLicense (null);
		}

	}

}
