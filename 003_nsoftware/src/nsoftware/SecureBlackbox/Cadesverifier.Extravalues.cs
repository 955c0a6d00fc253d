/*
 * Supplies a license for the Cadesverifier component through the .NET LicenseProvider mechanism.
 * At runtime it reuses a key saved in the license context and copies it onto the component.
 * Otherwise it gets a key from sbx220w.f.S and stores it in the context.
 */
using System;
using System.Text;
using System.ComponentModel;
using sbx220w;

#pragma warning disable CS0067
#pragma warning disable CS0168
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
  internal sealed class CadesverifierExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int errCode = 0;

      sbx220w.K l = null;
      if (null == context) return null;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch(System.Security.SecurityException) {}
        if (null != key) {
          // The key is passed as default-encoded bytes with a trailing NUL terminator.
          l = new sbx220w.K((Encoding.Default.GetBytes(key+"\0")));

          Cadesverifier p = (Cadesverifier)instance;
          p.RuntimeLicense = key;
        }
        if (null != l) return l;
      }

      if (null == l) {
        string key = null;
        try {
          key = sbx220w.f.S(282, type, ref errCode);
        }
        catch(System.Exception) {}
        if (null != key)
          context.SetSavedLicenseKey(type, key);
      }

      // Reached at design time or when no saved key exists, even right after a key was saved.
      return new sbx220w.K(null);
    }
  }
}
