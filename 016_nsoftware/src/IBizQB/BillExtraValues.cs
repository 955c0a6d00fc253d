/*
 * License provider that, at runtime, builds a license from the key saved in the license context.
 * If no key is saved and there is no entry assembly, it looks the key up instead.
 */
namespace nsoftware.IBizQB
{
	using System;
	using System.ComponentModel;
	
	using nsoftware.core;
	using nsoftware.core.j2cs;
	
	class BillExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int retcode = 0;
			ibq42z lic = null;
			// A null context yields a null license, the only path that returns null.
			if (context == null)
			  return lic;

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				// if we have a saved license, use that instead
				string savedKey = context.GetSavedLicenseKey(type, null);
				if (savedKey == null && System.Reflection.Assembly.GetEntryAssembly() == null)
				{
					savedKey = ibq42ba.a(72, type, ref retcode);
				}

				if (savedKey != null)
				{
					lic = new ibq42z(ibq42bt.c(ibq42d.a(savedKey + "\0")));
				}

				ibq42ba.a(72, type, lic);
				if (lic != null)
					return lic;
			}


			// never return null from here on
			if (lic == null)
			{
				string s = null;
				try
				{
					// Failures are swallowed; any key found is saved into the context, yet the
					// returned license still carries null.
					s = ibq42ba.a(72, type, ref retcode);
				}
				catch (Exception) 
				{
				}

				if (s != null)
				{
					context.SetSavedLicenseKey(type, s);
				}
			}

			return new ibq42z(null);
		}
	}
}
