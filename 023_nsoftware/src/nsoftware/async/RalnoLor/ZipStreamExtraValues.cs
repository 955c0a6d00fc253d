/*
 * Provides ZipStream licenses through the .NET LicenseProvider model: at runtime a saved key
 * becomes the license and the control's RuntimeLicense; otherwise a looked-up key is saved into
 * the context and an empty license is returned.
 */
using System;
using System.ComponentModel;

using nsoftware.RalnoLor;


namespace nsoftware.@async.RalnoLor {
	internal sealed class ZipStreamExtraValues : LicenseProvider { 
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			LicenseKeyLicense primaryLicense = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {key = context.GetSavedLicenseKey(type, null);} catch (Exception){}
				if (key != null) {
					// Key bytes use the default code page with a trailing NUL.
					primaryLicense = new LicenseKeyLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					ZipStream control = (ZipStream) instance;
					control.RuntimeLicense = key;
				}
				if (primaryLicense != null) {
					return primaryLicense;
				}
			}
			// Reached at design time, or when no saved key was found.
			if (primaryLicense == null) {
				string props = null;
				int offset = 0;
				try { props = LicenseKeyLookup.GetLicenseKey(38, type, ref offset); } catch (Exception){}
				if (props != null) context.SetSavedLicenseKey(type, props);
			}
			return new LicenseKeyLicense(null);
		}
	}
}
