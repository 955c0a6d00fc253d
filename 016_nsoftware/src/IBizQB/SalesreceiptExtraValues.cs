/*
 * Supplies ibq42z licenses under code 42. At runtime it prefers the key saved in the license
 * context and asks ibq42ba.a for one only when none is saved and there is no entry assembly. It
 * reports the outcome back to ibq42ba.a. Otherwise it saves a freshly fetched key into the context
 * and returns an ibq42z built from null.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace nsoftware.IBizQB {
internal class SalesreceiptExtraValues : LicenseProvider { 
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int r_code = 0; nsoftware.core.ibq42z retval = null;
		// A null context yields a null license, the only path that returns null.
		if(context == null) return retval;
		if(context.UsageMode == LicenseUsageMode.Runtime) {
			String tmpLic;
			tmpLic = context.GetSavedLicenseKey(type, null);
			if(tmpLic == null && Assembly.GetEntryAssembly() == null) tmpLic = nsoftware.core.ibq42ba.a(42, type, ref r_code);

			// A NUL character is appended to the key before conversion and wrapping.
			if(tmpLic != null) retval = new nsoftware.core.ibq42z(nsoftware.core.ibq42bt.c(nsoftware.core.j2cs.ibq42d.a(tmpLic + (char)0)));

			nsoftware.core.ibq42ba.a(42, type, retval);
			if(retval != null) return retval;
		}

		if(retval == null) {
			String key = null;
			try { key = nsoftware.core.ibq42ba.a(42, type, ref r_code); } catch(Exception e){}
			if(key != null) context.SetSavedLicenseKey(type, key);
		}

		return new nsoftware.core.ibq42z(null);
	}
}
}
