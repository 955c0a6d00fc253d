namespace nsoftware.SecureBlackbox{
using System;
using System.ComponentModel;
using System.Security;
/// <summary>
/// This class is used to validate the license when using the design-time component.
/// At run-time, this class will look for a license within the application.
/// </summary>
internal sealed class FtpclientExtraValues : LicenseProvider {
	/// <summary>
	/// Never throws for a missing or unreadable key and never returns null unless the context is
	/// null; every other path ends in a licence object.
	/// </summary>
	public override License GetLicense(LicenseContext context,
	                                   Type type, object instance, bool allowExceptions) {
		int code_size = 0;
		sbx220w.K attempt_res = null;

		if (context == null) { return null; } // shouldn't happen

		if (context.UsageMode == LicenseUsageMode.Runtime){
			// running. look for license in the app
			string licensekey = null;
			try {
				licensekey = context.GetSavedLicenseKey(type, null);
			} catch (SecurityException) {
				// could not retrieve the saved license, so ignore
			}
			// got the rtlk, save it to license context
			if (licensekey != null){
				// The saved key is encoded with the system default code page and given a trailing
				// NUL byte before it is handed over.
				attempt_res = new sbx220w.K(System.Text.Encoding.Default.GetBytes(licensekey+"\0"));
				// The cast throws if the instance is not an Ftpclient, so this provider only suits
				// that type.
				Ftpclient comp_inst = (Ftpclient)instance;
				comp_inst.RuntimeLicense = licensekey;
			}

			// check Ftpclient rtlk prop
			if (attempt_res != null) { return attempt_res; }
		}

		// design time (or app doesn't have it), so count it
		if (attempt_res == null){
			string sbl_code = null;
			try {
				// Any failure leaves sbl_code null, so nothing is saved and the placeholder
				// licence is still returned.
				sbl_code = sbx220w.f.S(701, type, ref code_size);
			} catch (Exception) {
				// could not get valid SBL, so ignore
			}
			// save the valid SBL to the license store so that the design-time license check succeeds
			if (sbl_code != null){
				context.SetSavedLicenseKey(type, sbl_code);
			}
		}

		// fine. return a placeholder license
		return new sbx220w.K(null);
	}
}
}
