/*
 * Supplies the license for a Crlmanager. At runtime it first uses a key saved in the license
 * context, stores it on the instance and returns an sbx220w.K built from it. Otherwise it asks
 * sbx220w.f.S for a key, saves any key found back into the context, and returns an sbx220w.K built
 * from null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Text;

namespace nsoftware.SecureBlackbox
{
	internal sealed class CrlmanagerExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
		{
			int runtimeErrorId = 0;
			sbx220w.K runtimeLicenseContext = null;
			if(null == context)
				return null;

			if (LicenseUsageMode.Runtime == context.UsageMode)
			{
					string key = null;
					try
					{
						key = context.GetSavedLicenseKey(type, null);
					}
					catch (System.Security.SecurityException) // Handle the case where a sandboxed assembly calls into a fully trusted assembly.
					{
						// Can't retrieve key.
					}
					if(key != null)
					{
						// A NUL character is appended, and the text is converted with the system
						// default code page.
						runtimeLicenseContext = new sbx220w.K(Encoding.Default.GetBytes(key + "\0"));
						Crlmanager _this = (Crlmanager)instance;
						// Casting a null instance yields null, so this line then throws.
						_this.RuntimeLicense = key;
					}

					if (runtimeLicenseContext != null)
						return runtimeLicenseContext;
			}

			if (runtimeLicenseContext == null)
			{
				string key = null;
				try
				{
					// Any exception leaves key null, so nothing is saved.
					key = sbx220w.f.S(266, type, ref runtimeErrorId);
				}
				catch (Exception)
				{
				}
				if (key != null)
				{
					context.SetSavedLicenseKey(type, key);
				}
			}
			// This result ignores whether a key was found above.
			return new sbx220w.K(null);
		}
	}
}
