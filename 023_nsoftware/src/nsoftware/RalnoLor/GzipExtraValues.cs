/*
 * Provides licenses for the Gzip component through the .NET LicenseProvider mechanism. At runtime
 * it reads a saved key from the context and gives it to the component; otherwise it looks up a key
 * and saves it into the context.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Archiving;

namespace nsoftware.RalnoLor {
	internal sealed class GzipExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			LicenseKeyLicense license = null;
			
			if (context == null) {
				return null;
			}
			
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String key = null;
				try
				{
					key = context.GetSavedLicenseKey(type, null);
				}
				catch(Exception)
				{ }
				if (key != null) {
					license = new LicenseKeyLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
					// The cast throws unless instance is a Gzip.
					Gzip component = (Gzip)instance;
					component.RuntimeLicense = key;
				}
				
				
				if (license != null)
					return license;
			}
			
			if (license == null) {
				String key = null;
				int offset = 0;
				try
				{
					key = LicenseKeyLookup.GetLicenseKey(32, type, ref offset);
				}
				catch(Exception)
				{ }
				
				if (key != null) {
					// A later runtime call reads this saved key through GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, key);				
				}
			}
			
			return new LicenseKeyLicense(null);
		}
	}
}
