/*
 * Grants licenses for Jadesverifier. At runtime it uses a license key already saved in the license
 * context and copies it onto the instance's RuntimeLicense. Otherwise it asks f.S for a key and
 * stores any key it gets in the context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Text;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	internal sealed class JadesverifierExtraValues : LicenseProvider {
		// Implements the GetLicense method. 
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {

			int retValue = 0;
			K retObj = null;
			if (null == context) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {}
				if (key != null) {
					// The key gets a trailing NUL character and is encoded with the system default
					// code page. The cast below throws if the instance is not a Jadesverifier.
					retObj = new K(System.Text.Encoding.Default.GetBytes((key + char.MinValue)));

					Jadesverifier control = (Jadesverifier) instance;
					control.RuntimeLicense = key;
				}

				if (retObj != null) {
					return retObj;
				}
			}

			// This branch runs at design time, or at runtime when no key was saved. Exceptions
			// from f.S are discarded, so a null key is never stored.
			if (retObj == null) {
				string key = null;
				try {
					key = f.S(832, type, ref retValue);
				} catch (Exception){};
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}

			// Every license returned from this point is built from null.
			return new K(null);
		}
	}
}
