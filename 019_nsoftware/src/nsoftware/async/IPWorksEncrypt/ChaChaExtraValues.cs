/*
 * A license provider for the ChaCha component: at runtime it uses a key saved in the license
 * context; otherwise it looks up a key and saves it for later runs.
 */
using System;
using XmlEncryption;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorksEncrypt {

	internal sealed class ChaChaExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			XmlEncryption.LicenseData license = null;
			if (context == null) {
				return null;
			}

			if(context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) { }

				if (key != null) {
					// Appends a NUL terminator and encodes with the system default encoding.
					license = new XmlEncryption.LicenseData(System.Text.Encoding.Default.GetBytes(key + '\0'));

					// Any other instance type makes this cast throw InvalidCastException.
					ChaCha control = (ChaCha) instance;
					control.RuntimeLicense = key;
				}

				if (license != null) return license;
			}

			if (license == null) {
				string key2 = null;
				int ret = 0;
				try {
					// A lookup failure is swallowed, leaving key2 null so nothing gets saved.
					key2 = XmlEncryption.LicenseKeys.GetLicenseKey(81, type, ref ret);
				}
				catch (Exception) { }

				if (key2 != null)
					context.SetSavedLicenseKey(type, key2);
			}
			return (new XmlEncryption.LicenseData(null));
		}
	} // ChaChaExtraValues class
} // end namespace
