/*
 * Supplies licenses for FTP. At runtime it turns a saved key into a license and gives the key to
 * the FTP instance; otherwise it asks a helper for a key, saves it in the context, and returns a
 * license with no key bytes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;

namespace nsoftware.@async.IPWorks {

   internal class FTPExtraValues : System.ComponentModel.LicenseProvider {
    public
    override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
     TlsHandshake.ProductLicense license = null;
    if (context == null)
     return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
    string key = null;

    // Exceptions are swallowed, so a failed read leaves key null and control falls through to the
    // helper lookup.
    try { key = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
    if (key != null) {
     // The key is null-terminated before its bytes are taken with the platform default encoding.
     license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
     ((FTP)instance).RuntimeLicense = key;
    }
    if (license != null)
     return license;
    }

    if (license == null) {
    string key = null;
    int errVal = 0;

    try { key = TlsHandshake.LicenseHelper._dqh(17, type, ref errVal); } catch (Exception) {}
    if (key != null)
     context.SetSavedLicenseKey(type, key);
    }


    // Reached at design time or when no saved key existed.
    return new TlsHandshake.ProductLicense(null);
   }
  }

}
