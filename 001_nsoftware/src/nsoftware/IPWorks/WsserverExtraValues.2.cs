/*
 * Provides licenses for the Wsserver component through the standard .NET LicenseProvider hook. In
 * runtime mode it reads the saved key from the context, wraps it with a trailing null byte and
 * copies it to the component's RuntimeLicense. Otherwise, or when no key is saved, it asks
 * norviNor.XTi.P for a key and stores any result in the context.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace nsoftware.IPWorks {
internal sealed class WsserverExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    norviNor.XTf license = null;
    if (context == null) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (SecurityException) {}
      if (key != null) {
        license = new norviNor.XTf(System.Text.Encoding.Default.GetBytes(key + "\0"));
        // The cast assumes the licensed instance is a Wsserver.
        Wsserver component = (Wsserver) instance;
        component.RuntimeLicense = key;
      }
      if (license != null) return license;
    }
    
    if (license == null) {
      string key = null;
      int mv = 0;
      try {
        key = norviNor.XTi.P(10, type, ref mv);
      }
      catch (System.Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
    }

    // Reached whenever no saved runtime key was found.
    return new norviNor.XTf(null);
  }
}
}
