/*
 * Supplies the Telnet component's license through the .NET licensing framework. In runtime mode, a
 * key saved in the context becomes the returned license and is copied onto the instance.
 * Otherwise, a helper is asked for a key, and any key it gives is saved into the context.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorks;

namespace nsoftware.async.IPWorks {
internal class TelnetExtraValues : System.ComponentModel.LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			TlsHandshake.ProductLicense licf = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				// Lookup failures are swallowed and handled as if no key were saved.
				try {
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {
				}
				if (key != null) {
					licf = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((Telnet)instance).RuntimeLicense = key;
				}
				if (licf != null) {
					return licf;
				}
			}
			if (licf == null) {
				string key = null;
				int customLicenseFlags = 0;
				try {
					key = TlsHandshake.LicenseHelper._dqh(19, type, ref customLicenseFlags);
				}
				catch (Exception) {
				}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new TlsHandshake.ProductLicense(null);
  }
}
} // end namespace
