/*
 * Supplies component licenses for Telnet through the .NET LicenseManager. At runtime it prefers a
 * key the license context saved earlier, handing it both to a ComponentLicense and to the Telnet
 * instance. Otherwise it asks LicenseHelper for a runtime key, saves that key into the context,
 * and returns a license holding no key.
 */
using System.ComponentModel;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.ComponentModel;
  using System.Security;
  
  internal class TelnetExtraValues : LicenseProvider {
    
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ComponentLicense license;
      license = null;
      if ((context == null)) {
        return null;
      }
      if ((context.UsageMode == LicenseUsageMode.Runtime)) {
        string savedKey;
        savedKey = null;
        // A failed lookup is swallowed and leaves savedKey null, which falls through to fetching a
        // fresh key.
        try {
          savedKey = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Exception) {
        }
        if ((savedKey != null)) {
          // The key is stored NUL-terminated, encoded with the platform default encoding.
          license = new ComponentLicense(System.Text.Encoding.Default.GetBytes((savedKey + "\0")));
          ((Telnet)(instance)).RuntimeLicense = savedKey;
        }
        if ((license != null)) {
          return license;
        }
      }
      // Also reached at design time, so a key found there is saved into the context where a later
      // runtime call can find it.
      if ((license == null)) {
        string runtimeKey;
        runtimeKey = null;
        int status;
        status = 0;
        try {
          runtimeKey = LicenseHelper.GetRuntimeKey(19, type, ref status);
        }
        catch (System.Exception) {
        }
        if ((runtimeKey != null)) {
          context.SetSavedLicenseKey(type, runtimeKey);
        }
      }
      return new ComponentLicense(null);
    }
  }
}
