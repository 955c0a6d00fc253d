using System;
using System.Text;
using System.ComponentModel;

using CertificateTools;
using Asn1Support;

namespace nsoftware.IPWorks {
#region TCPServerExtraValues

/// <summary>
/// Reuses a saved runtime key when one exists; otherwise tries to save an extracted key, then
/// returns a license with no key.
/// </summary>
internal class TCPServerExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
		ComponentLicense license = null;

		if (context == null) return null;

		// check if we are running in runtime mode.
		// if so, check whether a runtime key has been saved.  If so, use that.
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string key = null;
			try {
				// A failed lookup is ignored, so key stays null and the extraction path runs.
				key = context.GetSavedLicenseKey(type, null);
			} catch(Exception) {}

			if (key != null) { // we have a saved key, so use it.
				// The key bytes end in a zero character, and instance must be a TCPServer.
				license = new ComponentLicense(Encoding.Default.GetBytes(key + (char) (0)));
				((TCPServer) instance).RuntimeLicense = key;
			}
			if (license != null) return license;
		}

		// no saved key was found: extract the runtime key and save it
		
		if (license == null) {
			string key = null;
			int rc = 0;
			try {
				key = LicenseHelper.ExtractRuntimeKey(12, type, ref rc);
			} catch(Exception) {}

			if (key != null) {
				context.SetSavedLicenseKey(type, key);
			}
		}

		return new ComponentLicense(null);
	}
}

#endregion
}
