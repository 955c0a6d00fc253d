// Licence provider of Mllpclient, written after MllpserverExtraValues (product 83).
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.InEDI {
	// Licensing
	internal sealed class MllpclientExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int status = 0;
			ibe160C.Y license = null;
			string key;
			Mllpclient component;
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					key = null;
					try
					{
						key = context.GetSavedLicenseKey(type, null);}
					catch (System.Security.SecurityException) {}
					if (key != null)
					{
						// The saved key gets a trailing NUL before being turned into bytes with
						// the system default encoding, so the licence object receives a
						// NUL-terminated byte string.
						license = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(key + '\0'));
						component = (Mllpclient)instance;
						// The key is also stored on the component instance, so the cast requires
						// this provider to be attached only to Mllpclient.
						component.RuntimeLicense = key;
					}
					if (license != null) return license; // Runtime license is set.
				}
				// This point is reached at design time, or at runtime when no saved key was found
				// or reading it threw a SecurityException.
				if (license == null) { // Only true if runtime license was not set
					key = null;
					// Any failure while obtaining a key is swallowed, leaving key null so nothing
					// is saved.
					try { key = ibe160C.n.E(83, type, ref status); }
					catch (System.Exception) { }
					if (key != null)
						context.SetSavedLicenseKey(type, key);
				}
				// Whatever happened above, this path returns a licence built from null rather than
				// failing; only a null context yields null.
				return new ibe160C.Y(null);
			}
			else return null;
		}
	}
}
