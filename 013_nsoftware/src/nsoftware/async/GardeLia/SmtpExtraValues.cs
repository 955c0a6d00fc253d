/*
 * License provider for Smtp. At runtime it reuses a license key saved in the LicenseContext and
 * copies that key to the Smtp instance. Otherwise it asks FtpClient.LicenseHelper for a key and
 * saves that key in the context.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	using System.Security;
	using System.Security.Permissions;
	using System.Text;

	sealed class SmtpExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			FtpClient.ProviderLicense license = null;
			if (context == null) return null;
			// Only runtime mode reads a saved key; a SecurityException leaves str null, so control
			// falls through to the lookup below.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string str = null;
				try {
					str = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException) {
				}
				if (str != null) {
					// The key goes in as Default-encoded bytes with a trailing NUL, and instance
					// must be an Smtp or the cast throws.
					license = new FtpClient.ProviderLicense(Encoding.Default.GetBytes(str+"\0"));
					Smtp im = (Smtp)instance;
					im.RuntimeLicense = str;
				}
				if (license != null) return license;
			}
			if (license == null) {
				string key = null;
				int keyLength = 0;
				try {
					key = FtpClient.LicenseHelper.t(23, type, ref keyLength);
				} catch (Exception) {
				}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new FtpClient.ProviderLicense(null);
		}
	}

}
