/*
 * Produces a license for a component. At runtime it reads the saved license key, copies it onto
 * the Hash instance and returns it wrapped. Otherwise it looks up a key and saves it into the
 * context, then returns an empty license.
 */
using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEncrypt {
	internal sealed class HashExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			XmlEncryption.LicenseData license = null;
			// A null context yields no license at all, not even the empty one.
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string runtimeLicense = null;
				try {
					runtimeLicense = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {}
				if (runtimeLicense != null) {
					// The key is encoded with the default encoding, plus a trailing NUL byte.
					license = new XmlEncryption.LicenseData(System.Text.Encoding.Default.GetBytes(runtimeLicense + "\0"));
					// The instance must be a Hash, or this cast throws.
					Hash temp = (Hash)instance;
					temp.RuntimeLicense = runtimeLicense;
				}
				if (license != null) return license;
			}
			if (license == null) {
				string key = null;
				int keyType = 0;
				try {
					key = XmlEncryption.LicenseKeys.GetKey(18, type, ref keyType);
				}
				catch (Exception) {}
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new XmlEncryption.LicenseData(null);
		}
	}
}
