/*
 * Supplies the license for IPInfo through the .NET component licensing model. With a null context
 * it returns null. At runtime, a saved key becomes the returned license and is also handed to the
 * instance. In every other case it asks the license helper for a key, saves any key it gets into
 * the context, and returns a license with no key bytes.
 */
namespace nsoftware.IPWorks;

using System;
using System.ComponentModel;

internal class IPInfoExtraValues : LicenseProvider { 

public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			CertificateTools.ComponentLicense ccbb = null;
			if (context == null)
			{
				return ccbb;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string text = null;
				try
				{
					text = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception)
				{
				}
				if (text != null)
				{
					// The key is turned into bytes with Encoding.Default plus a trailing NUL.
					ccbb = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(text + "\0"));
					((IPInfo)instance).RuntimeLicense = text;
				}
				if (ccbb != null)
				{
					return ccbb;
				}
			}
			if (ccbb == null)
			{
				string text2 = null;
				int num = 0;
				try
				{
					text2 = CertificateTools.LicenseHelper.GetRuntimeKey(15, type, ref num);
				}
				catch (Exception)
				{
				}
				if (text2 != null)
				{
					context.SetSavedLicenseKey(type, text2);
				}
			}
			return new CertificateTools.ComponentLicense(null);
		}
}
