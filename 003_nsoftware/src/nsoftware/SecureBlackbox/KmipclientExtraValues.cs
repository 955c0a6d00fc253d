/*
 * Supplies a Kmipclient license through the .NET LicenseProvider model. At runtime a key saved in
 * the context is copied to the control's RuntimeLicense and returned in a K. Otherwise a key from
 * f.S, if any, is saved into the context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using sbx220w;
using System.Security;

namespace nsoftware.SecureBlackbox {
 internal sealed class KmipclientExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int rk = 0;
		K licFile = null;
		// With no context there is nowhere to read or save a key, so no license is returned.
		if (context == null)
		{
			return null;
		}
		if (context.UsageMode == LicenseUsageMode.Runtime)
		{
			string licKey = null;
			try {
				licKey = context.GetSavedLicenseKey(type, null);
			} catch (SecurityException) {
			}
			if (licKey != null) {
				// The key goes in as default code page bytes with a trailing NUL.
				licFile = new K(Encoding.Default.GetBytes(licKey + '\0'));
				Kmipclient ctl = (Kmipclient) instance;
				ctl.RuntimeLicense = licKey;
			}
			if (licFile != null) {
				return licFile;
			}
		}
		if (licFile == null) {
			string licKey = null;
			try {
				licKey = f.S(211, type, ref rk);
			} catch (Exception) {
			}
			if (licKey != null) {
				context.SetSavedLicenseKey(type, licKey);
			}
		}
		// Design time and failed lookups return a K holding null, never null itself.
		return new K(null);
	}
 }
}
