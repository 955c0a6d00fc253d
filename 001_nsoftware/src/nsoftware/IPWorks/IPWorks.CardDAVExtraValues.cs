/*
 * Supplies CardDAV licenses. At runtime a key saved in the context is used, and otherwise a new
 * key is generated and saved.
 */
using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
	internal class CardDAVExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			License lic = null;
			if(context == null) return null;
			if(context.UsageMode == LicenseUsageMode.Runtime) {
				string k = null;
				try { k = context.GetSavedLicenseKey(type, null); }
				catch (Exception){}
				if(k != null){
					// Adds a NUL byte in the default encoding. The cast throws if instance is not
					// a CardDAV.
					lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(k + "\0"));
					((CardDAV)instance).RuntimeLicense = k;
				}

				if(lic != null) return lic;
			}

			if(lic == null) {
				string key = null;
				int keySize = 0;
				try { key = LicenseHelper.GenerateKey(99, type, ref keySize); }
				catch (Exception){}
				if(key != null) context.SetSavedLicenseKey(type, key);
			}
			// A generated key gives a license with no data.
			return new ComponentLicense(null);
		}
	}
}
