/*
 * License provider for Snmpmgr. At run time, a saved key becomes the returned license and is also
 * copied onto the component. With no saved key, or outside run time, it looks up a design-time
 * key, saves any it finds into the context and returns an empty license.
 */
namespace nsoftware.IPWorksSSNMP {
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

// *************************************************************************
//  Snmpmgr component
// *************************************************************************
using MibParsing;
internal sealed class SnmpmgrExtraValues : LicenseProvider {
  internal static byte[] LicenseKeyBytes;
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
  int keyInfo = 0;
  ByteLicense license = null;
  if (null != context) {
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key  = null;
      // Security and URI format failures are swallowed, so key stays null and control falls
      // through to the design-time lookup.
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException ) {
      } catch (System.UriFormatException ) {
      }

      if (null != key) {
        // A NUL terminator is appended before encoding with the system default code page.
        license = new ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        // Assumes instance is a Snmpmgr; any other type throws InvalidCastException here.
        nsoftware.IPWorksSSNMP.Snmpmgr s = (nsoftware.IPWorksSSNMP.Snmpmgr)(instance);
        s.RuntimeLicense = key;
      }

      if (null != license) {
        return license;
      }
    }

    string foo =  null;
     try {
      foo = LicenseHelper.GetDesignTimeKey(64, type, ref keyInfo);
    } catch (System.Exception ) {
    }
    if (null != foo) {
      context.SetSavedLicenseKey(type, foo);
    }

    // Returned whether or not a design-time key was found.
    return new ByteLicense(null);
  }
  return null;
  }
}
}
