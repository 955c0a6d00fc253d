/*
 * Supplies Imap licenses through the .NET LicenseProvider mechanism. At runtime, a saved key is
 * wrapped as the license and copied onto the Imap instance. Otherwise a design-time key is fetched
 * and saved into the context, and a license built from null is returned.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
  internal sealed class ImapExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      norviNor.XTf license = null;
      if (context == null) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string runtime_license = null;
        try {
          // A SecurityException leaves the key null, so the design-time path runs instead.
          runtime_license = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException ) {
        }
        if (runtime_license != null) {
          // The key gets a trailing NUL before being encoded with the system default encoding.
          license = new norviNor.XTf(System.Text.Encoding.Default.GetBytes(runtime_license + "\0"));
          // The instance must be an Imap, or this cast throws.
          Imap instance_ = (Imap) instance;
          instance_.RuntimeLicense = runtime_license;
        }
        if (license != null) return license;
      }
      if (license == null) {
        string design_time_license = null;
        int checksum = 0;
        try {
          design_time_license = norviNor.XTi.P(31, type, ref checksum);
        }
        catch (Exception) {
        }
        if (design_time_license != null) context.SetSavedLicenseKey(type, design_time_license);
      }
      return new norviNor.XTf(null);
    }
  }
}
