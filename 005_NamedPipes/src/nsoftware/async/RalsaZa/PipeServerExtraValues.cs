/*
 * Supplies licenses for PipeServer. At runtime it reads a key saved in the license context; if one
 * exists it returns a blob built from the key text plus a trailing NUL and stores the key on the
 * PipeServer instance. Otherwise it obtains a key from LicenseHelper, saves it into the context
 * and returns a blob built from null.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Resources;

using nsoftware.@async.RalsaZa;

namespace nsoftware.@async.RalsaZa {
	internal class PipeServerExtraValues: LicenseProvider{
		public override License GetLicense(LicenseContext context, Type type, Object instance, Boolean allowExceptions) {
			NamedPipes.LicenseBlob license = null;
			// With no context there is nothing to read or save, so null is returned.
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String licenseKey = null;
				try {
					// Exceptions from the context are swallowed, leaving the key null so control
					// falls to the LicenseHelper path.
					licenseKey = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception) {
				}
				if (licenseKey != null) {
					license = new NamedPipes.LicenseBlob(Encoding.Default.GetBytes(licenseKey + '\0'));
					((PipeServer)instance).RuntimeLicense = licenseKey;
				}
				if (license != null) return license;
			}
			if (license == null) {
				String licenseKey = null;
				int retVal = 0;
				try {
					licenseKey = NamedPipes.LicenseHelper.GetLicenseKey(12, type, ref retVal);
				} catch (System.Exception) {
				}
				// Saving the key lets a later runtime call find it through GetSavedLicenseKey.
				if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
			}
			// Reached whether or not LicenseHelper produced a key, and always returns a blob with
			// null content.
			return new NamedPipes.LicenseBlob(null);
		}
	}
} //end namespace
