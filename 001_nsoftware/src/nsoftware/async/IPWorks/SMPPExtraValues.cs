/*
 * Returns the license for an SMPP component. At runtime it builds a ProductLicense from the key
 * saved in the license context. Otherwise it looks up a design-time key and saves it into the
 * context.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.ComponentModel;
	using TlsHandshake;

	internal class SMPPExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
			ProductLicense valid = null;
			if (context == null) return null;
			// A saved key is only read in runtime mode. If that lookup finds no key, control falls
			// through to the design-time lookup below.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string formValidLicense = null;
				try {
					formValidLicense = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {}
				if (formValidLicense != null) {
					// The key is passed as bytes with a trailing NUL character. The same string is
					// also stored on the component instance.
					valid = new ProductLicense((System.Text.Encoding.Default.GetBytes(formValidLicense + "\0")));
					((SMPP)instance).RuntimeLicense = formValidLicense;
				}
				if (valid != null) return valid;
			}
			if (valid == null) {
				string k = null;
				int ik = 0;
				try {
					// Exceptions from the lookup are ignored, so a failure leaves k null and
					// nothing is saved.
					k = LicenseHelper.GetDesignTimeKey(71, type, ref ik);
				} catch (Exception) {
				}
				if (k != null) {
					context.SetSavedLicenseKey(type, k);
				}
			}
			return new ProductLicense(null);
		}
	}
}
