/*
 * Supplies licenses for CertMgr. At runtime, a key saved in the license context becomes an
 * EmbeddedLicense and is copied into the control's RuntimeLicense. Otherwise a key is looked up
 * through LicenseHelper and saved into the context, and an empty EmbeddedLicense is returned.
 */
namespace nsoftware.IPWorksEncrypt {
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using nsoftware.IPWorksEncrypt;

// When using CertMgr in the design view, this class makes sure that the end-user
//  has purchased the appropriate license.
sealed class CertMgrExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, 
		object instance, bool allowExceptions) {
		License license = null;
		if (context == null) {
			return null;
		}
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			String key = null;
			try	{
				key = (String)context.GetSavedLicenseKey(type, null);
			}
			catch (Exception) {}
			if (key != null) {
				// The key is null-terminated and encoded with the system default encoding.
				license = new XmlEncryption.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
				// The instance must be a CertMgr, or this cast throws.
				CertMgr control = (CertMgr)instance;
				control.RuntimeLicense = key;
			}
		if (license != null) {
			return license;
		}
		}
		if (license == null) {
			String key = null;
			int pass = 0;
			try	{
				key = XmlEncryption.LicenseHelper.GetLicenseKey(57, type, ref pass);
			}
			catch (Exception) {}
			if (key != null) {
				context.SetSavedLicenseKey(type, key);
			}

		}
		return new XmlEncryption.EmbeddedLicense(null);
	}
}

} // end namespace
