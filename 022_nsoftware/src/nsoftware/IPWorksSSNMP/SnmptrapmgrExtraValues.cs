/*
 * License provider that returns null for a null context. At run time it builds a license from a
 * key saved in the context and gives that key to the Snmptrapmgr instance. Otherwise it looks a
 * key up with code 75, saves it in the context, and returns an empty license.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksSSNMP {
internal sealed class SnmptrapmgrExtraValues : LicenseProvider
{
	public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
	{
		int keyFlags = 0;
		MibParsing.ByteLicense o = null;
		if (context == null)
			return null;
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			String key = null;
			try {
				key = context.GetSavedLicenseKey(type, null);
			}
			catch (System.Security.SecurityException) {
			}
			catch (System.UriFormatException) {
			}
			if (key != null) {
				o = new MibParsing.ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
				Snmptrapmgr c = (Snmptrapmgr)instance;
				c.RuntimeLicense = key;
			}
			if (o != null)
				return o;
		}
		// Reached only when no saved runtime key was found, so o is always null here.
		if (o == null) {
			String key = null;
			try {
				key = MibParsing.LicenseHelper.GetLicenseKey(75, type, ref keyFlags);
			}
			catch (Exception) {
			}
			if (key != null)
				context.SetSavedLicenseKey(type, key);
		}
		return new MibParsing.ByteLicense(null);
	}
}
}
