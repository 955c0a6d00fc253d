/*
 * Supplies the WSServer license through the .NET licensing model. At runtime it wraps a saved key
 * in a license object. Otherwise it obtains a key and stores it in the license context.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {

    internal class WSServerExtraValues : LicenseProvider {

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {

            TlsHandshake.ProductLicense lcs = null;

            if (context == null) {
                      return null;
                    }

                    if (context.UsageMode == LicenseUsageMode.Runtime) {
                      String key = null;
                      try {
                        // Any failure while reading is swallowed, so key stays null and control
                        // falls through to fetching a new key.
                        key = context.GetSavedLicenseKey(type, null);
                      }
                      catch (Exception) { }

                      if (key != null) {
                        // The key is NUL-terminated and encoded with the default code page. The
                        // raw key is also recorded on the instance, which must be a WSServer for
                        // the cast to succeed.
                        lcs = new TlsHandshake.ProductLicense(Encoding.Default.GetBytes(key + "\0"));
                        ((WSServer)instance).RuntimeLicense = key;
                      }

                      if (lcs != null) {
                        return lcs;
                      }
                    }

                    if (lcs == null) {
                      String newKey = null;
                      int extraInfo = 0;
                      try {
                        newKey = TlsHandshake.LicenseHelper.GetLicenseKey(10, type, ref extraInfo);
                      }
                      catch (Exception) { }

                      if (newKey != null) {
                        context.SetSavedLicenseKey(type, newKey);
                      }
                    }
                    // Reached whenever no saved key was used. A newly fetched key is only saved to
                    // the context, not used to build this license.
                    return new TlsHandshake.ProductLicense(null);
        }

    }
}
