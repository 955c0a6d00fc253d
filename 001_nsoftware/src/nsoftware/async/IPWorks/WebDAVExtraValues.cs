/*
 * Supplies the component's license through the .NET LicenseProvider hook. At runtime it reads a
 * saved key from the context, wraps it as a license and hands the key to the WebDAV instance.
 * Otherwise it looks up a key, saves it into the context and returns an empty license.
 */
namespace nsoftware.@async.IPWorks {
using System;
using System.ComponentModel;
internal class WebDAVExtraValues : LicenseProvider
{	
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
	{
		TlsHandshake.ProductLicense licBase=null;
		
		if (context==null)
		{
			return null;
		}
		if ( context.UsageMode == LicenseUsageMode.Runtime)
		{
			string key = null;
			try
			{
				key = context.GetSavedLicenseKey(type,null);
			}
			catch(Exception)
			{
			}
			if (key!=null)
			{
				// The appended null byte makes the byte form end in a zero terminator.
				licBase = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key+"\0"));
				((nsoftware.@async.IPWorks.WebDAV)instance).RuntimeLicense=key;
			}
			if (licBase!=null)
				return licBase;
		}
		// Always true here: a runtime key found above has already returned, so this covers design
		// time and a runtime lookup that found no key.
		if (licBase==null)

		{
			string key = null;
			int result = 0;

			try
			{
				key = TlsHandshake.LicenseHelper.GetLicenseKey(61,type,ref result);
			}
			catch (Exception)
			{
			}
			if (key != null)
				 context.SetSavedLicenseKey(type, key);
		}
				
		 return new TlsHandshake.ProductLicense(null);
		
	}
}
}
