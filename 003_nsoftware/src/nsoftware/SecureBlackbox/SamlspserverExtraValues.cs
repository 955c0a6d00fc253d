/*
 * Supplies the license object that .NET component licensing asks for when a Samlspserver is
 * created. At runtime, a key saved in the license context is wrapped in a K and copied to the
 * instance's RuntimeLicense. Otherwise a key obtained from f.S is saved into the context, and a K
 * built from null is returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	sealed internal class SamlspserverExtraValues : LicenseProvider	{

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int result = 0;
			K lic = null;
			// A null context gets no license at all.
			if (context == null)
			{
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				String contextLic = null;
				try
				{
					contextLic = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException)
				{
				}
				if (contextLic != null)
				{
					// The key is turned into bytes with the system default encoding, and a
					// trailing zero byte is added.
					lic = new K(System.Text.Encoding.Default.GetBytes(contextLic + '\0'));
					Samlspserver tmp = (Samlspserver)instance;
					tmp.RuntimeLicense = contextLic;
				}
				if (lic != null)
					return lic;
			}
			if (lic == null)
			{
				String s = null;
				try
				{
					s = f.S(802, type, ref result);
				}
				catch (Exception)
				{
				}
				if (s != null)
				{
					context.SetSavedLicenseKey(type, s);
				}
			}
			return new K(null);
		}
	}
}
