/*
 * Provides licenses for the GRPC component through the .NET LicenseProvider hook. At runtime, a
 * saved key becomes a ProductLicense and is copied onto the instance. Otherwise, a computed stamp
 * is saved into the context and an empty ProductLicense is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using TlsHandshake;
namespace nsoftware.async.IPWorks {
	internal class GRPCExtraValues : LicenseProvider {
		// override LicenseProvider.GetLicense
		public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			ProductLicense license = null;
			if(context == null) {
				return null;
			}
			// attempt to get runtime license key
			if(context.UsageMode == LicenseUsageMode.Runtime) {
				string runtimeKey = null;
				try {
					runtimeKey = context.GetSavedLicenseKey(type, null);
				} 
				catch(Exception e) {}
				if(runtimeKey != null) {
					// The key gets a trailing NUL and is encoded in the system default code page
					// before it is wrapped.
					license = new ProductLicense(Encoding.Default.GetBytes(runtimeKey + '\0'));
					((GRPC) instance).RuntimeLicense = runtimeKey;
				}
				if(license != null) {
					return license;
				}
			}
			// save design-time license key
			if(license == null) {
				string stamp = null;
				int k = 0;
				try {
					stamp = LicenseHelper._dqh(35, type, ref k);
				} catch(Exception e) {}
				if(stamp != null) {
					context.SetSavedLicenseKey(type, stamp);
				}
			}
			return new ProductLicense(null);
		}
	}
}
