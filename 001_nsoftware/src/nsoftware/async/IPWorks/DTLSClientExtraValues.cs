namespace nsoftware.async.IPWorks {
using System;
using System.IO.Compression;
using System.Text;

	/// <summary>
	/// Licence provider for the client component. A null context yields no licence at all.
	/// </summary>
	internal class DTLSClientExtraValues : System.ComponentModel.LicenseProvider
	{

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			TlsHandshake.ProductLicense engine = null;

			if (context == null) {
				return null;
			}

			// At run time a hard-coded string, when set, becomes the licence and is stored on the
			// instance, which must then be a DTLSClient.
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {

				// To add a runtime license, enter the trial or full runtime
				// license string hard-coded in the below string assignment statement.
				String licenseString = null;

				if (licenseString != null) {
					engine = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(licenseString + ('\0')));

					// store the runtime license
					((DTLSClient)instance).RuntimeLicense = licenseString;
				}

				if (engine != null) {
					return engine;
				}
			}

			if (engine == null) {
				String licenseString = null;

				int errorCode = 0;

				// Lookup failures are swallowed, so the only effect is that no key is cached.
				try {
					licenseString = TlsHandshake.LicenseHelper.FindLicenseKey(76, type, ref errorCode);
				}
				catch (Exception) {
				}

				if (licenseString != null) {
					// cache the key for future use
					context.SetSavedLicenseKey(type, licenseString);
				}
			}

			return new TlsHandshake.ProductLicense(null);
		}
	}


}
