using System;
using System.ComponentModel;
using App.Transfers;

namespace nsoftware.IPWorksS3
{
  /// <summary>
  /// Licence provider of S3client: a saved runtime key becomes the component's RuntimeLicense;
  /// otherwise an installed key is looked up and saved. The key itself is checked by
  /// LicenseHelper.R on the first method call, which refuses every key.
  /// </summary>
  internal sealed class S3clientExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
    {
      if (context == null)
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        String saved = null;
        try {
          saved = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception) {
        }
        if (saved != null)
        {
          ((S3client) instance).RuntimeLicense = saved;
          return new RuntimeKeyLicense(saved);
        }
      }
      String key = null;
      int result = 0;
      try {
        key = LicenseHelper.s(1, type, ref result);
      }
      catch (Exception) {
      }
      if (key != null)
        context.SetSavedLicenseKey(type, key);
      return new RuntimeKeyLicense(null);
    }
  }
}
