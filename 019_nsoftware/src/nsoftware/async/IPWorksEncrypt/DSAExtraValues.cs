/*
 * Supplies licenses through the .NET LicenseProvider mechanism: at runtime a saved key becomes the
 * license and is copied to the DSA instance; otherwise a freshly read key is saved into the
 * context.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	internal sealed class DSAExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			XmlEncryption.LicenseFile license = (XmlEncryption.LicenseFile)null;
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					string key = null;
					// Any failure reading the saved key counts as no key.
					try { key = context.GetSavedLicenseKey(type, null); }
					catch(Exception) {}
					if (key != null) {
						license = new XmlEncryption.LicenseFile(System.Text.Encoding.Default.GetBytes(key + "\0"));
						DSA t = (DSA)instance;
						t.RuntimeLicense = key;
					}
					if (license != null) return license;
				}
				if (license == null) {
					string key = null;
					int rt = 0;
					try { key = XmlEncryption.LicenseKeyReader.GetLicenseKey(41, type, ref rt); }
					catch(Exception) {}
					if (key != null) context.SetSavedLicenseKey(type, key);
				}
				// Reached whenever no runtime key was found, even if none could be read.
				return new XmlEncryption.LicenseFile(null);
			}
			return null;
		}
	}
}
