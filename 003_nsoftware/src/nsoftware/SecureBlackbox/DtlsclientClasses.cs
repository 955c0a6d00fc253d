/*
 * Supplies the Dtlsclient component's license through the .NET LicenseProvider mechanism, and adds
 * a design-time about editor. GetLicense first tries a key saved in the license context at
 * runtime, hands it to K, and copies it to the component's RuntimeLicense. When no saved key is
 * found, it looks one up with f.S, stores it in the context, and returns a K built from null. The
 * editor and the lookup both pass 860.
 */
using System;
using System.Text;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	internal sealed class DtlsclientExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int  code = 0;
			K licInfo = null;

			// 1. if the context exists, try to retrieve the key from its properties
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					System.String key = null;
					try {
						key = context.GetSavedLicenseKey(type, null);
					} catch (System.Security.SecurityException) {
						// A SecurityException leaves key null, so control falls through to the
						// lookup in step 2.
						;
					}

					if (key != null) {
						// The key gets a trailing '\0' before it is turned into bytes with the
						// system default encoding.
						licInfo = new K(System.Text.Encoding.Default.GetBytes(key + '\0'));
						Dtlsclient c = (Dtlsclient)instance;
						c.RuntimeLicense = key;
					}
					if (licInfo != null) return licInfo;
				}
			} else {
				// With no context there is nowhere to read or save a key, so no license is
				// returned.
				return null;
			}

			// 2. otherwise look the key up and save it in the context
			if (licInfo == null) {
				System.String key = null;
				try {	key = f.S(860, type, ref code);	} catch (System.Exception) { ; }
				// A key is saved only if the lookup returned one; any exception during the lookup
				// is ignored and leaves key null.
				if (key != null) context.SetSavedLicenseKey(type, key);
			}

			// This K is built from null whether or not a key was found and saved.
			return new K(null);
		}
	}
}


namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutDtlsclientTypeEditor : n {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
			return base.X(860, context, provider, value);
		}
	}

}
