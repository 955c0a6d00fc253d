/*
 * Supplies licenses for the ICMP component through the .NET LicenseProvider hook. At runtime a key
 * saved in the context is stored on the instance and wrapped in a license; otherwise a key is
 * looked up and saved into the context.
 */
using System;
using System.ComponentModel;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

internal class ICMPExtraValues : System.ComponentModel.LicenseProvider
{
  public override System.ComponentModel.License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
  {
    TlsHandshake.ProductLicense license = null;

    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime)
    {
      string key = null;
      try
      {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception)
      {

      }
      if (key != null)
      {
        // The key is passed as default-encoded bytes with a trailing null character appended.
        license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        ((ICMP)instance).RuntimeLicense = key;
      }

      if (license != null) return license;
    }

    if (license == null)
    {
      String key = null;
      int validate = 0;
      try 
      {
        key = TlsHandshake.LicenseHelper.FindLicenseKey(16, type, ref validate);
      }
      catch (Exception)
      {

      }
      if (key != null) 
      {
	context.SetSavedLicenseKey(type, key);
      }
    }
    return new TlsHandshake.ProductLicense(null);
  }
}

} // namespace
