/*
 * Supplies licenses through the .NET LicenseProvider mechanism. At run time it reuses a license
 * key saved in the license context, and otherwise it looks up a key and saves it there for later
 * runs.
 */
using System;
using System.ComponentModel;
using System.Security;
using norviNor;

namespace nsoftware.async.IPWorks {
  internal sealed class DnsExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      n license = null;

      if (context == null) return null;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          // A SecurityException leaves key null, so control falls through to the lookup below.
          key = context.GetSavedLicenseKey(type, null);
        } catch (SecurityException) {
        }

        if (key != null) {
          // The key is encoded with the system default encoding plus a trailing NUL character
          // before being passed to n.
          license = new n(System.Text.Encoding.Default.GetBytes(key + "\0"));
          // instance must be a Dns or this cast throws; the key is stored on it as RuntimeLicense.
          Dns lic = (Dns) instance;

          lic.RuntimeLicense = key;
        }
        if (license != null) return license;
      }

      if (license == null) {
        string key = null;
        int locStatus = 0;

        try {
          key = m.p(58, type, ref locStatus);
        } catch (System.Exception) {
        }
        if (key != null) context.SetSavedLicenseKey(type, key);
      }
      // Reached whenever no saved runtime key was returned, whether or not a lookup succeeded.
      return new n(null);
    }
  }
}
