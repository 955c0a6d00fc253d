/*
 * Supplies licenses for REST components through the .NET LicenseProvider mechanism. At runtime a
 * saved key is copied onto the REST instance and wrapped in a ProductLicense. Otherwise
 * LicenseHelper is asked for a runtime key, which is saved into the context, and an empty
 * ProductLicense is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
class RESTExtraValues : LicenseProvider {

	public override License GetLicense(LicenseContext context, Type type,  object instance, bool allowExceptions) {
		ProductLicense license =null;
		if (context == null) return null;
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string key =null;
			try {
			key = context.GetSavedLicenseKey(type, null);
			} catch(Exception) {

			}
			if (key != null) {
				// The key is handed over as default-encoding bytes with a trailing zero byte.
				license = new ProductLicense(Encoding.Default.GetBytes(key+"\0"));
				((REST)instance).RuntimeLicense = key;
			}
			if (license != null) return license;
		}
		if (license == null) {
			string runtimekey = null;
			int ret_code = 0;
			try {
				runtimekey = LicenseHelper.GetRuntimeKey(34, type, ref ret_code);
			}catch(Exception) {}
			if (runtimekey != null) {
				context.SetSavedLicenseKey(type,runtimekey);
			}
		}		
		return new ProductLicense(null);

	}


	}
}
