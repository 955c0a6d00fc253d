/*
 * Acts as a license provider: at runtime, a key saved in the license context is wrapped in a
 * ProductLicense and handed to the HTMLMailer instance; otherwise, a key from LicenseHelper is
 * saved into the context and a keyless ProductLicense is returned.
 */
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Runtime.Serialization.Formatters;
using System.Text;
using nsoftware.@async.IPWorks;
using TlsHandshake;
namespace nsoftware.@async.IPWorks
{
  class HTMLMailerExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
    {
      ProductLicense l = null;
      if (context == null)
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
      String key = null;
        try
        {
          // A failed lookup leaves key null, which sends control to the helper path below.
          key = context.GetSavedLicenseKey(type, null);
        }
        catch(Exception){}
        if (key != null)
        {
          // A trailing null character is appended to the key before it is encoded with the default
          // encoding.
          l = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          ((nsoftware.@async.BribeNex.HTMLMailer)instance).RuntimeLicense = key;
        }
        if (l != null)
          return l;
      }
      if (l == null)
      {
        String str = null;
        int num = 0;
        try
        {
          str = LicenseHelper.GetLicenseKey(42, type, ref num);
        }
        catch(Exception){}
        if (str != null)
          context.SetSavedLicenseKey(type, str);
      }
      return new ProductLicense(null);
    }
  }
}
