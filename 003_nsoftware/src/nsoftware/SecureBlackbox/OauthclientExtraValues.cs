/*
 * Supplies Oauthclient's license through component-model licensing: at runtime a key saved in the
 * license context is wrapped in an sbx220w.K and copied to the control's RuntimeLicense. Otherwise
 * a key from sbx220w.f.S is stored in the context, and an sbx220w.K built from null is returned.
 * The editor forwards edits to X with the same 607.
 */
using nsoftware.SecureBlackbox;
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	internal sealed class OauthclientExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int r = 0;
			sbx220w.K _pli = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string _k = null;
				try {
					_k = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {}

				if (_k != null) {
					// The key gets a trailing NUL and is encoded with the system default code page
					// before wrapping.
					_pli = new sbx220w.K(System.Text.Encoding.Default.GetBytes(_k+"\0"));
					Oauthclient controlPriv = (Oauthclient)instance;
					controlPriv.RuntimeLicense = _k;
				}

				if (_pli != null) return _pli;
			}

			if (_pli == null) {
				string _key = null;
				try {
					_key = sbx220w.f.S(607,type,ref r);
				}
				catch (Exception) {}
				if (_key != null) context.SetSavedLicenseKey(type, _key);
			}
			return new sbx220w.K(null);
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOauthclientTypeEditor : sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return X(607,context,provider,value);
		}
	}
}
