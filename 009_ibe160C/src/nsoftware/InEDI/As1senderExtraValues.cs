using System;
using System.Text;
using ibe160C;
using Microsoft.Win32;
namespace nsoftware.InEDI {
internal sealed class As1senderExtraValues : System.ComponentModel.LicenseProvider {
	public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) { // Implements LicenseProvider.GetLicense
		if (null == context) return null; // Return null when nothing to do.
		int trialStatus = 0;
		ibe160C.Y lic = null;
		if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			string str = null;
			// get saved license first
			try {
				str = context.GetSavedLicenseKey(type, null);
			} catch (System.Security.SecurityException) {}
			if (null != str) {
				// The saved key is encoded with the system default code page and gets a trailing
				// NUL character before Y reads it.
				lic = new ibe160C.Y(Encoding.Default.GetBytes(str + Convert.ToChar(0)));
				// A saved runtime key means the instance is cast to As1sender, so any other
				// instance type throws here.
				As1sender ctl = (As1sender)instance;
				ctl.RuntimeLicense = str;
			}
			if (null != lic)
				return lic;
		}
		// Reached at design time, or at runtime when no key was saved or reading it raised
		// SecurityException.
		if (null == lic) { // fall back on trial license
			string str = null;
			
			try {
				str = n.E(95, type, ref trialStatus);
			} catch (Exception) {}
		if (null != str) { // add trial license to context
			context.SetSavedLicenseKey(type, str);
		}
	}
		// Any failure in n.E is swallowed, so this path always returns a licence object.
		return new ibe160C.Y(null);
	} // GetLicense
} // LicenseProvider
}
