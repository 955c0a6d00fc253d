/*
 * Provides licenses for the HTTP component through the .NET license manager. At runtime, a saved
 * key becomes the returned license and is copied to the HTTP instance's RuntimeLicense. Otherwise,
 * a runtime key is stored in the context and an empty license is returned.
 */
using System;
using System.ComponentModel;
using System.Data;
using CertificateTools;
using System.Text;


namespace nsoftware.IPWorks{
	internal class HTTPExtraValues : 
		System.ComponentModel.LicenseProvider 
	{
		public override 
		System.ComponentModel.License 
		GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			ComponentLicense lic = null;
			if (context == null)
			{
				// A null context yields no license at all, rather than an empty one.
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;
				try
				{
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception ex) {}
				if (key != null)
				{
					// A NUL character is appended to the key before it is encoded to bytes.
					lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + '\u0000'));
					((HTTP)instance).RuntimeLicense = key;
				}
				if (lic != null)
				{
					return lic;
				}
			}
			if (lic == null)
			{
				string rtKey = null;
				int kPos = 0;
				try
				{
					rtKey = LicenseHelper.GetRuntimeKey(18, type, ref kPos);
				} catch (System.Exception ex) {}
				if (rtKey != null)
				{
					// The key is stored where the runtime branch above reads it back with
					// GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, rtKey);
				}
			}
			return new ComponentLicense(null);
		}		
	}
}
