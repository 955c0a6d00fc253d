/*
 * Supplies licenses for RSS components. At runtime a saved key, when present, becomes the returned
 * license and is also given to the instance. Otherwise a key is looked up and stored in the
 * context.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System;
using System.Threading;
using TlsHandshake;
using System.Text;

namespace nsoftware.@async.IPWorks {
  internal class RSSExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ProductLicense license = null;
      if(context == null)
      {
        return null;
      }
      if(context.UsageMode == LicenseUsageMode.Runtime)
      {
        string key = null;
        try
        {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch(Exception)
        {
        }
        if(key != null)
        {
          // The key gets a trailing NUL before the system default encoding turns it into bytes.
          license = new ProductLicense(Encoding.Default.GetBytes(key + '\0'));
          ((RSS)instance).RuntimeLicense = key;
        }
        if(license != null)
        {
          return license;
        }
      }
      if(license == null)
      {
        String lk = null;
        int stub = 0;
        try
        {
          lk = LicenseHelper.FindLicenseKey(59, type, ref stub);
        }
        catch(Exception)
        {
        }
        if(lk != null)
        {
          // Saving the key lets later runtime calls return from the branch above.
          context.SetSavedLicenseKey(type, lk);
        }
      }
      // This line is reached when no runtime key was saved, and its license is built from null
      // whatever the lookup found.
      return new ProductLicense(null);
    }
  }
}
