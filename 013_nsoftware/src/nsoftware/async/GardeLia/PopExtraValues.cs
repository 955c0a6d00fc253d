/*
 * Supplies licenses for Pop. At runtime, a key saved in the license context is wrapped as a
 * license and copied onto the Pop instance. Otherwise a helper may produce a key, which is saved
 * into the context, and a license built from null is returned.
 */
using System;
using System.Resources;

using System.Text;
using FtpClient;

namespace nsoftware.@async.GardeLia {

	internal sealed class PopExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			FtpClient.ProviderLicense lic = null;

			if (context == null) {
				return null;
			}

			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string runtimeKey = null;

				try {
					// A SecurityException is swallowed, so runtimeKey stays null and the fallback
					// path runs.
					runtimeKey = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {
				}

				if (runtimeKey != null) {
					// The key is NUL-terminated before encoding, and the cast assumes the instance
					// is a Pop.
					lic = new FtpClient.ProviderLicense(Encoding.Default.GetBytes(runtimeKey + "\0"));
					((Pop)instance).RuntimeLicense = runtimeKey;
				}

				if (lic != null)
					return lic;
			}

			if (lic == null) {
				string sLic = null;
				int productLevel = 0;
				try {
					sLic = FtpClient.LicenseHelper.t(24, type, ref productLevel);
				}
				catch (Exception) {
				}
				if (sLic != null)
					context.SetSavedLicenseKey(type, sLic);
			}

			return (new FtpClient.ProviderLicense(null));
		}
	}
}
