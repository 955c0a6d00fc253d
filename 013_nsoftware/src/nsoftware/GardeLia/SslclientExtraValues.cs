using System;
using System.ComponentModel;
using System.Text;
using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	/// Licence provider of the Sslclient component (the same steps as the other components' providers):
	/// a key saved in the run-time context is handed to the component, else a usage key is asked
	/// for and saved; the key itself is checked by RTKCheck.
	/// </summary>
	internal sealed class SslclientExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string saved = null;
				try {
					saved = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) { }
				if (saved != null) {
					((Sslclient) instance).RuntimeLicense = saved;
					return new ProductLicense(Encoding.Default.GetBytes(saved + "\0"));
				}
			}
			int error = 0;
			string key = LicenseHelper2.d(11, type, ref error);
			if (key != null) context.SetSavedLicenseKey(type, key);
			return new ProductLicense(null);
		}
	}
}
