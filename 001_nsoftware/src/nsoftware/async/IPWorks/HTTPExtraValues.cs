/*
 * Grants licenses to HttpClient components under the .NET LicenseProvider model. At run time a key
 * saved in the context, if present, is stored on the instance and returned wrapped in a
 * ProductLicense; otherwise a key from LicenseHelper is saved into the context.
 */
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorks
{
	internal class HTTPExtraValues : LicenseProvider
	{
			public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			TlsHandshake.ProductLicense ipworks_license = null;

			if (context == null)
				return null;

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string installedLicenseKey = null; 
				// Any failure reading the saved key is swallowed, leaving it null so the lookup
				// further down runs instead.
				try
				{
					installedLicenseKey = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception)
				{
				}

				if (installedLicenseKey != null)
				{
					// A trailing zero character is appended to the key before it is encoded with
					// the system default encoding.
					byte[] licenseKey = Encoding.Default.GetBytes(installedLicenseKey + "\0");
					ipworks_license = new TlsHandshake.ProductLicense(licenseKey);
					((HttpClient)instance).RuntimeLicense = installedLicenseKey;
				}

				if (ipworks_license != null)
					return ipworks_license;
				
			}

			if (ipworks_license == null)
			{
				string designTimeLicense = null;
				int licenseLength = 0; 

				try
				{
					designTimeLicense = TlsHandshake.LicenseHelper.GetLicenseKey(18, type, ref licenseLength);
				}
				catch (Exception)
				{
				}

				if (designTimeLicense != null)
				{
					context.SetSavedLicenseKey(type, designTimeLicense);
				}
			}

			return new TlsHandshake.ProductLicense(null);
			
		}
		
	}
	
}
