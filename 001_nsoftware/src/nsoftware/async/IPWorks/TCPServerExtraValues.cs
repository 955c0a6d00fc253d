/*
 * Supplies TCPServer licenses through the .NET LicenseProvider mechanism. At runtime it builds a
 * license from a saved key; otherwise it requests a key, saves it in the context and returns an
 * empty license.
 */
using System;
using System.Text;
using System.ComponentModel;
namespace nsoftware.@async.IPWorks {
  internal class TCPServerExtraValues : LicenseProvider {
    public override License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense initattempts = null;

      if (context == null) { return null; }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        // Any failure reading the saved key is swallowed, leaving key null.
        try { key = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
        if (key != null) {
          // The key bytes get a trailing null character; instance must be a TCPServer, or the cast
          // below throws.
          initattempts = new TlsHandshake.ProductLicense(Encoding.Default.GetBytes(key + "\0"));
          ((TCPServer)instance).RuntimeLicense = key;
        }
        if (initattempts != null) { return initattempts; }
      }      if (initattempts == null) {
        string msg = null;
        int errlen = 0;
        try { msg = TlsHandshake.LicenseHelper.RequestLicenseKey(12, type, ref errlen); } catch (Exception) {}
        if (msg != null) context.SetSavedLicenseKey(type, msg);
      }

      return new TlsHandshake.ProductLicense(null);
    }
  }
}
