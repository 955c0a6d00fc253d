namespace nsoftware.IPWorks {
	using System.ComponentModel;

	/// <summary>
	///   License provider that, at run time, returns the saved license key of the
	///   component if there is one; otherwise it saves the key derived from the
	///   development license and returns an empty license.
	/// </summary>
	internal class NetClockExtraValues : LicenseProvider {
		/// <summary>
		/// Returns null only when no context is given.
		/// </summary>
		public override License GetLicense(LicenseContext context, System.Type type,
										   object instance, bool allowExceptions) {
			CertificateTools.ComponentLicense tempLic = null;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) { 
				string lr = null;
				try {
					lr = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception) {
				}
				if (lr != null) {
					// The key is passed as bytes with a trailing NUL. On .NET 6, Encoding.Default
					// is UTF-8.
					tempLic = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(lr + "\0"));
					((NetClock)instance).RuntimeLicense = lr;
				}
				if (tempLic != null)
					return tempLic;
			}
			if (tempLic == null) {
				string key = null;
				int ri = 0;
				try { 
				   key = CertificateTools.LicenseHelper.GetRuntimeKey(43, type, ref ri);
				}
				catch (System.Exception) {
				}
				// With no saved key, the derived key is stored in the context and an empty license
				// is returned.
				if (key != null) {
				    context.SetSavedLicenseKey(type, key);
				}
			}
			return new CertificateTools.ComponentLicense(null);
		}
	 }
}
