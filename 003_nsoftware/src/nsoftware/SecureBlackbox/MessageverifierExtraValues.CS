using System;
using System.ComponentModel;
using System.Security;
using System.Text;

namespace nsoftware.SecureBlackbox {
	internal sealed class MessageverifierExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int c = 0;
			sbx220w.K license = null;
			if (null != context) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					string key = null;
					try {
						key = context.GetSavedLicenseKey(type, null);
					} catch (SecurityException) {}
					if (null != key) {
						license = new sbx220w.K(Encoding.Default.GetBytes(key + '\0'));
						Messageverifier control = (Messageverifier)instance;
						control.RuntimeLicense = key;
					}
					if (null != license) {
						return license;
					}
				}

				if (null == license) {
					string dmkey = null;
					try {
						dmkey = sbx220w.f.S(278, type, ref c);
					} catch (Exception) {}
					if (null != dmkey) {
						context.SetSavedLicenseKey(type, dmkey);
					}
				}
				return new sbx220w.K(null);
			}
			return null;

		}

	}

}
