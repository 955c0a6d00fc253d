/*
 * License provider that CMS names in its LicenseProvider attribute. At runtime, a key saved in the
 * context is NUL-terminated, encoded with the default encoding and returned as the license, and it
 * is also copied into the instance's RuntimeLicense, which needs the instance to be a CMS.
 * Otherwise a key from LicenseHelper.p is saved into the context and a license with null data is
 * returned; a null context yields null.
 */
using System.ComponentModel;
using System;

namespace nsoftware.IPWorksEncrypt
{
	internal sealed class CMSExtraValues : LicenseProvider 
	{
		public override License GetLicense(LicenseContext context, Type type,
		                                   Object instance, bool allowExceptions)
		{
			XmlEncryption.EmbeddedLicense isc8 = null;
			
			if (context == null)
				return null;
			
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string lic = null;
				try
				{
					lic = context.GetSavedLicenseKey(type, null);
				}
				catch { }
				
				if (lic!=null)
				{
					isc8 = new XmlEncryption.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(lic + '\0'));
					CMS c = (CMS)instance;
					c.RuntimeLicense = lic;
				}

				if (isc8 != null)
					return isc8;
			}
			
			if (isc8 == null)
			{
				string key = null;
				int target = 0;
				
				try
				{
					key = (String) XmlEncryption.LicenseHelper.p(87, type, ref target);
				}
				catch { }
				
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
							
			return new XmlEncryption.EmbeddedLicense(null);
		}
	}
}
