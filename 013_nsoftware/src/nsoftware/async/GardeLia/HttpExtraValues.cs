/*
 * Issues licenses for Http through the .NET LicenseProvider hook. At runtime a saved key becomes a
 * ProviderLicense and is copied onto the Http instance; otherwise a key from LicenseHelper is
 * stored in the context.
 */
using System;
using System.Text;
using System.ComponentModel;

using FtpClient;
using nsoftware.@async.GardeLia;

namespace nsoftware.@async.GardeLia {
	internal sealed class HttpExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			FtpClient.ProviderLicense lic =null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
            string resolvedLicense = null;
            try{
               // A SecurityException leaves the key null, so the lookup path below runs instead.
               resolvedLicense = context.GetSavedLicenseKey(type, null);
            }
            catch(System.Security.SecurityException){
            }
				if (resolvedLicense != null) {
					lic = new FtpClient.ProviderLicense(System.Text.Encoding.Default.GetBytes(resolvedLicense + "\0"));
					// Assumes the licensed instance is an Http; any other type throws
					// InvalidCastException here.
					Http p = (Http)instance;
					p.RuntimeLicense = resolvedLicense;
				}
				if (lic!=null) return lic;
			}
			if (lic == null) {
				string key = null;
				int val = 0;
				try {
               key = LicenseHelper.t(18, type, ref val); 
				} catch (Exception){}
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new ProviderLicense(null);
		}
	}
}
