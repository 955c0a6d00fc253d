/*
 * Supplies licenses for the TFTPServer component. A null context yields null. In runtime mode, a
 * saved key becomes the license and is copied onto the instance. Otherwise a runtime key is
 * derived and stored in the context when found, and a ProductLicense built from null is returned.
 * Lookup errors are swallowed.
 */
using System;
using System.ComponentModel;
using TlsHandshake;

namespace nsoftware.@async.IPWorks
{
	internal class TFTPServerExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			ProductLicense license = null;
			if (context == null)
			{
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string savedLicenseKey = null;
				try
				{
					savedLicenseKey = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception)
				{
				}
				if (savedLicenseKey != null)
				{
					// The key is encoded with a trailing NUL, and the instance must be a
					// TFTPServer or this cast throws.
					license = new ProductLicense(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\0")); 
					((TFTPServer)instance).RuntimeLicense = savedLicenseKey;
				}
				if (license != null)
				{
					return license;
				}
			}
			if (license == null)
			{
				string text = null;
				int num = 0;
				try
				{
					text = LicenseHelper.GetRuntimeKey(50, type, ref num); 
				}
				catch (Exception)
				{
				}
				if (text != null)
				{
					context.SetSavedLicenseKey(type, text);
				}
			}
			return new ProductLicense(null);
		}
	}
}
